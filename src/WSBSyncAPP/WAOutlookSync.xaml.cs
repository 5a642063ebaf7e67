/*
 * Runs a one-window Outlook contact synchronization as a state machine held in m_ps, which both
 * the UI thread and a BackgroundWorker read and write. The worker's DoWork loop polls m_ps and
 * does the login, read and write phases. After each phase it reports UserState 1, so TreatEvent
 * updates the window on the UI thread and advances the state; UserState 2 moves the progress bar
 * and 3 refreshes the add/modify/delete counters. The read phase lists Outlook contacts and
 * database cards, loads the saved sync map and computes actions; a second button1 click starts the
 * write phase, which applies them and saves the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using System.Xml.Serialization;
using System.IO;

using System.Windows.Media.Animation;

using WSBKernel;
using WSBSystem;
using System.ComponentModel;
using WCSQLDB;


namespace WSBSyncAPP
{
    /// <summary>
    /// Phases of the sync run, kept in m_ps. button1_Click moves PS_ZERO to PS_LOGIN and
    /// PS_READ_FINISH to PS_WRITE_INIT. DoWork moves PS_LOGIN to PS_LOGIN_FINISH, PS_READ_INIT to
    /// PS_READ_FINISH or PS_LOGIN_FAIL, and PS_WRITE_INIT to PS_WRITE_FINISH. TreatEvent moves
    /// PS_LOGIN_FINISH to PS_READ_INIT and PS_LOGIN_FAIL back to PS_ZERO.
    /// </summary>
    enum PROGRESS_STATUS
    {
        PS_ZERO = 0,
        PS_LOGIN,
        PS_LOGIN_FINISH,
        PS_LOGIN_FAIL,
        PS_READ_INIT,
        PS_READ_ING, // 目前不能略過Reading,所以沒有用
        PS_READ_FINISH,
        PS_WRITE_INIT,
        PS_WRITE_ING, // 目前不能略過Writing,所以沒有用
        PS_WRITE_FINISH,
    };

    /// <summary>
    /// WAOutlookSync class.
    /// </summary>
    public partial class WAOutlookSync : Window
    {
        /// <summary>
        /// Outlook-side contacts read by InitApp and linked into m_SyncMap by MapCards.
        /// </summary>
        private WSyncAppCards m_AppCards;
        /// <summary>
        /// Database cards loaded by InitWC for the current target label.
        /// </summary>
        private WSyncCards m_WCCards;
        /// <summary>
        /// Pairs of Outlook and database records loaded from the saved map file; after MapCards
        /// each item carries the action that WriteProc performs.
        /// </summary>
        private WSyncMap m_SyncMap;

        /// <summary>
        /// Created and started in the constructor, so DoWork is already polling before the user
        /// clicks anything.
        /// </summary>
        BackgroundWorker backgroundWorker1;

        private string stUser ;
        private string stPassword ;

        /// <summary>
        /// Written by both the UI thread and the worker; each side advances it only from the states
        /// it handles (see PROGRESS_STATUS), and DoWork re-reads it on every loop pass.
        /// </summary>
        private PROGRESS_STATUS m_ps = PROGRESS_STATUS.PS_ZERO;

        /// <summary>
        /// Outlook access object, created in the login phase and passed to every write action.
        /// </summary>
        private WSAOutlookImp m_Imp;
        /// <summary>
        /// Last percentage reported by InitApp while reading contacts.
        /// </summary>
        private int m_nProg = 0;
        
        /// <summary>
        /// Returns the Outlook section of the system's sync settings; every setting this window
        /// reads or saves goes through this call.
        /// </summary>
        private AppSetting GetCurrAppSetting() 
        {
            return WSSystem.GetSystem().GetSyncSetting().OutlookSetting; 
        }

        /// <summary>
        /// Set by button2 so that RunWorkerCompleted closes the window once the cancelled worker
        /// has stopped.
        /// </summary>
        private bool m_bWandExit = false;


        #region Member

        public WSyncMap SyncMap
        {
            get { return m_SyncMap; }
        }
        #endregion


        #region Public functions


        /// <summary>
        /// Starts the worker at once with m_ps at PS_ZERO. DoWork has no case for PS_ZERO, so it
        /// keeps looping until button1_Click sets PS_LOGIN. The progress bar starts hidden and the
        /// window starts at 260 units; TreatEvent grows both later.
        /// </summary>
        public WAOutlookSync()
        {
            InitializeComponent();

            this.Height = 260;
            progressBar1.Maximum = 100;
            progressBar1.Minimum = 0;
            progressBar1.Visibility = Visibility.Hidden;
            
            #region backgroundWorker1 setting

            backgroundWorker1 = new BackgroundWorker();

            // Create a background worker thread that ReportsProgress &
            // SupportsCancellation                         
            // Hook up the appropriate events.
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork +=
                new DoWorkEventHandler(backgroundWorker1_DoWork);
            backgroundWorker1.ProgressChanged +=
                new ProgressChangedEventHandler(
            backgroundWorker1_ProgressChanged);
            backgroundWorker1.RunWorkerCompleted +=
                new RunWorkerCompletedEventHandler(
            backgroundWorker1_RunWorkerCompleted);

            m_ps = PROGRESS_STATUS.PS_ZERO;
            // The argument is not read by DoWork, which reads m_ps directly.
            backgroundWorker1.RunWorkerAsync(m_ps);
            #endregion


        }

        /// <summary>
        /// Runs on the UI thread from ProgressChanged (UserState 1) and from RunWorkerCompleted. It
        /// reacts to the state the worker just set, and for PS_LOGIN_FINISH and PS_LOGIN_FAIL it
        /// sets the next state the worker will pick up.
        /// </summary>
        private void TreatEvent()
        {
            switch (m_ps)
            {
                case PROGRESS_STATUS.PS_LOGIN_FINISH:
                    button1.Content = "Synchronize";
                    // Passing null removes the endless value animation started in button1_Click;
                    // while that animation runs, it overrides the assignment of 0 below.
                    progressBar1.BeginAnimation(ProgressBar.ValueProperty, null);
                    progressBar1.Value = 0;

                    // Grows the bar by 20 over one second and the window by the same 20, then
                    // fades label8 in.
                    DoubleAnimation dAniProgressBar = new DoubleAnimation(
                        progressBar1.Height,
                        progressBar1.Height + 20,
                        TimeSpan.FromMilliseconds(1000));
                    progressBar1.BeginAnimation(ProgressBar.HeightProperty, dAniProgressBar);
                    label8.Opacity = 0;
                    label8.Visibility = Visibility.Visible;
                    DoubleAnimation dAnilabel8 = new DoubleAnimation(
                        0,
                        1,
                        TimeSpan.FromMilliseconds(1000));
                    label8.BeginAnimation(ProgressBar.OpacityProperty, dAnilabel8);


                    this.Height += 20;
                    // Handing PS_READ_INIT to the worker starts the read phase; until this runs,
                    // the worker loops idle in PS_LOGIN_FINISH.
                    m_ps = PROGRESS_STATUS.PS_READ_INIT;
                    break;
                                
                case PROGRESS_STATUS.PS_LOGIN_FAIL:
                    progressBar1.BeginAnimation(ProgressBar.ValueProperty, null);
                    progressBar1.Value = 0;
                    progressBar1.Visibility = Visibility.Hidden;

                    button1.IsEnabled = true;
                    MessageBox.Show("Login fail");
                    // Back to PS_ZERO, so the next button1 click retries from login while the
                    // worker keeps looping.
                    m_ps = PROGRESS_STATUS.PS_ZERO;
                    break;

                case PROGRESS_STATUS.PS_READ_FINISH:

                    // Shows the nCount totals computed by CalculateAMD.
                    UpdateAMD();

                    // When some action is pending, button1 (already labelled Synchronize) waits
                    // for a click to start writing. Otherwise the run jumps straight to
                    // PS_WRITE_FINISH, which makes DoWork return.
                    if (m_SyncMap.IsNeedAction())
                    {
                        button1.IsEnabled = true;
                    }
                    else
                    {
                        button1.Content = "Finish";
                        button1.IsEnabled = true;
                        button2.IsEnabled = false;
                        m_ps = PROGRESS_STATUS.PS_WRITE_FINISH;
                    }
                   
                    label8.Visibility = Visibility.Hidden;
                    {
                        progressBar1.Visibility = Visibility.Hidden;
                        // Expands the window to 400 over one second and fades the results grid in
                        // over 800 ms.
                        DoubleAnimation dAniWindow = new DoubleAnimation(
                            this.Height,
                            400,
                            TimeSpan.FromMilliseconds(1000));
                        this.BeginAnimation(ProgressBar.HeightProperty, dAniWindow);

                        GridResult.Opacity = 0;
                        GridResult.Visibility = Visibility.Visible;
                        DoubleAnimation dAnilabel = new DoubleAnimation(
                            0,
                            1,
                            TimeSpan.FromMilliseconds(800));
                        GridResult.BeginAnimation(ProgressBar.OpacityProperty, dAnilabel);
                    }

                    break;

                // Reached after the write phase or after the worker threw; button1 then closes the
                // window and button2 is disabled.
                case PROGRESS_STATUS.PS_WRITE_FINISH:
                    button1.IsEnabled = true;
                    button1.Content = "Finish";
                    button2.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// UserState carries the message kind rather than the percentage: 1 runs TreatEvent, 2 sets
        /// the bar from ProgressPercentage, 3 refreshes the counters. The cast relies on every
        /// ReportProgress call passing an int state, as each call in this class does.
        /// </summary>
        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The progress percentage is a property of e 

            switch((int)e.UserState)
            {
                case 1: //event
                    TreatEvent();
                    break;
                case 2: //progress
                    progressBar1.Value = e.ProgressPercentage;
                    break;
                case 3: //update number
                    UpdateAMD();
                    break;
            }
        }

        /// <summary>
        /// Runs on the UI thread when DoWork returns, is cancelled or throws. An exception from any
        /// phase ends the run in PS_WRITE_FINISH, so button1 offers Finish. The window closes here
        /// only when button2 asked for it, not after a cancel from btnCancel_Click or OnClosing.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                progressBar1.BeginAnimation(ProgressBar.ValueProperty, null);
                progressBar1.Visibility = Visibility.Hidden;
                MessageBox.Show("Synchronize fail: " + e.Error.Message);
                m_ps = PROGRESS_STATUS.PS_WRITE_FINISH;
                TreatEvent();
            }
            if(m_bWandExit)
                this.Close();
        }

        /// <summary>
        /// Only requests cancellation; DoWork notices it at the top of its loop, and WriteProc
        /// notices it between items.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// Polls m_ps in an endless loop on the worker thread. States with no case (PS_ZERO,
        /// PS_LOGIN_FINISH, PS_LOGIN_FAIL) and PS_READ_FINISH do nothing and loop again, waiting
        /// for the UI thread to move the state. PS_WRITE_FINISH ends the method.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // This is the time-consuming operation that should report progress.

            while (true)
            {
                // Periodically report progress to the main thread so that it can
                // update the UI.                
                if (worker.CancellationPending == true)
                {
                    // Marks the result as cancelled; RunWorkerCompleted runs next.
                    e.Cancel = true;
                    break;  // Break out of the loop and stop the operation.
                }

                switch (m_ps)
                {
                    case PROGRESS_STATUS.PS_LOGIN:
                        // Each object is created only if it is still null, so a retry after a
                        // failed login reuses the same map, Outlook object and card lists.
                        if (null == m_SyncMap)
                            m_SyncMap = new WSyncMap();

                        if (null == m_Imp)
                            m_Imp = new WSAOutlookImp();

                        if (null == m_AppCards)
                            m_AppCards = new WSyncAppCards();

                        if (null == m_WCCards)
                            m_WCCards = new WSyncCards();
                        
                        m_ps = PROGRESS_STATUS.PS_LOGIN_FINISH;
                        // ReportProgress returns without waiting for the UI, so the loop keeps
                        // spinning in PS_LOGIN_FINISH until TreatEvent sets PS_READ_INIT.
                        worker.ReportProgress(0, 1);
                        break;
                    

                    case PROGRESS_STATUS.PS_READ_INIT:
                    {
                        // InitSyncProc returns false only when Outlook initialization fails, and
                        // that failure is shown as a login failure.
                        if( InitSyncProc(ref worker) )
                        {
                            m_ps = PROGRESS_STATUS.PS_READ_FINISH;
                        }
                        else
                            m_ps = PROGRESS_STATUS.PS_LOGIN_FAIL;

                        worker.ReportProgress(0, 1);
                        break;
                    }
                    case PROGRESS_STATUS.PS_READ_FINISH:
                        break;
                    

                    case PROGRESS_STATUS.PS_WRITE_INIT:
                        // The map is written after the actions so that each item's bSyncLinkExist,
                        // set by WriteProc, decides whether the item is kept. If a cancel stops
                        // WriteProc early, the map is still written and the state still becomes
                        // PS_WRITE_FINISH; the next loop pass then sees the pending cancellation.
                        WriteProc(ref m_Imp, ref worker);
                        WriteSyncMap();

                        m_ps = PROGRESS_STATUS.PS_WRITE_FINISH;
                        worker.ReportProgress(0, 1);
                        break;
                    case PROGRESS_STATUS.PS_WRITE_FINISH:
                        {
                            

                            return;
                        }

                }
                
            }
        }

        /// <summary>
        /// Runs the read phase in order: Outlook contacts, database cards, the saved map, and then
        /// MapCards, which needs all three.
        /// </summary>
        private bool InitSyncProc(ref BackgroundWorker worker)
        {
            if (!InitApp(ref worker))
            {
                return false;
            }

            if (!InitWC(ref worker))
            {
                return false;
            }

            if (!InitSyncMap())
                return false;

            MapCards();
            return true;
        }

        /// <summary>
        /// Both card sets are linked into the map before MapCards chooses actions from each item's
        /// two statuses. CalculateAMD then counts those actions into the nCount totals that
        /// IsNeedAction and UpdateAMD read.
        /// </summary>
        private void MapCards()
        {
            m_AppCards.LinkMap(ref m_SyncMap);
            m_WCCards.LinkMap(ref m_SyncMap);

            m_SyncMap.MapCards();
            m_SyncMap.CalculateAMD();

        }
        
        /// <summary>
        /// Always returns true because the result of LoadFromFile is not used. When the file is
        /// missing or unreadable, the map is left empty, so LinkMap appends every Outlook contact
        /// as a new item.
        /// </summary>
        private bool InitSyncMap()
        {
            string strMapFileName;
            strMapFileName = GetCurrAppSetting().SyncMapFile;
            m_SyncMap.LoadFromFile(strMapFileName);
            return true;
        }

        private bool WriteSyncMap()
        {
            string strMapFileName;
            strMapFileName = GetCurrAppSetting().SyncMapFile;

            // Creates the map file's folder before writing, since StreamWriter does not create
            // missing directories.
            string strDirName = System.IO.Path.GetDirectoryName(strMapFileName);
            if (!Directory.Exists(strDirName))
                Directory.CreateDirectory(strDirName);

            m_SyncMap.WriteToFile(strMapFileName);           
            return true;
        }

        public void ReturnCard(int nIdx)
        {
        }

        /// <summary>
        /// Builds the query condition with three calls on the DB object (initialize, set the target
        /// label, complete), then fetches the current project's cards that match it. Always returns
        /// true.
        /// </summary>
        private bool InitWC(ref BackgroundWorker worker)
        {
            // Replaced by the out parameter of GetCard.
            List<WSCard> wsCardList = new List<WSCard>();       
                         
            GetSystem().GetDB().InitialQueryCondiction();
            GetSystem().GetDB().SetQueryLabelID(GetCurrAppSetting().CurrTargetLabel);
            QueryCondiction cond = GetSystem().GetDB().CompleteQueryCondiction(null);
            GetSystem().GetDB().GetCard(GetSystem().GetCurrProject().DBID,
                                                    cond, out wsCardList);

            m_WCCards.LoadFromCardList(ref wsCardList);
            
            return true;
        }


        /// <summary>
        /// Opens the Outlook folder named in the settings and adds one WSyncAPPCard per contact
        /// whose ID and update time can be read. Contacts that cannot be read are skipped but still
        /// count toward progress.
        /// </summary>
        private bool InitApp(ref BackgroundWorker worker)
        {
            int cn = 0;

            // The store ID, entry ID and folder name are passed by reference, so Init can write
            // values back into the settings, and SaveToFile then keeps them for the next run.
            if (m_Imp.Init(ref GetCurrAppSetting().OLStoreID, 
                ref GetCurrAppSetting().OLEntryID,
                ref GetCurrAppSetting().OLFolderName))
            {                             
                GetCurrAppSetting().SaveToFile();

                m_Imp.GetContactCount(out cn);
                for (int i = 0; i < cn; i++)
                {
                    WSyncAPPCard appcard = new WSyncAPPCard();
                    if (m_Imp.GetContactIDByIndex(i, out appcard.strAppID, out appcard.dtAppUpdateTime))
                    {
                        m_AppCards.AddCard(ref appcard);
                    }

                    // Percentage of contacts done before this one: with cn = 4 the reports are 0,
                    // 25, 50 and 75. cn is at least 1 inside the loop, so there is no division by
                    // zero.
                    m_nProg = (100 * i) / cn;
                    worker.ReportProgress(m_nProg, 2);

                }
                return true;
            }
            else
            {                
                // Shown when the Outlook folder cannot be opened; returning false makes the run
                // report a login failure.
                GetSystem().ShowMessageBox("無法找到通訊錄資料夾,請至outlook中確認是否被移除",
                MessageBoxButton.OK,
                null,
                MessageBoxImage.None);
                return false;
            }
        }

        /// <summary>
        /// Each label receives a whole WSUpdateResult, so the same call shows the planned counts
        /// after reading and the success and failure counts during writing.
        /// </summary>
        private void UpdateAMD()
        {
            lbAPAdd.UpdateValue(m_SyncMap.xlAddAp);
            lbWCAdd.UpdateValue(m_SyncMap.xlAddWC);
            lbAPModify.UpdateValue(m_SyncMap.xlModAp);
            lbWCModify.UpdateValue(m_SyncMap.xlModWC);
            lbAPDelete.UpdateValue(m_SyncMap.xlDelAp);            
            lbWCDelete.UpdateValue(m_SyncMap.xlDelWC);
        }
        
        /// <summary>
        /// Performs each item's planned action in map order and records the outcome twice. It adds
        /// to the matching WSUpdateResult success or failure count, and it sets bSyncLinkExist,
        /// which WriteToFile uses to decide whether the item stays in the saved map.
        /// </summary>
        private void WriteProc(ref WSAOutlookImp rAppInstance, ref BackgroundWorker worker)
        {
            bool bSuccess = false;
            for (int i = 0; i < m_SyncMap.Count; i++)
            {
                if (worker.CancellationPending == true)
                {
                    // Items after the break keep whatever bSyncLinkExist value they already had.
                    break;  // Break out of the loop and stop the operation.
                }
                // Cleared first, so an action with no case below leaves the item out of the saved
                // map.
                m_SyncMap[i].bSyncLinkExist = false;

                switch (m_SyncMap[i].m_SyncAction)
                {
                    case Sync_Action.SA_ADD_AP:
                        {

                            bSuccess = m_SyncMap[i].AddAP(ref rAppInstance);
                            if (bSuccess)
                            {
                                m_SyncMap.xlAddAp.nSuccess++;
                                m_SyncMap[i].bSyncLinkExist = true;
                            }
                            else
                            {
                                // A failed add leaves no link, so the item is dropped when the map
                                // is saved.
                                m_SyncMap[i].bSyncLinkExist = false;
                                m_SyncMap.xlAddAp.nFail++;
                            }
                        }
                        break;
                    case Sync_Action.SA_MODIFY_AP:
                        bSuccess = m_SyncMap[i].UpdateAP(ref rAppInstance);
                        if (bSuccess)
                            m_SyncMap.xlModAp.nSuccess++;
                        else
                        {
                            m_SyncMap.xlModAp.nFail++;
                        }
                        // The link is kept whether or not the update succeeded.
                        m_SyncMap[i].bSyncLinkExist = true;
                        break;
                    case Sync_Action.SA_DELETE_AP:

                        bSuccess = m_SyncMap[i].DeleteAPP(ref rAppInstance);
                        if (bSuccess)
                        {
                            m_SyncMap[i].bSyncLinkExist = false;
                            m_SyncMap.xlDelAp.nSuccess++;
                        }
                        else
                        {
                            m_SyncMap.xlDelAp.nFail++;
                            // A failed delete keeps the link, so the pair stays in the saved map.
                            m_SyncMap[i].bSyncLinkExist = true;
                        }
                        break;
                    case Sync_Action.SA_ADD_WC:
                        // Cards added to the database get the current target label.
                        bSuccess = m_SyncMap[i].AddWC(ref rAppInstance, GetCurrAppSetting().CurrTargetLabel);
                        if (bSuccess)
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
                    case Sync_Action.SA_MODIFY_WC:
                        bSuccess = m_SyncMap[i].UpdateWC(ref rAppInstance);
                        if (bSuccess)
                        {
                            m_SyncMap.xlModWC.nSuccess++;
                        }
                        else
                        {
                            m_SyncMap.xlModWC.nFail++;
                        }
                        m_SyncMap[i].bSyncLinkExist = true;
                        break;
                    case Sync_Action.SA_DELETE_WC:
                        bSuccess = m_SyncMap[i].DeleteWC();
                        if (bSuccess)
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
                    case Sync_Action.SA_NOCHANGE:
                        m_SyncMap[i].bSyncLinkExist = true;
                        break;
                }
                // UserState 3 refreshes the counters after each item; the percentage is ignored.
                worker.ReportProgress(0, 3);
            }
        }

           
         
        #endregion


        /// <summary>
        /// The action depends on the phase. In PS_ZERO it shows the looping bar and sets PS_LOGIN
        /// for the worker; after reading it starts writing; when finished it closes the window.
        /// Clicks in any other state do nothing.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {


            switch (m_ps)
            {
                case PROGRESS_STATUS.PS_ZERO:
                    DoubleAnimation dAni = new DoubleAnimation(
                       0,
                       100,
                       TimeSpan.FromMilliseconds(1000));
                    dAni.RepeatBehavior = RepeatBehavior.Forever;
                    progressBar1.Visibility = Visibility.Visible;
                    // The value animation loops from 0 to 100 every second until TreatEvent
                    // removes it.
                    progressBar1.BeginAnimation(ProgressBar.ValueProperty, dAni);
                    m_ps = PROGRESS_STATUS.PS_LOGIN;
                    break;
                case PROGRESS_STATUS.PS_READ_FINISH:
                    // Disabled so the write cannot be started twice; PS_WRITE_INIT has no button
                    // action.
                    button1.IsEnabled = false;
                    m_ps = PROGRESS_STATUS.PS_WRITE_INIT;
                    break;
                case PROGRESS_STATUS.PS_WRITE_FINISH:
                    Close();
                    break;
                case PROGRESS_STATUS.PS_WRITE_INIT:
                    break;
                
            }

        }

        /// <summary>
        /// Requests a cancel and records that the window should close once the worker has stopped.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            m_bWandExit = true;
            backgroundWorker1.CancelAsync();

            
        }

        /// <summary>
        /// Stops the worker's loop when the window closes by any route.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            backgroundWorker1.CancelAsync();
        }

        static WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
        /// <summary>
        /// Deep-copies a card by binary-serializing it into memory and reading it back. Returns
        /// null when WSCard is not marked serializable, when source is null, or when
        /// deserialization throws; an exception from Serialize is not caught.
        /// </summary>
        public static WSCard Clone(WSCard source)
        {
            if (!typeof(WSCard).IsSerializable)
            {
                return null;
            }

            // Avoid a possible null reference exception 
            if (source == null)
            {
                return null;
            }
            
            // Used to serialize and deserialize our object
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            // This object will be where we will serialize into
            using (var stream = new MemoryStream())
            {


                // Here's where the magic happens. We take the given object and serialize it into 
                // our stream
                formatter.Serialize(stream, source);

                // Set our position back to the begging of the stream
                stream.Seek(0, SeekOrigin.Begin);

                // ...And now we deserialize from that same stream into an object. Once we
                // do this, return it.

                try
                {
                    return (WSCard)formatter.Deserialize(stream);

                }
                catch (Exception)
                {

                    return null;
                }
            }
        }

        
        
    }
}
