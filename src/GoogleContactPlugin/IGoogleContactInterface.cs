using System;
using WSBSyncAPP;

namespace GoogleContactPlugin.GoogleContactInterface
{
    /// <summary>
    /// The Google Contacts plug-in: an account's contacts, after log-on, in the sync interface.
    /// </summary>
    public interface IGoogleContactInterface : WSASyncInterface
    {
        bool LogOn(string strUser, string strPassword);
        bool GetContactCount(ref int nCount);
        bool GetContactURIByIndex(int nIndex, ref string strURL, ref DateTime dtUpdateTime);
    }
}
