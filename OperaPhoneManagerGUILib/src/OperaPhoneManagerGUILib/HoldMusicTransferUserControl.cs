using System.ComponentModel;
using System.Resources;
using System.Threading;
using PhoneCommunicationManager;
using SolbeTix;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// Hold music transfer panel: the phone's hold music (TYPE_INFO HOLD_MUSIC), WAV files.
    /// </summary>
    public class HoldMusicTransferUserControl : FileTransferUserControl
    {
        public override void InitData()
        {
            FTGUI_PHONE_FILE_TYPE_INFO = TYPE_INFO.PHONE_FILE_TYPE.HOLD_MUSIC;

            if (InitDirData() == false)
            {
                FTGUI_START_DIR = "/data";
                FTGUI_SEL_DIR = "/data/music";
                FTGUI_PHONE_DIRS = new string[] { "music" };
            }

            SetCulture();
            ResourceManager GUIMessages = new ResourceManager("OperaPhoneManagerGUILib.LocalizeMsg", System.Reflection.Assembly.GetExecutingAssembly());
            FTGUI_NEWFILEDIALOG_FILTER = GUIMessages.GetString("NEWHOLDMUSICFILEFILTER");
            if (FTGUI_NEWFILEDIALOG_FILTER == null)
            {
                FTGUI_NEWFILEDIALOG_FILTER = "Hold music (*.wav)|*.wav";
            }

            this.ObjectFormat = PREVIEW_OBJECT_FORMAT.MUSIC;
            base.InitData();
        }

        /// <summary>
        /// Hold music loads after the ringtones.
        /// </summary>
        public override void WaitForFlag()
        {
            while (!LoadDataSynchronization.IsLoadMusicTransDataAllowed())
            {
                Thread.Sleep(300);
            }
        }

        public override void SetReadyFlag()
        {
            LoadDataSynchronization.SetLoadMusicTransDataReady(true);
        }

        protected override void backgroundWorkerUploadFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_UPLOAD_STARTED_MUSIC);
            this.raise_DordeRixEvent(this, ref EventArg);
            base.backgroundWorkerUploadFiles_DoWork(sender, e);
        }

        protected override void backgroundWorkerUploadFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.backgroundWorkerUploadFiles_RunWorkerCompleted(sender, e);
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_MUSIC);
            this.raise_DordeRixEvent(this, ref EventArg);
        }

        protected override void backgroundWorkerDeleteFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_DELETE_STARTED_MUSIC);
            this.raise_DordeRixEvent(this, ref EventArg);
            base.backgroundWorkerDeleteFiles_DoWork(sender, e);
        }

        protected override void backgroundWorkerDeleteFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base.backgroundWorkerDeleteFiles_RunWorkerCompleted(sender, e);
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_DELETE_COMPLETED_MUSIC);
            this.raise_DordeRixEvent(this, ref EventArg);
        }
    }
}
