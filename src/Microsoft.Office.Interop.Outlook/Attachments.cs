/*
 * Declares an embedded COM interop view of Outlook's attachments collection. Only enumeration and
 * Add are exposed, and calls go through their DispIds to the live COM object.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Reflection;
    using System.Runtime.InteropServices;

    [ComImport, DefaultMember("Item"), TypeIdentifier, Guid("0006303C-0000-0000-C000-000000000046")]
    public interface Attachments : IEnumerable
    {
        /// <summary>
        /// Type, Position and DisplayName are optional VARIANTs, so a caller can pass only Source
        /// and leave the rest to the server.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x65)]
        Attachment Add([In, MarshalAs(UnmanagedType.Struct)] object Source, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Type, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Position, [Optional, In, MarshalAs(UnmanagedType.Struct)] object DisplayName);
    }
}
