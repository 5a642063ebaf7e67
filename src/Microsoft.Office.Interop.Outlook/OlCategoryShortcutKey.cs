/*
 * Enumerates the Ctrl plus function key shortcuts that can be bound to an Outlook category, as an
 * embedded interop enum.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlCategoryShortcutKey")]
    public enum OlCategoryShortcutKey
    {
        /// <summary>
        /// Each value is the function key number minus one, for example Ctrl+F10 is 9 and Ctrl+F2
        /// is 1. Because 0 means no shortcut, Ctrl+F1 has no member.
        /// </summary>
        olCategoryShortcutKeyCtrlF10 = 9,
        olCategoryShortcutKeyCtrlF11 = 10,
        olCategoryShortcutKeyCtrlF12 = 11,
        olCategoryShortcutKeyCtrlF2 = 1,
        olCategoryShortcutKeyCtrlF3 = 2,
        olCategoryShortcutKeyCtrlF4 = 3,
        olCategoryShortcutKeyCtrlF5 = 4,
        olCategoryShortcutKeyCtrlF6 = 5,
        olCategoryShortcutKeyCtrlF7 = 6,
        olCategoryShortcutKeyCtrlF8 = 7,
        olCategoryShortcutKeyCtrlF9 = 8,
        olCategoryShortcutKeyNone = 0
    }
}
