/*
 * Declares an embedded COM interop view of Outlook's category list, with enumeration and Add.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, DefaultMember("Item"), TypeIdentifier, Guid("000630E4-0000-0000-C000-000000000046")]
    public interface _Categories : IEnumerable
    {
        /// <summary>
        /// Name is required. Color and ShortcutKey are optional VARIANTs, so a call can pass just
        /// the name.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x5f)]
        Category Add([In, MarshalAs(UnmanagedType.BStr)] string Name, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Color, [In, Optional, MarshalAs(UnmanagedType.Struct)] object ShortcutKey);
    }
}
