/*
 * A WPF control that exports business cards to a .wcxf file through PPWcxfClass. OnInit proposes a
 * free output path and stores the data range. OnStart freezes the options and calls
 * PreViewFileList. For a label range, PreViewFileList starts a database query whose callback,
 * GetQueryBack, collects cards into m_GetCard and posts OnQueryFinish to the dispatcher. For the
 * in-view or selected range it exports at once. ExportCardWCXF converts each WSCard with
 * WSCardTOWCXFCard and writes it, and OnFinish reports the end of each export path. The
 * open-folder choice is read from and saved to project settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using WSBKernel;
using WSBSystem;
using System.Windows.Controls;
using Sollano.W7S.PPWcxfNetLib;
using WSBGlobal;
using WCSQLDB;

namespace WSBSync
{
    public partial class DECOMWCXFExport : UserControl, DECom
    {
        /// <summary>
        /// Raised through the Dispatcher with a boxed SQLCommandState as the sender. The
        /// constructor attaches DECOMWCXFExport_OnQueryFinish and the Unloaded handler detaches it.
        /// </summary>
        public event EventHandler OnQueryFinish;
        /// <summary>
        /// Set by OnInit and read by PreViewFileList, so OnInit must run before OnStart or the
        /// switch on ItemID dereferences null.
        /// </summary>
        private XDataRangeItem m_CurDR = null;
        public event EventHandler OnFinish = null;
        /// <summary>
        /// Cards to write. The label path fills it one callback at a time; the in-view path fills
        /// it by ref; the selected path replaces the list object entirely.
        /// </summary>
        List<WSCard> m_GetCard = new List<WSCard>();
        /// <summary>
        /// Identifies the running label query. GetCard fills it by ref, callbacks with any other ID
        /// are ignored, and Guid.Empty means no query is pending, which Cancel relies on.
        /// </summary>
        Guid m_guQueryID;
        /// <summary>
        /// A snapshot of the checkbox taken in OnStart, so OpenFileFolder uses the value that was
        /// in force when the export began.
        /// </summary>
        bool IsOpenFolder;
        string m_OutputFile;
        private string DefaultPath { get; set; }
        private string DefaultFileName { get; set; }
        /// <summary>
        /// The setup below runs only when a system object exists; otherwise the paths stay null and
        /// the checkbox keeps its XAML state.
        /// </summary>
        public DECOMWCXFExport()
        {
            InitializeComponent();
            if (GetSystem() != null)
            {
                DefaultPath = GetSystem().GetProduct().GetPath(ProductFolderID.VCExportPicturePath);
                this.DefaultFileName = "NoName";

                string str = null;
                if (GetSystem() != null)
                {
                    GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "ExportWCXF", "IsOpenFolderAfterExport", out str);
                }
                try
                {
                    // The Unloaded handler stores the value as bool.ToString(), which bool.Parse
                    // reads back. A missing or unparsable value throws (null gives
                    // ArgumentNullException), and the catch then leaves the box unchecked.
                    chkOpenFolder.IsChecked = bool.Parse(str);
                }
                catch (Exception)
                {
                    chkOpenFolder.IsChecked = false;
                }

                // Paired with the removal in UserControl_Unloaded_1; removing a new delegate for
                // the same target and method detaches this one.
                this.OnQueryFinish += new EventHandler(DECOMWCXFExport_OnQueryFinish);
            }
        }

        /// <summary>
        /// Entry point for the export. The path label and checkbox are read once, then disabled, so
        /// user edits during an asynchronous label query cannot change the target file or the
        /// open-folder choice.
        /// </summary>
        public void OnStart()
        {
            m_OutputFile = laPath.Content.ToString();
            IsOpenFolder = chkOpenFolder.IsChecked.Value;
            chkOpenFolder.IsEnabled = false;
            btnBrowser.IsEnabled = false;
            PreViewFileList();
        }

        /// <summary>
        /// Passing "/select, path" to explorer.exe opens the containing folder with the file
        /// highlighted. Nothing happens unless the OnStart snapshot was true.
        /// </summary>
        private void OpenFileFolder(String strFile)
        {
            if (IsOpenFolder)
            {
                string Param = "/select, " + strFile;
                System.Diagnostics.Process.Start("explorer.exe", Param);
            }
        }

        /// <summary>
        /// Fills a fresh PPWcxfRecord from one WSCard. Every name group becomes its own name
        /// record. Company, position and department are added only when non-empty. Phone, e-mail,
        /// URL, IM and date each get exactly one container, added even when the card has no such
        /// values. Values whose category has no case below are dropped.
        /// </summary>
        private void WSCardTOWCXFCard(WSCard aCard, ref PPWcxfRecord wcxfCard)
        {
            for (int i = 0; i < aCard.Name.Count; i++)
            {
                WSNameGroup aInfo = aCard.Name[i];
                PPWcxf_Field_Name wName = new PPWcxf_Field_Name();
                wName.m_Name_First = aInfo.FirstName;
                wName.m_Name_Last = aInfo.LastName;
                wName.m_Name_Full = aInfo.Name;
                wName.m_Name_Middle = aInfo.MiddleName;
                wName.m_Name_PhoneticFirst = aInfo.FirstNamePhonetic;
                wName.m_Name_PhoneticFull = aInfo.NamePhonetic;
                wName.m_Name_PhoneticLast = aInfo.LastNamePhonetic;
                wName.m_Name_PhoneticMiddle = "";
                wName.m_Name_Prefix = aInfo.Prefix;
                wName.m_Name_Suffix = aInfo.Suffix;

                wcxfCard.m_Name.Add(wName);
            }

            for (int i = 0; i < aCard.Organization.Count; i++)
            {
                WSOrgianGroup aInfo = aCard.Organization[i];
                if (!string.IsNullOrEmpty(aInfo.Company))
                {
                    PPWcxf_Field_Company wCompany = new PPWcxf_Field_Company();
                    wCompany.m_Company_Name = aInfo.Company;
                    wCompany.m_Company_Phonetic = aInfo.CompanyPhonetic;
                    wcxfCard.m_Company.Add(wCompany);
                }

                if (!string.IsNullOrEmpty(aInfo.Position))
                {
                    wcxfCard.m_PositionList.Add(aInfo.Position);
                }

                if (!string.IsNullOrEmpty(aInfo.Department))
                {
                    wcxfCard.m_DepartmentList.Add(aInfo.Department);
                }
            }

            // All phone numbers are collected into this single container, which is added once
            // after the loop.
            PPWcxf_Field_Phone Phone = new PPWcxf_Field_Phone();
            for (int i = 0; i < aCard.Phone.Count; i++)
            {
                switch (aCard.Phone[i].CateID)
                {
                    case WCFieldCateID.PHOH:
                        Phone.m_Phone_Home.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.PHOW:
                        Phone.m_Phone_Work.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.PHOO:
                        Phone.m_Phone_Other.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.PHPE:
                        Phone.m_Phone_Pager.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.IPHN:
                        Phone.m_Phone_iPhone.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.GVO:
                        Phone.m_Phone_GoogleVoice.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.FXH:
                        Phone.m_Phone_HomeFax.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.FXW:
                        Phone.m_Phone_WorkFax.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.PHMA:
                        Phone.m_Phone_Main.Add(aCard.Phone[i].ToString());
                        break;
                    case WCFieldCateID.PHMO:
                        Phone.m_Phone_Mobile.Add(aCard.Phone[i].ToString());
                        break;
                    // These three categories have no matching list in the record, so their numbers
                    // are not exported.
                    case WCFieldCateID.RADIO:
                        break;
                    case WCFieldCateID.PHAS:
                        break;
                    case WCFieldCateID.TYY:
                        break;
                }
            }

            wcxfCard.m_Phone.Add(Phone);

            PPWcxf_Field_Email Email = new PPWcxf_Field_Email();
            for (int i = 0; i < aCard.EMail.Count; i++)
            {
                switch (aCard.EMail[i].CateID)
                {
                    case WCFieldCateID.EMAILH:
                        Email.m_Home.Add(aCard.EMail[i].ToString());
                        break;
                    case WCFieldCateID.EMAILW:
                        Email.m_Work.Add(aCard.EMail[i].ToString());
                        break;
                    case WCFieldCateID.EMAILO:
                        Email.m_Other.Add(aCard.EMail[i].ToString());
                        break;
                }
            }

            wcxfCard.m_Email.Add(Email);

            PPWcxf_Field_URL URL = new PPWcxf_Field_URL();

            for (int i = 0; i < aCard.Web.Count; i++)
            {
                switch (aCard.Web[i].CateID)
                {
                    case WCFieldCateID.WEBH:
                        URL.m_Home.Add(aCard.Web[i].ToString());
                        break;
                    case WCFieldCateID.WEBW:
                        URL.m_Work.Add(aCard.Web[i].ToString());
                        break;
                    case WCFieldCateID.WEBO:
                        URL.m_Other.Add(aCard.Web[i].ToString());
                        break;
                    case WCFieldCateID.BLG:
                        URL.m_Blog.Add(aCard.Web[i].ToString());
                        break;
                    case WCFieldCateID.PFL:
                        URL.m_Profile.Add(aCard.Web[i].ToString());
                        break;
                    case WCFieldCateID.U_HPG:
                        URL.m_HomePage.Add(aCard.Web[i].ToString());
                        break;
                }
            }

            wcxfCard.m_URL.Add(URL);

            // Every recognised IM account goes into one IML3 group, stored as the work entry of
            // the card's single IM container.
            PPWcxf_Field_IML3 IML3 = new PPWcxf_Field_IML3();
            for (int i = 0; i < aCard.Ims.Count; i++)
            {
                switch (aCard.Ims[i].CateID)
                {
                    case WCFieldCateID.AIM:
                        IML3.m_AIM.Add(aCard.Ims[i].ToString());
                        break;
                    case WCFieldCateID.QQ:
                        IML3.m_QQ.Add(aCard.Ims[i].ToString());
                        break;
                    case WCFieldCateID.ICQ:
                        IML3.m_ICQ.Add(aCard.Ims[i].ToString());
                        break;
                    case WCFieldCateID.GMS:
                        IML3.m_GoogleTalk.Add(aCard.Ims[i].ToString());
                        break;
                    case WCFieldCateID.YMS:
                        IML3.m_YahooMessenger.Add(aCard.Ims[i].ToString());
                        break;
                    case WCFieldCateID.JID:
                        IML3.m_Jabber.Add(aCard.Ims[i].ToString());
                        break;
                    case WCFieldCateID.MSN:
                        IML3.m_MSN.Add(aCard.Ims[i].ToString());
                        break;
                }
            }

            PPWcxf_Field_IM IM = new PPWcxf_Field_IM();
            IM.m_Work.Add(IML3);
            wcxfCard.m_IM.Add(IM);

            // Skype IDs are kept out of the IM group and written to their own list. An SKP entry
            // hits no case in the switch above, so it is exported only here.
            for (int i = 0; i < aCard.Ims.Count; i++)
            {
                if (aCard.Ims[i].CateID == WCFieldCateID.SKP)
                    wcxfCard.m_SkypeList.Add(aCard.Ims[i].ToString());
            }

            for (int i = 0; i < aCard.Address.Count; i++)
            {
                // Only addresses that carry a WXAddressObject payload are exported. Each one gets
                // its own PPWcxf_Field_Address container rather than sharing one.
                if (aCard.Address[i].GetBinInfo() != null)
                {
                    PPWcxf_Field_AddressL3 wAdd = new PPWcxf_Field_AddressL3();
                    wAdd.m_City = ((WXAddressObject)aCard.Address[i].GetBinInfo()).city;
                    wAdd.m_Street = ((WXAddressObject)aCard.Address[i].GetBinInfo()).Street;
                    wAdd.m_State = ((WXAddressObject)aCard.Address[i].GetBinInfo()).state;
                    wAdd.m_ZIP = ((WXAddressObject)aCard.Address[i].GetBinInfo()).zip;
                    wAdd.m_Country = ((WXAddressObject)aCard.Address[i].GetBinInfo()).country;
                    wAdd.m_CountryCode = ((WXAddressObject)aCard.Address[i].GetBinInfo()).strCountryCode;
                    // Maps the address layout to the library's numeric format code, e.g.
                    // ADDR_FMT.Chinese becomes 4. Any other layout leaves m_Format at the value
                    // the constructor gave it.
                    switch (((WXAddressObject)aCard.Address[i].GetBinInfo()).Fmt)
                    {
                        case ADDR_FMT.North_America:
                            wAdd.m_Format = 3;
                            break;
                        case ADDR_FMT.Chinese:
                            wAdd.m_Format = 4;
                            break;
                        case ADDR_FMT.Japanese:
                            wAdd.m_Format = 5;
                            break;
                        case ADDR_FMT.European:
                            wAdd.m_Format = 1;
                            break;
                        case ADDR_FMT.Thai:
                            wAdd.m_Format = 2;
                            break;
                    }

                    // If the category is none of home, work or other, the container is still added
                    // but holds no address.
                    PPWcxf_Field_Address mAdd = new PPWcxf_Field_Address();
                    switch (aCard.Address[i].GetCateID())
                    {
                        case WCFieldCateID.ADRH:
                            mAdd.m_Home.Add(wAdd);
                            break;
                        case WCFieldCateID.ADRW:
                            mAdd.m_Work.Add(wAdd);
                            break;
                        case WCFieldCateID.ADRO:
                            mAdd.m_Other.Add(wAdd);
                            break;
                    }
                    wcxfCard.m_Address.Add(mAdd);
                }
            }

            // Only "other" and anniversary dates go into the date container; birthdays are handled
            // by the next loop.
            PPWcxf_Field_Date Date = new PPWcxf_Field_Date();
            for (int i = 0; i < aCard.Date.Count; i++)
            {
                PPWcxf_Field_DateType wDate = new PPWcxf_Field_DateType();
                DateTimeToPPDate(aCard.Date[i].ToDateTimeValue(), ref wDate);
                switch (aCard.Date[i].GetCateID())
                {
                    case WCFieldCateID.DTO:
                        Date.m_Other.Add(wDate);
                        break;
                    case WCFieldCateID.DANN:
                        Date.m_Anniversary.Add(wDate);
                        break;
                }
            }
            wcxfCard.m_Date.Add(Date);

            // Only the first birthday found is written, because the record has a single birthday
            // field; the break skips any later ones.
            for (int i = 0; i < aCard.Date.Count; i++)
            {
                if (aCard.Date[i].GetCateID() == WCFieldCateID.DBIRTH)
                {
                    // m_Birthday is passed by ref so DateTimeToPPDate can create it if it is null.
                    DateTimeToPPDate(aCard.Date[i].ToDateTimeValue(), ref wcxfCard.m_Birthday);
                    break;
                }
            }

            // Special categories that are roots of the category tree are skipped; every other
            // category is exported by its display name.
            for (int i = 0; i < aCard.Category.Count; i++)
            {
                string strSpecID = aCard.Category[i].ID;
                if (WCSpecCategory.IsSpecCate(strSpecID))
                {
                    UInt64 uSpecID = WCSpecCategory.ToSpecCate(strSpecID);
                    if (WCSpecCategory.IsRoot((WCSpecCate)uSpecID))
                        continue;
                }
                wcxfCard.m_GroupList.Add(aCard.Category[i].Name);

            }

            for (int i = 0; i < aCard.NickName.Count; i++)
            {
                wcxfCard.m_NickNameList.Add(aCard.NickName[i].ToString());
            }

            DateTimeToPPDate(aCard.CreateTime, ref wcxfCard.m_CreateTime);
            DateTimeToPPDate(aCard.LastModifytime, ref wcxfCard.m_ModifiedTime);
            wcxfCard.m_Note = aCard.Note.ToString();
            wcxfCard.m_RecogLang_Front = (int)aCard.FrontRecogCharSet;
            wcxfCard.m_RecogLang_Back = (int)aCard.BackRecogCharSet;
            wcxfCard.m_UniqueID = aCard.CardID;

            // buf is reset before each image so a failed load cannot reuse the previous picture's
            // bytes. nImageSize is read only after LoadImage succeeds, and a successful load
            // always sets it.
            byte[] buf = null;
            int nImageSize = 0;
            if (LoadImage(aCard.Front_Pic, ref buf, ref nImageSize))
            {
                wcxfCard.m_FrontImage = buf;
                wcxfCard.m_FrontImageSize = nImageSize;
            }

            buf = null;
            if (LoadImage(aCard.Back_Pic, ref buf, ref nImageSize))
            {
                wcxfCard.m_BackImage = buf;
                wcxfCard.m_BackImageSize = nImageSize;
            }

            buf = null;
            if (LoadImage(aCard.Logo, ref buf, ref nImageSize))
            {
                wcxfCard.m_Photo = buf;
                wcxfCard.m_PhotoSize = nImageSize;
            }
        }

        /// <summary>
        /// Reads a whole file into buf. It returns true only when the name is non-empty, the file
        /// opens and its length is above zero. An empty file returns false, and any exception while
        /// opening or reading also returns false. The using declaration disposes the reader on
        /// every exit.
        /// </summary>
        private bool LoadImage(string strFilename, ref byte[] buf, ref int nImageSize)
        {
            if (string.IsNullOrEmpty(strFilename))
                return false;
            try
            {
                using BinaryReader reader = new BinaryReader(File.Open(strFilename, FileMode.Open));
                FileInfo fileInfo = new FileInfo(strFilename);
                if (fileInfo.Length > 0)
                {
                    nImageSize = (int)fileInfo.Length;
                    buf = reader.ReadBytes((int)fileInfo.Length);
                    reader.Close();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Copies date and time fields down to whole seconds, so milliseconds are lost:
        /// 14:05:09.750 becomes hour 14, minute 5, second 9. A null target is created first, which
        /// is why the parameter is ref.
        /// </summary>
        private void DateTimeToPPDate(DateTime dt, ref PPWcxf_Field_DateType ppDate)
        {
            if (ppDate == null)
                ppDate = new PPWcxf_Field_DateType();
            ppDate.m_Year = dt.Year;
            ppDate.m_Month = dt.Month;
            ppDate.m_Day = dt.Day;
            ppDate.m_Hour = dt.Hour;
            ppDate.m_Minute = dt.Minute;
            ppDate.m_Second = dt.Second;
        }

        /// <summary>
        /// Writes m_GetCard to m_OutputFile and returns true only if every step finished without an
        /// exception. The in-view and selected paths pass true to drive the progress bar here. The
        /// label path passes false because the query callbacks have already advanced it.
        /// </summary>
        private bool ExportCardWCXF(bool bWithProgress = false)
        {
            PPWcxfClass wcxfSDK = new PPWcxfClass();
            IntPtr ptr = IntPtr.Zero;
            try
            {
                if (bWithProgress)
                {
                    progExport.Maximum = m_GetCard.Count;
                    progExport.Minimum = 0;
                    progExport.Value = 0;
                    progExport.Visibility = System.Windows.Visibility.Visible;
                }

                // The returned handle must be passed to every later write and closed with
                // CloseWCXFFile.
                ptr = wcxfSDK.OpenWCXFFile(m_OutputFile, 1u);

                // The card count goes into the root info before any card is written, so m_GetCard
                // must not change between here and the end of the loop.
                wcxfSDK.m_CardCount = m_GetCard.Count;
                wcxfSDK.m_FormatVersion = 104;
                wcxfSDK.m_Generator = GetSystem().GetProduct().FullProductName;
                wcxfSDK.WriteRootInfo(ptr);

                foreach (var item in m_GetCard)
                {
                    PPWcxfRecord wCard = new PPWcxfRecord();
                    WSCardTOWCXFCard(item, ref wCard);

                    wcxfSDK.WriteOneCard(ptr, ref wCard);
                    if (bWithProgress)
                    {
                        progExport.Value += 1;
                        progExport.UpdateLayout();
                    }
                }

                wcxfSDK.CloseWCXFFile(ptr);
                return true;
            }
            catch (System.Exception)
            {
                if (ptr != IntPtr.Zero)
                    wcxfSDK.CloseWCXFFile(ptr);
                return false;
            }
        }

        /// <summary>
        /// Runs on the UI thread once per matching query callback. STATUS_QUERY_INITIAL is treated
        /// as the end of the query: the collected cards are exported, then OnFinish is raised. A
        /// STATUS_NULL sender is reported as a failed export.
        /// </summary>
        public void DECOMWCXFExport_OnQueryFinish(object sender, EventArgs e)
        {
            SQLCommandState state = 0;

            try
            {
                // A sender that is not a boxed SQLCommandState makes the cast throw, and the event
                // is then ignored.
                state = (SQLCommandState)sender;
            }
            catch (Exception)
            {
                return;
            }

            if (state != SQLCommandState.STATUS_NULL)
            {
                // One step per callback, against the Maximum taken from the card count in
                // PreViewFileList.
                progExport.Value += 1;
                switch (state)
                {
                    case SQLCommandState.STATUS_QUERY_INITIAL:
                        // Cleared before exporting, so a Cancel during or after the write no
                        // longer tries to suspend a finished query.
                        m_guQueryID = Guid.Empty;
                        if (ExportCardWCXF())
                        {
                            System.Windows.MessageBox.Show(" Export Success");
                            if (chkOpenFolder.IsChecked == true)
                            {
                                OpenFileFolder(m_OutputFile);
                            }
                        }
                        else
                        {
                            GetSystem().ShowMessageBox("Export Fail", System.Windows.MessageBoxButton.OK);
                        }
                        if (OnFinish != null)
                            OnFinish(this, null);
                        break;
                    case SQLCommandState.STATUS_NULL:
                    case SQLCommandState.STATUS_QUERY_PROCESSING:
                        break;
                    // A suspended query is not exported. The ID is cleared and OnFinish is still
                    // raised so the host can close.
                    case SQLCommandState.STATUS_COMMAND_SUSPEND:
                        System.Windows.MessageBox.Show("COMMAND_SUSPEND");
                        m_guQueryID = Guid.Empty;
                        if (OnFinish != null)
                            OnFinish(this, null);
                        break;
                }
            }
            else
            {
                GetSystem().ShowMessageBox("Export Fail", System.Windows.MessageBoxButton.OK);
                if (OnFinish != null)
                    OnFinish(this, null);
            }
        }

        /// <summary>
        /// Callback given to GetCard for each card the label query returns. Each callback whose ID
        /// matches adds its card, whatever the state, then posts OnQueryFinish with the state as
        /// sender. States not listed post nothing. Posting through the Dispatcher keeps the
        /// handler's progress-bar and dialog work on the control's UI thread.
        /// </summary>
        private void GetQueryBack(Guid CommandID, ref WSCard aCard, SQLCommandState state)
        {
            if (m_guQueryID == CommandID)
            {
                m_GetCard.Add(aCard);
                switch (state)
                {
                    case SQLCommandState.STATUS_NULL:
                    case SQLCommandState.STATUS_QUERY_PROCESSING:
                    case SQLCommandState.STATUS_QUERY_INITIAL:
                    case SQLCommandState.STATUS_COMMAND_SUSPEND:
                        if (this.OnQueryFinish != null)
                            this.Dispatcher.BeginInvoke(this.OnQueryFinish, new object[] { state, null });
                        break;
                }
            }
        }

        /// <summary>
        /// Chooses the cards for the data range set by OnInit. The label range starts an
        /// asynchronous query and returns, and export happens later in the OnQueryFinish handler.
        /// The in-view and selected ranges export and raise OnFinish before returning. Any other
        /// range does nothing and raises no OnFinish.
        /// </summary>
        private void PreViewFileList()
        {
            m_GetCard.Clear();
            switch (m_CurDR.ItemID)
            {
                case UI_DataRange.UIDR_Label:
                    // The query condition is built in three steps: initialise, set the label, then
                    // complete it into a QueryCondiction.
                    GetSystem().GetDB().InitialQueryCondiction();
                    GetSystem().GetDB().SetQueryLabelID(m_CurDR.nLabelID);
                    QueryCondiction query = GetSystem().GetDB().CompleteQueryCondiction(null);

                    string strSpecCate = WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot(m_CurDR.nLabelID));
                    int nTotal = 0;
                    // The card count under the label's root category sets the progress bar's
                    // maximum before any callback arrives.
                    GetSystem().GetDB().GetCardNumber(GetSystem().GetCurrProject().DBID, (int)m_CurDR.nLabelID, strSpecCate, ref nTotal);
                    progExport.Maximum = nTotal;
                    progExport.Minimum = 0;
                    progExport.Value = 0;
                    progExport.Visibility = System.Windows.Visibility.Visible;

                    // Reset before GetCard writes the new query ID through the ref parameter,
                    // which GetQueryBack then compares against.
                    m_guQueryID = Guid.Empty;
                    WSSystem.GetSystem().GetDB().GetCard(WSSystem.GetSystem().GetCurrProject().DBID, query, ref m_guQueryID, GetQueryBack);
                    break;
                case UI_DataRange.UIDR_InView:
                    GetSystem().GetGlobalObj().CardCollection.GetCollectionCards(ref m_GetCard);
                    if (ExportCardWCXF(true))
                    {
                        System.Windows.MessageBox.Show(" Export Success");
                        if (chkOpenFolder.IsChecked == true)
                        {
                            OpenFileFolder(m_OutputFile);
                        }
                    }
                    else
                    {
                        GetSystem().ShowMessageBox("Export Fail", System.Windows.MessageBoxButton.OK);
                    }
                    if (OnFinish != null)
                        OnFinish(this, null);
                    break;
                case UI_DataRange.UIDR_Selected:
                    // This replaces the list object rather than filling it, so the earlier Clear
                    // has no effect on this path.
                    m_GetCard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                    if (ExportCardWCXF(true))
                    {
                        System.Windows.MessageBox.Show(" Export Success");
                        if (chkOpenFolder.IsChecked == true)
                        {
                            OpenFileFolder(m_OutputFile);
                        }
                    }
                    else
                    {
                        GetSystem().ShowMessageBox("Export Fail", System.Windows.MessageBoxButton.OK);
                    }
                    if (OnFinish != null)
                        OnFinish(this, null);
                    break;
                default:
                    break;
            }
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Never blocks closing, because e.Cancel is always set to false. If a label query is still
        /// pending, it is asked to suspend so its callbacks end.
        /// </summary>
        public void Cancel(CancelEventArgs e)
        {
            if (m_guQueryID == Guid.Empty)
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = false;
                GetSystem().GetDB().SuspendQuery(GetSystem().GetCurrProject().DBID, m_guQueryID);
            }
        }

        /// <summary>
        /// A default name is proposed only while the label is empty, so a path picked earlier
        /// survives another OnInit.
        /// </summary>
        public void OnInit(XDataRangeItem curDr)
        {
            if (laPath.Content == null)
            {
                laPath.Content = GetFullFileName(DefaultPath, ".wcxf");
            }

            m_CurDR = curDr;
        }

        /// <summary>
        /// Appends a counter until the name is unused. If NoName.wcxf and NoName(1).wcxf exist, it
        /// returns NoName(2).wcxf. strPath is joined as plain text, so it must end with a separator
        /// for the file to land inside that folder.
        /// </summary>
        private string GetFullFileName(string strPath, string strExt)
        {
            int i = 0;
            string strResult = null;
            while (true)
            {

                if (i == 0)
                    strResult = strPath + "NoName" + strExt;
                else
                    strResult = strPath + "NoName(" + i.ToString() + ")" + strExt;

                if (File.Exists(strResult))
                    i++;
                else
                    break;
            }
            return strResult;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PickFile();

        }
        /// <summary>
        /// Shows a save dialog for .wcxf files. On OK, the chosen folder becomes the next starting
        /// directory and the full name goes into laPath, which OnStart reads as the output file.
        /// Cancelling leaves both unchanged and returns false.
        /// </summary>
        private bool PickFile()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = DefaultFileName;
            dlg.DefaultExt = ".wcxf";
            dlg.Filter = "Sollano Bussiness Card Exchange files (.wcxf)|*.wcxf";
            dlg.OverwritePrompt = true;
            dlg.CreatePrompt = false;
            dlg.InitialDirectory = DefaultPath;
            if (dlg.ShowDialog().Value)
            {
                DefaultPath = System.IO.Path.GetDirectoryName(dlg.FileName);
                this.laPath.Content = dlg.FileName;
                this.laPath.UpdateLayout();
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Detaches the query-finish handler and saves the checkbox as "True" or "False", which the
        /// constructor parses on the next load.
        /// </summary>
        private void UserControl_Unloaded_1(object sender, System.Windows.RoutedEventArgs e)
        {
            this.OnQueryFinish -= new EventHandler(DECOMWCXFExport_OnQueryFinish);
            GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "ExportWCXF", "IsOpenFolderAfterExport", this.chkOpenFolder.IsChecked.Value.ToString());

        }
    }
}
