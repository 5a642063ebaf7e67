using System;
using System.Collections.Generic;
using System.Threading;
using WSBKernel;

namespace WSBSystem
{
    public class CardEventArgs : EventArgs
    {
        public ulong ulRecogID;
        public List<WSCard> rCardList;

        public CardEventArgs(ulong nRecogID, List<WSCard> cards)
        {
            ulRecogID = nRecogID;
            rCardList = cards;
        }
    }

    /// <summary>
    /// The system's events, raised on the synchronization context the system was opened on, where it has one.
    /// </summary>
    public class WSEvent
    {
        public delegate void EventCard(object sender, CardEventArgs e);

        public event EventCard OnCardInserted;

        readonly SynchronizationContext m_Context;

        internal WSEvent(SynchronizationContext context)
        {
            m_Context = context;
        }

        public void NotifyCardInserted(object sender, WSCard rCard)
        {
            Raise(sender, new CardEventArgs(0, new List<WSCard> { rCard }));
        }

        internal void Raise(object sender, CardEventArgs e)
        {
            if (m_Context != null)
                m_Context.Post(_ => OnCardInserted?.Invoke(sender, e), null);
            else
                OnCardInserted?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// What a recognition is asked for, and its ID once started.
    /// </summary>
    public class XRecogParam
    {
        public string FrontFile;
        public WRECOG_CharSet FrontCharset;
        public WCLabelID LabelID;
        public string CateID;
        public ulong RecogID;
    }
}
