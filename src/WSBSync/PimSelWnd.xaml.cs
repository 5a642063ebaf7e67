/*
 * A WPF wizard window that walks the user through up to three pages: choosing a sync application,
 * optionally choosing a range of cards, then running the import or export control that matches the
 * choice. m_CurrUI records the current page; GoUI builds each page, and btnNext_Click and
 * btnPrev_Click choose which page comes next from CurrSupportFunc. SelectAP and TargetDataRange
 * carry the user's choices from one page to the next, and the visible child of grExUI receives the
 * range through OnInit. The last chosen application is stored per function under
 * "Sync.setting"/"LastSelectAP": Window_Loaded reads it and Window_Closing writes it.
 * XDataRangeItem is one entry of the range list, and entries are compared by value so an earlier
 * choice can be found again after the list is rebuilt.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using System.ComponentModel;
using WSBSystem;
using WCSQLDB;
using WSBKernel;

namespace WSBSync
{
    /// <summary>
    /// One entry of the data-range list: a kind (selected cards, one label, or all cards in view)
    /// and a label id that only matters when the kind is UIDR_Label.
    /// </summary>
    public class XDataRangeItem
    {
        UI_DataRange m_Item;
        public UI_DataRange ItemID
        {
            get { return m_Item; }
            set { m_Item = value; }
        }
        WCLabelID m_LabelID;
        public WCLabelID nLabelID
        {
            get
            {
                return m_LabelID;
            }

            set
            {
                m_LabelID = value;
            }
        }

        /// <summary>
        /// A new item is a "selected cards" entry with a default nLabelID; GoUI sets both fields
        /// after construction when it needs a label entry.
        /// </summary>
        public XDataRangeItem()
        {
            ItemID = UI_DataRange.UIDR_Selected;
        }
        /// <summary>
        /// Gives the display text, which a WPF ListBox uses when it shows an item with no template.
        /// Label entries show the label id's own text, and a kind not listed here gives an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            switch (ItemID)
            {
                case UI_DataRange.UIDR_Selected:
                    return "Selected Record";


                case UI_DataRange.UIDR_Label:
                    {
                        return nLabelID.ToString();
                    }

                case UI_DataRange.UIDR_InView:
                    return "All Record In View";
            }
            return "";
        }

        /// <summary>
        /// Compares by value. Two nulls or the same instance are equal; exactly one null is
        /// unequal; otherwise the kinds must match, and label ids are compared only for UIDR_Label.
        /// For example, two UIDR_InView items are equal even if their nLabelID values differ. The
        /// (object) casts keep the null checks from calling this operator again.
        /// </summary>
        public static bool operator == (XDataRangeItem self, XDataRangeItem otherItem)
        {
            if (ReferenceEquals(self, otherItem))
            {
                return true;
            }
            if (((object)self == null) || ((object)otherItem == null))
            {
                return false;

            }
            if (self.ItemID == otherItem.ItemID)
            {
                if (self.ItemID == UI_DataRange.UIDR_Label)
                {
                    if (self.nLabelID ==otherItem.nLabelID)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }

            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Written out as the exact negation of operator ==, so any change to one must be mirrored
        /// in the other.
        /// </summary>
        public static bool operator != (XDataRangeItem self, XDataRangeItem otherItem)
        {
            if (ReferenceEquals(self, otherItem))
            {
                return false;
            }
            if (((object)self == null) || ((object)otherItem == null))
            {
                return true;

            }
            if (self.ItemID == otherItem.ItemID)
            {
                if (self.ItemID == UI_DataRange.UIDR_Label)
                {
                    if (self.nLabelID == otherItem.nLabelID)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return true;
            }
        }
    }


    /// <summary>
    /// PimSelWnd.xaml 的互動邏輯
    /// </summary>
    public partial class PimSelWnd : Window
    {

        /// <summary>
        /// Selects which sync function the wizard runs. It filters the application list, sets the
        /// page order in the Next and Prev handlers, and forms the key of the saved selection.
        /// Window_Loaded reads it, so a caller must set it before the window loads.
        /// </summary>
        public SNSupportFunc CurrSupportFunc
        {
            get;
            set;
        }

        /// <summary>
        /// The application to preselect. Window_Loaded may replace it with the saved value, leaving
        /// the first page replaces it with the chosen application, and Window_Closing replaces it
        /// again before saving.
        /// </summary>
        public APPID DefaultAP
        {
            get;
            set;
        }

        /// <summary>
        /// Set only when the first page is left. The range page and the control page both read it,
        /// so they depend on btnNext_Click having run first.
        /// </summary>
        AppSetting SelectAP
        {
            get;
            set;
        }

        /// <summary>
        /// The chosen range. It stays null until it is chosen or defaulted, and it is kept across
        /// Prev so that returning to the range page reselects it.
        /// </summary>
        XDataRangeItem m_DRItem;
        XDataRangeItem TargetDataRange
        {
            get
            {
                return m_DRItem;
            }

            set
            {
                m_DRItem = value;
            }
        }

        /// <summary>
        /// The page currently shown. Every button handler and both control callbacks branch on this
        /// value.
        /// </summary>
        UISelect m_CurrUI;

        /// <summary>
        /// Only the UIDR_Selected value has an effect: it makes the "Selected Record" entry the
        /// default when no earlier choice exists.
        /// </summary>
        public UI_DataRange DefaultDataRange = UI_DataRange.UIDR_Selected;
  
        /// <summary>
        /// Starts on the application page; a caller can override the default function and
        /// application before the window is shown.
        /// </summary>
        public PimSelWnd()
        {
            m_CurrUI = UISelect.UI_PIMSEL;
            InitializeComponent();
            CurrSupportFunc = SNSupportFunc.SYNC_Function_ImpPimData;
            DefaultAP = APPID.Sync_Google;
            m_DRItem = null;
            
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }
        /// <summary>
        /// Raised by impExportImage and impImportWCXF. On the control page it re-enables Next for
        /// card export (which GoUI disabled) and for NC import. Any other combination leaves the
        /// buttons unchanged.
        /// </summary>
        private void OnInitReady(object sender, EventArgs e)
        {
            if (m_CurrUI == UISelect.UI_IMP)
            {
                switch (CurrSupportFunc)
                {
                    case SNSupportFunc.SYNC_Function_ExpFooter:
                        {
                            switch (DefaultAP)
                            {
                                case APPID.appID_Card:
                                    btnNext.IsEnabled = true;
                                    break;
                            }
                        }
                        break;

                    case SNSupportFunc.SYNC_Function_ImpPIM:
                        {
                            switch (DefaultAP)
                            {
                                case APPID.appID_NC:
                                    btnNext.IsEnabled = true;
                                    break;
                            }
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Raised by the import and export controls when they finish, and handled only on the
        /// control page. Card export relabels Cancel to "Finish" and keeps the window open; card
        /// import and the Internet, NC and Outlook applications close it. DefaultAP holds the
        /// chosen application here because Next copied it from SelectAP. Exceptions are swallowed.
        /// </summary>
        private void OnFinish(object sender, EventArgs e)
        {
            if (m_CurrUI == UISelect.UI_IMP)
            {
                try
                {
                    switch (DefaultAP)
                    {
                        case APPID.appID_Card:
                        {
                            switch (CurrSupportFunc)
                            {
                                case SNSupportFunc.SYNC_Function_ExpFooter:
                                {
                                    btnCancel.Content = "Finish";

                                }
                                break;
                                case SNSupportFunc.SYNC_Function_ImpPIM:
                                {
                                    btnCancel.Content = "Finish";
                                    Close();
                                }
                                break;
                            }
                        }
                        break;

                        case APPID.Internet:
                            {
                                Close();
                            }
                            break;

                        case APPID.appID_NC:
                            {
                                Close();
                            }
                            break;

                        case APPID.appID_Outlook:
                            {
                                Close();
                            }
                            break;
                    }
                }
                catch (System.Exception )
                {
                }
            }
        }
        /// <summary>
        /// Wires the controls' callbacks, restores the last application for this function, then
        /// fills the application list.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            impImportImage.OnFinish += new EventHandler(OnFinish);
            impExportImage.OnFinish += new EventHandler(OnFinish);
            impExportText.OnFinish += new EventHandler(OnFinish);
            impExportImage.OnInitReady += new EventHandler(OnInitReady);


            impImportWCXF.OnInitReady += new EventHandler(OnInitReady);
            impExportWCXF.OnFinish += new EventHandler(OnFinish);
            impImportWCXF.OnFinish += new EventHandler(OnFinish);

            impExportOL.OnFinish += new EventHandler(OnFinish);
            impImportOL.OnFinish += new EventHandler(OnFinish);


            bool bDefaultSet = false;
            string sVal = null;
            // An empty or missing value leaves bDefaultSet false and keeps the application set by
            // the constructor or the caller.
            GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "LastSelectAP", CurrSupportFunc.ToString(), out sVal);
            if ((sVal != null) && (sVal.Length > 0))
            {
                try
                {
                    // Enum.Parse throws on a name that is not in APPID; the catch lets a stale
                    // setting fall back to the first listed application.
                    DefaultAP = (APPID) Enum.Parse(typeof(APPID), sVal);
                    bDefaultSet = true;
                }
                catch (System.Exception )
                {
                
                }
            }

            // The wizard always opens on the application page, whatever was saved.
            grPimSel.Visibility = Visibility.Visible;
            grDataRange.Visibility = Visibility.Collapsed;
            if (GetSystem() != null)
            {
                lbPim.Items.Clear();
                AppSettingGroup AS = GetSystem().GetSyncSetting(); 
                if (AS != null)
                {
                    // Lists only the applications that support CurrSupportFunc. With no saved
                    // default, the first listed one becomes DefaultAP and is selected; with a
                    // saved default, the entry whose AppID matches it is selected.
                    for (int i=0; i<AS.Count; i++)
                    {
                        AppSetting S = AS.GetByIdx(i);
                        if (S.IsSupportFunc(CurrSupportFunc))
                        {
                            lbPim.Items.Add(S);
                            if (!bDefaultSet)
                            {
                                if (lbPim.Items.Count == 1)
                                {
                                    DefaultAP = S.AppID;
                                    lbPim.SelectedIndex = 0;
                                }
                            }
                            else
                            {
                                if (DefaultAP == S.AppID)
                                {
                                    lbPim.SelectedItem = S;
                                }
                            }
                        }
                    }
                    // Used when the saved application is no longer listed. For example, if Outlook
                    // was saved but only Card and NC support the function, Card is selected, while
                    // DefaultAP stays Outlook until Next or closing replaces it.
                    if (lbPim.SelectedItem == null && lbPim.Items.Count > 0)
                        lbPim.SelectedIndex = 0;
                }
             
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            switch (m_CurrUI)
            {
                case UISelect.UI_PIMSEL:
                    {
                        grPimSel.Visibility = Visibility.Collapsed;
                        // Copies the list choice into SelectAP and DefaultAP. Footer export goes
                        // on to the range page, and both import functions go straight to the
                        // control page.
                        SelectAP = lbPim.SelectedItem as AppSetting;
                        DefaultAP = SelectAP.AppID;
                        switch (CurrSupportFunc)
                        {
                            case SNSupportFunc.SYNC_Function_ExpFooter:
                                GoUI(UISelect.UI_DATASEL);
                                break;
                            case SNSupportFunc.SYNC_Function_ImpPIM:
                                GoUI(UISelect.UI_IMP);
                                break;
                            case SNSupportFunc.SYNC_Function_ImpPimData:
                                GoUI(UISelect.UI_IMP);
                                break;
                        }
                    }
                    break;

                case UISelect.UI_DATASEL:
                    {
                        grDataRange.Visibility = Visibility.Collapsed;
                        // Stores the range before leaving the page, because GoUI(UI_IMP) passes
                        // TargetDataRange to the control's OnInit.
                        TargetDataRange = lbSource.SelectedItem as XDataRangeItem;
                        GoUI(UISelect.UI_IMP);
                    }
                    break;
                case UISelect.UI_IMP:
                    {
                        // On the control page, Next is labelled "OK". It starts the visible
                        // control and disables Prev and Next so the page can't change while the
                        // control runs; this handler never enables them again.
                        DECom IMP = FindIMPVisible();
                        if (IMP != null)
                        {
                            IMP.OnStart();
                            btnPrev.IsEnabled = false;
                            btnNext.IsEnabled = false;
                            
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the first visible child of grExUI, or null if none is visible or the visible
        /// child is not a DECom. Every child must be a UserControl, or the foreach cast throws. It
        /// relies on at most one control being visible, which btnPrev_Click keeps true by
        /// collapsing all of them.
        /// </summary>
        public DECom FindIMPVisible()
        {
            foreach (System.Windows.Controls.UserControl I in grExUI.Children)
            {
                if (I.Visibility == Visibility.Visible)
                {
                    return I as DECom;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets m_CurrUI before building the page, so the handlers that run afterwards see the new
        /// page.
        /// </summary>
        public void GoUI(UISelect nSel)
        {
            m_CurrUI = nSel;
            switch (nSel)
            {
                case UISelect.UI_DATASEL:
                    {
                        // Rebuilds the list with new items on every visit. ChosenDataRange saves
                        // the earlier choice before the label loop can replace TargetDataRange.
                        lbSource.Items.Clear();
                        grDataRange.Visibility = Visibility.Visible;
                        XDataRangeItem ChosenDataRange = TargetDataRange;

                        // Adds one entry per label that SelectAP supports and that has more than
                        // zero cards in the current project's database, counted under the spec
                        // string of the label's root category.
                        int nC = GetSystem().GetProduct().GetAllContactLabel();
                        for (int i=0; i<nC; i++)
                        {
                            WCLabelID LabelID = GetSystem().GetProduct().GetAllProductByIdx(i);

                            if (SelectAP.IsSupportTargetLabel(LabelID))
                            {
                                int nCardNumber = 0;
                                string spec = WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot(LabelID));

                                GetSystem().GetDB().GetCardNumber(
                                    GetSystem().GetCurrProject().DBID, (int)LabelID, spec, ref nCardNumber);

                                if (nCardNumber>0)
                                {
                                    XDataRangeItem NewItem = new XDataRangeItem();
                                    NewItem.nLabelID = LabelID;
                                    NewItem.ItemID = UI_DataRange.UIDR_Label;
                                    lbSource.Items.Add(NewItem);
                                    // When there is no earlier choice, the label equal to the card
                                    // collection's current label becomes the default.
                                    if (TargetDataRange == null)
                                    {
                                        if (LabelID == GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel())
                                        {
                                            TargetDataRange = NewItem;
                                        }
                                    }
                                }
                            }
                        }

                        // Adds the "All Record In View" entry only if the collection holds at
                        // least one card.
                        if (GetSystem().GetGlobalObj().CardCollection.GetCount()>0)
                        {
                            XDataRangeItem NewItem = new XDataRangeItem();
                            NewItem.ItemID = UI_DataRange.UIDR_InView;
                            lbSource.Items.Add(NewItem);
                        }

                        // The "Selected Record" entry is added only when cards are selected. It
                        // takes over from the label default only if there was no earlier choice
                        // and DefaultDataRange is UIDR_Selected. For example, on a first visit
                        // with current label L holding cards and two cards selected,
                        // TargetDataRange is first set to L's entry and then replaced by this one.
                        if (GetSystem().GetGlobalObj().CardCollection.GetSelectCards().Count>0)
                        {
                            XDataRangeItem NewItem = new XDataRangeItem();
                            NewItem.ItemID = UI_DataRange.UIDR_Selected;
                            lbSource.Items.Add(NewItem);
                            if (ChosenDataRange == null && DefaultDataRange == UI_DataRange.UIDR_Selected)
                            {
                                TargetDataRange = NewItem;
                            }
                        }

                        // With no target, the first entry is selected. Otherwise the matching
                        // entry is found with the value operator ==, because the items are new
                        // instances. If no entry matches, for example a label that now has zero
                        // cards, nothing is selected and TargetDataRange keeps its old item; an
                        // empty list leaves it unchanged.
                        if (lbSource.Items.Count>0)
                        {
                            if (TargetDataRange == null)
                            {
                                lbSource.SelectedIndex = 0;
                                TargetDataRange = lbSource.SelectedItem as XDataRangeItem;
                               
                            }
                            else
                            {
                                foreach (XDataRangeItem I in lbSource.Items)
                                {
                                    if (I == TargetDataRange)
                                    {
                                        lbSource.SelectedItem = I;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case UISelect.UI_PIMSEL:
                    {
                        grPimSel.Visibility = Visibility.Visible;
                    }
                    break;

                case UISelect.UI_IMP:
                    {
                        // Shows the one control that matches the function and SelectAP.AppID. A
                        // combination with no case here leaves every control hidden, so
                        // FindIMPVisible returns null and OnInit is skipped.
                        btnNext.Content = "OK";
                        grExUI.Visibility = Visibility.Visible;
                        switch (CurrSupportFunc)
                        {
                            case SNSupportFunc.SYNC_Function_ImpPIM:
                                {
                                    switch (SelectAP.AppID)
                                    {
                                        case APPID.appID_Card:
                                            impImportImage.Visibility = Visibility.Visible;
                                            break;
                                            
                                        case APPID.appID_NC:
                                            impImportWCXF.Visibility = Visibility.Visible;
                                            break;

                                        case APPID.appID_Outlook:
                                            impImportOL.Visibility = Visibility.Visible;
                                            break;

                                        case APPID.Internet:
                                            {

                                            }
                                            break;
                                    }

                                }
                                break;
                            case SNSupportFunc.SYNC_Function_ExpFooter:
                                switch (SelectAP.AppID)
                                {
                                    case APPID.appID_Card:
                                        // Next stays disabled for card export until impExportImage
                                        // raises OnInitReady.
                                        btnNext.IsEnabled = false;
                                        impExportImage.Visibility = Visibility.Visible;
                                        break;
                                    case APPID.Internet:
                                        impExportText.Visibility = Visibility.Visible;
                                        break;
                                    case APPID.appID_NC:
                                        impExportWCXF.Visibility = Visibility.Visible;
                                        break;
                                    case APPID.appID_Outlook:
                                        impExportOL.Visibility = Visibility.Visible;
                                        break;

                                }
                                break;
                        }
                        // The import functions skip the range page, so for them this passes
                        // whatever TargetDataRange already holds, which is null unless it was set
                        // earlier.
                        DECom IMP = FindIMPVisible();
                        if (IMP != null)
                          IMP.OnInit(TargetDataRange);
                    }
                    break;

            }
        }

        /// <summary>
        /// Moves back one page. From the control page it restores Next's label and state and
        /// collapses the host and all seven controls, so FindIMPVisible can't return an old one.
        /// Footer export then returns to the range page, and the import functions return to the
        /// application page.
        /// </summary>
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            switch (m_CurrUI)
            {
                case UISelect.UI_PIMSEL:
                    break;
                case UISelect.UI_IMP:
                    {
                        btnNext.Content = "Next";
                        btnNext.IsEnabled = true;
                        grExUI.Visibility = Visibility.Collapsed;
                        impExportImage.Visibility = Visibility.Collapsed;
                        impImportImage.Visibility = Visibility.Collapsed;
                        impExportText.Visibility = Visibility.Collapsed;
                        impImportWCXF.Visibility = Visibility.Collapsed;
                        impExportWCXF.Visibility = Visibility.Collapsed;
                        impExportOL.Visibility = Visibility.Collapsed;
                        impImportOL.Visibility = Visibility.Collapsed;
                        switch (CurrSupportFunc)
                        {
                            case SNSupportFunc.SYNC_Function_ExpFooter:
                                GoUI(UISelect.UI_DATASEL);
                                break;
                            case SNSupportFunc.SYNC_Function_ImpPIM:
                                GoUI(UISelect.UI_PIMSEL);
                                break;
                            case SNSupportFunc.SYNC_Function_ImpPimData:
                                GoUI(UISelect.UI_PIMSEL);
                                break;

                        }
                    }
                    break;

                case UISelect.UI_DATASEL:
                    {
                        grDataRange.Visibility = Visibility.Collapsed;
                        // Keeps the current range selection so that GoUI can reselect it when the
                        // user comes forward again.
                        TargetDataRange = lbSource.SelectedItem as XDataRangeItem;
                        GoUI(UISelect.UI_PIMSEL);
                    }
                    break;
            }
        }


        /// <summary>
        /// On the control page it passes the closing arguments to the visible control's Cancel. On
        /// any other page, arguments clear the Cancel flag so closing goes on, and with no
        /// arguments the window is closed directly.
        /// </summary>
        private void GoExit(System.ComponentModel.CancelEventArgs e = null)
        {
            if (m_CurrUI == UISelect.UI_IMP)
            {
                DECom IMP = FindIMPVisible();
                if (IMP != null)
                {
                    IMP.Cancel(e);
                }
            }
            else
            {
                if (e != null)
                    e.Cancel = false;
                else
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Closing runs through Window_Closing, which saves the selection and lets the control page
        /// respond.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
                Close();
        }

        /// <summary>
        /// Saves the application selected in the list under this function's key. If nothing is
        /// selected, the cast gives null and reading AppID throws; that exception is swallowed and
        /// nothing is saved.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                DefaultAP = ((AppSetting)lbPim.SelectedItem).AppID;
                GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "LastSelectAP", CurrSupportFunc.ToString(), DefaultAP.ToString());
            }
            catch (System.Exception )
            {
            }
            // The save happens first, so the selection is stored even if the control then cancels
            // the close through e.
            if (m_CurrUI == UISelect.UI_IMP)
            {
               GoExit(e);
            }
        }

        /// <summary>
        /// Escape takes the same path as Cancel, through Close and Window_Closing.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Does nothing; the range choice is read when Next or Prev is clicked instead.
        /// </summary>
        private void lbSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
