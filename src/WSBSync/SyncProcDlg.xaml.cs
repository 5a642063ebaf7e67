/*
 * Drives a WPF dialog that logs on to Google contacts, reads both the Google contacts and the
 * local cards under the current target label, pairs them through a sync map loaded from a file,
 * shows the add, modify and delete counts, and on confirmation applies the changes and writes the
 * map back. The field m_ps is a state shared by the UI thread and a BackgroundWorker started in
 * the constructor. The worker's DoWork loop keeps re-reading it and runs login, read or write work
 * when it sees PS_LOGIN, PS_READ_INIT or PS_WRITE_INIT, while button1_Click and TreatEvent move it
 * between those steps. The worker reports back through ReportProgress, whose UserState code picks
 * the UI reaction: 1 for a state change handled by TreatEvent, 2 for a progress-bar value, 3 for
 * refreshing the counters. The loop returns once m_ps reaches PS_WRITE_FINISH, or breaks when a
 * cancellation is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WSBSystem;
using System.IO;
using System.Windows.Threading;
using GoogleContactPlugin.GoogleContactImpl;
using GoogleContactPlugin.GoogleContactInterface;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media.Animation;
using System.Threading;
using System.ComponentModel;
using WSBSyncAPP;

namespace WSBSync
{
    /// <summary>
    /// SyncProcDlg.xaml 的互動邏輯
    /// </summary>
    public partial class SyncProcDlg : Window
    {
        /// <summary>
        /// Google-side and local card sets; both are created lazily on the worker thread in the
        /// PS_LOGIN step and are linked into m_SyncMap by MapCards.
        /// </summary>
        private WSyncGoogleCards m_googleCards;
        private WSyncCards m_WCCards;
        /// <summary>
        /// Pairs the two card sets and holds each entry's Sync_Action plus the xlAdd/xlMod/xlDel
        /// success and fail counters shown by UpdateAMD; it is null until the PS_LOGIN step runs.
        /// </summary>
        private WSyncMap m_SyncMap;

        private SynchronizationContext context;

        private BackgroundWorker backgroundWorker1;
        /// <summary>
        /// Copied from the text boxes in button1_Click while in PS_ZERO, then read by LoginGoogle
        /// on the worker thread.
        /// </summary>
        private string stUser;
        private string stPassword;

        /// <summary>
        /// Created once in the PS_LOGIN step and reused for login, for reading contacts and for
        /// every write in WriteProc.
        /// </summary>
        private IGoogleContactInterface m_GoogleInstance;

        /// <summary>
        /// Returns the Google part of the sync setting; the other methods cast it to
        /// DataExchangeUserSetting for ID and password, and that cast throws InvalidCastException
        /// if the object is of another type.
        /// </summary>
        WSBSystem.AppSetting GetCurrAppSetting()
        {
            return WSSystem.GetSystem().GetSyncSetting().GoogleSetting;
        }

        /// <summary>
        /// Fills the login fields from the stored setting. A non-empty stored password is shown,
        /// locked and marked as kept, so login can go ahead with one click. Otherwise the password
        /// box is emptied, left editable and focused.
        /// </summary>
        public void LoadSetting()
        {
            textID.Text = ((WSBSystem.DataExchangeUserSetting)GetCurrAppSetting()).ID;   //donot allow user to change id.
            textID.IsReadOnly = true;

            string str;
            str = ((WSBSystem.DataExchangeUserSetting)GetCurrAppSetting()).Password;
            if ((str != null) && (str.Length > 0)) //cloud pass has been stored as appsetting. use it.
            {
                textPassword.Password = str;
                textPassword.IsEnabled = false;
                cbKeepPassword.IsChecked = true;
            }
            else
            {
                textPassword.Password = "";
                textPassword.IsEnabled = true;
                cbKeepPassword.IsChecked = false;
                textPassword.Focus();
            }
        }

        /// <summary>
        /// Writes the ID back and keeps the password only while the keep box is checked; unchecking
        /// it clears any stored password to null. Called from OnClosing, so it runs whenever the
        /// dialog closes.
        /// </summary>
        public void SaveSetting()
        {
            ((WSBSystem.DataExchangeUserSetting)GetCurrAppSetting()).ID = textID.Text;


            if (cbKeepPassword.IsChecked == true)
                ((WSBSystem.DataExchangeUserSetting)GetCurrAppSetting()).Password = textPassword.Password;
            else
                ((WSBSystem.DataExchangeUserSetting)GetCurrAppSetting()).Password = null;//for security, donot store this info.

        }
        /// <summary>
        /// Exposes the map built during the run so callers can read it after the dialog closes; it
        /// is null if login was never started.
        /// </summary>
        public WSyncMap SyncMap
        {
            get { return m_SyncMap; }
        }

        /// <summary>
        /// m_ps is the state that both threads read and write; TreatEvent,
        /// backgroundWorker1_DoWork, button1_Click and RunWorkerCompleted each move it on.
        /// </summary>
        PROGRESS_STATUS m_ps = PROGRESS_STATUS.PS_ZERO;
        /// <summary>
        /// Last percentage computed in InitGoogle.
        /// </summary>
        int m_nProg = 0;            //progress.

        /// <summary>
        /// Sets the compact start height and the hidden 0–100 bar, then starts the worker at once.
        /// With m_ps at PS_ZERO, its loop performs no step until button1_Click sets PS_LOGIN.
        /// DoWork reads the field m_ps, not the argument passed to RunWorkerAsync.
        /// </summary>
        public SyncProcDlg()
        {
            InitializeComponent();

            this.Height = 260;
            progressBar1.Maximum = 100.0;
            progressBar1.Minimum = 0;
            progressBar1.Visibility = Visibility.Hidden;

            LoadSetting();


            backgroundWorker1 = new BackgroundWorker();
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork += new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker1_ProgressChanged);
            backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker1_RunWorkerCompleted);

            m_ps = PROGRESS_STATUS.PS_ZERO;
            backgroundWorker1.RunWorkerAsync(m_ps);
            

        }

        /// <summary>
        /// Runs on the UI thread, called from ProgressChanged with code 1 and from
        /// RunWorkerCompleted, and updates the controls for the state the worker just reached. Two
        /// branches also move m_ps on, and that is what drives the next worker step.
        /// </summary>
        void TreatEvent()
        {
            switch (m_ps)
            {
                case PROGRESS_STATUS.PS_LOGIN_FINISH:
                    button1.Content = "Synchronize";

                    // Passing null removes the looping animation started at login. The bar can
                    // then be set to 0 and later follow the real values reported with code 2.
                    progressBar1.BeginAnimation(ProgressBar.ValueProperty, null);
                    progressBar1.Value = 0;

                    DoubleAnimation doubleanimationMove_1 = new DoubleAnimation(progressBar1.Height, progressBar1.Height + 20.0, TimeSpan.FromMilliseconds(1000));
                    progressBar1.BeginAnimation(ProgressBar.HeightProperty, doubleanimationMove_1);                  
                    
                    label8.Opacity = 0;
                    label8.Visibility = Visibility.Visible;
                    
                    DoubleAnimation fadeinanimation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(1000));                    
                    label8.BeginAnimation(Grid.OpacityProperty, fadeinanimation);

                    this.Height = this.Height + 20;
                    // Hands control back to the worker: its loop sees PS_READ_INIT and starts
                    // reading contacts. Without this the worker would keep looping idle after
                    // login.
                    m_ps = PROGRESS_STATUS.PS_READ_INIT;
                    break;
                case PROGRESS_STATUS.PS_LOGIN_FAIL:
                    progressBar1.BeginAnimation(ProgressBar.ValueProperty, null);
                    progressBar1.Value = 0;
                    progressBar1.Visibility = Visibility.Hidden;
                    button1.IsEnabled = true;
                    MessageBox.Show("Login fail");
                    textID.IsEnabled = true;
                    textPassword.IsEnabled = true;
                    // Back to PS_ZERO so that the next button1 click retries the login with the
                    // re-enabled fields.
                    m_ps = PROGRESS_STATUS.PS_ZERO;
                    break;
                case PROGRESS_STATUS.PS_READ_FINISH:
                    UpdateAMD();
                    // When IsNeedAction reports false, the write step is skipped. Setting
                    // PS_WRITE_FINISH makes the worker's loop return and leaves button1 as Finish.
                    // Otherwise button1 is enabled, and a click moves to PS_WRITE_INIT.
                    if (m_SyncMap.IsNeedAction() == false)
                    {
                        button1.Content = "Finish";
                        button1.IsEnabled = true;
                        button2.IsEnabled = false;

                        m_ps = PROGRESS_STATUS.PS_WRITE_FINISH;
                    }
                    else
                    {
                        button1.IsEnabled = true;
                    }

                    label8.Visibility = Visibility.Hidden;
                    progressBar1.Visibility = Visibility.Hidden;
                    // Grows the window from its current height to 400 over one second to make room
                    // for the result grid.
                    DoubleAnimation animationExpand = new DoubleAnimation(this.Height, 400, TimeSpan.FromMilliseconds(1000));                    
                    this.BeginAnimation(Window.HeightProperty, animationExpand);

                    GridResult.Opacity = 0;
                    GridResult.Visibility = Visibility.Visible;
                    DoubleAnimation fadeinanimation_1 = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(800));                    
                    GridResult.BeginAnimation(Grid.OpacityProperty, fadeinanimation_1);

                    break;
                // Reached after the write step, or forced by RunWorkerCompleted on error; button1
                // now closes the dialog and button2 is disabled.
                case PROGRESS_STATUS.PS_WRITE_FINISH:
                    button1.IsEnabled = true;
                    button1.Content = "Finish";                 
                    button2.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// UserState carries a code from the worker: 1 after m_ps changed, 2 with a percentage from
        /// InitGoogle, and 3 after each WriteProc entry so the counters refresh live. The unboxing
        /// cast requires every ReportProgress call to pass an int.
        /// </summary>
        void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            switch ((int)e.UserState)
            {
                case 1:
                    TreatEvent();
                    break;
                 case 2:
                    progressBar1.Value = e.ProgressPercentage;
                    break;
                 case 3:
                    UpdateAMD();
                    break;
            }         

        }

        /// <summary>
        /// Runs on the UI thread when DoWork ends, whether by returning at PS_WRITE_FINISH, by
        /// cancellation or by an exception. On an exception it shows the message and forces
        /// PS_WRITE_FINISH, so TreatEvent offers Finish.
        /// </summary>
        void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                progressBar1.BeginAnimation(ProgressBar.ValueProperty, null);
                progressBar1.Visibility = Visibility.Hidden;
                MessageBox.Show("Synchronize fail: " + e.Error.Message);
                m_ps = PROGRESS_STATUS.PS_WRITE_FINISH;
                TreatEvent();
            }
            // m_bWandExit is set only by button2_Click, so a cancellation from btnCancel_Click
            // ends the worker but leaves the dialog open.
            if (m_bWandExit == true) //close Dialog from wand request.
            {
                this.Close();
            }            
            return;
        }

        /// <summary>
        /// Only requests cancellation. DoWork notices it at the top of its loop or between
        /// WriteProc entries, and never in the middle of login or reading.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// Polls m_ps in a loop without waiting. Idle states such as PS_ZERO, PS_LOGIN_FINISH and
        /// PS_READ_FINISH just go round again until the UI thread changes m_ps.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            while (true)
            {               
                // Checked here and between WriteProc entries; setting e.Cancel marks the run as
                // cancelled for RunWorkerCompleted.
                if (worker.CancellationPending)
                {
                    e.Cancel = true;                    
                    break;
                }
                else
                {
                    switch (m_ps)
                    {
                        case PROGRESS_STATUS.PS_LOGIN:
                            // Created on the first login attempt only; a retry after PS_LOGIN_FAIL
                            // reuses the same objects.
                            if (m_SyncMap == null)
                                m_SyncMap = new WSyncMap();

                            if (m_GoogleInstance == null)
                                m_GoogleInstance = new GoogleContactImpl();

                            if (m_googleCards == null)
                                m_googleCards = new WSyncGoogleCards();

                            if (m_WCCards == null)
                                m_WCCards = new WSyncCards();


                            if (LoginGoogle())
                            {
                                m_ps = PROGRESS_STATUS.PS_LOGIN_FINISH;
                            }
                            else
                                m_ps = PROGRESS_STATUS.PS_LOGIN_FAIL;
                            // m_ps is set before reporting so that TreatEvent, which switches on
                            // m_ps, sees the login outcome. Progress 0 with code 1 leaves the bar
                            // value alone.
                            worker.ReportProgress(0, 1);//login finish.  

                            break;
                        case PROGRESS_STATUS.PS_READ_INIT:
                            // m_ps moves to PS_READ_FINISH whatever InitSyncProc returns, and
                            // TreatEvent then shows the counters the map holds.
                            if (InitSyncProc(ref worker))
                            {                    
                            }
                            m_ps = PROGRESS_STATUS.PS_READ_FINISH;
                            worker.ReportProgress(0, 1);//read finish.  
                            break;
                        case PROGRESS_STATUS.PS_READ_FINISH://once finish, it keep this status.
                            break;
                        case PROGRESS_STATUS.PS_WRITE_INIT:
                            // Writes first and saves the map afterwards, so the saved file holds
                            // the bSyncLinkExist values set by WriteProc. A WriteProc that
                            // returned early on cancellation still leads to the save.
                            WriteProc(ref m_GoogleInstance, ref worker);
                            WriteSyncMap();

                            m_ps = PROGRESS_STATUS.PS_WRITE_FINISH;
                            worker.ReportProgress(0, 1);
                            break;
                        case PROGRESS_STATUS.PS_WRITE_FINISH:
                            
                            return;//once finish, read thread donot exist.
                        default:
                            break;
                    }
                }               
            }           
        }


        /// <summary>
        /// Builds the comparison in a fixed order: Google contacts, then local cards, then the
        /// saved map from file, and only then MapCards, which needs all three loaded. It stops at
        /// the first step that returns false.
        /// </summary>
        bool InitSyncProc(ref BackgroundWorker worker)
        {


            bool bResult;
            bResult = InitGoogle(ref worker);

            if (bResult == false)
                return false;

            bResult = InitWC(ref worker);

            if (bResult == false)
                return false;

            bResult = InitSyncMap();

            if (bResult == false)
                return false;

            MapCards();

            return true;
        }

        /// <summary>
        /// Both card sets must be linked before MapCards pairs the entries. CalculateAMD runs last
        /// to fill the counters that UpdateAMD displays.
        /// </summary>
        void MapCards()
        {
            m_googleCards.LinkMap(ref m_SyncMap);
            m_WCCards.LinkMap(ref m_SyncMap);
            m_SyncMap.MapCards();
            m_SyncMap.CalculateAMD();
        }

        /// <summary>
        /// Loads the previous run's map from the file named in the Google setting, then returns
        /// true unconditionally.
        /// </summary>
        bool InitSyncMap()
        {
            String stMapFile;
            stMapFile = GetCurrAppSetting().SyncMapFile;
            m_SyncMap.LoadFromFile(stMapFile);

            return true;
        }

        /// <summary>
        /// Creates the folder of the map file when it is missing so WriteToFile has a place to
        /// write, then saves the map.
        /// </summary>
        bool WriteSyncMap()
        {
            String stMapFile;
            stMapFile = GetCurrAppSetting().SyncMapFile;

            string folderName = System.IO.Path.GetDirectoryName(stMapFile);

            if(Directory.Exists(folderName) == false)    
                Directory.CreateDirectory(folderName);

            m_SyncMap.WriteToFile(stMapFile);

            return true;
        }

        public void ReturnCard(int nIdx)
        {

        }


        /// <summary>
        /// Queries the current project's database for cards carrying the current target label and
        /// loads them as the local side of the sync. The query condition is initialised, given the
        /// label, then completed into the qc passed to GetCard.
        /// </summary>
        bool InitWC(ref BackgroundWorker worker)
        {
            List<WSBKernel.WSCard> cards = new List<WSBKernel.WSCard>();

            WSSystem.GetSystem().GetDB().InitialQueryCondiction();

            WSSystem.GetSystem().GetDB().SetQueryLabelID(GetCurrAppSetting().CurrTargetLabel);

            WCSQLDB.QueryCondiction qc = WSSystem.GetSystem().GetDB().CompleteQueryCondiction(null);
            WSSystem.GetSystem().GetDB().GetCard(WSSystem.GetSystem().GetCurrProject().DBID, qc, out cards);

            m_WCCards.LoadFromCardList(ref cards);


            return true;
        }

        /// <summary>
        /// Returns the result of LogOn with the credentials captured in button1_Click.
        /// </summary>
        bool LoginGoogle()
        {
            if (m_GoogleInstance.LogOn(stUser, stPassword) == true)
                return true;
            else
            {
            }
            return false;
        }


        /// <summary>
        /// Lists every Google contact by index and keeps only those whose URI and update time could
        /// be read. Progress is 100*i/nCount with integer division, so for 4 contacts the bar gets
        /// 0, 25, 50 and 75. With nCount 0 the loop does not run and no division by zero occurs.
        /// </summary>
        bool InitGoogle(ref BackgroundWorker worker)
        {
            //get contact count
            int nCount = 0;     //the total contact count
            m_GoogleInstance.GetContactCount(ref nCount);

            for (int i = 0; i < nCount; ++i)      
            {
                WSyncGoogleCard googleCard = new WSyncGoogleCard();
                if (m_GoogleInstance.GetContactURIByIndex(i, ref googleCard.strGoogleURL, ref googleCard.dtGoogleUpdateTime) == true)
                {
                    m_googleCards.AddCard(ref googleCard);
                }
                m_nProg = 100 * i / nCount;
                worker.ReportProgress(m_nProg, 2);
            }

  
            return true;
        }

     
        /// <summary>
        /// Shows the six add, modify and delete counters for both sides. It touches controls, so it
        /// is reached on the UI thread through ProgressChanged or TreatEvent.
        /// </summary>
        void UpdateAMD()
        {
            lbAPAdd.UpdateValue(m_SyncMap.xlAddAp);
            lbWCAdd.UpdateValue(m_SyncMap.xlAddWC);
            lbAPModify.UpdateValue(m_SyncMap.xlModAp);
            lbWCModify.UpdateValue(m_SyncMap.xlModWC);
            lbAPDelete.UpdateValue(m_SyncMap.xlDelAp);
            lbWCDelete.UpdateValue(m_SyncMap.xlDelWC);

        }

        /// <summary>
        /// Applies each map entry's Sync_Action in order and counts successes and failures in the
        /// matching counter. It leaves bSyncLinkExist recording whether the pair counts as linked
        /// for the next run.
        /// </summary>
        void WriteProc(ref IGoogleContactInterface rGoogleInstance, ref BackgroundWorker worker)
        {
            bool bResult = false;

            for (int i = 0; i < m_SyncMap.Count; i++)
            {
                if (worker.CancellationPending)
                    return;

                m_SyncMap[i].bSyncLinkExist = false;               //disable sync link for safety, to add sync link just after success synced.   
                
                // An add keeps the link only on success and a delete only on failure. A modify or
                // SA_NOCHANGE always keeps it, and any other action leaves it false.
                switch(m_SyncMap[i].m_SyncAction)
                {
                    case WSBSyncAPP.Sync_Action.SA_ADD_AP:
                        bResult = m_SyncMap[i].AddAP(ref rGoogleInstance);
                        if (bResult == true)
                        {
                            m_SyncMap.xlAddAp.nSuccess++;
                            m_SyncMap[i].bSyncLinkExist = true;
                        }                       
                        else
                        {
                            m_SyncMap[i].bSyncLinkExist = false;
                            m_SyncMap.xlAddAp.nFail++;
                        }
                        break;
                    case WSBSyncAPP.Sync_Action.SA_MODIFY_AP:
                        bResult = m_SyncMap[i].UpdateAP(ref rGoogleInstance);
                        if (bResult == true)
                            m_SyncMap.xlModAp.nSuccess++;
                        else
                        {
                            m_SyncMap.xlModAp.nFail++;
                        }
                        m_SyncMap[i].bSyncLinkExist = true;
                        break;
                    case WSBSyncAPP.Sync_Action.SA_DELETE_AP:
                        bResult = m_SyncMap[i].DeleteAPP(ref rGoogleInstance);
                        if (bResult == true)
                        {
                            m_SyncMap[i].bSyncLinkExist = false;
                            m_SyncMap.xlDelAp.nSuccess++;
                        }
                        else
                        {
                            m_SyncMap.xlDelAp.nFail++;
                            m_SyncMap[i].bSyncLinkExist = true;
                        }
                        break;
                    case WSBSyncAPP.Sync_Action.SA_ADD_WC:
                        bResult = m_SyncMap[i].AddWC(ref rGoogleInstance, GetCurrAppSetting().CurrTargetLabel);
                        if (bResult == true)
                        {
                            m_SyncMap[i].bSyncLinkExist = true;
                            m_SyncMap.xlAddWC.nSuccess++;
                        }
                        else
                        {
                            m_SyncMap[i].bSyncLinkExist = false;
                            m_SyncMap.xlAddWC.nFail++;
                        }
                        break;
                    case WSBSyncAPP.Sync_Action.SA_MODIFY_WC:
                        bResult = m_SyncMap[i].UpdateWC(ref rGoogleInstance);
                        if (bResult == true)
                        {
                            m_SyncMap.xlModWC.nSuccess++;
                        }
                        else
                        {
                            m_SyncMap.xlModWC.nFail++;
                        }
                        m_SyncMap[i].bSyncLinkExist = true;
                        break;
                    case WSBSyncAPP.Sync_Action.SA_DELETE_WC:
                        bResult = m_SyncMap[i].DeleteWC();
                        if (bResult == true)
                        {
                            m_SyncMap.xlDelWC.nSuccess++;
                            m_SyncMap[i].bSyncLinkExist = false;
                        }
                        else
                        {
                            m_SyncMap[i].bSyncLinkExist = true;
                            m_SyncMap.xlDelWC.nFail++;
                        } 
                        break;
                    case WSBSyncAPP.Sync_Action.SA_NOCHANGE:
                        m_SyncMap[i].bSyncLinkExist = true;
                        break;
                    default:
                        break;
                }
                 // Code 3 makes the UI thread refresh the counters after each entry.
                 worker.ReportProgress(0,3);
            }
        }

        /// <summary>
        /// Acts on m_ps: it starts login from PS_ZERO, starts writing from PS_READ_FINISH and
        /// closes after PS_WRITE_FINISH. Clicks in other states do nothing.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {          
            switch(m_ps)
            {
                case PROGRESS_STATUS.PS_ZERO:
                     stUser = textID.Text;
                     stPassword = textPassword.Password;

                     // Empty fields stop here with a message and m_ps stays PS_ZERO, so the user
                     // can correct them and click again.
                     if ((stUser == null) || (stUser.Length == 0))
                     {
                         MessageBox.Show("Account ID is empty.");
                         break;
                     }
                     else if ((stPassword == null) || (stPassword.Length == 0))
                     {
                         MessageBox.Show("Password is empty.");
                         break;
                     }


                    button1.IsEnabled = false;
                    textID.IsEnabled = false;
                    // A 0–100 animation repeated every second shows activity while the login of
                    // unknown length runs; TreatEvent removes it afterwards.
                    DoubleAnimation doubleanimation = new DoubleAnimation(0, 100, TimeSpan.FromMilliseconds(1000));
                    doubleanimation.RepeatBehavior = RepeatBehavior.Forever;
                   progressBar1.Visibility = Visibility.Visible;                    
                    progressBar1.BeginAnimation(ProgressBar.ValueProperty, doubleanimation);
                     
                     textPassword.IsEnabled = false;
                     // The worker's loop picks this up and performs the login.
                     m_ps = PROGRESS_STATUS.PS_LOGIN;
                     break;
                case PROGRESS_STATUS.PS_READ_FINISH:
                     button1.IsEnabled = false;
                     // The worker sees PS_WRITE_INIT and runs WriteProc; button1 stays disabled
                     // until TreatEvent handles PS_WRITE_FINISH.
                     m_ps = PROGRESS_STATUS.PS_WRITE_INIT;
                     break;
                case PROGRESS_STATUS.PS_WRITE_FINISH:
                     this.Close();
                     break;
                case PROGRESS_STATUS.PS_WRITE_INIT:
                    break;
                default:
                    break;
            }            
        }


        /// <summary>
        /// Set by button2_Click so that RunWorkerCompleted closes the dialog once the worker has
        /// stopped.
        /// </summary>
        bool m_bWandExit = false;
        /// <summary>
        /// Closes through cancellation rather than directly, so the dialog closes only after DoWork
        /// has ended.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            m_bWandExit = true;
            backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// Requests cancellation and saves the login setting; it does not wait for the worker to
        /// end.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            backgroundWorker1.CancelAsync();
            SaveSetting();
        }

        WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }

        /// <summary>
        /// Builds a sample card with fixed name, company, phone, address, e-mail, web, IM and
        /// user-defined values, and stores it in the current project's database. It then merges a
        /// second sample card into it, clones it and raises the card-inserted event.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            
            WSBKernel.WSCard WSC = new WSBKernel.WSCard(WSBKernel.CARD_USE_FOR.CUR_NAMECARD, WCSQLDB.WCSpecCategory.ToSpecString(WSBKernel.WCSpecCate.SEARCHDB),
               WSBKernel.WCLabelID.CI_WC_SYS_WORK, WSBKernel.CARD_STATUS.CS_UPDATE, WSBKernel.CARD_SIDE_TYPE.CST_SINGLE,
               WSBKernel.CARD_CREATE_TYPE.CCT_SCANNED);


            int cardi = WSC.Name.AddEmpty();
            WSC.Name[cardi].FirstName = "alexddd";
            WSC.Name[cardi].LastName = "smithxx";
            WSC.Name[cardi].Prefix = "dr";

            cardi = WSC.Organization.AddEmpty();
            WSC.Organization[cardi].Company = "dd";
            WSC.Organization[cardi].Department = "soft rt";
            WSC.Organization[cardi].Position = "pooooo";


            WSC.NickName.SetFieldString(WSBKernel.WCFieldID.WSFIELD8208, "alex1");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD305, "0900000000");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD176, "241241234");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD272, "324234234");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD177, "off2");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD178, "off3");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD183, "off8");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD182, "off7");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD187, "off12");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD188, "off13");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD189, "off14");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD190, "off15");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD191, "off16");            
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD179, "off4");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD180, "off5");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD181, "off6");
            WSC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD304, "Mobile1");

            GetSystem().GetDisplayCard().GroupName(WSBKernel.SHARE_GROUP.SG_ADDRESSBOOK);
            GetSystem().GetDisplayCard().CateName(WSBKernel.WCFieldCateID.WSFC_PHONE);
            GetSystem().GetDisplayCard().FieldName(WSBKernel.WCFieldID.WSFIELD32);
            GetSystem().GetDisplayCard().AddrName(WSBKernel.AddrID.Addr_Line_1);

            // The address data sits in the object returned by GetBinInfo, so each property is set
            // through a cast of that object.
            WSBKernel.WSField addrf = new WSBKernel.WSField(WSBKernel.WCFieldID.WSFIELD128);
            ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).city = "taypei";
            ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).Street = "sds";
            ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).zip = "dds";
            ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).SetCountryKey("TW");
            ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).SetCountryCode(WSBKernel.MLG_COUNTRYCODE.strID.TW);            
            int nCountryCodeCount =((WSBKernel.WXAddressObject)addrf.GetBinInfo()).CountryCodeCount;
            WSBKernel.XCountryCodeCell cell = ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).GetCountryKeyCell(0);
            ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).SetCountryKey(cell.Key);
            ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).state="sfdsfd";
            ((WSBKernel.WXAddressObject)addrf.GetBinInfo()).Fmt = WSBKernel.ADDR_FMT.AF_STATE_ZIP_COUNTRY;

            WSC.Address.Add(addrf);
            ((WSBKernel.WXAddressObject)WSC.Address[0].GetBinInfo()).city = "ddd";
            ((WSBKernel.WXAddressObject)WSC.Address[0].GetBinInfo()).zip = "dssdfsfd";

            WSC.CardStauts = WSBKernel.CARD_STATUS.CS_UPDATE;
            WSC.CreateType = WSBKernel.CARD_CREATE_TYPE.CCT_SCANNED;

            WSC.EMail.SetFieldString(WSBKernel.WCFieldID.WSFIELD352,"tester@sample.example");
            WSC.Web.SetFieldString(WSBKernel.WCFieldID.WSFIELD400, "www.sample.example");
            WSC.Ims.SetFieldString(WSBKernel.WCFieldID.WSFIELD8528, "234324324");
            WSC.Ims[1] = new WSBKernel.WSField(WSBKernel.WCFieldID.WSFIELD8496, "23423423dd4");


            WSC.FrontRecogCharSet = WSBKernel.WRECOG_CharSet.RCS_CHARSET_932_JAPAN;
            WSC.BackRecogCharSet = WSBKernel.WRECOG_CharSet.RCS_CHARSET_949_KOREAN;
            WSC.CorporationNum = new WSBKernel.WSField(WSBKernel.WCFieldID.WSFIELD1056, "ddd");
            WSC.UserDefine.SetFieldString(WSBKernel.WCFieldID.WSFIELD768, "hello");
            WSC.UserDefine.SetFieldString(WSBKernel.WCFieldID.WSFIELD784, "ccccc");
            WSC.UserDefine[0] = new WSBKernel.WSField(WSBKernel.WCFieldID.WSFIELD768, "33333");

            WSC.CardStauts = WSBKernel.CARD_STATUS.CS_NORMAL;
            WSC.CardSideType = WSBKernel.CARD_SIDE_TYPE.CST_NONE;

        WSC.BackRecogCharSet = WSBKernel.WRECOG_CharSet.RCS_CHARSET_932_JAPAN;
        WSC.FrontRecogCharSet = WSBKernel.WRECOG_CharSet.RCS_CHARSET_ISO8859_2;
        WSC.CreateType = WSBKernel.CARD_CREATE_TYPE.CCT_SCANNED;
        WSBKernel.WSField WSF2 = new WSBKernel.WSField(WSBKernel.WCFieldID.WSFIELD400, "https://www.facebook.com/");
        WSBKernel.WSField WSF3 = new WSBKernel.WSField(WSBKernel.WCFieldID.WSFIELD400, "www.mobile01.com/topicdetail.php?f=566&t=2886030/");
        WSC.Web.Add(WSF2);
        WSC.Web.Add(WSF3);

        WSC.PackExtraInfo();
        WSBKernel.WSField wsf = new WSBKernel.WSField(WSBKernel.WCFieldID.WSFIELD8320);
        wsf.SetValue(DateTime.Now);
        WSC.SetField(ref wsf);

            GetSystem().GetDB().AddCard(GetSystem().GetCurrProject().DBID, WSC);

            
            WSBKernel.WSCard new_WC = new WSBKernel.WSCard(WSBKernel.CARD_USE_FOR.CUR_NAMECARD);

            cardi = new_WC.Name.AddEmpty();
            new_WC.Name[cardi].FirstName = "alexddd";
            new_WC.Name[cardi].LastName = "smithxx";
            new_WC.Name[cardi].Prefix = "dr";


            cardi = new_WC.Name.AddEmpty();
            new_WC.Name[cardi].FirstName = "xxxxx";            
            new_WC.Name[cardi].LastName = "ddsss";
            new_WC.Name[cardi].Prefix = "dar";

            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD187, "off12");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD188, "aoff13");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD189, "aoff14");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD190, "aoff15");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD191, "aoff16");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD191, "aoff16");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD191, "aoff16");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD191, "aoff16");

            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD186, "aoff11");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD185, "aoff10");
            new_WC.Phone.SetFieldString(WSBKernel.WCFieldID.WSFIELD184, "aoff9");

            bool bmerge=WSC.MergeCard(new_WC);
            // Clone returns a new object graph, so changing new_WC2's category does not touch WSC;
            // the null check covers a failed clone.
            WSBKernel.WSCard new_WC2 = Clone(WSC);
            if (new_WC2 != null)
                new_WC2.Category[0].ID = WCSQLDB.WCSpecCategory.ToSpecString(WSBKernel.WCSpecCate.SEARCHDB);
            GetSystem().GetEvent().NotifyCardInserted(this, WSC);
        }

        /// <summary>
        /// Deep-copies a card with a BinaryFormatter round trip through a memory stream. Returns
        /// null when WSCard is not marked serializable or when deserializing throws; an exception
        /// from Serialize is not caught.
        /// </summary>
        public static WSBKernel.WSCard Clone(WSBKernel.WSCard source)
        {
            if (typeof(WSBKernel.WSCard).IsSerializable == true)
            {
                BinaryFormatter formatter = new BinaryFormatter();
                using (Stream stream = new MemoryStream())
                {
                    formatter.Serialize(stream, source);
                    // Rewinds so that Deserialize reads from the start of what was just written.
                    stream.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        return (WSBKernel.WSCard)formatter.Deserialize(stream);
                    }
                    catch(Exception)
                    {
                        return null;
                    }                          
                }
            }
            return null;                        
        }

        /// <summary>
        /// Return moves focus from the ID box to the password box.
        /// </summary>
        private void textID_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
                textPassword.Focus();
        }

        /// <summary>
        /// Return acts like a click on button1. Passing null works because button1_Click does not
        /// read its event arguments.
        /// </summary>
        private void textPassword_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                button1_Click(sender, null);
            }
        }
             
    }
}
