/*
 * Imports a batch of user-chosen JPEG files one at a time through the system's automatic card
 * recognition. OnInit lets the user pick the files and subscribes to the card-inserted event.
 * OnStart then submits the first file. Each result whose recognition ID matches the pending
 * request advances the progress and submits the next file, until all files are done or an abort
 * was requested. Finishing unsubscribes, stores the chosen charset as the project's front language
 * and raises OnFinish.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WSBSystem;
using Microsoft.Win32;

namespace WSBSync
{
    /// <summary>
    /// DECOMImageImport.xaml 的交互逻辑
    /// </summary>
    public partial class DECOMImageImport : UserControl, DECom
    {
        /// <summary>
        /// Fills the charset box from the kernel set and preselects the entry whose ID equals the
        /// project's current front language; without a system the box stays empty.
        /// </summary>
        public DECOMImageImport()
        {
            InitializeComponent();
            if (GetSystem() != null)
            {
                for (int idx = 0; idx < GetSystem().GetKernelSet().LangCount; ++idx)
                {
                    comFront.Items.Add(GetSystem().GetKernelSet()[idx]);
                    if (GetSystem().GetCurrProject().LangFront == GetSystem().GetKernelSet()[idx].uID)
                        comFront.SelectedIndex = idx;
                }
            }
        }
        public event EventHandler OnFinish;
        
        public WSBKernel.WRECOG_CharSet GetCurrRecogCharset()
        {
            return ((WSBKernel.WSCharSet)comFront.SelectedItem).uID;
        }

        string[] m_files = null;
        /// <summary>
        /// -1 means no run has started, and Cancel relies on that; during a run the index also
        /// equals the number of files already recognised.
        /// </summary>
        int m_nCurFileIdx = -1;
        int nCount = 0;
        bool m_bAbort = false;
        /// <summary>
        /// The request still awaiting its result; its RecogID filters out events raised for other
        /// requests.
        /// </summary>
        WSBSystem.XRecogParam m_CurParam = null;

        /// <summary>
        /// Set once the batch has ended, so a later Cancel takes the plain finishing path instead
        /// of requesting an abort.
        /// </summary>
        bool m_bFinishProc = false;

        void DECOMImageImport_OnCardInserted(object sender, CardEventArgs e)
        {
            if (m_CurParam == null) return;
            // Only the result of the pending request counts; other card events are ignored.
            if (m_CurParam.RecogID == e.ulRecogID)
            {
                if (e.rCardList.Count > 0)
                {
                    lbCardTag.Content = e.rCardList[0].Tag;
                }
                prgRecog.Value += 1;
                // The index advances once per result; for example, with 3 files the third result
                // makes it 3, which equals m_files.Length and ends the run.
                m_nCurFileIdx++;

                lbCount.Content = m_nCurFileIdx.ToString() + "/" + m_files.Length.ToString();
                // The abort flag is only read here, after a result arrives, so the file already in
                // progress completes before stopping.
                if (m_bAbort)
                {
                    MessageBox.Show("FinishCount =" + prgRecog.Value.ToString());
                    m_bFinishProc = true;
                    GetSystem().GetEvent().OnCardInserted -= new WSBSystem.WSEvent.EventCard(DECOMImageImport_OnCardInserted);
                    GetSystem().GetCurrProject().LangFront = this.GetCurrRecogCharset();
                    OnFinish(this, null);
                }
                else
                {
                    if (m_nCurFileIdx == m_files.Length)
                    {
                        MessageBox.Show("FinishCount =" + prgRecog.Value.ToString());
                        m_bFinishProc = true;
                        GetSystem().GetEvent().OnCardInserted -= new WSBSystem.WSEvent.EventCard(DECOMImageImport_OnCardInserted);
                        GetSystem().GetCurrProject().LangFront = this.GetCurrRecogCharset();
                        OnFinish(this, null);
                    }
                    else RecogSelectCard();
                }
            }
        }
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        WSBSystem.WSSystem GetSystem()
        {
            return WSBSystem.WSSystem.GetSystem();
        }
        void RecogSelectCard()
        {
            // Outside the file range nothing is submitted and m_CurParam keeps its previous
            // request.
            if (m_nCurFileIdx >= 0 && m_nCurFileIdx < m_files.Length)
            {
                m_CurParam = new XRecogParam();
                m_CurParam.FrontFile = m_files[m_nCurFileIdx];
                m_CurParam.FrontCharset = GetCurrRecogCharset();
                m_CurParam.LabelID = GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
                m_CurParam.CateID = GetSystem().GetGlobalObj().CardCollection.GetCurrentAddCategoryID();
                // The returned ID is what the card-inserted handler compares against.
                m_CurParam.RecogID = WSSystem.GetSystem().AutoRecogCardtoDB(m_CurParam);
            }
        }

        /// Cancel
        public void Cancel(System.ComponentModel.CancelEventArgs e)
        {
            
            // While a run is in progress, the close is vetoed and an abort is flagged; the event
            // handler finishes after the current file.
            if (m_nCurFileIdx >= 0 && !m_bFinishProc)
            {
                if(e!=null)e.Cancel = true;
                m_bAbort = true;                
            }
            else
            {
                // With no active run, cleanup happens here; a null argument means a direct cancel,
                // so OnFinish is raised instead of allowing a close.
                GetSystem().GetEvent().OnCardInserted -= new WSBSystem.WSEvent.EventCard(DECOMImageImport_OnCardInserted);
                GetSystem().GetCurrProject().LangFront = this.GetCurrRecogCharset();
                if (e != null) e.Cancel = false;
                else
                    OnFinish(this, null);
            }
        }

        /// <summary>
        /// Expects OnInit to have filled m_files; the progress bar counts completed files against
        /// the file total.
        /// </summary>
        public void OnStart()
        {
            m_nCurFileIdx = 0;
            RecogSelectCard();
            prgRecog.Maximum = m_files.Length;
            prgRecog.Minimum = 0;
            prgRecog.Value = 0;
            prgRecog.Visibility = Visibility.Visible;
            // Locks the charset and file choice for the duration of the run.
            comFront.IsEnabled = false;
            btnRepick.IsEnabled = false;
        }

        /////////////////////////////////
        //
        //  PickFile
        //
        /////////////////////////////////
        bool PickFile()
        {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.FileName = "Image file"; // Default file name
            dlg.DefaultExt = ".jpg"; // Default file extension
            dlg.Filter = "Image files (.jpg)|*.jpg"; // Filter files by extension
            dlg.Multiselect = true;
            comFront.IsEnabled = true;
            //
            // Process open file dialog box results 
            //
            if (dlg.ShowDialog().Value)
            {
                // Open selected file
                m_files = dlg.FileNames;
                lbCount.Content = m_files.Length.ToString();
                return true;
            }
            else
            {
                return false;
            }
        }

        /////////////////////////////////
        //
        //  OnInit
        //
        /////////////////////////////////
        public void OnInit(XDataRangeItem curDr)
        {
            // When files are already chosen, nothing happens, so the event subscription is not
            // added twice.
            if (m_files != null && m_files.Length > 0)
            { }
            else
            {
                if (PickFile())
                {
                    if (GetSystem() != null)
                    {
                        GetSystem().GetEvent().OnCardInserted += new WSBSystem.WSEvent.EventCard(DECOMImageImport_OnCardInserted);
                    }
                }
                else
                {
                    // A dismissed file dialog ends the import at once.
                    if (OnFinish != null)
                    {
                        OnFinish(this, null);
                    }
                }
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the file list without touching the event subscription or the run state.
            PickFile();
        }
    }
}
