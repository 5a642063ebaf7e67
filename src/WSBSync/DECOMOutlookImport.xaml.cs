/*
 * Imports contacts from an Outlook contact folder as cards on a background worker. OnInit loads
 * the folder's store id, entry id and name from project settings, Button_Click lets the user pick
 * another folder through ChooseFolder, and Unloaded saves them back. OnStart runs bkWorkImport:
 * DoWork reads each contact, adds it as a card and reports progress with a ProgressState code,
 * which the progress handler turns into bar and label updates. Cancel and the completion handler
 * coordinate through IsWorking, and OnFinish is raised here only after a cancelled import.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using WSBSyncAPP;
using WSBGlobal;
using WSBSystem;
using WSBKernel;
using System.ComponentModel;

namespace WSBSync
{
    /// <summary>
    /// DECOMOutlookImport.xaml 的互動邏輯
    /// </summary>
    public partial class DECOMOutlookImport :  System.Windows.Controls.UserControl, DECom
        
    {
        public event System.EventHandler   OnFinish = null;

        /// <summary>
        /// Outlook folder identifiers: null or empty until loaded or chosen, and passed by ref to
        /// WSAOutlookImp.Init.
        /// </summary>
        public string OLEntryID = null;
        public string OLStoreID = null;
        public string OLFolderName = null;

        /// <summary>
        /// True from OnStart until the completion handler runs; Cancel acts only while it is set.
        /// </summary>
        bool                IsWorking       = false;
        BackgroundWorker    bkWorkImport    = null;

        public DECOMOutlookImport()
        {
            InitializeComponent();
        }

        public void OnStart()
        {
            IsWorking = true;

            bkWorkImport = new BackgroundWorker();
            bkWorkImport.WorkerReportsProgress = true;
            bkWorkImport.WorkerSupportsCancellation = true;
            bkWorkImport.DoWork += new DoWorkEventHandler(bkWorkImportDoWork);
            bkWorkImport.ProgressChanged += new ProgressChangedEventHandler(bkWorkImportProgressChange);
            bkWorkImport.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bkWorkImportCompleted);
            bkWorkImport.RunWorkerAsync(this); 
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Runs on the worker thread and walks contacts by index up to the count read once at the
        /// start. Each contact becomes a new card aimed at the current Outlook target label and
        /// goes to AddCard; a false return is counted as a failure and does not stop the loop.
        /// </summary>
        void bkWorkImportDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;
            
            WSAOutlookImp  olImp = new WSAOutlookImp();

            // The folder fields are passed by ref, so Init can change them on the control itself.
            if (olImp.Init( ref this.OLStoreID , ref this.OLEntryID , ref this.OLFolderName ))
            {
                int nConCount = 0;

                olImp.GetContactCount(out nConCount);

                if (0 == nConCount)
                {
                    GetSystem().ShowMessageBox("import target has no contact", MessageBoxButton.OK, null);
                    
                }
                else
                {
                    int nFail = 0;
                    // ProgressState codes travel in the percentage slot, with the number in
                    // UserState; this code sets the bar's maximum to the contact count.
                    bw.ReportProgress((int)ProgressState.InitMaxProgress, nConCount);

                    for (int i = 0; i < nConCount; i++)
                    {
                        // Checked before each contact. On a stop, the message gives the failure
                        // count if any, otherwise reports an abort, and e.Cancel makes the
                        // completion handler raise OnFinish.
                        if (true == bw.CancellationPending)
                        {
                            if( nFail > 0 )
                            {
                                GetSystem().ShowMessageBox( nFail.ToString() + "record import fail", MessageBoxButton.OK, null);
                            }
                            else
                                GetSystem().ShowMessageBox("Import Abort", MessageBoxButton.OK, null);

                            bw.ReportProgress((int)ProgressState.Close, 0);

                            e.Cancel = true;
                            return;
                        }

                        string  szID   = null;
                        DateTime tTime;

                        // A contact whose id can't be read is skipped without a report, but the
                        // next report carries i + 1, so the bar still catches up. Example: of 5
                        // contacts, if index 2 fails the bar goes 1, 2, 4, 5.
                        if (olImp.GetContactIDByIndex(i, out szID, out tTime))
                        {
                            WSCard rCard = new WSCard(CARD_USE_FOR.UF_SHORT, null, GetSystem().GetSyncSetting().OutlookSetting.CurrTargetLabel, CARD_STATUS.CS_EDIT, CARD_SIDE_TYPE.CST_FRONT, CARD_CREATE_TYPE.CT_IMPORT);

                            olImp.GetContactByCard(szID, ref rCard);

                            if( false == GetSystem().AddCard(ref rCard) )
                            {
                                nFail ++;

                            }

                           bw.ReportProgress((int)ProgressState.PlusProgress, i + 1);
                        }

                        
                    }

                    if (nFail > 0)
                    {
                        GetSystem().ShowMessageBox(nFail.ToString() + "record import fail", MessageBoxButton.OK, null);
                    }
                    else
                        GetSystem().ShowMessageBox("Import Success", MessageBoxButton.OK, null);
                }
            }
            else
            {
                GetSystem().ShowMessageBox("Outlook init fail", MessageBoxButton.OK, null);
            }
        }

        /// <summary>
        /// Runs on the UI thread. PlusProgress values are absolute positions, not increments, so
        /// the label reads 3/10 after the third of 10 contacts; Close changes nothing.
        /// </summary>
        void bkWorkImportProgressChange(object sender, ProgressChangedEventArgs e)
        {
            switch (e.ProgressPercentage)
            { 
              case (int)ProgressState.InitMaxProgress:
              {
                  progCur.Minimum    = 0;
                  progCur.Maximum    = (int)e.UserState;
                  progCur.Visibility = Visibility.Visible;
				   progCur.Value      = 0;
				   laProg.Content     = "0" + "/" + ((int)e.UserState).ToString();
                  break;
              }

              case (int)ProgressState.PlusProgress:
              {
                progCur.Value          = (int)e.UserState;
                laProg.Content         = progCur.Value.ToString() + "/" + ((int)progCur.Maximum).ToString();
                break;            
              }

              case (int)ProgressState.Close:
              { 
                break;              
              }

            }
        }

        /// <summary>
        /// A normal finish raises no OnFinish here; an exception thrown in DoWork is shown from
        /// e.Error.
        /// </summary>
        void bkWorkImportCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsWorking = false;

            if (e.Cancelled)
            {
               if (OnFinish != null)
                   OnFinish(this, null);
            }
            else if (e.Error != null)
                GetSystem().ShowMessageBox("Import Fail: " + e.Error.Message, MessageBoxButton.OK, null);
        }

        
        /// <summary>
        /// rCur is not used; the label shows Default Folder when no folder name was saved.
        /// </summary>
        public void OnInit(XDataRangeItem rCur)
        {
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "OLImport", "OLEntryID", out  OLEntryID);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "OLImport", "OLStoreID", out  OLStoreID);
            WSSystem.GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "OLImport", "OLFolderName", out OLFolderName);

            if (string.IsNullOrEmpty(this.OLFolderName))
            {
                this.laOutlookContant.Content = "Default Folder";
            }
            else
            {
               this.laOutlookContant.Content = this.OLFolderName;
            }

        }

        /// <summary>
        /// While importing, it holds the host with e.Cancel and asks the worker to stop at its next
        /// check; when idle, e is left unchanged.
        /// </summary>
        public void Cancel(System.ComponentModel.CancelEventArgs e)
        {
            if( true == IsWorking)
            {
                e.Cancel       = true;
                bkWorkImport.CancelAsync();
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ChooseFolder(laOutlookContant, ref OLEntryID, ref OLStoreID, ref OLFolderName);
        }

        /// <summary>
        /// Shared folder picker. Init runs on a fresh instance with empty locals, and the label and
        /// the caller's three values are replaced only when SelectContactFolder succeeds, so
        /// closing the picker keeps the previous folder.
        /// </summary>
        internal static void ChooseFolder(Label laOutlookContant, ref string OLEntryID, ref string OLStoreID, ref string OLFolderName)
        {
            WSAOutlookImp            olImp = new WSAOutlookImp();
            string                  szTargetEntryID = null;
            string                  szTargetStoreID = null;
            string                  szTargetFolderName = null;

            if (olImp.Init( ref szTargetStoreID , ref szTargetEntryID, ref szTargetFolderName ))
            {
                if (olImp.SelectContactFolder(out szTargetEntryID, out szTargetStoreID, out szTargetFolderName))
                {
                    laOutlookContant.Content = szTargetFolderName;
                    OLFolderName = szTargetFolderName;
                    OLStoreID = szTargetStoreID;
                    OLEntryID = szTargetEntryID;
                }
            }
        }

        /// <summary>
        /// Saves the current ids, so a folder chosen here is what the next OnInit loads.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "OLImport", "OLEntryID", OLEntryID);
            WSSystem.GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "OLImport", "OLStoreID", OLStoreID);
            WSSystem.GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "OLImport", "OLFolderName", OLFolderName);

        }
    }
}
