namespace WSBGlobal
{
    /// <summary>
    /// The product's folders, each under the data folder.
    /// </summary>
    public enum ProductFolderID
    {
        INSTALL_ROOT,
        PFID_MYDOCUMENTS_FOLDER,
        ProductFolderID_EXPORT,
        VCExportPicturePath,
        CARD_IMAGE
    }
}
