/*
 * Writes a set of contact cards to a text file the user picks, and can open Explorer on the result
 * afterwards. The constructor sets a default folder and restores the open-folder choice, OnInit
 * proposes a free file name, and OnStart locks the controls and calls PreViewFileList. Cards in
 * view or selected are written at once. For a label range, an asynchronous database query feeds
 * GetQueryBack, which appends each card and relays the state to DECOMTextExport_OnQueryFinish on
 * the UI thread, and the file is written when the query reports success. m_guQueryID marks the
 * pending query so Cancel can suspend it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using System.ComponentModel;
using WSBKernel;
using WSBSystem;
using WSBGlobal;
using WSBSync;
using Microsoft.Win32;
using System.Xml.Serialization;
using WCSQLDB;
using System.Windows.Resources;

namespace WSBSync
{
    public partial class DECOMTextExport : UserControl, DECom
    {
        public event System.EventHandler OnQueryFinish;
		public event System.EventHandler OnFinish;
        private XDataRangeItem m_CurDR;

        /// <summary>
        /// Id of the pending query; callbacks with another CommandID are dropped, and resetting it
        /// to the default Guid marks that no query is pending.
        /// </summary>
        private Guid m_guQueryID;

        /// <summary>
        /// Captured in OnStart, so later steps use the choice as it was when the export began.
        /// </summary>
        private bool IsOpenFolder;

        private string m_OutputFile;

        private BackgroundWorker bkWorkExport;
        private List<WSCard> m_GetCard=new List<WSCard>();

        private string DefaultPath { get; set; }
        private string DefaultFileName { get; set; }

        public DECOMTextExport()
        {
            InitializeComponent();

			// Both settings lookups are skipped when GetSystem returns null, which leaves
			// DefaultPath unset.
			if (GetSystem() != null)
			{
				DefaultPath = GetSystem().GetProduct().GetPath(ProductFolderID.PFID_MYDOCUMENTS_FOLDER);
			}
            DefaultFileName = "NoName";
            string strIsOpenFolder = null;
			if (GetSystem() != null)
			{
				GetSystem().GetCurrProject().GetSettingValue("Sync.setting", "ExportText", "IsOpenFolderAfterExport", out strIsOpenFolder);
			}
            // bool.Parse throws on a missing or non-boolean setting, which leaves the box
            // unchecked; "True" checks it.
            try
            {
                chkOpenFolder.IsChecked = bool.Parse(strIsOpenFolder);
            }
            catch (Exception)
            {
                chkOpenFolder.IsChecked = false;
            }

            OnQueryFinish += new EventHandler(DECOMTextExport_OnQueryFinish);
        }

        public void OnStart()
        {
            // The label holds either the name proposed by OnInit or the file picked in PickFile.
            m_OutputFile = laPath.Content.ToString();
            IsOpenFolder = chkOpenFolder.IsChecked.Value;

            // Disabled for the run so the path and option cannot change mid-export.
            chkOpenFolder.IsEnabled = false;
            btnBrowser.IsEnabled = false;

            PreViewFileList();
        }

        private void OpenFileFolder(string strFile)
        {
            if (IsOpenFolder)
            {
                // Explorer's /select switch opens the containing folder with the file highlighted.
                string str = "/select, " + strFile;
                System.Diagnostics.Process.Start("explorer.exe", str);
            }
        }

        /// <summary>
        /// Writes every card in m_GetCard to m_OutputFile, replacing any existing file. After each
        /// card's text, WriteLine("\r\n") adds two more line breaks, so blank lines separate the
        /// cards. Any exception, such as from an unwritable path, is shown and turned into false.
        /// The bar is driven here only when bWithProgress is true; the label path uses it for query
        /// progress instead.
        /// </summary>
        private bool ExportCardText(bool bWithProgress = false)
        {
            try
            {
                if (bWithProgress)
                {
                    progExport.Maximum = m_GetCard.Count;
                    progExport.Minimum = 0;
                    progExport.Value = 0;
                    progExport.Visibility = Visibility.Visible;
                }

                using TextWriter tw = new StreamWriter(m_OutputFile);
                foreach (WSCard aCard in m_GetCard)
                {
                    tw.WriteLine(aCard.ToText());
                    tw.WriteLine("\r\n");

                    if (bWithProgress)
                    {
                        progExport.Value += 1;
                        progExport.UpdateLayout();
                    }
                }
                tw.Flush();
                tw.Close();
                return true;
            }
            catch (Exception ex)
            {
                GetSystem().ShowMessageBox(ex.Message,MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// Handles each relayed query state, with the SQLCommandState boxed as the sender. A
        /// failure ends the run at once. Every other state advances the bar by one, and success
        /// clears the id and writes the whole collected list.
        /// </summary>
        public void DECOMTextExport_OnQueryFinish(object sender, EventArgs e)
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

            if (state == SQLCommandState.COMMAND_FAIL)
            {
                GetSystem().ShowMessageBox("Export fail", MessageBoxButton.OK);
                if (null != OnFinish)
                {
                    OnFinish(this, null);
                }
                return;
            }

            progExport.Value = progExport.Value + 1;
            switch (state)
            {
                case SQLCommandState.COMMAND_SUCCESS:
                    m_guQueryID = new Guid();
                    if (ExportCardText())
                    {
                        MessageBox.Show("Finish");
                        OpenFileFolder(m_OutputFile);
                    }
                    else
                    {
                        GetSystem().ShowMessageBox("Export fail", MessageBoxButton.OK);
                    }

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
        /// Each callback with the current id appends its card and forwards the state unchanged
        /// through Dispatcher.BeginInvoke, so the handler runs on the UI thread.
        /// </summary>
        private void GetQueryBack(Guid CommandID, ref WSCard aCard, SQLCommandState state)
        {
            if (m_guQueryID == CommandID)
            {
                m_GetCard.Add(aCard);
                
                if (OnQueryFinish != null)
                    this.Dispatcher.BeginInvoke(OnQueryFinish, state, null);
            }
        }

        /// <summary>
        /// Fills m_GetCard by data range. For a label, the bar is sized to the counted cards and
        /// the file is written later by DECOMTextExport_OnQueryFinish. The other ranges write the
        /// file here and raise OnFinish directly.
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

						progExport.Maximum = nNumber;
						progExport.Minimum = 0;
						progExport.Value = 0;

						progExport.Visibility = Visibility.Visible;

						// Passed by ref to GetCard; only callbacks matching the value it then
						// holds are accepted.
						m_guQueryID = new Guid();
						WSSystem.GetSystem().GetDB().GetCard(WSSystem.GetSystem().GetCurrProject().DBID, qc, ref m_guQueryID, new WCSQLDB.DBLayer.ReturnGetCard(GetQueryBack));
					}
					break;
				case UI_DataRange.UIDR_InView:
					{
                        GetSystem().GetGlobalObj().CardCollection.GetCollectionCards(ref m_GetCard);
                        // Export
                        if (ExportCardText(true))
                        {
                            MessageBox.Show("Finish");
                            OpenFileFolder(m_OutputFile);
                        }
                        else
                        {
                            GetSystem().ShowMessageBox("Export fail", MessageBoxButton.OK);
                        }

                        if (null != OnFinish)
                        {
                            OnFinish(this, null);
                        }
					}
					break;
				case UI_DataRange.UIDR_Selected:
					{
                        m_GetCard = GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                        // Export
                        if (ExportCardText(true))
                        {
                            MessageBox.Show("Finish");
                            OpenFileFolder(m_OutputFile);
                        }
                        else
                        {
                            GetSystem().ShowMessageBox("Export fail", MessageBoxButton.OK);
                        }

                        if (null != OnFinish)
                        {
                            OnFinish(this, null);
                        }
					}
					break;
			}
        }

        private WSSystem GetSystem()
        {
            return WSSystem.GetSystem();
        }

        /// <summary>
        /// Leaves e.Cancel false in both branches, so the host may close; a pending query is also
        /// suspended.
        /// </summary>
        public void Cancel(System.ComponentModel.CancelEventArgs e)
        {
            if (m_guQueryID == new Guid())
            {
                e.Cancel = false;
                return;
            }

            e.Cancel = false;
            GetSystem().GetDB().SuspendQuery(GetSystem().GetCurrProject().DBID,m_guQueryID);
        }

        /// <summary>
        /// Proposes a file name only when none is shown yet, so a path picked earlier survives
        /// another OnInit.
        /// </summary>
        public void OnInit(XDataRangeItem curDr)
        {
			if(laPath.Content == null)
				laPath.Content = GetFullFileName(DefaultPath, ".txt");
			m_CurDR = curDr;
        }

		/// <summary>
		/// Tries "NoName", then "NoName(1)", "NoName(2)" and so on, each joined directly to
		/// strPath, until a name is free. If NoName.txt and NoName(1).txt exist, it returns
		/// NoName(2).txt.
		/// </summary>
		private string GetFullFileName(string strPath,string strExt)
		{
            int n=0;
            string fileName=null;
            while(true)
            {
                if(n==0)
                    fileName=strPath+"NoName"+strExt;
                else
                    fileName=strPath+"NoName("+n.ToString()+")"+strExt;
                if(File.Exists(fileName))
                    n++;
                else
                    break;
            }
			return fileName;
		}

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PickFile();
        }
        /// <summary>
        /// Returns true when the user confirms. The chosen directory becomes the next initial
        /// folder, and the full path goes to laPath for OnStart to read.
        /// </summary>
        private bool PickFile()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = this.DefaultFileName; 
            dialog.DefaultExt = ".txt"; 
            dialog.Filter = "Text files (.txt)|*.txt";
			dialog.OverwritePrompt = true;
            dialog.CreatePrompt = false;
            dialog.InitialDirectory = this.DefaultPath;

            if (dialog.ShowDialog().Value)
            {
                this.DefaultPath = Path.GetDirectoryName(dialog.FileName);
                this.laPath.Content = dialog.FileName;
                return true;
            }

            else
                return false;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches the constructor's handler and saves the checkbox state for the next time
            // the control is built.
            OnQueryFinish -= new EventHandler(DECOMTextExport_OnQueryFinish);
            GetSystem().GetCurrProject().SetSettingValue("Sync.setting", "ExportText", "IsOpenFolderAfterExport", this.chkOpenFolder.IsChecked.Value.ToString());
        }
    }
}
