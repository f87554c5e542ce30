using WelneLia.Helpers;
using System;
using System.Windows;

namespace WelneLia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            try
            {
                string[] CL = Environment.GetCommandLineArgs();
                // GetCommandLineArgs puts the executable path at index 0, so any argument after it
                // selects the CSV export instead of the login window.
                if (CL != null && CL.Length > 1)
                {
                    ExportLDAP EL = new ExportLDAP();
                    EL.ExportToCSV(CL[1].Trim());
                    Application.Current.Shutdown();
                }
                else
                {
                    HeatLogin loginForm = new HeatLogin();
                    loginForm.Show();
                }
            }
            catch (Exception ex)
            {
                // Startup errors from either branch are logged and not rethrown. No window is open
                // then, so the application shuts down instead of running unseen.
                LogWriterHelper.WriteLog(Logging.GetErrorLogPath(), ex);
                Application.Current.Shutdown();
            }
        }
    }
}
