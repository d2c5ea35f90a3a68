using System;
using System.Windows.Forms;

using SolbeTix;
using PhoneCommunicationManager;
using OperaPhoneManagerGUILib;
using Logging;

namespace OperaPhoneManager
{
    /// <summary>
    /// The program's start: splash, service layer, main window.
    /// </summary>
    static class Program
    {
        private static OperaForm mainForm;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SplashScreen.theSplashScreen = new SplashScreen();
            SplashScreen.theSplashScreen.Show();
            Application.DoEvents();

            bool started = StartupSL.StartServiceLayer();
            SplashScreen.theSplashScreen.KillMe(null, EventArgs.Empty);
            if (!started)
            {
                LoggingHandler.Log("Program::Main StartServiceLayer failed: " + StartupSL.GetLastErrorMessage(), LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.ERROR);
                new LocalizeMsg().ShowMsgBox(StartupSL.GetLastErrorMessage());
                StartupSL.Shutdown();
                return;
            }

            StartupSL.DordeRixManagerEvent += OnServiceLayerEvent;
            mainForm = new OperaForm();
            mainForm.DordeRixManagerEvent += OnOperaFormEvent;
            Application.Run(mainForm);

            StartupSL.DordeRixManagerEvent -= OnServiceLayerEvent;
            StartupSL.Shutdown();
        }

        private static bool exiting = false;

        /// <summary>
        /// EXIT from the window (menu or closing): the window decides by BeforeExitForm whether it
        /// may close; when it may, the program exits.
        /// </summary>
        private static void OnOperaFormEvent(object sender, ref DordeRixManagerEventArg e)
        {
            if (e.EventReason != OSM_EVENTREASON.EXIT || exiting)
                return;
            bool cancel = false;
            mainForm.BeforeExitForm(ref cancel);
            e.Cancel = cancel;
            if (!cancel)
            {
                exiting = true;
                Application.Exit();
            }
        }

        /// <summary>
        /// The service layer reports that the connection to the service or the phone is lost:
        /// the user is told and the window closes.
        /// </summary>
        private static void OnServiceLayerEvent(object sender, ref DordeRixManagerEventArg e)
        {
            LoggingHandler.Log("Program::OnServiceLayerEvent " + e.EventSource + " " + e.EventReason, LOGCATEGORY.GUI, LoggingHandler.NOORT, LOGSEVERITY.WARNING);
            if (e.EventReason != OSM_EVENTREASON.EXIT_APPLICATION_WITHOUT_SAVE_CHANGES || mainForm == null)
                return;
            mainForm.BeginInvoke(new MethodInvoker(delegate
            {
                new LocalizeMsg().ShowMsgBox(StartupSL.GetLastErrorMessage());
                mainForm.Close();
            }));
        }
    }
}
