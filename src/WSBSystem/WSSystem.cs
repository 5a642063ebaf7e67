using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WCSQLDB;
using WSBGlobal;
using WSBKernel;

namespace WSBSystem
{
    /// <summary>
    /// The manager's system object: the data folder with its database, settings and folders,
    /// the current project, the card collection and the events.
    /// </summary>
    public class WSSystem
    {
        /// <summary>
        /// The one system object: GetSystem returns null until Open is called, and a later Open
        /// replaces it.
        /// </summary>
        static WSSystem s_System;

        readonly DBLayer m_DB;
        readonly WSProject m_Project;
        readonly WSProduct m_Product;
        readonly AppSettingGroup m_SyncSetting;
        readonly WSGlobalObj m_GlobalObj = new WSGlobalObj();
        readonly WSKernelSet m_KernelSet = new WSKernelSet();
        readonly WSDisplayCard m_DisplayCard = new WSDisplayCard();
        readonly WSEvent m_Event;
        long m_LastRecogID;

        public string DataFolder { get; private set; }

        WSSystem(string strDataFolder)
        {
            DataFolder = strDataFolder;
            // The folder must exist before the database file and setting files inside it are
            // opened.
            Directory.CreateDirectory(DataFolder);
            m_DB = new DBLayer(Path.Combine(DataFolder, "Cards.db"));
            m_Project = new WSProject(DataFolder);
            m_Product = new WSProduct(DataFolder);
            m_SyncSetting = new AppSettingGroup(DataFolder);
            // Captures the context of the thread calling Open; a thread without one gives null.
            m_Event = new WSEvent(SynchronizationContext.Current);
        }

        /// <summary>
        /// Opens the system on a data folder, by default under the user's local application data.
        /// Events are raised on the synchronization context of the calling thread.
        /// </summary>
        public static WSSystem Open(string strDataFolder)
        {
            s_System = new WSSystem(strDataFolder ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WSBSync"));
            return s_System;
        }

        public static WSSystem GetSystem()
        {
            return s_System;
        }

        public DBLayer GetDB()
        {
            return m_DB;
        }

        public WSProject GetCurrProject()
        {
            return m_Project;
        }

        public AppSettingGroup GetSyncSetting()
        {
            return m_SyncSetting;
        }

        public WSProduct GetProduct()
        {
            return m_Product;
        }

        public WSGlobalObj GetGlobalObj()
        {
            return m_GlobalObj;
        }

        public WSKernelSet GetKernelSet()
        {
            return m_KernelSet;
        }

        public WSEvent GetEvent()
        {
            return m_Event;
        }

        public WSDisplayCard GetDisplayCard()
        {
            return m_DisplayCard;
        }

        public MessageBoxResult ShowMessageBox(string strText, MessageBoxButton nButton, Window wndOwner = null, MessageBoxImage nImage = MessageBoxImage.None)
        {
            if (wndOwner != null)
                return MessageBox.Show(wndOwner, strText, m_Product.FullProductName, nButton, nImage);
            return MessageBox.Show(strText, m_Product.FullProductName, nButton, nImage);
        }

        public bool AddCard(ref WSCard rCard)
        {
            return AddCard(ref rCard, true, true);
        }

        /// <summary>
        /// Adds a card to the current project, with a new ID or its own, announcing it or not.
        /// </summary>
        public bool AddCard(ref WSCard rCard, bool bNewID, bool bNotify)
        {
            // The ID is created before the insert so the stored card carries it.
            if (bNewID)
                rCard.CreateID(true);
            if (!m_DB.AddCard(m_Project.DBID, rCard).Success)
                return false;
            // Announced only after the database accepted the card.
            if (bNotify)
                m_Event.NotifyCardInserted(this, rCard);
            return true;
        }

        /// <summary>
        /// Recognizes a card image into the database on a worker thread. The recognition's ID is set
        /// into the parameter before it starts; OnCardInserted then brings it with the stored card,
        /// or with none where the image could not be read.
        /// </summary>
        public ulong AutoRecogCardtoDB(XRecogParam param)
        {
            // Interlocked keeps concurrent calls from sharing an ID; the first call gets 1.
            ulong nRecogID = (ulong)Interlocked.Increment(ref m_LastRecogID);
            // Set before the worker starts, so the recognizer and the caller see the same ID.
            param.RecogID = nRecogID;
            Task.Run(() =>
            {
                List<WSCard> cards = new List<WSCard>();
                try
                {
                    WSCard aCard = WSBRecognizer.Recognizer.Recognize(param);
                    // No insert notice here; the single event below carries the card instead.
                    if (AddCard(ref aCard, false, false))
                        cards.Add(aCard);
                }
                catch (Exception)
                {
                }
                // Raised even after a failure, with an empty list, so whoever waits on this ID
                // always gets an answer.
                m_Event.Raise(this, new CardEventArgs(nRecogID, cards));
            });
            return nRecogID;
        }
    }

    /// <summary>
    /// The current project: its database ID, its recognition language and its setting files.
    /// A setting file holds sections of keys and values, written at once.
    /// </summary>
    public class WSProject
    {
        const string PROJECT_SETTING = "Project.setting";
        readonly string m_Folder;

        public Guid DBID { get; private set; }

        internal WSProject(string strFolder)
        {
            m_Folder = strFolder;
            string strID;
            // A missing or unparsable ID gets a new GUID, saved so later opens reuse it.
            GetSettingValue(PROJECT_SETTING, "Project", "DBID", out strID);
            Guid guID;
            if (!Guid.TryParse(strID, out guID))
            {
                guID = Guid.NewGuid();
                SetSettingValue(PROJECT_SETTING, "Project", "DBID", guID.ToString());
            }
            DBID = guID;
        }

