/*
 * Imports business cards from a .wcxf file the user chooses, as a control that implements the
 * DECom steps. The host calls OnInit first. It opens a file picker and raises OnInitReady once a
 * path is stored in laPath, or OnFinish if none was chosen. OnStart then opens that path, reads
 * records one at a time with GetOneCard, turns each into a new WSCard through WCXFCardToWSCard and
 * its helpers, and hands it to AddCard while the progress bar advances. Failed adds are counted
 * and reported at the end; an exception stops the loop, closes the file handle if one was opened
 * and shows its message.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WSBKernel;
using WSBSystem;

namespace WSBSync
{
    /// <summary>
    /// Interaction logic for DECOMWCXFImport.xaml
    /// </summary>
    public partial class DECOMWCXFImport : UserControl, DECom
    {
        /// <summary>
        /// Raised by OnInit when the picker was cancelled or gave no path, so the host can end this
        /// step without importing; sender is this control and args are null.
        /// </summary>
        public event EventHandler OnFinish = null;
        /// <summary>
        /// Raised by PickFile whenever a non-empty path has been stored in laPath, whether the
        /// picker was opened from OnInit or from the browse button.
        /// </summary>
        public event EventHandler OnInitReady = null;
        public DECOMWCXFImport()
        {
            InitializeComponent();
        }

        #region DECom Members

        /// <summary>
        /// Runs the import for the path held in laPath; if it is null, nothing is read and no
        /// message appears. The handle is opened once, records are converted and added in file
        /// order, and the handle is closed before the summary message.
        /// </summary>
        public void OnStart()
        {
            Sollano.W7S.PPWcxfNetLib.PPWcxfClass cClass = new Sollano.W7S.PPWcxfNetLib.PPWcxfClass();
            // Declared outside the try so the catch block can tell whether OpenWCXFFile returned a
            // handle; it stays zero if opening throws, and then no close is attempted.
            IntPtr nWC = IntPtr.Zero;
            try
            {            
                if (laPath.Content != null)
                {                 
                    // The returned handle is what GetOneCard reads from and what CloseWCXFFile
                    // must receive afterwards.
                    nWC = cClass.OpenWCXFFile(laPath.Content.ToString(), 0);
                    Sollano.W7S.PPWcxfNetLib.PPWcxfRecord wcxfRec = new Sollano.W7S.PPWcxfNetLib.PPWcxfRecord();
                    // The bar's maximum is the card count the library reports after opening, and
                    // the bar advances only on successful adds, so with 10 cards and 2 failures it
                    // stops at 8 of 10.
                    progImport.Maximum = cClass.m_CardCount;
                    progImport.Minimum = 0;
                    progImport.Value = 0;
                    progImport.Visibility = System.Windows.Visibility.Visible;
                    int nFailCount = 0;
                    // GetOneCard fills the same record instance through ref and returns a positive
                    // value while a card was read; zero or less ends the loop.
                    while (cClass.GetOneCard(nWC, ref wcxfRec) > 0)
                    {
                        // A fresh card is built for every record, tagged with the collection's
                        // current label and marked as imported and verified; WCXFCardToWSCard may
                        // later change the status.
                        WSCard aCard = new WSCard(CARD_USE_FOR.CARD_USE_FOR_SKYBUSINESSCARD, null, GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel()
                            , CARD_STATUS.CARD_STATUS_VERIFIED, CARD_SIDE_TYPE.CARD_SIDE_TYPE_BUSSINESSCARD, CARD_CREATE_TYPE.CARD_CREATE_TYPE_IMPORT);
                        WCXFCardToWSCard(wcxfRec, ref aCard);
                        // A false result does not stop the loop; the record is only counted as
                        // failed.
                        if( GetSystem().AddCard( ref aCard, false, true ) )
                            progImport.Value += 1;
                        else
                            nFailCount++;
                    }
                    // The handle is closed before the summary box is shown, so the file is no
                    // longer held open while the user reads it.
                    cClass.CloseWCXFFile(nWC);
                    if (nFailCount > 0)
                    {
                        // Only the number of failures is shown, not which records failed.
                        GetSystem().ShowMessageBox(nFailCount.ToString() + "Records import fail", MessageBoxButton.OK);
                    }
                    else
                        GetSystem().ShowMessageBox("Import Finish", MessageBoxButton.OK);
                }
            }
            catch (Exception e)
            { 
                // Any exception from conversion or adding, such as an out-of-range date in
                // PPDateToDateTime, lands here and abandons the remaining records; cards added
                // before it are not removed by this code.
                if (nWC != IntPtr.Zero)
                    cClass.CloseWCXFFile(nWC);
                GetSystem().ShowMessageBox("Import Fail: " + e.Message, MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Static accessor used for every system call in this control.
        /// </summary>
        WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }
        /// <summary>
        /// Opens the picker at once; on success PickFile itself raises OnInitReady, so this method
        /// only handles the negative case by raising OnFinish. The curDr argument is not read.
        /// </summary>
        public void OnInit(XDataRangeItem curDr)
        {
            if (!PickFile())
            {
                if (OnFinish != null)
                {
                    OnFinish(this, null);
                }
            }
        }

        /// <summary>
        /// Leaves the event args unchanged, so a cancel request is neither blocked nor acted on
        /// here.
        /// </summary>
        public void Cancel(System.ComponentModel.CancelEventArgs e)
        {
            return;
        }

        #endregion

        /// <summary>
        /// Lets the user choose another file; the result is ignored, and a cancelled dialog keeps
        /// the previous path in laPath.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PickFile();
        }

        /// <summary>
        /// Returns true only when the dialog is confirmed with a non-empty file name, after storing
        /// it in laPath and raising OnInitReady. Cancelling or closing returns false and leaves
        /// laPath unchanged.
        /// </summary>
        private bool PickFile()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.FileName = "";
            dlg.DefaultExt = ".wcxf";
            dlg.Filter = "Sollano Bussiness Card Exchange files (.wcxf)|*.wcxf";
            // Browsing starts in the product's install root as reported by the system.
            dlg.InitialDirectory = GetSystem().GetProduct().GetPath(WSBGlobal.ProductFolderID.INSTALL_ROOT);

            // ShowDialog returns a nullable bool; null and false both count as no file chosen.
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                laPath.Content = dlg.FileName;
                if (laPath.Content != null && laPath.Content.ToString().Length > 0)
                {
                    if (OnInitReady != null)
                    {
                        OnInitReady(this, null);
                    }
                    return true;
                }
            }
            else
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Copies the sections of a WCXF record into the given card: names, organizations, phones,
        /// emails, web addresses, IMs, addresses, dates, note, recognition char sets, ID,
        /// nicknames, categories and images. Within a category, the index passed to WSField counts
        /// up from zero and restarts for each source entry, so two phone entries with one work
        /// number each both get index 0.
        /// </summary>
        void WCXFCardToWSCard(Sollano.W7S.PPWcxfNetLib.PPWcxfRecord wcxfCard, ref WSCard aCard )
        {
            // Each name entry becomes its own name group; nothing is merged or deduplicated.
            for (int i = 0; i < wcxfCard.m_Name.Count; ++i)
            {
                WSNameGroup aGroup = new WSNameGroup();
                Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_Name wcxfName = wcxfCard.m_Name[i];
                aGroup.FirstName = wcxfName.m_Name_First;
                aGroup.LastName = wcxfName.m_Name_Last;
                aGroup.MiddleName = wcxfName.m_Name_Middle;
                aGroup.FirstNamePhonetic = wcxfName.m_Name_PhoneticFirst;
                aGroup.LastNamePhonetic = wcxfName.m_Name_PhoneticLast;
                aGroup.Prefix = wcxfName.m_Name_Prefix;
                aGroup.Suffix = wcxfName.m_Name_Suffix;
                aCard.Name.Add(aGroup);
            }

            // Each company entry becomes an organization group; positions and departments are then
            // filled in from separate lists that are matched by index.
            for (int i = 0; i < wcxfCard.m_Company.Count; ++i)
            {
                WSOrgianGroup aGroup = new WSOrgianGroup();
                Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_Company wcxfCompany = wcxfCard.m_Company[i];
                aGroup.Company = wcxfCompany.m_Company_Name;
                aGroup.CompanyPhonetic = wcxfCompany.m_Company_Phonetic;
                aCard.Organization.Add(aGroup);
            }
            // Positions are matched to organization groups by index: slot i is filled if its
            // position is null or empty, otherwise a new empty group is appended. With 2 companies
            // and 3 positions, positions 0 and 1 go to the company groups and position 2 gets a
            // new group holding only a position.
            for (int i = 0; i < wcxfCard.m_PositionList.Count; ++i)
            {
                if (aCard.Organization.Count > i)
                {
                    if (aCard.Organization[i].Position == null || aCard.Organization[i].Position.Length == 0)
                    {
                        aCard.Organization[i].Position = wcxfCard.m_PositionList[i];
                    }
                    else
                    {
                        int nId = aCard.Organization.AddEmpty();
                        aCard.Organization[nId].Position = wcxfCard.m_PositionList[i];
                    }
                }
                else
                {
                    int nId = aCard.Organization.AddEmpty();
                    aCard.Organization[nId].Position = wcxfCard.m_PositionList[i];
                }
            }
            // Departments follow the same index rule after positions, so they can also fill groups
            // appended by the position loop; in the example above, a third department joins the
            // position-only group at index 2 when that group's department is null or empty.
            for (int i = 0; i < wcxfCard.m_DepartmentList.Count; ++i)
            {
                if (aCard.Organization.Count > i)
                {
                    if (aCard.Organization[i].Department == null || aCard.Organization[i].Department.Length == 0)
                    {
                        aCard.Organization[i].Department = wcxfCard.m_DepartmentList[i];
                    }
                    else
                    {
                        int nId = aCard.Organization.AddEmpty();
                        aCard.Organization[nId].Department = wcxfCard.m_DepartmentList[i];
                    }
                }
                else
                {
                    int nId = aCard.Organization.AddEmpty();
                    aCard.Organization[nId].Department = wcxfCard.m_DepartmentList[i];
                }
            }
            // Each phone entry adds its numbers one category at a time, in the order of the blocks
            // below, with main numbers stored under the company category.
            for (int i = 0; i < wcxfCard.m_Phone.Count; ++i)
            {
                Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_Phone wcxfPhone = wcxfCard.m_Phone[i];
                int nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_Work)
                {
                    // nCount is this number's position within its category for the current phone
                    // entry, and it becomes the field's index.
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_BUSINESS, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }
                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_Mobile)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_MOBILE, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }

                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_Home)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_HOME, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }

                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_WorkFax)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_WORK_FAX, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }

                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_GoogleVoice)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_GOOGLEVOICE, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }

                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_HomeFax)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_HOME_FAX, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }

                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_iPhone)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_IPHONE, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }
                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_Main)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_COMPANY, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }

                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_Other)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_OTHER, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }

                nCount = 0;
                foreach (string phonestr in wcxfPhone.m_Phone_Pager)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_PHONE_PAGER, nCount, phonestr);
                    aCard.Phone.Add(wsField);
                    nCount++;
                }

            }

            // Emails follow the phone pattern in home, other, work order, with the index
            // restarting for each category and each email entry.
            for (int i = 0; i < wcxfCard.m_Email.Count; ++i)
            {
                Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_Email wcxfEmail = wcxfCard.m_Email[i];
                int nCount = 0;
                foreach (string emailstr in wcxfEmail.m_Home)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_EMAIL_HOME, nCount, emailstr);
                    aCard.EMail.Add(wsField);
                    nCount++;
                }

                nCount = 0;
                foreach (string emailstr in wcxfEmail.m_Other)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_EMAIL_OTHER, nCount, emailstr);
                    aCard.EMail.Add(wsField);
                    nCount++;
                }
                nCount = 0;
                foreach (string emailstr in wcxfEmail.m_Work)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_EMAIL_WORK, nCount, emailstr);
                    aCard.EMail.Add(wsField);
                    nCount++;
                }
            }

            // Web addresses use the same pattern; work URLs are stored under the business
            // category.
            for (int i = 0; i < wcxfCard.m_URL.Count; ++i)
            {
                Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_URL wcxfURL = wcxfCard.m_URL[i];
                int nCount = 0;
                foreach (string urlstr in wcxfURL.m_Home)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_WEB_HOME, nCount, urlstr);
                    aCard.Web.Add(wsField);
                    nCount++;
                }
                nCount = 0;
                foreach (string urlstr in wcxfURL.m_Blog)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_WEB_BLOG, nCount, urlstr);
                    aCard.Web.Add(wsField);
                    nCount++;
                }
                nCount = 0;
                foreach (string urlstr in wcxfURL.m_HomePage)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_WEB_HOMEPAGE, nCount, urlstr);
                    aCard.Web.Add(wsField);
                    nCount++;
                }
                nCount = 0;
                foreach (string urlstr in wcxfURL.m_Other)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_WEB_OTHER, nCount, urlstr);
                    aCard.Web.Add(wsField);
                    nCount++;
                }
                nCount = 0;
                foreach (string urlstr in wcxfURL.m_Profile)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_WEB_PROFILE, nCount, urlstr);
                    aCard.Web.Add(wsField);
                    nCount++;
                }
                nCount = 0;
                foreach (string urlstr in wcxfURL.m_Work)
                {
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_WEB_BUSINESS, nCount, urlstr);
                    aCard.Web.Add(wsField);
                    nCount++;
                }
            }

            // Work, home and other IM groups are all flattened into the card's IM list by
            // FitIMField; the group each address came from is not kept.
            for (int i = 0; i < wcxfCard.m_IM.Count; ++i)
            {
                Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_IM wcxfIM = wcxfCard.m_IM[i];
                FitIMField(wcxfIM.m_Work, ref aCard);
                FitIMField(wcxfIM.m_Home, ref aCard);
                FitIMField(wcxfIM.m_Other, ref aCard);
            }
            // Skype names come from a separate top-level list, so their index counts across the
            // whole list instead of restarting per entry.
            int nCountSkype = 0;
            foreach (string wcxfSkype in wcxfCard.m_SkypeList)
            {
                WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_IM_SKYPE, nCountSkype, wcxfSkype);
                aCard.Ims.Add(wsField);
                nCountSkype++;
            }

            // For each address entry, home, other and work addresses are added in that order, each
            // tagged with the matching category.
            foreach (Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_Address wcxfAddress in wcxfCard.m_Address)
            {
                FillAddr(wcxfAddress.m_Home, ref aCard, WCFieldCateID.WCFIELD_CATE_ADDR_HOME);
                FillAddr(wcxfAddress.m_Other, ref aCard, WCFieldCateID.WCFIELD_CATE_ADDR_OTHER);
                FillAddr(wcxfAddress.m_Work, ref aCard, WCFieldCateID.WCFIELD_CATE_ADDR_BUSINESS);
            }

            // Anniversary and other dates are each stored with index 0; a date with an invalid
            // component makes PPDateToDateTime throw and aborts the import in OnStart.
            foreach (Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_Date wcxfDate in wcxfCard.m_Date)
            {
                foreach (Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_DateType dtDate in wcxfDate.m_Anniversary)
                {
                    
                    DateTime dt = new DateTime();
                    PPDateToDateTime(dtDate, ref dt);
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_DATE_ANNIVERSARY, 0, "");
                    wsField.SetValue(dt);
                    aCard.Date.Add(wsField);
                }
                foreach (Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_DateType dtDate in wcxfDate.m_Other)
                {                    
                    DateTime dt = new DateTime();
                    PPDateToDateTime(dtDate, ref dt);
                    WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_DATE_OTHER, 0, "");
                    wsField.SetValue(dt);
                    aCard.Date.Add(wsField);
                }
            }

            // One DateTime is reused for birthday, creation and modification; each use overwrites
            // it first, so no value carries over.
            DateTime cDate = new DateTime();
            // A zero year skips the birthday. The birthday goes into the date list, while creation
            // and modification are set by field ID through SetField.
            if (wcxfCard.m_Birthday.m_Year != 0)
            {
                PPDateToDateTime(wcxfCard.m_Birthday, ref cDate);
                WSField wsFieldBirth = new WSField(WCFieldCateID.WCFIELD_CATE_DATE_BIRTHDAY, 0, "");
                wsFieldBirth.SetValue(cDate);
                aCard.Date.Add(wsFieldBirth);
            }
            if (wcxfCard.m_CreateTime.m_Year != 0)
            {
                PPDateToDateTime(wcxfCard.m_CreateTime, ref cDate);
                WSField wsField = new WSField(WCFieldID.WCFIELD_DATE_CREATED);
                wsField.SetValue(cDate);
                aCard.SetField(ref wsField);
            }
            if (wcxfCard.m_ModifiedTime.m_Year > 0)
            {
                PPDateToDateTime(wcxfCard.m_ModifiedTime, ref cDate);
                WSField wsField = new WSField(WCFieldID.WCFIELD_DATE_MODIFIED);
                wsField.SetValue(cDate);
                aCard.SetField(ref wsField);
            }

            aCard.Note = wcxfCard.m_Note;
            // The recognition languages are cast straight to WRECOG_CharSet, so the numeric values
            // in the file must match that enum.
            aCard.FrontRecogCharSet = (WRECOG_CharSet)wcxfCard.m_RecogLang_Front;
            aCard.BackRecogCharSet = (WRECOG_CharSet)wcxfCard.m_RecogLang_Back;
            // The record's unique ID is used as the card ID; when it is null or empty, CreateID
            // generates one.
            aCard.CardID = wcxfCard.m_UniqueID;
            if (aCard.CardID == null || aCard.CardID.Length == 0)
            {
                aCard.CreateID(false);
            }

            // Nicknames use their list position as the index, unlike the per-category counters
            // above.
            for (int i = 0; i < wcxfCard.m_NickNameList.Count; ++i)
            {
                WSField wsField = new WSField(WCFieldCateID.WCFIELD_CATE_NICKNAME, i, wcxfCard.m_NickNameList[i]);
                aCard.NickName.Add(wsField);
            }
            // Status starts as verified and each group name is sorted: unfiled or other-contacts
            // labels only set a flag, unverified labels switch the status, and any other name
            // becomes a category.
            bool bUnfiled = false;
            aCard.CardStauts = CARD_STATUS.CARD_STATUS_VERIFIED;
            foreach (string strCate in wcxfCard.m_GroupList)
            {
                if (CheckUnfiledCate(strCate))
                {
                    bUnfiled = true;
                }
                else
                {
                    if( CheckUnverifiedCate( strCate ) )
                        aCard.CardStauts = CARD_STATUS.CARD_STATUS_UNVERIFIED;
                    else
                    {
                        aCard.Category.AddCate(null, strCate);                       
                    }
                }
            }
            // Clearing happens after the loop, so order does not matter: groups {Friends, Unfiled}
            // add Friends first and then remove it, leaving the card with no categories.
            if (bUnfiled)
                aCard.Category.RemoveAll();

            // Each image is applied only when its recorded size is positive and its byte array is
            // present; UpdateImage receives the array as it is in the record.
            if (wcxfCard.m_FrontImageSize > 0)
            {
                try
                {
                    byte[] byConverte = wcxfCard.m_FrontImage;

                    if (byConverte != null)
                    {
                        aCard.UpdateImage(byConverte, WSCard.CardImageType.CARD_FRONT_IMAGE);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            if (wcxfCard.m_BackImageSize > 0)
            {
                try
                {
                    byte[] byConverte = wcxfCard.m_BackImage;

                    if (byConverte != null)
                    {
                        aCard.UpdateImage(byConverte, WSCard.CardImageType.CARD_BACK_IMAGE);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            if (wcxfCard.m_PhotoSize > 0)
            {
                try
                {
                    byte[] byConverte = wcxfCard.m_Photo;

                    if (byConverte != null)
                    {
                        aCard.UpdateImage(byConverte, WSCard.CardImageType.CARD_PHOTO_IMAGE);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns true when strCate exactly equals one of the listed unverified labels. The
        /// comparison uses string.CompareTo, which is culture-sensitive, and a null strCate would
        /// throw.
        /// </summary>
        bool CheckUnverifiedCate(string strCate)
        {
            string[] otherContactString = { "未校正聯絡人",
                        "未校正联系人",
                        "未確認",
                        "미확인",
                        "No verificado",
                        "Non vérifié",
                        "Non verificato",
                        "Niet geverifieerd",
                        "Não verificado",
                        "Unbestätigt" };
            foreach (string otherstr in otherContactString)
            {
                if (strCate.CompareTo(otherstr) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true for the listed unfiled labels and also for the listed other-contacts
        /// labels; either one makes WCXFCardToWSCard clear all categories. Matching is exact and
        /// culture-sensitive, as in CheckUnverifiedCate.
        /// </summary>
        bool CheckUnfiledCate(string strCate)
        {
            string[] UnfiledString = {"Unfiled",
                        "未分類",
                        "未分类",
                        "未分類",
                        "미분류",
                        "Niet ingevuld",
                        "Vuoti",
                        "Non classé",
                        "Nicht gespeichert",
                        "Por preencher",
                        "Sin archivar"};
            foreach (string otherfiledstr in UnfiledString)
            {
                if (strCate.CompareTo(otherfiledstr) == 0)
                    return true;
            }

            string[] otherContactString = { "Other Contacts",
                        "其他聯絡人",
                        "其他联系人",
                        "その他の連絡先",
                        "기타 주소록",
                        "Andere contactpersonen",
                        "Altri contatti",
                        "Autres contacts",
                        "Weitere Kontakte",
                        "Otros contactos",
                        "Другие контакты",
                        "Další kontakty",
                        "Inne kontakty",
                        "Iné kontakty" };
            foreach (string otherstr in otherContactString)
            {
                if (strCate.CompareTo(otherstr) == 0)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Builds the DateTime from all six parts, so a zero month or day, or any value outside the
        /// DateTime ranges, throws ArgumentOutOfRangeException, which propagates up to OnStart.
        /// </summary>
        void PPDateToDateTime(Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_DateType datatype, ref DateTime dt)
        {
            dt = new DateTime(datatype.m_Year, datatype.m_Month, datatype.m_Day, datatype.m_Hour, datatype.m_Minute, datatype.m_Second);
        }
        /// <summary>
        /// Adds one address field per entry in raAddr under nCate, copying city, street, state, ZIP
        /// and country code into the field's WXAddressObject. A field is added only when GetBinInfo
        /// returns an object.
        /// </summary>
        void FillAddr(List<Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_AddressL3> raAddr, ref WSCard aCard, WCFieldCateID nCate)
        {
            foreach (Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_AddressL3 wcAddress in raAddr)
            {
                WSField wsAddrField = new WSField(nCate, 0, "");
                if (wsAddrField.GetBinInfo() != null)
                {
                    ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).city = wcAddress.m_City;
                    ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).Street = wcAddress.m_Street;
                    ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).state = wcAddress.m_State;
                    ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).zip = wcAddress.m_ZIP;
                    ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).strCountryCode = wcAddress.m_CountryCode;
                    // The country name is copied only when non-empty, so an empty value leaves the
                    // object's existing country in place.
                    if (wcAddress.m_Country != null && wcAddress.m_Country.Length > 0)
                        ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).strCountry = wcAddress.m_Country;

                    // Format codes 3, 4 and 5 map to TW, JP and KR; 1 and 2 are cast directly to
                    // ADDR_FMT; any other code leaves Fmt as it was when the field was created.
                    switch (wcAddress.m_Format)
                    {
                        case 3:
                            ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).Fmt = WSBKernel.ADDR_FMT.ADDR_FMT_TW;
                            break;
                        case 4:
                            ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).Fmt = WSBKernel.ADDR_FMT.ADDR_FMT_JP;
                            break;
                        case 5:
                            ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).Fmt = WSBKernel.ADDR_FMT.ADDR_FMT_KR;
                            break;
                        case 1:
                        case 2:
				            ((WSBKernel.WXAddressObject)(wsAddrField.GetBinInfo())).Fmt = (WSBKernel.ADDR_FMT)wcAddress.m_Format;
				            break;
                    }

                    // The field is added here, after all its parts and the format have been set on
                    // its address object.
                    aCard.Address.Add(wsAddrField);
                }
            }
        }
        /// <summary>
        /// Adds the IM addresses in raIM to the card's IM list, one category at a time in the order
        /// of the blocks below. The index restarts at zero for each category and each entry, so the
        /// initial value of nCount is always overwritten before use.
        /// </summary>
        void FitIMField(List<Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_IML3> raIM, ref WSCard aCard)
        {
            int nCount = 0;
            foreach (Sollano.W7S.PPWcxfNetLib.PPWcxf_Field_IML3 wcIM in raIM)
            {
                nCount = 0;
                foreach (string strAIM in wcIM.m_AIM)
                {
                    WSField wsIMField = new WSField(WCFieldCateID.WCFIELD_CATE_IM_AIM, nCount, strAIM);
                    aCard.Ims.Add(wsIMField);
                    nCount++;
                }

                nCount = 0;
                foreach (string strGTalk in wcIM.m_GoogleTalk)
                {
                    WSField wsIMField = new WSField(WCFieldCateID.WCFIELD_CATE_IM_GTALK, nCount, strGTalk);
                    aCard.Ims.Add(wsIMField);
                    nCount++;
                }
                nCount = 0;
                foreach (string strICQ in wcIM.m_ICQ)
                {
                    WSField wsIMField = new WSField(WCFieldCateID.WCFIELD_CATE_IM_ICQ, nCount, strICQ);
                    aCard.Ims.Add(wsIMField);
                    nCount++;
                }
                nCount = 0;
                foreach (string strJabber in wcIM.m_Jabber)
                {
                    WSField wsIMField = new WSField(WCFieldCateID.WCFIELD_CATE_IM_JABBER, nCount, strJabber);
                    aCard.Ims.Add(wsIMField);
                    nCount++;
                }

                nCount = 0;
                foreach (string strMSN in wcIM.m_MSN)
                {
                    WSField wsIMField = new WSField(WCFieldCateID.WCFIELD_CATE_IM_MSN, nCount, strMSN);
                    aCard.Ims.Add(wsIMField);
                    nCount++;
                }
                nCount = 0;
                foreach (string strQQ in wcIM.m_QQ)
                {
                    WSField wsIMField = new WSField(WCFieldCateID.WCFIELD_CATE_IM_QQ, nCount, strQQ);
                    aCard.Ims.Add(wsIMField);
                    nCount++;
                }
                nCount = 0;
                foreach (string strYahoo in wcIM.m_YahooMessenger)
                {
                    WSField wsIMField = new WSField(WCFieldCateID.WCFIELD_CATE_IM_YAHOO, nCount, strYahoo);
                    aCard.Ims.Add(wsIMField);
                    nCount++;
                }
            }
        }
    }
}
