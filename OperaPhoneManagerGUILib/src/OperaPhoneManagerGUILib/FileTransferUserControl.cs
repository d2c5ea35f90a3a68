using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Logging;
using PhoneCommunicationManager;
using SolbeTix;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// Base of the file transfer panels (screensavers, ringtones, hold music). It lists the
    /// phone's files of one kind, keeps a copy of each in the local file cache for the preview,
    /// uploads chosen files to the phone and deletes files on the phone through the file link
    /// manager. A derived panel sets the FTGUI_ fields and the object format in its InitData
    /// and calls the base InitData last.
    /// </summary>
    public class FileTransferUserControl : UserControl
    {
        #region FTGUI fields

        /// <summary>
        /// Kind of the files this panel handles.
        /// </summary>
        protected TYPE_INFO.PHONE_FILE_TYPE FTGUI_PHONE_FILE_TYPE_INFO = TYPE_INFO.PHONE_FILE_TYPE.UNKNOWN;

        /// <summary>
        /// Phone folder above the panel's folders, e.g. "/data".
        /// </summary>
        protected string FTGUI_START_DIR;

        /// <summary>
        /// Phone folder new files are uploaded to, e.g. "/data/screensavers".
        /// </summary>
        protected string FTGUI_SEL_DIR;

        /// <summary>
        /// Folders under FTGUI_START_DIR whose files are listed.
        /// </summary>
        protected string[] FTGUI_PHONE_DIRS;

        /// <summary>
        /// Filter of the upload file dialog.
        /// </summary>
        protected string FTGUI_NEWFILEDIALOG_FILTER;

        /// <summary>
        /// Name of the phone's default file of this kind (the default ringtone); marked in the list.
        /// </summary>
        protected string FTGUI_DEFAULT_FILE;

        #endregion

        private PREVIEW_OBJECT_FORMAT mObjectFormat = PREVIEW_OBJECT_FORMAT.UNDEFINED;
        private bool bUseMobilityCmdIfc;
        private bool bInitDataDone;
        private bool bLoadDone;
        private bool bButtonEnableAllowed = true;
        private string sDialogCulture;
        private string sStatusText;
        private DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler dordeRixEventDelegate;

        private ToolStrip toolStripFileTransfer;
        private ToolStripButton toolStripButtonUpload;
        private ToolStripButton toolStripButtonDelete;
        private ToolStripButton toolStripButtonRefresh;
        private SplitContainer splitContainerFiles;
        private Label labelPhoneFolder;
        private ListView listViewFiles;
        private PreviewUserControl previewUserControlObj;
        private OpenFileDialog openFileDialogUpload;
        private BackgroundWorker backgroundWorkerFillData;
        private BackgroundWorker backgroundWorkerUploadFiles;
        private BackgroundWorker backgroundWorkerDeleteFiles;

        public delegate void delegateOfTogglingToolStripButtons(bool enable);

        /// <summary>
        /// Event raised to inform the application about file transfer actions
        /// </summary>
        public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixEvent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                dordeRixEventDelegate += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                dordeRixEventDelegate -= value;
            }
        }

        /// <summary>
        /// Raises the DordeRixEvent; the workers raise it from their own threads.
        /// </summary>
        protected void raise_DordeRixEvent(object sender, ref DordeRixManagerEventArg eventArg)
        {
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = dordeRixEventDelegate;
            if (handler != null)
            {
                handler(sender, ref eventArg);
            }
        }

        /// <summary>
        /// Builds the panel and starts loading the phone's file list. The load waits in the
        /// worker until the panel's turn has come (WaitForFlag) and runs InitData first.
        /// </summary>
        public FileTransferUserControl()
        {
            InitializeComponent();
            try
            {
                backgroundWorkerFillData.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (backgroundWorkerFillData.IsBusy)
                {
                    backgroundWorkerFillData.CancelAsync();
                }
                if (backgroundWorkerUploadFiles.IsBusy)
                {
                    backgroundWorkerUploadFiles.CancelAsync();
                }
                ClearPreview();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.toolStripFileTransfer = new ToolStrip();
            this.toolStripButtonUpload = new ToolStripButton();
            this.toolStripButtonDelete = new ToolStripButton();
            this.toolStripButtonRefresh = new ToolStripButton();
            this.splitContainerFiles = new SplitContainer();
            this.labelPhoneFolder = new Label();
            this.listViewFiles = new ListView();
            this.previewUserControlObj = new PreviewUserControl();
            this.openFileDialogUpload = new OpenFileDialog();
            this.backgroundWorkerFillData = new BackgroundWorker();
            this.backgroundWorkerUploadFiles = new BackgroundWorker();
            this.backgroundWorkerDeleteFiles = new BackgroundWorker();
            this.SuspendLayout();

            this.toolStripButtonUpload.Name = "toolStripButtonUpload";
            this.toolStripButtonUpload.Text = "Upload...";
            this.toolStripButtonUpload.Click += new EventHandler(this.toolStripButtonUpload_Click);
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Text = "Delete";
            this.toolStripButtonDelete.Click += new EventHandler(this.toolStripButtonDelete_Click);
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Text = "Refresh";
            this.toolStripButtonRefresh.Click += new EventHandler(this.toolStripButtonRefresh_Click);
            this.toolStripFileTransfer.Name = "toolStripFileTransfer";
            this.toolStripFileTransfer.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripFileTransfer.Items.AddRange(new ToolStripItem[] { this.toolStripButtonUpload, this.toolStripButtonDelete, this.toolStripButtonRefresh });
            // Enabled once the list is loaded.
            this.toolStripFileTransfer.Enabled = false;

            this.labelPhoneFolder.Name = "labelPhoneFolder";
            this.labelPhoneFolder.Dock = DockStyle.Top;
            this.labelPhoneFolder.Height = 20;

            this.listViewFiles.Name = "listViewFiles";
            this.listViewFiles.Dock = DockStyle.Fill;
            this.listViewFiles.View = View.Details;
            this.listViewFiles.FullRowSelect = true;
            this.listViewFiles.HideSelection = false;
            this.listViewFiles.Columns.Add("File", 200);
            this.listViewFiles.Columns.Add("Size (KB)", 80, HorizontalAlignment.Right);
            this.listViewFiles.Columns.Add("", 100);
            this.listViewFiles.SelectedIndexChanged += new EventHandler(this.listViewFiles_SelectedIndexChanged);

            this.previewUserControlObj.Name = "previewUserControlObj";
            this.previewUserControlObj.Dock = DockStyle.Fill;

            this.splitContainerFiles.Name = "splitContainerFiles";
            this.splitContainerFiles.Dock = DockStyle.Fill;
            this.splitContainerFiles.Panel1.Controls.Add(this.listViewFiles);
            this.splitContainerFiles.Panel1.Controls.Add(this.labelPhoneFolder);
            this.splitContainerFiles.Panel2.Controls.Add(this.previewUserControlObj);

            this.openFileDialogUpload.Multiselect = true;
            this.openFileDialogUpload.CheckFileExists = true;

            this.backgroundWorkerFillData.WorkerReportsProgress = true;
            this.backgroundWorkerFillData.WorkerSupportsCancellation = true;
            this.backgroundWorkerFillData.DoWork += new DoWorkEventHandler(this.backgroundWorkerFillData_DoWork);
            this.backgroundWorkerFillData.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorkerFillData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerFillData_RunWorkerCompleted);
            this.backgroundWorkerUploadFiles.WorkerReportsProgress = true;
            this.backgroundWorkerUploadFiles.WorkerSupportsCancellation = true;
            this.backgroundWorkerUploadFiles.DoWork += new DoWorkEventHandler(this.backgroundWorkerUploadFiles_DoWork);
            this.backgroundWorkerUploadFiles.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorkerUploadFiles.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerUploadFiles_RunWorkerCompleted);
            this.backgroundWorkerDeleteFiles.DoWork += new DoWorkEventHandler(this.backgroundWorkerDeleteFiles_DoWork);
            this.backgroundWorkerDeleteFiles.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerDeleteFiles_RunWorkerCompleted);

            this.Controls.Add(this.splitContainerFiles);
            this.Controls.Add(this.toolStripFileTransfer);
            this.Name = "FileTransferUserControl";
            this.Size = new Size(908, 499);
            this.KeyDown += new KeyEventHandler(this.FileTransferUserControl_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Properties

        /// <summary>
        /// How the preview shows the files of this panel.
        /// </summary>
        public PREVIEW_OBJECT_FORMAT ObjectFormat
        {
            get { return mObjectFormat; }
            set { mObjectFormat = value; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Asks the phone for the folder of FTGUI_PHONE_FILE_TYPE_INFO (mobility interface first,
        /// then the plain one) and sets FTGUI_SEL_DIR, FTGUI_START_DIR and FTGUI_PHONE_DIRS from
        /// it: "/data/ringtones/" gives "/data/ringtones", "/data" and { "ringtones" }.
        /// </summary>
        /// <returns>false when the phone names no folder; the fields are then left unchanged</returns>
        protected bool InitDirData()
        {
            bUseMobilityCmdIfc = StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isMobilityNewFileHandlingEnsabled;
            string phoneDir = StartupSL._FileLinkManager.GetPhonePathFromPhoneFileType((int)FTGUI_PHONE_FILE_TYPE_INFO, bUseMobilityCmdIfc);
            if (phoneDir.Length <= 0 && bUseMobilityCmdIfc)
            {
                // retry non Mobility
                phoneDir = StartupSL._FileLinkManager.GetPhonePathFromPhoneFileType((int)FTGUI_PHONE_FILE_TYPE_INFO, false);
            }
            phoneDir = phoneDir.Replace(@"\", "/").TrimEnd('/');
            if (phoneDir.Length <= 0)
            {
                return false;
            }
            int slash = phoneDir.LastIndexOf('/');
            FTGUI_SEL_DIR = phoneDir;
            FTGUI_START_DIR = slash > 0 ? phoneDir.Substring(0, slash) : "";
            FTGUI_PHONE_DIRS = new string[] { phoneDir.Substring(slash + 1) };
            return true;
        }

        /// <summary>
        /// Sets the calling thread's culture to the Culture setting, so that resources read
        /// afterwards come in the user's language. A missing or unsupported setting keeps the
        /// current UI culture.
        /// </summary>
        protected void SetCulture()
        {
            string culture = null;
            try
            {
                culture = (string)OsmRegistry.Registry.getValue("Culture", OsmRegistry.RegistrySection.LOCAL_MACHINE);
            }
            catch (Exception)
            {
                OsmRegistry.Registry.setValue("Culture", "", OsmRegistry.RegistrySection.LOCAL_MACHINE);
            }
            sDialogCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            if (culture != null && culture.Length >= 5)
            {
                string prefix = culture.Substring(0, 3);
                if (prefix.Equals("zh-") || prefix.Equals("cs-") || prefix.Equals("nl-") || prefix.Equals("en-") || prefix.Equals("fi-") || prefix.Equals("fr-") || prefix.Equals("de-") || prefix.Equals("it-") || prefix.Equals("pl-") || prefix.Equals("pt-") || prefix.Equals("ru-") || prefix.Equals("es-"))
                {
                    sDialogCulture = culture;
                }
            }
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(sDialogCulture, false);
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// Takes over what the derived panel has set: the upload filter and the preview format.
        /// Runs once, in the load worker, before the first listing.
        /// </summary>
        public virtual void InitData()
        {
            openFileDialogUpload.Filter = FTGUI_NEWFILEDIALOG_FILTER;
            previewUserControlObj.ObjectFormat = ObjectFormat;
            bInitDataDone = true;
        }

        /// <summary>
        /// Blocks the load worker until this panel may load; the derived panels wait for their
        /// LoadDataSynchronization flag.
        /// </summary>
        public virtual void WaitForFlag()
        {
        }

        /// <summary>
        /// Tells LoadDataSynchronization that this panel has loaded, so the next panel may load.
        /// </summary>
        public virtual void SetReadyFlag()
        {
        }

        /// <summary>
        /// The phone's files of this panel's kind as phone paths; null when the phone gives no list.
        /// </summary>
        protected virtual ArrayList GetPhoneFileList()
        {
            return StartupSL._FileLinkManager.getFileList((int)FTGUI_PHONE_FILE_TYPE_INFO, bUseMobilityCmdIfc);
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Enables or disables the panel's tool strip; may be called from any thread. While
        /// disabled from outside, the panel's own work does not enable it again.
        /// </summary>
        public void EnableToolStripButton(bool enable)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new delegateOfTogglingToolStripButtons(EnableToolStripButton), new object[] { enable });
                    return;
                }
                bButtonEnableAllowed = enable;
                toolStripFileTransfer.Enabled = enable && !IsBusy();
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// Uploads the given PC files into the panel's phone folder (FTGUI_SEL_DIR).
        /// </summary>
        public void UploadFiles(string[] files)
        {
            if (files == null || files.Length == 0 || IsBusy())
            {
                return;
            }
            SwitchToBusy(true);
            backgroundWorkerUploadFiles.RunWorkerAsync(files);
        }

        /// <summary>
        /// Keys of the panel: Insert uploads, Delete deletes the selected files, F5 reloads the list.
        /// </summary>
        public void FileTransferUserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control || e.Alt || e.Shift || !toolStripFileTransfer.Enabled)
            {
                return;
            }
            e.Handled = true;
            switch (e.KeyCode)
            {
                case Keys.Insert:
                    toolStripButtonUpload.PerformClick();
                    break;
                case Keys.Delete:
                    toolStripButtonDelete.PerformClick();
                    break;
                case Keys.F5:
                    toolStripButtonRefresh.PerformClick();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        #endregion

        #region Tool strip

        private void toolStripButtonUpload_Click(object sender, EventArgs e)
        {
            if (openFileDialogUpload.ShowDialog(this) == DialogResult.OK)
            {
                UploadFiles(openFileDialogUpload.FileNames);
            }
        }

        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            if (listViewFiles.SelectedItems.Count == 0 || IsBusy())
            {
                return;
            }
            string[] phoneFiles = new string[listViewFiles.SelectedItems.Count];
            for (int i = 0; i < phoneFiles.Length; i++)
            {
                phoneFiles[i] = ((string[])listViewFiles.SelectedItems[i].Tag)[0];
            }
            // The preview may hold a file that is about to go.
            ClearPreview();
            SwitchToBusy(true);
            backgroundWorkerDeleteFiles.RunWorkerAsync(phoneFiles);
        }

        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            RefreshFileList();
        }

        private void RefreshFileList()
        {
            if (!backgroundWorkerFillData.IsBusy)
            {
                SwitchToBusy(true);
                backgroundWorkerFillData.RunWorkerAsync();
            }
        }

        private bool IsBusy()
        {
            return backgroundWorkerFillData.IsBusy || backgroundWorkerUploadFiles.IsBusy || backgroundWorkerDeleteFiles.IsBusy;
        }

        private void SwitchToBusy(bool busy)
        {
            toolStripFileTransfer.Enabled = !busy && bButtonEnableAllowed;
            this.Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }

        private void SetStatusText(string text)
        {
            IStatusDisplayer statusDisplayer = this.ParentForm as IStatusDisplayer;
            if (statusDisplayer != null)
            {
                statusDisplayer.SetStatusBarProgress(0);
                statusDisplayer.SetStatusBarStateText("GUIActMsgReady");
                statusDisplayer.SetStatusBarActionText(text);
            }
            labelPhoneFolder.Text = FTGUI_SEL_DIR + (text.Length > 0 ? "   " + text : "");
        }

        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            IStatusDisplayer statusDisplayer = this.ParentForm as IStatusDisplayer;
            if (statusDisplayer == null)
            {
                return;
            }
            statusDisplayer.SetStatusBarProgress(e.ProgressPercentage);
            if (e.UserState is string[])
            {
                statusDisplayer.SetStatusBarStateText((string[])e.UserState);
            }
            else if (e.UserState is string)
            {
                statusDisplayer.SetStatusBarStateText((string)e.UserState);
            }
        }

        #endregion

        #region List and preview

        /// <summary>
        /// Local cache copy of a phone file: root/data/ringtones/a.wav for /data/ringtones/a.wav.
        /// </summary>
        private static string GetLocalFile(string phoneFile)
        {
            string relative = phoneFile.Replace('\\', '/').TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(FileLinkManager.getRootDirectory(), relative);
        }

        private bool IsInPanelFolders(string phoneFile)
        {
            string directory = phoneFile.Substring(0, Math.Max(0, phoneFile.LastIndexOf('/')));
            if (directory == FTGUI_SEL_DIR || FTGUI_PHONE_DIRS == null)
            {
                return true;
            }
            foreach (string phoneDir in FTGUI_PHONE_DIRS)
            {
                if (directory == FTGUI_START_DIR + "/" + phoneDir)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Waits for the panel's turn (first run only), runs InitData once, lists the phone's
        /// files of the panel's folders and fetches each into the local cache. The result holds
        /// pairs { phone path, local file }.
        /// </summary>
        protected virtual void backgroundWorkerFillData_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            if (!bInitDataDone)
            {
                WaitForFlag();
                // A panel closed while it waited has nothing more to load.
                if (worker.CancellationPending || IsDisposed)
                {
                    e.Cancel = true;
                    return;
                }
                DordeRixManagerEventArg startArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FTUCFILLDATA_STARTED);
                raise_DordeRixEvent(this, ref startArg);
                InitData();
            }
            ArrayList phoneFiles = GetPhoneFileList();
            if (phoneFiles == null)
            {
                throw new IOException("The phone gave no list of its files of type " + FTGUI_PHONE_FILE_TYPE_INFO);
            }
            ArrayList result = new ArrayList();
            foreach (object phoneFile in phoneFiles)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                if (phoneFile == null || !IsInPanelFolders(phoneFile.ToString()))
                {
                    continue;
                }
                string localFile = StartupSL._FileLinkManager.getFile(worker, phoneFile.ToString());
                result.Add(new string[] { phoneFile.ToString(), localFile });
            }
            e.Result = result;
        }

        protected virtual void backgroundWorkerFillData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool bFirstLoad = !bLoadDone;
            bLoadDone = true;
            // Set whatever the outcome, so the next panel's load is not held up.
            SetReadyFlag();

            listViewFiles.BeginUpdate();
            listViewFiles.Items.Clear();
            if (e.Error != null)
            {
                LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LOG_ONLY);
                SetStatusText("The phone's files could not be read.");
            }
            else if (!e.Cancelled)
            {
                foreach (string[] file in (ArrayList)e.Result)
                {
                    string name = file[0].Substring(file[0].LastIndexOf('/') + 1);
                    ListViewItem item = new ListViewItem(name);
                    item.Tag = file;
                    item.SubItems.Add(file[1].Length > 0 && File.Exists(file[1]) ? ((new FileInfo(file[1]).Length + 1023) / 1024).ToString() : "");
                    item.SubItems.Add(name == FTGUI_DEFAULT_FILE ? "default" : "");
                    listViewFiles.Items.Add(item);
                }
                SetStatusText(sStatusText ?? "");
            }
            listViewFiles.EndUpdate();
            sStatusText = null;
            SwitchToBusy(false);

            if (bFirstLoad)
            {
                DordeRixManagerEventArg doneArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.FTUCFILLDATA_COMPLETED);
                raise_DordeRixEvent(this, ref doneArg);
            }
        }

        private void listViewFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listViewFiles.SelectedItems.Count == 0)
            {
                return;
            }
            string localFile = ((string[])listViewFiles.SelectedItems[0].Tag)[1];
            if (localFile.Length == 0 || !File.Exists(localFile))
            {
                return;
            }
            try
            {
                ClearPreview();
                previewUserControlObj.ObjectLocation = localFile;
                if (mObjectFormat == PREVIEW_OBJECT_FORMAT.PICTURE)
                {
                    // Read through memory, so the cached file stays free to be replaced or deleted.
                    previewUserControlObj.ObjectData = Image.FromStream(new MemoryStream(File.ReadAllBytes(localFile)));
                    previewUserControlObj.Preview();
                }
                else
                {
                    // Sound plays from the preview's own play button.
                    previewUserControlObj.Redraw();
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        private void ClearPreview()
        {
            previewUserControlObj.StopPreview();
            Image image = previewUserControlObj.ObjectData as Image;
            previewUserControlObj.ClearPreview();
            if (image != null)
            {
                image.Dispose();
            }
        }

        #endregion

        #region Upload and delete

        /// <summary>
        /// A WAV file must start with the RIFF/WAVE header and its fmt chunk; other files pass.
        /// </summary>
        private static bool IsFileAccepted(string file)
        {
            if (!file.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            int size = Marshal.SizeOf(typeof(WAVERESAMPLING.WAVHDR));
            byte[] header = new byte[size];
            using (FileStream stream = File.OpenRead(file))
            {
                if (stream.Read(header, 0, size) < size)
                {
                    return false;
                }
            }
            GCHandle handle = GCHandle.Alloc(header, GCHandleType.Pinned);
            try
            {
                WAVERESAMPLING.WAVHDR wav = (WAVERESAMPLING.WAVHDR)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(WAVERESAMPLING.WAVHDR));
                // 'RIFF', 'WAVE' and 'fmt ' read as little-endian numbers
                return wav.hdr.typ1 == 0x46464952 && wav.hdr.typ2 == 0x45564157 && wav.fmt.signature == 0x20746D66;
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Copies each file into the local cache folder of FTGUI_SEL_DIR and sends it to the phone
        /// when the phone has room for it. The result lists the files not uploaded.
        /// </summary>
        protected virtual void backgroundWorkerUploadFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            string[] files = (string[])e.Argument;
            ArrayList refused = new ArrayList();
            int freeSpaceBytes = 0;
            string localDir = GetLocalFile(FTGUI_SEL_DIR);
            Directory.CreateDirectory(localDir);
            foreach (string file in files)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                string name = Path.GetFileName(file);
                if (!IsFileAccepted(file))
                {
                    LoggingHandler.Log("FileTransferUserControl: " + file + " is not a valid WAV file, not uploaded.", LOGCATEGORY.GUI, 0, LOGSEVERITY.WARNING);
                    refused.Add(name);
                    continue;
                }
                string localFile = Path.Combine(localDir, name);
                if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(localFile)))
                {
                    File.Copy(file, localFile, true);
                }
                int result;
                unsafe
                {
                    result = StartupSL._PhonebookConsistencyChecker.UploadFile(&freeSpaceBytes, worker, localFile, name, FTGUI_SEL_DIR);
                }
                if (result != 1)
                {
                    refused.Add(name);
                    File.Delete(localFile);
                    if (result == 0)
                    {
                        // no room for this file; a smaller one after it may still fit
                        LoggingHandler.Log("FileTransferUserControl: no room on the phone for " + name, LOGCATEGORY.GUI, 0, LOGSEVERITY.WARNING);
                    }
                }
            }
            e.Result = refused;
        }

        protected virtual void backgroundWorkerUploadFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LOG_ONLY);
                sStatusText = "Upload failed.";
            }
            else if (!e.Cancelled && ((ArrayList)e.Result).Count > 0)
            {
                sStatusText = "Not uploaded: " + string.Join(", ", (string[])((ArrayList)e.Result).ToArray(typeof(string)));
            }
            FinishFileAction();
        }

        protected virtual void backgroundWorkerDeleteFiles_DoWork(object sender, DoWorkEventArgs e)
        {
            ArrayList failed = new ArrayList();
            foreach (string phoneFile in (string[])e.Argument)
            {
                if (StartupSL._FileLinkManager.DeleteFile(phoneFile))
                {
                    File.Delete(GetLocalFile(phoneFile));
                }
                else
                {
                    failed.Add(phoneFile.Substring(phoneFile.LastIndexOf('/') + 1));
                }
            }
            e.Result = failed;
        }

        protected virtual void backgroundWorkerDeleteFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LOG_ONLY);
                sStatusText = "Delete failed.";
            }
            else if (((ArrayList)e.Result).Count > 0)
            {
                sStatusText = "Not deleted: " + string.Join(", ", (string[])((ArrayList)e.Result).ToArray(typeof(string)));
            }
            FinishFileAction();
        }

        /// <summary>
        /// After an upload or delete: the phone's memory gauge is brought up to date and the list
        /// is read again.
        /// </summary>
        private void FinishFileAction()
        {
            DordeRixManagerEventArg spaceArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.FILETRANSFER_UC, OSM_EVENTREASON.USERSPACE_UPDATE_DATA);
            raise_DordeRixEvent(this, ref spaceArg);
            SwitchToBusy(false);
            RefreshFileList();
        }

        #endregion
    }
}
