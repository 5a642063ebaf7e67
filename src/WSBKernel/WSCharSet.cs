namespace WSBKernel
{
    /// <summary>
    /// A recognition language of the kernel set.
    /// </summary>
    public class WSCharSet
    {
        public WRECOG_CharSet uID { get; private set; }

        public WSCharSet(WRECOG_CharSet nID)
        {
            uID = nID;
        }

        public override string ToString()
        {
            return uID.ToString();
        }
    }
}