        public WRECOG_CharSet LangFront
        {
            get
            {
                string strLang;
                WRECOG_CharSet nLang;
                GetSettingValue(PROJECT_SETTING, "Project", "LangFront", out strLang);
                // Without a valid stored language the first kernel language is used.
                return Enum.TryParse(strLang, out nLang) ? nLang : WSSystem.GetSystem().GetKernelSet()[0].uID;
            }
            set { SetSettingValue(PROJECT_SETTING, "Project", "LangFront", value.ToString()); }
        }

        /// <summary>
        /// The file is read again on every call; a missing file is an empty set of sections.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> Load(string strFile)
        {
            string strPath = Path.Combine(m_Folder, strFile);
            if (!File.Exists(strPath))
                return new Dictionary<string, Dictionary<string, string>>();
            return JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(strPath));
        }

        public void GetSettingValue(string strFile, string strSection, string strKey, out string strValue)
        {
            Dictionary<string, string> section;
            // Null when the file, the section or the key is missing.
            strValue = null;
            if (Load(strFile).TryGetValue(strSection, out section))
                section.TryGetValue(strKey, out strValue);
        }

        public void SetSettingValue(string strFile, string strSection, string strKey, string strValue)
        {
            Dictionary<string, Dictionary<string, string>> all = Load(strFile);
            Dictionary<string, string> section;
            if (!all.TryGetValue(strSection, out section))
                all[strSection] = section = new Dictionary<string, string>();
            section[strKey] = strValue;
            // The whole file is rewritten; other sections and keys survive because they were
            // loaded first.
            File.WriteAllText(Path.Combine(m_Folder, strFile), JsonSerializer.Serialize(all));
        }
    }

    /// <summary>
    /// The product: its name, its contact labels and its folders.
    /// </summary>
    public class WSProduct
    {
        /// <summary>
        /// Labels in enum order; GetAllProductByIdx takes 0 up to GetAllContactLabel() minus one.
        /// </summary>
        static readonly WCLabelID[] s_Labels = (WCLabelID[])Enum.GetValues(typeof(WCLabelID));
        readonly string m_Folder;

        internal WSProduct(string strFolder)
        {
            m_Folder = strFolder;
        }

        public string FullProductName
        {
            get { return "WSBSync"; }
        }

        public int GetAllContactLabel()
        {
            return s_Labels.Length;
        }

        public WCLabelID GetAllProductByIdx(int nIdx)
        {
            return s_Labels[nIdx];
        }

        /// <summary>
        /// A folder of the product under the data folder, made where missing, with a trailing separator.
        /// </summary>
        public string GetPath(ProductFolderID nID)
        {
            string strPath = Path.Combine(m_Folder, nID.ToString());
            Directory.CreateDirectory(strPath);
            // The trailing separator lets callers append a file name directly.
            return strPath + Path.DirectorySeparatorChar;
        }
    }

    public class WSGlobalObj
    {
        public CardCollection CardCollection { get; } = new CardCollection();
    }

    /// <summary>
    /// The main window's card list: the cards of the current label. Without that window nothing is selected.
    /// </summary>
    public class CardCollection
    {
        List<WSCard> m_Cards = new List<WSCard>();

        public void Refresh()
        {
            WSSystem sys = WSSystem.GetSystem();
            sys.GetDB().InitialQueryCondiction();
            sys.GetDB().SetQueryLabelID(GetCurrentLabel());
            // The query is reset, limited to the label, then completed; this order matters because
            // each step builds on the previous.
            sys.GetDB().GetCard(sys.GetCurrProject().DBID, sys.GetDB().CompleteQueryCondiction(), out m_Cards);
        }

        public WCLabelID GetCurrentLabel()
        {
            // Always the work label, so Refresh and the add category follow it.
            return WCLabelID.CI_WC_SYS_WORK;
        }

        public string GetCurrentAddCategoryID()
        {
            return WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot(GetCurrentLabel()));
        }

        public int GetCount()
        {
            return m_Cards.Count;
        }

        public List<WSCard> GetSelectCards()
        {
            // Always empty, as no window selects anything.
            return new List<WSCard>();
        }

        public void GetCollectionCards(ref List<WSCard> rCards)
        {
            // A copy, so changes the caller makes to the list do not alter the collection.
            rCards = new List<WSCard>(m_Cards);
        }
    }

    /// <summary>
    /// The kernel's recognition languages.
    /// </summary>
    public class WSKernelSet
    {
        /// <summary>
        /// One entry per enum value in enum order; index 0 is the fallback language of
        /// WSProject.LangFront.
        /// </summary>
        static readonly WSCharSet[] s_CharSets = Array.ConvertAll((WRECOG_CharSet[])Enum.GetValues(typeof(WRECOG_CharSet)), n => new WSCharSet(n));

        public int LangCount
        {
            get { return s_CharSets.Length; }
        }

        public WSCharSet this[int nIdx]
        {
            get { return s_CharSets[nIdx]; }
        }
    }

    /// <summary>
    /// Display names of the card's groups, categories, fields and address lines.
    /// </summary>
    public class WSDisplayCard
    {
        public string GroupName(SHARE_GROUP nGroup)
        {
            return nGroup.ToString();
        }

        public string CateName(WCFieldCateID nCate)
        {
            return WSField.GroupOf(nCate);
        }

        public string FieldName(WCFieldID nID)
        {
            return nID.ToString();
        }

        public string AddrName(AddrID nID)
        {
            return nID.ToString();
        }
    }
}
