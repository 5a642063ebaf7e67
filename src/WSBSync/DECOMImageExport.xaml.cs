/*
 * Shows the card images chosen for export and copies them into a chosen folder on a background
 * worker. OnInit fills m_rCard, the FileCollection a view can bind to, with one EXportImageCard
 * per front or back picture. For in-view or selected cards it does this at once; for a label range
 * the rows arrive one by one through GetCard callbacks, which GetQueryBack moves onto the UI
 * thread. OnStart then runs bkWorkCopy: DoWork copies each picture, ProgressChanged refreshes the
 * finished row, and RunWorkerCompleted raises OnFinish. OnInitReady fires once the list is ready,
 * and Cancel lets the host stop a running copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using WSBKernel;
using WSBSystem;
using System.Windows;
using System.Diagnostics;
using WCSQLDB;
using WSBSyncAPP;
using WSBGlobal;
using System.ComponentModel;

namespace WSBSync
{
    /// <summary>
    /// DECOMImageExport.xaml 的互動邏輯
    /// </summary>
    public partial class DECOMImageExport : System.Windows.Controls.UserControl, DECom
    {
        /// <summary>
        /// Export rows, two per card when both sides have a picture; rewritten both by the preview
        /// and by the copy worker's progress handler.
        /// </summary>
        ObservableCollection<EXportImageCard> m_rCard = new ObservableCollection<EXportImageCard>();
        /// <summary>
        /// Non-null only between OnStart and the completion handler; Cancel uses it to tell whether
        /// a copy is running.
        /// </summary>
        BackgroundWorker bkWorkCopy   =                 null;

        /// <summary>
        /// Cards gathered for the in-view and selected ranges before GetCardToDisplay turns them
        /// into rows; the label range does not use it.
        /// </summary>
        List<WSCard>                   m_GetCard      = new List<WSCard>();

        /// <summary>
        /// Range set in OnInit; its ItemID picks the branch in PreViewFileList and its nLabelID the
        /// label to query.
        /// </summary>
        XDataRangeItem                 CurrSel;
        /// <summary>
        /// Copy of lbPath taken in OnStart, so the worker thread reads a string instead of touching
        /// the label control.
        /// </summary>
        String                         m_strExportFolder;

        public  event System.EventHandler   OnFinish      = null;
        public  event System.EventHandler   OnInitReady   = null;

        public delegate void QueryFinish(SQLCommandState state, WSCard rCard);

        public event QueryFinish OnQueryFinish     = null;
      
        /// <summary>
        /// Id of the pending label query; GetQueryBack drops every callback whose CommandID differs
        /// from it.
        /// </summary>
        Guid                           m_guQueryID    = new Guid();
        /// <summary>
        /// Next sequence number for rows added one card at a time by query callbacks; reset to 1
        /// for each label query.
        /// </summary>
        int                            m_Seq          = 0;
        /// <summary>
        /// Card total for the label query, counted before the query runs so every row gets the same
        /// digit width.
        /// </summary>
        int                            mCount         = 0;





        
        public DECOMImageExport()
        {
            InitializeComponent();

            // Stays null if there is no system object or the setting is missing; Boolean.Parse
            // then throws and the catch unchecks the box, as it does for any text that is not a
            // boolean.
            string szValue = null;

            if( null != GetSystem() )
                GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "ExportImage", "IsOpenFolderAfterExport", out szValue);
            
            try
            {
              btnOpenFolder.IsChecked = System.Boolean.Parse(szValue);
            }
            catch (System.Exception )
            {
               btnOpenFolder.IsChecked = false;
            }


            // Label query results arrive only through this event, so it is subscribed before any
            // OnInit can start a query; Unloaded removes it again.
            this.OnQueryFinish += new QueryFinish(DECOMImageExport_OnQueryFinish);


        }

        /// <summary>
        /// Runs on the UI thread for each query callback: a non-null card is appended as rows,
        /// SQL_FINISH raises OnInitReady, and failure or suspension raises OnFinish to end the
        /// step. Other states only add the card.
        /// </summary>
        void DECOMImageExport_OnQueryFinish(SQLCommandState state, WSCard rCard)
        {
            if (rCard != null)
                AddCardToDisplay(rCard);

            if (state == SQLCommandState.SQL_FINISH)
            {
              if (OnInitReady != null)
                  OnInitReady(this, null);

            }
            else if (state == SQLCommandState.SQL_FAILED)
            {
                GetSystem().ShowMessageBox("Export fail", MessageBoxButton.OK);
                if (OnFinish != null)
                {
                    OnFinish(this, null);
                }
            }
            else if (state == SQLCommandState.SQL_SUSPEND)
            {
                MessageBox.Show("COMMAND_SUSPEND");
                m_guQueryID = new Guid();
                if (OnFinish != null)
                {
                    OnFinish(this, null);
                }

            }
            else
            {
         

            }

        }

        public ObservableCollection<EXportImageCard> FileCollection
        {
            get
            {
                return m_rCard;
            }
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// On cancellation it only clears the worker and raises OnFinish; otherwise it reports
        /// completion, may open Explorer, then raises OnFinish.
        /// </summary>
        void bkWorkCopyCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
               bkWorkCopy = null;
               if (OnFinish != null)
                   OnFinish(this, null);
            }
            else
            {
            	bkWorkCopy = null;

                MessageBox.Show("Finish");
 
                if (btnOpenFolder.IsChecked.GetValueOrDefault() == true)
                    {
                        // Only the last row's name is appended, so Explorer opens the folder with
                        // that file selected. Example: with 3 rows nCou runs 3, 2, 1, and only the
                        // third row passes the 1 == nCou test.
                        string Folder = lbPath.Content.ToString();
                        string arg    = "/select, ";
                        int    nCou   = m_rCard.Count;

                        foreach( EXportImageCard card in m_rCard)
                        {
                            if( 1 == nCou )
                                arg += "\"" + Folder + card.ExportedFileName + "\"";

                            nCou--;
                        }

                        Process.Start("explorer.exe", arg);
                    }  

            
                if (OnFinish != null)
                    OnFinish(this, null);
            }
        }

        /// <summary>
        /// Runs on the UI thread after each copy. Removing the row and reinserting it at the same
        /// index makes the collection raise change notifications. That is what lets a bound view
        /// show the new ExportedFileName, since EXportImageCard raises no property-change events.
        /// </summary>
        void bkWorkCopyProgressChange(object sender, ProgressChangedEventArgs e)
        {
            EXportImageCard card = e.UserState as EXportImageCard;

            if (null != card)
            {
                int nRow = 0;
                foreach( EXportImageCard p in m_rCard )
                {
                    if( p == card )
                    {
                        m_rCard.Remove(p);
                        m_rCard.Insert(nRow,card);
                        break;
                    }
                    nRow ++;  
                }
            }
        }



        /// <summary>
        /// Runs on the worker thread with this control as its argument; it reads only
        /// m_strExportFolder and the rows, never the controls.
        /// </summary>
        void bkWorkCopyDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;
            DECOMImageExport ie = e.Argument as DECOMImageExport;

            if (null != ie)
            {
                string Folder = ie.m_strExportFolder;
                int    nIdx   = 0;

                // Iterates a snapshot because ProgressChanged removes and reinserts rows in
                // m_rCard on the UI thread while this loop runs; enumerating m_rCard directly
                // could then fail.
                List<EXportImageCard> list = new List<EXportImageCard>();

                foreach (EXportImageCard card in ie.m_rCard)
                    list.Add(card);

                foreach (EXportImageCard card in list )
                {
                    // Cancellation is checked only between files, so a copy already under way
                    // completes first.
                    if (true == bw.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    string FileName = card.FileName;
                    // Plain concatenation, so the folder must end in a separator, as PickFile
                    // ensures by appending a backslash.
                    string OutName  = Folder + FileName;
                    string InName  = null;
                    ulong  nRetry   = 1;

                    if (true == card.FrontSide)
                       InName = card.Card.Front_Pic;
                    else
                       InName = card.Card.Back_Pic;
                    
                    // check file exist avoid the same file name
                    while(true)
                    {
                        // Each clash bumps the suffix until no file of that name exists. With
                        // nRetry starting at 1, an existing 003F_Sales.jpg is tried next as
                        // 003F_Sales(2).jpg, then (3), and so on.
                        if( true == File.Exists(OutName))
                        {
                            nRetry ++;
                            FileName = card.GetFileNameAddSeq(nRetry);
                            OutName  = Folder + FileName;
                        }
                        else
                           break;
                    }

                    try
                    {
                        File.Copy(InName, OutName);
                        card.ExportedFileName = FileName;
                    }
                    catch (System.Exception ex)
                    {
                        // A failed copy is recorded in the row itself instead of ending the loop,
                        // so later files are still attempted.
                        card.ExportedFileName = "Export fail :" + ex.Message;
                    }


                    // The percentage argument is just the row index; the handler uses only the
                    // card in UserState.
                    bw.ReportProgress(nIdx, card);

                    nIdx ++;
                }
            }
        }

        /// <summary>
        /// While a copy runs, it sets e.Cancel so the host keeps this step open, and asks the
        /// worker to stop; the completion handler later raises OnFinish. With no worker it lets the
        /// host proceed.
        /// </summary>
        public void Cancel(System.ComponentModel.CancelEventArgs e)
        {
            if (null != bkWorkCopy)
            {
                bkWorkCopy.CancelAsync();
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
            
        }
        /// <summary>
        /// Snapshots the folder for the worker thread, disables the folder and open-folder
        /// controls, then starts the worker with this control as its argument; its progress and
        /// completion handlers run on the UI thread.
        /// </summary>
        public void OnStart()
        {
            btnOpenFolder.IsEnabled = false;

            m_strExportFolder = lbPath.Content.ToString();
             
            bkWorkCopy                 = new BackgroundWorker();
            bkWorkCopy.WorkerReportsProgress      = true;
            bkWorkCopy.WorkerSupportsCancellation = true; 
            bkWorkCopy.DoWork += new DoWorkEventHandler(bkWorkCopyDoWork);
            bkWorkCopy.ProgressChanged   += new ProgressChangedEventHandler(bkWorkCopyProgressChange);
            bkWorkCopy.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bkWorkCopyCompleted);
            bkWorkCopy.RunWorkerAsync(this); 


            btnBrowser.IsEnabled = false;
 
        }

        /// <summary>
        /// Callback handed to GetCard. BeginInvoke queues OnQueryFinish on this control's
        /// dispatcher, so handlers change m_rCard on the UI thread whatever thread the callback
        /// comes from.
        /// </summary>
        private void GetQueryBack(Guid CommandID, ref WSCard aCard, SQLCommandState state)
        {
            if (m_guQueryID == CommandID)
            {
                if (OnQueryFinish != null)
                    Dispatcher.BeginInvoke(OnQueryFinish, state, aCard);
            }
        }

        /// <summary>
        /// Picks the card source by range. A label runs an asynchronous query whose rows arrive
        /// later through OnQueryFinish, while in-view and selected cards are read at once and shown
        /// by GetCardToDisplay. Any other ItemID adds nothing and raises no OnInitReady.
        /// </summary>
        private void PreViewFileList()
        {
            m_GetCard.Clear();
          
            switch (CurrSel.ItemID)
            {
            case UI_DataRange.UIDR_Label:
                {
                    WSSystem.GetSystem().GetDB().InitialQueryCondiction();
                    WSSystem.GetSystem().GetDB().SetQueryLabelID(CurrSel.nLabelID);

                    WCSQLDB.QueryCondiction myCondiction = WSSystem.GetSystem().GetDB().CompleteQueryCondiction(null);

                    m_Seq   = 1;
                    mCount  = 0;

                    string szLabel = WCSpecCategory.ToSpecString(WCSpecCategory.GetRoot(CurrSel.nLabelID));
                    // Counts the label's cards before querying, so AddCardToDisplay knows the
                    // digit width up front even though rows arrive one at a time.
                    GetSystem().GetDB().GetCardNumber(GetSystem().GetCurrProject().DBID, (int)CurrSel.nLabelID, szLabel, ref mCount);

                    // GetCard takes the id by ref; the value held after the call is what
                    // GetQueryBack compares against.
                    m_guQueryID = new Guid();
                    WSSystem.GetSystem().GetDB().GetCard(WSSystem.GetSystem().GetCurrProject().DBID, myCondiction, ref m_guQueryID, GetQueryBack);
          

                    break;

                }
            case UI_DataRange.UIDR_InView:
                {
                   GetSystem().GetGlobalObj().CardCollection.GetCollectionCards(ref m_GetCard);
                   this.GetCardToDisplay();
                   break;
                }


            case UI_DataRange.UIDR_Selected:
                {
                   m_GetCard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                   this.GetCardToDisplay();
                   break;
                }
            }
        }


        /// <summary>
        /// Adds the rows for one query result; its front and back rows share m_Seq, which advances
        /// only if a picture was found. The width is ceil(log10(mCount)): 150 cards gives log10 of
        /// 2.18, so 3 digits, and Seq 7 becomes 007.
        /// </summary>
        private void AddCardToDisplay( WSCard rCard )
        {
            bool FindOut = false;
            int  nCountScale = Convert.ToInt32(Math.Ceiling(Math.Log10(mCount)));

            if (( null != rCard.Front_Pic ) && ( rCard.Front_Pic.Length > 0 ))
            {
                EXportImageCard file = new EXportImageCard();
                file.Seq        = m_Seq;
                file.SeqDigits  = nCountScale;
                file.FrontSide  = true;
                file.Card       = rCard;
                m_rCard.Add(file);
                FindOut         = true;
            }

            if (( null != rCard.Back_Pic ) && ( rCard.Back_Pic.Length > 0 ))
            {
                EXportImageCard file = new EXportImageCard();
                file.FrontSide  = false;
                file.SeqDigits  = nCountScale;
                file.Seq        = m_Seq;
                file.Card       = rCard;
                m_rCard.Add(file);
                FindOut         = true;          
            }


            if (FindOut)
            {
                m_Seq = m_Seq + 1;
 
                 
            }
        }

        /// <summary>
        /// Rebuilds all rows from m_GetCard in one pass, then raises OnInitReady. The width counts
        /// at least 1 card: 12 cards gives ceil(1.08) = 2 digits, and 0 cards gives 0. A card with
        /// no picture adds no rows and takes no number, so the numbering has no gaps.
        /// </summary>
        private void GetCardToDisplay()
        {
            m_rCard.Clear();

            int  nSeq        = 1;
            int  nCount      = m_GetCard.Count;
            int  nCountScale = Convert.ToInt32(Math.Ceiling(Math.Log10(Math.Max(nCount, 1))));
    

            foreach (WSCard card in m_GetCard)
            {
                bool FindOut = false;

                if ((null != card.Front_Pic) && (card.Front_Pic.Length > 0))
                {
                    EXportImageCard file = new EXportImageCard();
                    file.Seq        = nSeq;
                    file.SeqDigits  = nCountScale;
                    file.FrontSide  = true;
                    file.Card       = card;
                    m_rCard.Add(file);
                    FindOut = true;
                    
                }

                if ((null != card.Back_Pic) && (card.Back_Pic.Length > 0))
                {
                    EXportImageCard file = new EXportImageCard();
                    file.FrontSide  = false;
                    file.SeqDigits  = nCountScale;
                    file.Seq        = nSeq;
                    file.Card       = card;
                    m_rCard.Add(file);
                    FindOut = true;    
                }


                if (FindOut)
                    nSeq = nSeq + 1;
            }

            if (null != OnInitReady)
                OnInitReady(this, null);
        }

        /// <summary>
        /// Entry point for each range; keeps a folder chosen earlier and falls back to the product
        /// export folder only when none is set.
        /// </summary>
        public void OnInit(XDataRangeItem curDr)
        {
            m_rCard.Clear();

            if( null == lbPath.Content )
                lbPath.Content = WSSystem.GetSystem().GetProduct().GetPath(ProductFolderID.ProductFolderID_EXPORT);
            
            CurrSel = curDr;
 
            PreViewFileList();
        }

        /// <summary>
        /// Stores the choice with a trailing backslash, which the paths built in the worker rely
        /// on; cancelling the dialog keeps the current folder.
        /// </summary>
        private void PickFile()
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "xx 請選擇要匯出的目錄";
            dialog.ShowNewFolderButton = true;
            dialog.RootFolder = Environment.SpecialFolder.Personal;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String szPath = dialog.SelectedPath;
                lbPath.Content = szPath + "\\";
            }
           
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            PickFile();
        }

        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {

            // Saves the open-folder option under the same key the constructor reads.
            GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "ExportImage", "IsOpenFolderAfterExport", btnOpenFolder.IsChecked.Value.ToString());

            this.OnQueryFinish -= new QueryFinish(DECOMImageExport_OnQueryFinish);

        }
    }
}
