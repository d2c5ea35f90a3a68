/*
 * Adapts the shared file transfer panel to ringtones and fits it into the load order and the event
 * stream. InitData sets the file type, folders, file dialog filter, default file and preview
 * format before handing over to the base class. The ringtone list comes from the file link
 * manager. Upload and delete work is wrapped in ringtone-specific started and completed events
 * around the base implementation.
 */
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Threading;
using PhoneCommunicationManager;
using SolbeTix;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// Ringtone transfer panel: the phone's ringtones (TYPE_INFO RINGER), the default one marked.
    /// </summary>
    public class RingtoneTransferUserControl : FileTransferUserControl
    {
        public override void InitData()
        {
            FTGUI_PHONE_FILE_TYPE_INFO = TYPE_INFO.PHONE_FILE_TYPE.RINGER;

            // Same folder defaults as the backup of the ringtones.
            if (InitDirData() == false)
            {
                // Used only when InitDirData returns false: start at /data with /data/ringtones
                // selected.
                FTGUI_START_DIR = "/data";
                FTGUI_SEL_DIR = "/data/ringtones";
                FTGUI_PHONE_DIRS = new string[] { "ringtones" };
            }

            SetCulture();
            ResourceManager GUIMessages = new ResourceManager("OperaPhoneManagerGUILib.LocalizeMsg", System.Reflection.Assembly.GetExecutingAssembly());
            // A localized filter wins; the built-in English filter is used only when the resource
            // string is missing.
            FTGUI_NEWFILEDIALOG_FILTER = GUIMessages.GetString("NEWRINGTONEFILEFILTER");
            if (FTGUI_NEWFILEDIALOG_FILTER == null)
            {
                FTGUI_NEWFILEDIALOG_FILTER = "Ringtones (*.mp3;*.wav;*.mid)|*.mp3;*.wav;*.mid|" + "Mp3s (*.mp3)|*.mp3|" + "Waves (*.wav)|*.wav|" + "Midis (*.mid)|*.mid";
            }

            FTGUI_DEFAULT_FILE = StartupSL._FileLinkManager.getDefaultRingtone();
            this.ObjectFormat = PREVIEW_OBJECT_FORMAT.MUSIC;
            // Called last, so the base class sees every field set above.
            base.InitData();
        }

        protected override ArrayList GetPhoneFileList()
        {
            // The feature manager's new file handling flag is passed straight to getRingtoneList.
            return StartupSL._FileLinkManager.getRingtoneList(StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isMobilityNewFileHandlingEnsabled);
        }

        /// <summary>
        /// Ringtones load third, after the phone book and the programmable keys.
        /// </summary>
        public override void WaitForFlag()
        {
            // Blocks the calling thread, checking every 300 ms.
            while (!LoadDataSynchronization.IsLoadRingtoneTransDataAllowed())
            {
                Thread.Sleep(300);
            }
        }

        public override void SetReadyFlag()
        {
            // Marks the ringtones as loaded so the next panel in the load order may proceed.
            LoadDataSynchronization.SetLoadRingtoneTransDataReady(true);
        }

        protected override void backgroundWorkerUploadFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            // The started event is raised on the worker thread before the base upload runs.
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_UPLOAD_STARTED_RINGTONES);
            this.raise_DordeRixEvent(this, ref EventArg);
            base.backgroundWorkerUploadFiles_DoWork(sender, e);
        }

        protected override void backgroundWorkerUploadFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The completed event is raised only after the base completion handler has returned.
            base.backgroundWorkerUploadFiles_RunWorkerCompleted(sender, e);
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_UPLOAD_COMPLETED_RINGTONES);
            this.raise_DordeRixEvent(this, ref EventArg);
        }

        protected override void backgroundWorkerDeleteFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            // The started event is raised on the worker thread before the base delete runs.
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_DELETE_STARTED_RINGTONES);
            this.raise_DordeRixEvent(this, ref EventArg);
            base.backgroundWorkerDeleteFiles_DoWork(sender, e);
        }

        protected override void backgroundWorkerDeleteFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The completed event is raised only after the base completion handler has returned.
            base.backgroundWorkerDeleteFiles_RunWorkerCompleted(sender, e);
            DordeRixManagerEventArg EventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FILE_DELETE_COMPLETED_RINGTONES);
            this.raise_DordeRixEvent(this, ref EventArg);
        }
    }
}
