/*
 * Holds the sync map, which pairs each Outlook contact with a database card and decides what to do
 * with each pair. WSyncAppCards.LinkMap matches Outlook contacts to map items by ID, marking each
 * as changed or unchanged by timestamp, or appends a new item. MapCards then turns each item's two
 * per-side statuses into one Sync_Action, and CalculateAMD counts the actions. The map is stored
 * as XML of WSyncMapItemBase records, and WriteToFile keeps only items whose bSyncLinkExist flag
 * is set, so removed or failed pairs drop out of later runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Xml.Serialization;
using System.IO;

using System.Windows.Media.Animation;

using WSBKernel;
using WSBSystem;
using WCSQLDB;



namespace WSBSyncAPP
{
    /// <summary>
    /// WSyncAPPCard class.
    /// </summary>
    public class WSyncAPPCard
    {
        /// <summary>
        /// Outlook contact ID and update time, as read in InitApp.
        /// </summary>
        public string strAppID;
        public DateTime dtAppUpdateTime;
        public string strMapWCID;

        /// <summary>
        /// Matches when the map item's Outlook ID equals this card's ID, tested by the
        /// culture-sensitive CompareTo returning 0. On a match it sets m_cas to CAS_MODIFY if
        /// Outlook's time is later than the time stored in the map, otherwise to CAS_NOCHANGE. It
        /// then stores Outlook's time in the item so the saved map carries it. Example: a stored
        /// time T1 earlier than Outlook time T2 gives CAS_MODIFY, and the item then holds T2. A
        /// null ID on either side never matches.
        /// </summary>
        public bool CheckMatch( WSyncMapItem item )
        {
            if ((null == item.AppWMC.strID) || (null == strAppID))
                return false;
            if (item.AppWMC.strID.CompareTo(strAppID.ToString()) == 0)
            {
                if (item.AppWMC.dtLastModifyTime < dtAppUpdateTime)
                    m_cas = Card_ACTION_STATUS.CAS_MODIFY;
                else
                    m_cas = Card_ACTION_STATUS.CAS_NOCHANGE;
                item.AppWMC.dtLastModifyTime = dtAppUpdateTime;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Outlook-side status of this contact: CheckMatch sets CAS_MODIFY or CAS_NOCHANGE, and
        /// LinkMap sets CAS_NEW for contacts with no map item.
        /// </summary>
        public Card_ACTION_STATUS m_cas = Card_ACTION_STATUS.CAS_NOCHANGE;
    };
   
    /// <summary>
    /// WSyncAppCards class.
    /// </summary>
    public class WSyncAppCards
    {
        private List<WSyncAPPCard> m_rList;

        public WSyncAppCards()
        {
            m_rList = new List<WSyncAPPCard>();
        }

        public void AddCard(ref WSyncAPPCard aCard)
        {
            m_rList.Add(aCard);
        }

        public void ClearCard()
        {
            m_rList.Clear();
        }

        /// <summary>
        /// Links every Outlook contact to a map item by a linear scan over the map, stopping at the
        /// first match. A contact with no match becomes CAS_NEW and is appended as a new item
        /// carrying its Outlook ID and time. Because the scan runs over the growing map, a later
        /// contact whose ID was just appended matches that new item and replaces its AppCard.
        /// </summary>
        public void LinkMap(ref WSyncMap rMap)
        {
            foreach (var rCard in m_rList)
            {
                bool bFound = false;

                for (int i = 0; i < rMap.Count; i++)
                {                    
                    if (rCard.CheckMatch(rMap[i]))
                    {
                        rMap[i].AppCard = rCard;
                        bFound = true;
                        break;
                    }
                }

                if (!bFound)
                {
                    rCard.m_cas = Card_ACTION_STATUS.CAS_NEW;
                    WSyncMapItem item = new WSyncMapItem();
                    item.AppCard = rCard;
                    item.AppWMC.strID = rCard.strAppID;
                    item.AppWMC.dtLastModifyTime = rCard.dtAppUpdateTime;
                    rMap.Add(ref item);
                }
            }
        }
    };

    /// <summary>
    /// WSyncMapItemBase class.
    /// </summary>
    public class WSyncMapItemBase
    {
        /// <summary>
        /// The saved part of a map item: one record per side. LoadFromFile and WriteToFile convert
        /// to and from WSyncMapItem through FromBase and ToBase.
        /// </summary>
        public WSyncMapContact AppWMC;
        public WSyncMapContact WorldcardWMC;
    };

    /// <summary>
    /// WSUpdateResult class.
    /// </summary>
    public class WSUpdateResult
    {
        /// <summary>
        /// nCount is the planned number set by CalculateAMD; nSuccess and nFail are tallied by
        /// WriteProc during writing.
        /// </summary>
        public UInt64 nCount;
        public UInt64 nSuccess;
        public UInt64 nFail;
    };

    /// <summary>
    /// WSyncMap class.
    /// </summary>
    public class WSyncMap
    {
        private List<WSyncMapItem> m_rList;

        /// <summary>
        /// One result per action and side, read by IsNeedAction and shown by the window's counters.
        /// </summary>
        public WSUpdateResult xlAddAp;
        public WSUpdateResult xlDelAp;
        public WSUpdateResult xlModAp;

        public WSUpdateResult xlAddWC;
        public WSUpdateResult xlDelWC;
        public WSUpdateResult xlModWC;

        public string textout
        {
            get { return "dddss"; }
        }

        public WSyncMap()
        {
            m_rList = new List<WSyncMapItem>();
            xlAddAp = new WSUpdateResult();
            xlDelAp = new WSUpdateResult();
            xlModAp = new WSUpdateResult();
            xlAddWC = new WSUpdateResult();
            xlDelWC = new WSUpdateResult();
            xlModWC = new WSUpdateResult();
            
        }

        public void Add(ref WSyncMapItem aItem)
        {
            m_rList.Add(aItem);
        }

        /// <summary>
        /// True when any of the six planned counts is non-zero; all zero means there is nothing to
        /// write.
        /// </summary>
        public bool IsNeedAction()
        {
            if ((xlAddAp.nCount + xlAddWC.nCount + xlDelWC.nCount + xlDelAp.nCount + xlModWC.nCount + xlModAp.nCount) == 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Replaces the list with the items in the XML file and marks each one as linked, since it
        /// was saved as a live pair. Any exception, such as a missing file, returns false. The list
        /// was already cleared, so a failed load does not keep the previous items.
        /// </summary>
        public bool LoadFromFile(string strFileName)
        {      
            try
            {
                m_rList.Clear();
                XmlSerializer xz = new XmlSerializer(typeof(List<WSyncMapItemBase>));
                using StreamReader rdr = new StreamReader(strFileName);
                List<WSyncMapItemBase> readObj = (List<WSyncMapItemBase>)xz.Deserialize(rdr);
                rdr.Close();

                foreach (var aItem in readObj)
                {
                    WSyncMapItem mapItem = new WSyncMapItem();
                    mapItem.FromBase(aItem);
                    // Loaded pairs count as linked until WriteProc decides otherwise, so items
                    // that WriteProc never reaches are saved again.
                    mapItem.bSyncLinkExist = true;
                    m_rList.Add(mapItem);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
            
        }

        /// <summary>
        /// Writes only items whose bSyncLinkExist is true and overwrites the file. Example: of
        /// three loaded items where one delete succeeded, two are written. Any exception returns
        /// false.
        /// </summary>
        public bool WriteToFile(string strFileName)
        {
            try
            {
                List<WSyncMapItemBase> wmiList = new List<WSyncMapItemBase>();
                foreach (var rMapItem in m_rList)
                {
                    if (rMapItem.bSyncLinkExist == true)
                    {
                        WSyncMapItemBase wmib = new WSyncMapItemBase();
                        rMapItem.ToBase(ref wmib);
                        wmiList.Add(wmib);
                    }
                }

                XmlSerializer xz = new XmlSerializer(typeof(List<WSyncMapItemBase>));
                using StreamWriter wrt = new StreamWriter(strFileName);
                xz.Serialize(wrt, wmiList);
                wrt.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int Count
        {
            get { return m_rList.Count; }
        }

        /// <summary>
        /// An out-of-range index returns null instead of throwing; the loops here stay within
        /// Count.
        /// </summary>
        public WSyncMapItem this[int nIdx]
        {
            get
            {
                if ((nIdx >= m_rList.Count) || (nIdx < 0))
                    return null;
                else
                    return m_rList[nIdx];
            }
        }

        /// <summary>
        /// Adds one to the nCount of the matching result for each item; SA_NOCHANGE is not counted.
        /// The counts add to existing values, which start at zero in a new map.
        /// </summary>
        public void CalculateAMD()
        {
            foreach (var rMap in m_rList)
            {
                switch (rMap.m_SyncAction)
                {
                    case Sync_Action.SA_DELETE_AP:
                        xlDelAp.nCount++;
                        break;
                    case Sync_Action.SA_DELETE_WC:
                        xlDelWC.nCount++;
                        break;
                    case Sync_Action.SA_MODIFY_AP:
                        xlModAp.nCount++;
                        break;
                    case Sync_Action.SA_MODIFY_WC:
                        xlModWC.nCount++;
                        break;
                    case Sync_Action.SA_ADD_AP:
                        xlAddAp.nCount++;
                        break;
                    case Sync_Action.SA_ADD_WC:
                        xlAddWC.nCount++;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets each item's m_SyncAction from its app-side status (CardActionStatusApp) and
        /// database-side status (CardActionStatusWC). A deletion on one side deletes the other
        /// side's card when that card is unchanged or modified. A change on one side updates the
        /// other side. A new card is added to the other side only when that side has no card. Most
        /// unlisted combinations give SA_NOCHANGE, but an unlisted app status, or an unlisted
        /// database status under CAS_NEW, leaves m_SyncAction unchanged.
        /// </summary>
        public void MapCards()
        {
            foreach (var rCard in m_rList)
            {
                switch (rCard.CardActionStatusApp)
                {
                    case Card_ACTION_STATUS.CAS_DELETED:
                        {
                            switch (rCard.CardActionStatusWC)
                            {
                                case Card_ACTION_STATUS.CAS_DELETED:
                                    rCard.m_SyncAction = Sync_Action.SA_NOCHANGE;
                                    break;
                                case Card_ACTION_STATUS.CAS_MODIFY:
                                    rCard.m_SyncAction = Sync_Action.SA_DELETE_WC;
                                    break;
                                case Card_ACTION_STATUS.CAS_NOCHANGE:
                                    rCard.m_SyncAction = Sync_Action.SA_DELETE_WC;
                                    break;
                                case Card_ACTION_STATUS.CAS_NOCARD://do nothing
                                default:
                                    rCard.m_SyncAction = Sync_Action.SA_NOCHANGE;
                                    break;                                    

                            }
                        }
                        break;
                    case Card_ACTION_STATUS.CAS_MODIFY:
                        switch (rCard.CardActionStatusWC)
                        {
                            case Card_ACTION_STATUS.CAS_DELETED:
                                rCard.m_SyncAction = Sync_Action.SA_DELETE_AP;
                                break;
                            case Card_ACTION_STATUS.CAS_MODIFY:
                                // Both sides changed: SA_MODIFY_AP when the WorldcardWMC time is
                                // strictly later, otherwise SA_MODIFY_WC, so a tie goes to
                                // SA_MODIFY_WC.
                                if (rCard.WorldcardWMC.dtLastModifyTime > rCard.AppWMC.dtLastModifyTime)                                
                                    rCard.m_SyncAction = Sync_Action.SA_MODIFY_AP;                               
                                else
                                    rCard.m_SyncAction = Sync_Action.SA_MODIFY_WC;
                                break;
                            case Card_ACTION_STATUS.CAS_NOCHANGE:
                                rCard.m_SyncAction = Sync_Action.SA_MODIFY_WC;
                                break;
                            case Card_ACTION_STATUS.CAS_NOCARD://do nothing
                            default:
                                rCard.m_SyncAction = Sync_Action.SA_NOCHANGE;
                                break;    


                        }
                        break;
                    // A new app card is added on the database side only when the database has no
                    // card for the item.
                    case Card_ACTION_STATUS.CAS_NEW:
                        switch (rCard.CardActionStatusWC)
                        {
                            case Card_ACTION_STATUS.CAS_NOCHANGE:
                            case Card_ACTION_STATUS.CAS_NEW:
                            case Card_ACTION_STATUS.CAS_MODIFY:
                            case Card_ACTION_STATUS.CAS_DELETED:
                                rCard.m_SyncAction = Sync_Action.SA_NOCHANGE;
                                break;
                            case Card_ACTION_STATUS.CAS_NOCARD:              
                                rCard.m_SyncAction = Sync_Action.SA_ADD_WC;
                                break;    
                        }
                        break;
                    // Only a new database card with no app card is added to the app side.
                    case Card_ACTION_STATUS.CAS_NOCARD:
                        switch (rCard.CardActionStatusWC)
                        {
                            case Card_ACTION_STATUS.CAS_NEW:
                                rCard.m_SyncAction = Sync_Action.SA_ADD_AP;
                                break;
                            case Card_ACTION_STATUS.CAS_NOCARD:
                            default:
                                rCard.m_SyncAction = Sync_Action.SA_NOCHANGE;
                                break;
                        }
                        break;
                    case Card_ACTION_STATUS.CAS_NOCHANGE:
                        switch (rCard.CardActionStatusWC)
                        {
                            case Card_ACTION_STATUS.CAS_DELETED:
                                rCard.m_SyncAction = Sync_Action.SA_DELETE_AP;
                                break;
                            case Card_ACTION_STATUS.CAS_MODIFY:
                                rCard.m_SyncAction = Sync_Action.SA_MODIFY_AP;
                                break;
                            case Card_ACTION_STATUS.CAS_NOCHANGE:
                                rCard.m_SyncAction = Sync_Action.SA_NOCHANGE;
                                break;
                            case Card_ACTION_STATUS.CAS_NOCARD:
                            default:
                                rCard.m_SyncAction = Sync_Action.SA_NOCHANGE;
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        
    };

    /// <summary>
    /// One side's record, made of its ID and last modification time; CheckMatch and MapCards
    /// compare these times.
    /// </summary>
    public class WSyncMapContact
    {
        public string strID;
        public DateTime dtLastModifyTime;
    };
}
