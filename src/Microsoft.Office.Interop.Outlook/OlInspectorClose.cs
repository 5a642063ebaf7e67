/*
 * Embedded interop enum for how Outlook closes an item window. olSave is 0, the default value.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlInspectorClose")]
    public enum OlInspectorClose
    {
        olDiscard = 1,
        olPromptForSave = 2,
        olSave = 0
    }
}
