/*
 * Sets up a file transfer control for screensaver pictures on the phone. InitData sets the file
 * type, the directories, a localized dialog filter and picture preview before it hands off to the
 * base initialization. WaitForFlag and SetReadyFlag gate and signal loading through the shared
 * LoadDataSynchronization state. The upload and delete worker handlers wrap the base work, raising
 * a screensaver-specific started event before it and a completed event after it.
 */
using System.ComponentModel;
using System.Resources;
using System.Threading;
using SolbeTix;

namespace OperaPhoneManagerGUILib
{
    public class ScreensaverTransferUserControl : FileTransferUserControl
    {
        public override void InitData()
        {
            FTGUI_PHONE_FILE_TYPE_INFO = TYPE_INFO.PHONE_FILE_TYPE.SCREENSAVER;

            // The hard-coded directories apply only when InitDirData returns false; otherwise the
            // values it set are kept.
            if (InitDirData() == false)
            {
                FTGUI_START_DIR = "/data";
                FTGUI_SEL_DIR = "/data/screensavers";
                FTGUI_PHONE_DIRS = new string[] { "screensavers" };
            }

            // Initialization of FTGUI_NEWFILEDIALOG_FILTER
            SetCulture();

            // The filter is read from this assembly's LocalizeMsg resources after SetCulture;
            // GetString yields null when the key is missing, which selects the built-in filter
            // below.
            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            ResourceManager GUIMessages = new System.Resources.ResourceManager("OperaPhoneManagerGUILib.LocalizeMsg", executingAssembly);
            string filter = GUIMessages.GetString("NEWIMAGEFILEFILTER");
            FTGUI_NEWFILEDIALOG_FILTER = filter;
            if (filter == null)
            {
                FTGUI_NEWFILEDIALOG_FILTER = "Images (*.jpg;*.jpeg;*.png)|*.jpg;*.jpeg;*.png|" +
                    "JPegs (*.jpg;*.jpeg)|*.jpg;*.jpeg|" + "Pngs (*.png)|*.png";
            }

            this.ObjectFormat = PREVIEW_OBJECT_FORMAT.PICTURE;
            // Base initialization runs last, after the type, directories, filter and preview
            // format above have been set.
            base.InitData();
        }

        public override void WaitForFlag()
        {
            // Returns at once if loading is already allowed; otherwise it blocks the calling
            // thread, rechecking every 300 ms with no timeout.
            if (!LoadDataSynchronization.IsLoadScreensaverTransDataAllowed())
            {
                do
                {
                    Thread.Sleep(300);
                } while (!LoadDataSynchronization.IsLoadScreensaverTransDataAllowed());
            }
        }

        public override void SetReadyFlag()
        {
            LoadDataSynchronization.SetLoadScreensaverTransDataReady(true);
        }

        protected override void backgroundWorkerUploadFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            // The started event goes out before the base upload work begins, on the worker's
            // background thread.
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC,
                OSM_EVENTREASON.FILE_UPLOAD_STARTED_SCR);
            this.raise_DordeRixEvent(this, ref EventArg);

            base.backgroundWorkerUploadFiles_DoWork(sender, e);
        }

        protected override void backgroundWorkerUploadFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Base completion handling runs first, so listeners get the completed event only after
            // it finishes.
            base.backgroundWorkerUploadFiles_RunWorkerCompleted(sender, e);

            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC,
                OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_SCR);
            this.raise_DordeRixEvent(this, ref EventArg);
        }

        protected override void backgroundWorkerDeleteFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_DELETE_STARTED_SCR);
            this.raise_DordeRixEvent(this, ref EventArg);

            base.backgroundWorkerDeleteFiles_DoWork(sender, e);
        }

        protected override void backgroundWorkerDeleteFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.backgroundWorkerDeleteFiles_RunWorkerCompleted(sender, e);

            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_DELETE_COMPLETED_SCR);
            this.raise_DordeRixEvent(this, ref EventArg);
        }
    }
}
