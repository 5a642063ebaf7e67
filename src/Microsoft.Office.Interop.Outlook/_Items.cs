/*
 * Declares an embedded COM interop view of a folder's item collection, covering count, indexed
 * lookup and Add. Items come back as IDispatch objects that the caller casts to a concrete item
 * interface.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("00063041-0000-0000-C000-000000000046")]
    public interface _Items : IEnumerable
    {
        [DispId(80)]
        int Count { get; }

        /// <summary>
        /// Index is marshalled as a VARIANT, and Outlook collections are one-based.
        /// </summary>
        object this[[MarshalAs(UnmanagedType.Struct), In] object Index] { [DispId(0)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(95)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([Optional, In, MarshalAs(UnmanagedType.Struct)] object Type);
    }
}
