namespace WSBSync
{
    /// <summary>
    /// What an import or export worker reports: the number of cards, one more card done, or its end.
    /// </summary>
    public enum ProgressState
    {
        /// <summary>
        /// Set to 0 explicitly, so a default ProgressState reads as InitMaxProgress.
        /// </summary>
        InitMaxProgress = 0,
        PlusProgress,
        Close
    }
}
