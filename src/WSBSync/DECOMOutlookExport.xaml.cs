/*
 * Exports a set of contact cards into an Outlook contacts folder and shows progress as it goes.
 * OnInit loads the saved folder and the data range. OnStart opens Outlook through WSAOutlookImp,
 * then PreViewFileList gathers the cards, either at once from the card collection or through an
 * asynchronous database query whose callbacks fill m_GetCard and are relayed to
 * DECOMOutlookExport_OnQueryFinish on the UI thread. Once the cards are gathered, StartExport runs
 * a BackgroundWorker that creates one Outlook contact per card. m_guQueryID marks a pending query
 * and IsWorking a running export, and Cancel uses both to stop whichever is active.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using WSBKernel;
using WSBSystem;
using WSBSyncAPP;
using WCSQLDB;

namespace WSBSync
{
    public partial class DECOMOutlookExport : UserControl, DECom
    {
		/// <summary>
		/// Outlook folder identity: OnInit loads it, Button_Click changes it, Init takes it by ref,
		/// and it is saved back to the settings when the control unloads.
		/// </summary>
		public string OLEntryID;
		public string OLStoreID;
        public string OLFolderName;
        private XDataRangeItem m_CurDR;
        
        /// <summary>
        /// True from StartExport until the worker completes; Cancel checks it before stopping the
        /// worker.
        /// </summary>
        private bool IsWorking;

        public event System.EventHandler OnFinish = null;

        public event System.EventHandler OnQueryFinish = null;
        private BackgroundWorker bkWorkExport;
        /// <summary>
        /// Id of the pending card query. GetQueryBack drops callbacks whose CommandID differs, and
        /// resetting it to the default Guid tells Cancel there is no query left to suspend.
        /// </summary>
        private Guid m_guQueryID;
        private WSAOutlookImp m_olImp;

        private List<WSCard> m_GetCard = new List<WSCard>();

        public DECOMOutlookExport()
        {
            InitializeComponent();

            // Query callbacks raise this event through the dispatcher, so this handler runs on the
            // UI thread.
            OnQueryFinish += new EventHandler(DECOMOutlookExport_OnQueryFinish);
        }

        public void OnStart()
        {
            try
            {
                if (m_olImp == null)
                    m_olImp = new WSAOutlookImp();
                // PreViewFileList runs only when Init returns true.
                if (m_olImp.Init(ref OLStoreID, ref OLEntryID, ref OLFolderName))
                {
                    PreViewFileList();
                }
                else
                {
                    GetSystem().ShowMessageBox("Fail to open outlook", MessageBoxButton.OK);
                }
            }
			catch (Exception ex)
            {
                GetSystem().ShowMessageBox("Export Fail: " + ex.Message, MessageBoxButton.OK);
			}
        }

        /// <summary>
        /// Receives each query callback relayed by GetQueryBack, with the SQLCommandState boxed as
        /// the sender; any other sender type is ignored. Every state advances the progress bar by
        /// one, so the bar counts up once per returned card.
        /// </summary>
        public void DECOMOutlookExport_OnQueryFinish(object sender, EventArgs e)
        {
            SQLCommandState state = SQLCommandState.COMMAND_FAIL;
            try
            {
                state = (SQLCommandState)sender;
            }
            catch (Exception)
            {
                return;
            }
            PlusProgress();
            switch (state)
            {
                case SQLCommandState.COMMAND_SUCCESS:
                    // The query is over, so its id is cleared before the export starts.
                    m_guQueryID = new Guid();
                    StartExport();
                    break;
                case SQLCommandState.COMMAND_FAIL:
                    GetSystem().ShowMessageBox("Export Fail", MessageBoxButton.OK);
                    if (null != OnFinish)
                    {
                        OnFinish(this, null);
                    }
                    break;
                case SQLCommandState.COMMAND_PROCESS_OK:
                    break;
                case SQLCommandState.COMMAND_SUSPEND:
                    MessageBox.Show("COMMAND_SUSPEND");
                    m_guQueryID = new Guid();
                    if (null != OnFinish)
                    {
                        OnFinish(this, null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a fresh worker for each run and wires all three handlers before RunWorkerAsync,
        /// so no progress or completion event is missed.
        /// </summary>
        private void StartExport()
        {
            IsWorking = true;
            bkWorkExport = new BackgroundWorker();
            bkWorkExport.WorkerReportsProgress = true;
            bkWorkExport.WorkerSupportsCancellation = true;
            bkWorkExport.DoWork += new DoWorkEventHandler(bkWorkExportDoWork);
            bkWorkExport.ProgressChanged += new ProgressChangedEventHandler(bkWorkExportProgressChange);

            bkWorkExport.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bkWorkExportCompleted);

            bkWorkExport.RunWorkerAsync(this);
        }

        /// <summary>
        /// ReportProgress carries a ProgressState code in the percentage slot and the data in
        /// UserState. Cancellation is checked before each card. A card counts as failed when
        /// SetContactByCard returns false; for example, 5 cards with 2 failures end with "2record
        /// Export fail".
        /// </summary>
        private void bkWorkExportDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (m_GetCard.Count == 0)
            {
                GetSystem().ShowMessageBox("import target has no contact", MessageBoxButton.OK);
				return;
            }
            int nErrors = 0;
            worker.ReportProgress((int)ProgressState.InitMaxProgress, m_GetCard.Count);
            for (int i = 0; i < m_GetCard.Count; i++)
            {
                if (worker.CancellationPending == true)
                {
                    if (nErrors > 0)
                    {
                        GetSystem().ShowMessageBox(nErrors.ToString() + "record Export fail", MessageBoxButton.OK);
                    }
                    else
                        GetSystem().ShowMessageBox("Export Abort", MessageBoxButton.OK);
                    worker.ReportProgress((int)ProgressState.Close, 0);
                    // Setting Cancel makes RunWorkerCompleted see Cancelled and raise OnFinish.
                    e.Cancel = true;
                    return;
                }
                
                // Saving
                string EntryID = null;
                // Each card gets a new contact, and the EntryID returned here is used to fill that
                // contact from the card.
                m_olImp.CreateContact(out EntryID);
                DateTime dtChangeDate = new DateTime();
                if (m_olImp.SetContactByCard(EntryID, m_GetCard[i], ref dtChangeDate))
                {
					
                }
                else
                {
                    nErrors++;
                }
                worker.ReportProgress((int)ProgressState.PlusProgress, m_GetCard[i]);
            }
            if (nErrors > 0)
            {
                GetSystem().ShowMessageBox(nErrors.ToString() + "record Export fail", MessageBoxButton.OK);
            }
            else
                GetSystem().ShowMessageBox("Export Success", MessageBoxButton.OK);
        }

        /// <summary>
        /// Runs on the UI thread. InitMaxProgress sizes the bar to the card count; PlusProgress
        /// advances it and shows the card's Tag.
        /// </summary>
        private void bkWorkExportProgressChange(object sender, ProgressChangedEventArgs e)
        {
            switch (e.ProgressPercentage)
            {
                case (int)ProgressState.InitMaxProgress:
                    SetProgress(0, (int)e.UserState, 0);
                    break;
                case (int)ProgressState.PlusProgress:
                    PlusProgress();
                    WSCard aCard = (WSCard)e.UserState;
                    LaTip.Content = "Exporting:" + aCard.Tag;
                    break;
            }
        }

        /// <summary>
        /// Only a cancelled run raises OnFinish here; an exception thrown out of DoWork arrives as
        /// e.Error and is shown.
        /// </summary>
        private void bkWorkExportCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsWorking = false;
            if (e.Cancelled)
            {
                if (null != OnFinish)
                    OnFinish(this, null);
            }
            else if (e.Error != null)
                GetSystem().ShowMessageBox("Export Fail: " + e.Error.Message, MessageBoxButton.OK);
        }

        /// <summary>
        /// Reads the saved folder from the "OLExport" section; an empty folder name is shown as the
        /// default folder.
        /// </summary>
        public void OnInit(XDataRangeItem rCur)
        {
			WSSystem.GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "OLExport", "OLEntryID", out this.OLEntryID);
			WSSystem.GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "OLExport", "OLStoreID", out this.OLStoreID);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "OLExport", "OLFolderName", out this.OLFolderName);
            if (string.IsNullOrEmpty(this.OLFolderName))
            {
                this.laOutlookContant.Content = "Default Folder";
            }
            else
            {
                this.laOutlookContant.Content = this.OLFolderName;
            }
            m_CurDR = rCur;
        }

        /// <summary>
        /// Suspends a pending query, if there is one. While the worker runs, e.Cancel is set so the
        /// host does not close yet, and the worker stops before its next card.
        /// </summary>
        public void Cancel(System.ComponentModel.CancelEventArgs e)
        {
            if (m_guQueryID != new Guid())
            {
                GetSystem().GetDB().SuspendQuery(GetSystem().GetCurrProject().DBID, m_guQueryID);
            }
            if (IsWorking)
            {
                e.Cancel = true;
                bkWorkExport.CancelAsync();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // ChooseFolder updates the label and the three folder fields by ref.
            DECOMOutlookImport.ChooseFolder(laOutlookContant, ref OLEntryID, ref OLStoreID, ref OLFolderName);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a new delegate for the same method detaches the one added in the
            // constructor.
            OnQueryFinish -= new EventHandler(DECOMOutlookExport_OnQueryFinish);
            WSSystem.GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "OLExport", "OLEntryID", this.OLEntryID);
            WSSystem.GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "OLExport", "OLStoreID", this.OLStoreID);
            WSSystem.GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "OLExport", "OLFolderName", this.OLFolderName);
        }

        /// <summary>
        /// Fills m_GetCard according to the data range. A label range counts the matching cards to
        /// size the bar and starts an asynchronous query, and the export then starts from
        /// DECOMOutlookExport_OnQueryFinish. The in-view and selected ranges take cards from the
        /// global collection and export at once.
        /// </summary>
        private void PreViewFileList()
        {
            m_GetCard.Clear();
			switch(m_CurDR.ItemID)
			{
				case UI_DataRange.UIDR_Label:
					{
						WSSystem.GetSystem().GetDB().InitialQueryCondiction();
						WSSystem.GetSystem().GetDB().SetQueryLabelID(m_CurDR.nLabelID);
						QueryCondiction qc = WSSystem.GetSystem().GetDB().CompleteQueryCondiction();

						string cmpString=WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot(m_CurDR.nLabelID));
						int nNumber=0;
						GetSystem().GetDB().GetCardNumber(GetSystem().GetCurrProject().DBID,(int)m_CurDR.nLabelID,cmpString,ref nNumber);

                        progCur.Maximum = nNumber;
                        SetProgress(0, nNumber, 0);

                        LaTip.Content = "準備匯出資料中";

						// The id is passed by ref to GetCard, and only callbacks whose CommandID
						// matches the value it then holds are kept.
						m_guQueryID = new Guid();
						WSSystem.GetSystem().GetDB().GetCard(WSSystem.GetSystem().GetCurrProject().DBID, qc, ref m_guQueryID, new WCSQLDB.DBLayer.ReturnGetCard(GetQueryBack));
					}
					break;
				case UI_DataRange.UIDR_InView:
					{
						GetSystem().GetGlobalObj().CardCollection.GetCollectionCards(ref m_GetCard);
                        StartExport();
					}
					break;
				case UI_DataRange.UIDR_Selected:
					{
                        // Replaces the list instead of filling the cleared one.
                        m_GetCard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                        StartExport();
					}
					break;
			}
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// SetProgress(0, 12, 0) shows the bar with the label "0/12".
        /// </summary>
        private void SetProgress(int minValue, int MaxValue, int Current)
        {
            progCur.Maximum = MaxValue;
            progCur.Minimum = minValue;
            progCur.Value = Current;

            laProg.Content = Current.ToString() + "/" + MaxValue.ToString();
            grProg.Visibility = Visibility.Visible;
            progCur.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Adds one and refreshes the label, so 3 of 12 becomes "4/12".
        /// </summary>
        private void PlusProgress()
        {
            progCur.Value = progCur.Value + 1;
            laProg.Content =  progCur.Value.ToString() + "/" + progCur.Maximum.ToString() ;
        }

        /// <summary>
        /// Called by the database layer for each result. Every matching callback appends its card,
        /// whatever the state, and passes the state through Dispatcher.BeginInvoke so OnQueryFinish
        /// runs on the UI thread with the state as its sender.
        /// </summary>
        private void GetQueryBack(Guid CommandID, ref WSCard aCard, SQLCommandState state)
        {
            if (m_guQueryID == CommandID)
            {
                m_GetCard.Add(aCard);

                switch (state)
                {
                    case SQLCommandState.COMMAND_SUCCESS:
                    case SQLCommandState.COMMAND_FAIL:
                    case SQLCommandState.COMMAND_PROCESS_OK:
                    case SQLCommandState.COMMAND_SUSPEND:
                        if (OnQueryFinish != null)
                            this.Dispatcher.BeginInvoke(OnQueryFinish, state, null);
                        break;
                }
            }
        }
    }
}
