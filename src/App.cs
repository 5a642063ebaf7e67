using System;
using System.Windows;
using System.Windows.Threading;
using WSBSyncAPP;
using WSBSystem;

namespace WSBSync
{
    /// <summary>
    /// The start: opens the system on the data folder (the second argument, else the default one),
    /// fills the card collection and shows the window the first argument names.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            WSSystem.Open(e.Args.Length > 1 ? e.Args[1] : null).GetGlobalObj().CardCollection.Refresh();

            Window wnd = null;
            switch (e.Args.Length > 0 ? e.Args[0] : "")
            {
                case "outlook":
                    wnd = new WAOutlookSync();
                    break;
                case "google":
                    wnd = new SyncProcDlg();
                    break;
                case "import":
                    wnd = new PimSelWnd { CurrSupportFunc = SNSupportFunc.SYNC_Function_ImpPIM };
                    break;
                case "export":
                    wnd = new PimSelWnd { CurrSupportFunc = SNSupportFunc.SYNC_Function_ExpFooter };
                    break;
            }
            if (wnd == null)
            {
                MessageBox.Show("Usage: WSBSync outlook|google|import|export [data folder]", "WSBSync");
                Shutdown(1);
                return;
            }
            // The pages save their choices on Unloaded, which is not raised once shutdown has begun:
            // end the program only after the closed window's pages have unloaded.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            wnd.Closed += (s, a) => Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => Shutdown()));
            MainWindow = wnd;
            wnd.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            AppSettingGroup settings = WSSystem.GetSystem()?.GetSyncSetting();
            for (int i = 0; settings != null && i < settings.Count; i++)
                settings.GetByIdx(i).SaveToFile();
            base.OnExit(e);
        }
    }
}
