/*
 * Declares an embedded COM interop view of Outlook's namespace object, the entry point to folders
 * and the category list. Each folder method returns a MAPIFolder, whose IDs and Items lead further
 * in.
 */
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("00063002-0000-0000-C000-000000000046"), TypeIdentifier, ComImport]
    public interface _NameSpace
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(0x210b)]
        MAPIFolder GetDefaultFolder([In] OlDefaultFolders FolderType);
        /// <summary>
        /// EntryIDFolder is a BSTR entry ID. EntryIDStore is an optional VARIANT and may be left
        /// out.
        /// </summary>
        [DispId(0x2108)]
        [return: MarshalAs(UnmanagedType.Interface)]
        MAPIFolder GetFolderFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryIDFolder, [Optional, In, MarshalAs(UnmanagedType.Struct)] object EntryIDStore);
        /// <summary>
        /// Shows Outlook's folder picker and returns null if the user cancels it.
        /// </summary>
        [DispId(0x210e)]
        [return: MarshalAs(UnmanagedType.Interface)]
        MAPIFolder PickFolder();

        Categories Categories { [DispId(0xfba5)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
