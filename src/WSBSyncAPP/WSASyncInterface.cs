using System;
using WSBKernel;

namespace WSBSyncAPP
{
    /// <summary>
    /// An application whose contacts sync with the cards, as WSyncMapItem calls it.
    /// </summary>
    public interface WSASyncInterface
    {
        bool OpenContactByID(string strID);
        bool GetContactByCard(string strID, ref WSCard rCard);
        bool CreateContact(out string strTempID);
        bool SetContactByCard(string strID, WSCard rCard, ref DateTime daUpdateTime);
        bool DeleteContact(string strID);
    }

    /// <summary>
    /// A Google contact in the sync: its URL and update time are the application ID and time.
    /// </summary>
    public class WSyncGoogleCard : WSyncAPPCard
    {
        public ref string strGoogleURL
        {
            get { return ref strAppID; }
        }

        public ref DateTime dtGoogleUpdateTime
        {
            get { return ref dtAppUpdateTime; }
        }
    }

    public class WSyncGoogleCards : WSyncAppCards
    {
        public void AddCard(ref WSyncGoogleCard aCard)
        {
            WSyncAPPCard appCard = aCard;
            AddCard(ref appCard);
        }
    }
}
