/*
 * Declares an embedded COM interop interface for an Outlook folder. It exposes the folder's
 * default item type, entry and store IDs, contained Items and address book name.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("00063006-0000-0000-C000-000000000046")]
    public interface MAPIFolder
    {
        OlItemType DefaultItemType { [DispId(0x3106)] get; }

        string EntryID { [DispId(0xf01e)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        Items Items { [DispId(0x3100)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        string StoreID { [DispId(0x3108)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// AddressBookName is the only settable member here. Its getter and setter share one DispId
        /// as a property get/put pair.
        /// </summary>
        string AddressBookName { [DispId(0xfa6e)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(0xfa6e)] [param: In, MarshalAs(UnmanagedType.BStr)]
set; }
    }
}
