/*
 * Shows the phone's display contrast, skin and canonical dial settings in an editable panel and
 * writes changed ones back. A worker started by the constructor waits for its turn in the shared
 * load order. It reads the values through the consistency checker and CANONICALSTUFF, and
 * ShowSettings then fills the controls and records a baseline in loadedContrast, loadedSkinId,
 * canonicalStuffLoaded and bLoaded. Sending, importing and the exit check first copy the grids
 * into canonicalStuff and compare with that baseline. A second worker writes only the parts that
 * differ and, on success, the baseline is taken again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Logging;
using OperaPhoneManager;
using PhoneCommunicationManager;
using SolbeTix;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// Phone settings panel (expert mode): display contrast (0 to 6) and skin through the phone
    /// settings consistency checker and its cache, and the canonical dial settings through
    /// CANONICALSTUFF. Changes stay in the panel until they are sent to the phone.
    /// </summary>
    public class PhoneSettingsUserControl : UserControl
    {
        /// <summary>
        /// Fixed number of dial grid rows; TakeOverCanonicalSettings, ShowSettings and the import
        /// all read or write exactly this many dial entries.
        /// </summary>
        private const int CANONICAL_DIALS = 5;

        private ConnectionController connectionController;
        /// <summary>
        /// Working copy: TakeOverCanonicalSettings writes the grid values into it, and the save
        /// worker sends it with set().
        /// </summary>
        private CANONICALSTUFF canonicalStuff;
        /// <summary>
        /// Copy of canonicalStuff taken by ShowSettings after a load or a successful save; the
        /// working copy is compared with it to find canonical changes not yet sent.
        /// </summary>
        private CANONICALSTUFF canonicalStuffLoaded;
        /// <summary>
        /// Contrast as last read from the cache; -1 until ShowSettings runs.
        /// </summary>
        private int loadedContrast = -1;
        private string loadedSkinId;
        /// <summary>
        /// Set only by ShowSettings; while false, UpdatePhoneSettings and the import do nothing and
        /// CheckChangesBeforeExit reports no changes.
        /// </summary>
        private bool bLoaded;
        private DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler dordeRixEventDelegate;

        private ToolStrip toolStripPhoneSettings;
        private ToolStripButton toolStripButtonSave;
        private ToolStripButton toolStripButtonImport;
        private TableLayoutPanel tableLayoutPanelDisplay;
        private NumericUpDown numericUpDownContrast;
        private ComboBox comboBoxSkin;
        private DataGridView dataGridViewCanonical;
        private DataGridView dataGridViewDials;
        private OpenFileDialog openFileDialogImport;
        private BackgroundWorker backgroundWorkerFillData;
        private BackgroundWorker backgroundWorkerSaveData;

        /// <summary>
        /// Event raised to inform the application about phone settings actions
        /// </summary>
        public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixEvent
        {
            // Synchronized locks on this instance, so an add and a remove from different threads
            // cannot lose one another.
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

        protected void raise_DordeRixEvent(object sender, ref DordeRixManagerEventArg eventArg)
        {
            // Reading the delegate into a local first means a handler removed after the null check
            // still leaves a delegate to call. The save worker calls this from its background
            // thread for the start event and from the UI thread for the completion event.
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = dordeRixEventDelegate;
            if (handler != null)
            {
                // Passed by ref, so a handler can replace the argument object that later handlers
                // receive.
                handler(sender, ref eventArg);
            }
        }

        /// <summary>
        /// Builds the panel on the connection controller given and starts reading the settings
        /// from the phone once the settings' turn in the load order has come.
        /// </summary>
        public PhoneSettingsUserControl(ref ConnectionController connectionControllerRef)
        {
            InitializeComponent();
            connectionController = connectionControllerRef;
            canonicalStuff = new CANONICALSTUFF(connectionController);
            // Made with the copy constructor from the fresh working object; ShowSettings replaces
            // it once the phone's values are in.
            canonicalStuffLoaded = new CANONICALSTUFF(ref canonicalStuff);
            try
            {
                // The controls stay disabled until the fill worker's completion handler calls
                // SwitchToBusy(false); if RunWorkerAsync throws, the exception is only logged and
                // the panel stays disabled.
                SwitchToBusy(true);
                backgroundWorkerFillData.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        private void InitializeComponent()
        {
            this.toolStripPhoneSettings = new ToolStrip();
            this.toolStripButtonSave = new ToolStripButton();
            this.toolStripButtonImport = new ToolStripButton();
            this.tableLayoutPanelDisplay = new TableLayoutPanel();
            this.numericUpDownContrast = new NumericUpDown();
            this.comboBoxSkin = new ComboBox();
            this.dataGridViewCanonical = new DataGridView();
            this.dataGridViewDials = new DataGridView();
            this.openFileDialogImport = new OpenFileDialog();
            this.backgroundWorkerFillData = new BackgroundWorker();
            this.backgroundWorkerSaveData = new BackgroundWorker();
            this.SuspendLayout();

            this.toolStripButtonSave.Name = "toolStripButtonSave";
            this.toolStripButtonSave.Text = "Send to phone";
            this.toolStripButtonSave.Click += new EventHandler(this.toolStripButtonSave_Click);
            this.toolStripButtonImport.Name = "toolStripButtonImport";
            this.toolStripButtonImport.Text = "Import canonical settings...";
            this.toolStripButtonImport.Click += new EventHandler(this.toolStripButtonImport_Click);
            this.toolStripPhoneSettings.Name = "toolStripPhoneSettings";
            this.toolStripPhoneSettings.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripPhoneSettings.Items.AddRange(new ToolStripItem[] { this.toolStripButtonSave, this.toolStripButtonImport });

            this.numericUpDownContrast.Name = "numericUpDownContrast";
            this.numericUpDownContrast.Minimum = 0;
            this.numericUpDownContrast.Maximum = 6;
            this.comboBoxSkin.Name = "comboBoxSkin";
            this.comboBoxSkin.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSkin.Width = 200;
            this.tableLayoutPanelDisplay.Name = "tableLayoutPanelDisplay";
            this.tableLayoutPanelDisplay.Dock = DockStyle.Top;
            this.tableLayoutPanelDisplay.AutoSize = true;
            this.tableLayoutPanelDisplay.ColumnCount = 2;
            this.tableLayoutPanelDisplay.Controls.Add(new Label() { Text = "Display contrast", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            this.tableLayoutPanelDisplay.Controls.Add(this.numericUpDownContrast, 1, 0);
            this.tableLayoutPanelDisplay.Controls.Add(new Label() { Text = "Skin", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            this.tableLayoutPanelDisplay.Controls.Add(this.comboBoxSkin, 1, 1);

            // One row for each canonical dial setting, named as CANONICALSTUFF names them.
            this.dataGridViewCanonical.Name = "dataGridViewCanonical";
            this.dataGridViewCanonical.Dock = DockStyle.Fill;
            this.dataGridViewCanonical.AllowUserToAddRows = false;
            this.dataGridViewCanonical.AllowUserToDeleteRows = false;
            this.dataGridViewCanonical.RowHeadersVisible = false;
            this.dataGridViewCanonical.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewCanonical.Columns.Add("Setting", "Canonical dial setting");
            this.dataGridViewCanonical.Columns.Add("Value", "Value");
            this.dataGridViewCanonical.Columns[0].ReadOnly = true;
            foreach (string setting in CanonicalSettingNames)
            {
                this.dataGridViewCanonical.Rows.Add(setting, "");
            }

            this.dataGridViewDials.Name = "dataGridViewDials";
            this.dataGridViewDials.Dock = DockStyle.Bottom;
            this.dataGridViewDials.Height = 150;
            this.dataGridViewDials.AllowUserToAddRows = false;
            this.dataGridViewDials.AllowUserToDeleteRows = false;
            this.dataGridViewDials.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewDials.Columns.Add("localCode", "Local code");
            this.dataGridViewDials.Columns.Add("internationalCode", "International code");
            this.dataGridViewDials.Rows.Add(CANONICAL_DIALS);

            this.openFileDialogImport.Filter = "Canonical settings (*.xml)|*.xml|All files (*.*)|*.*";

            this.backgroundWorkerFillData.WorkerReportsProgress = true;
            this.backgroundWorkerFillData.DoWork += new DoWorkEventHandler(this.backgroundWorkerFillData_DoWork);
            this.backgroundWorkerFillData.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorkerFillData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerFillData_RunWorkerCompleted);
            this.backgroundWorkerSaveData.WorkerReportsProgress = true;
            this.backgroundWorkerSaveData.DoWork += new DoWorkEventHandler(this.backgroundWorkerSaveData_DoWork);
            this.backgroundWorkerSaveData.ProgressChanged += new ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            this.backgroundWorkerSaveData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerSaveData_RunWorkerCompleted);

            this.Controls.Add(this.dataGridViewCanonical);
            this.Controls.Add(this.dataGridViewDials);
            this.Controls.Add(this.tableLayoutPanelDisplay);
            this.Controls.Add(this.toolStripPhoneSettings);
            this.Name = "PhoneSettingsUserControl";
            this.Size = new Size(908, 503);
            this.KeyDown += new KeyEventHandler(this.PhoneSettingsUserControl_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// The canonical dial settings in the order CANONICALSTUFF sends them.
        /// </summary>
        private static readonly string[] CanonicalSettingNames = {
            "countryCode", "nationalPrefix", "areaCode", "minLocalNumberLength", "localEnterpriseNode",
            "localCallPrefix", "internationalPrefix", "operatorCode", "emergencyNumber", "extensionInitialDigits",
            "dialInternalForm", "dialExternalForm", "dialNeedsAccessCode", "dialNeedsIntGWcode" };

        #region Public functions

        /// <summary>
        /// Adds the panel's running work to the busy flags and tells whether the panel holds
        /// settings not yet sent to the phone.
        /// </summary>
        public bool CheckChangesBeforeExit(ref OSM_BACKGROUNDWORKER_ISBUSY backgroundWorkers)
        {
            // The flags are ORed in, so this panel's idle workers never clear a busy flag another
            // panel already set in the same structure.
            backgroundWorkers.FILLDATA |= backgroundWorkerFillData.IsBusy;
            backgroundWorkers.SAVECANON |= backgroundWorkerSaveData.IsBusy;
            if (!bLoaded)
            {
                return false;
            }
            // Grid edits reach canonicalStuff only through this copy, so it must run before the
            // comparison below.
            TakeOverCanonicalSettings();
            // Equals returning 0 is read as a difference. With no skin selected, SelectedSkinId
            // returns loadedSkinId, so the skin then never counts as changed.
            return (int)numericUpDownContrast.Value != loadedContrast ||
                SelectedSkinId() != loadedSkinId ||
                canonicalStuff.Equals(ref canonicalStuffLoaded) == 0;
        }

        /// <summary>
        /// Sends the changed settings to the phone in the background.
        /// </summary>
        public void UpdatePhoneSettings()
        {
            // A save while loading or while another save runs returns quietly, without a message.
            if (!bLoaded || backgroundWorkerFillData.IsBusy || backgroundWorkerSaveData.IsBusy)
            {
                return;
            }
            TakeOverCanonicalSettings();
            // Contrast and skin go into the shared settings cache before the worker starts, since
            // the save worker writes them from that cache.
            DataCacheFactorySettings settings = DataCacheFactorySettings.GetDataCacheFactory();
            settings.SetContrast((int)numericUpDownContrast.Value);
            string skinId = SelectedSkinId();
            if (skinId != null)
            {
                settings.SetCurrentSkinId(skinId);
            }
            // Index 0 is contrast, 1 skin, 2 canonical settings, as
            // backgroundWorkerSaveData_DoWork reads them. Example: loaded contrast 2, control at
            // 4, skin and grids untouched gives {true, false, false}, so only the contrast is
            // written.
            bool[] changed = new bool[] {
                (int)numericUpDownContrast.Value != loadedContrast,
                skinId != null && skinId != loadedSkinId,
                canonicalStuff.Equals(ref canonicalStuffLoaded) == 0 };
            SwitchToBusy(true);
            backgroundWorkerSaveData.RunWorkerAsync(changed);
        }

        /// <summary>
        /// File menu: asks for a file of canonical dial settings, takes them over and sends
        /// them to the phone.
        /// </summary>
        public void HandleImportCanonicalSettingsAndSave()
        {
            if (openFileDialogImport.ShowDialog(this) == DialogResult.OK)
            {
                ImportCanonicalSettingsAndSave(openFileDialogImport.FileName);
            }
        }

        /// <summary>
        /// Takes the canonical dial settings of an XML file (elements named as the settings, and
        /// lookUp elements with localCode and internationalCode, as the phone keeps them) and
        /// sends them to the phone. Settings the file does not name keep their value.
        /// </summary>
        /// <returns>false when the file cannot be read or the panel is busy</returns>
        public bool ImportCanonicalSettingsAndSave(string fileName)
        {
            if (!bLoaded || backgroundWorkerFillData.IsBusy || backgroundWorkerSaveData.IsBusy)
            {
                return false;
            }
            XmlDocument document = new XmlDocument();
            // With no resolver, XmlDocument fetches no external DTDs or entities that the file
            // refers to.
            document.XmlResolver = null;
            try
            {
                document.Load(fileName);
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
                MessageBox.Show(this, "The file " + fileName + " holds no canonical dial settings.", Application.ProductName);
                return false;
            }
            for (int i = 0; i < CanonicalSettingNames.Length; i++)
            {
                // GetElementsByTagName searches the whole tree, so a matching element at any depth
                // counts and only the first is used; row i belongs to CanonicalSettingNames[i]
                // because InitializeComponent added the rows in that order.
                XmlNodeList items = document.GetElementsByTagName(CanonicalSettingNames[i]);
                if (items.Count > 0)
                {
                    dataGridViewCanonical.Rows[i].Cells[1].Value = items[0].InnerText.Trim();
                }
            }
            XmlNodeList lookUps = document.GetElementsByTagName("lookUp");
            // The dial rows are replaced only when the file has lookUp elements at all; then all
            // five rows are rewritten. Example: two lookUp elements fill rows 0 and 1 and empty
            // rows 2 to 4, and a sixth lookUp would be ignored; a missing child element also
            // leaves its cell empty.
            if (lookUps.Count > 0)
            {
                for (int i = 0; i < CANONICAL_DIALS; i++)
                {
                    XmlElement lookUp = i < lookUps.Count ? (XmlElement)lookUps[i] : null;
                    dataGridViewDials.Rows[i].Cells[0].Value = lookUp == null || lookUp["localCode"] == null ? "" : lookUp["localCode"].InnerText.Trim();
                    dataGridViewDials.Rows[i].Cells[1].Value = lookUp == null || lookUp["internationalCode"] == null ? "" : lookUp["internationalCode"].InnerText.Trim();
                }
            }
            // The import takes the same path as the save button, so only parts that differ from
            // the loaded state are written; true means the send was started, not that it
            // succeeded.
            UpdatePhoneSettings();
            return true;
        }

        /// <summary>
        /// Ctrl+S sends the settings to the phone.
        /// </summary>
        public void PhoneSettingsUserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Only plain Ctrl+S counts; Handled stops further processing of the key.
            if (e.Control && !e.Alt && !e.Shift && e.KeyCode == Keys.S && toolStripButtonSave.Enabled)
            {
                UpdatePhoneSettings();
                e.Handled = true;
            }
        }

        #endregion

        #region Panel and settings

        private void toolStripButtonSave_Click(object sender, EventArgs e)
        {
            UpdatePhoneSettings();
        }

        private void toolStripButtonImport_Click(object sender, EventArgs e)
        {
            HandleImportCanonicalSettingsAndSave();
        }

        private void SwitchToBusy(bool busy)
        {
            // Disables the tool strip, display table and both grids together, which blocks every
            // way to edit or send while a worker runs.
            toolStripPhoneSettings.Enabled = !busy;
            tableLayoutPanelDisplay.Enabled = !busy;
            dataGridViewCanonical.Enabled = !busy;
            dataGridViewDials.Enabled = !busy;
        }

        private string SelectedSkinId()
        {
            if (comboBoxSkin.SelectedItem == null)
            {
                return loadedSkinId;
            }
            // The combo box holds skin names; the cache maps the chosen name back to its id.
            return DataCacheFactorySettings.GetDataCacheFactory().FindSkinByName(comboBoxSkin.SelectedItem.ToString());
        }

        /// <summary>
        /// Copies the grids into canonicalStuff.
        /// </summary>
        private void TakeOverCanonicalSettings()
        {
            // EndEdit commits a cell still being edited; otherwise its typed text would not yet be
            // in Cells.Value.
            dataGridViewCanonical.EndEdit();
            dataGridViewDials.EndEdit();
            for (int i = 0; i < CanonicalSettingNames.Length; i++)
            {
                // Convert.ToString turns a null cell into an empty string.
                canonicalStuff[CanonicalSettingNames[i]] = Convert.ToString(dataGridViewCanonical.Rows[i].Cells[1].Value);
            }
            // The dial list is rebuilt from scratch, and rows with both codes empty are left out,
            // so a blank row between filled ones adds no entry.
            canonicalStuff.clearCanonicalDial();
            for (int i = 0; i < CANONICAL_DIALS; i++)
            {
                string local = Convert.ToString(dataGridViewDials.Rows[i].Cells[0].Value);
                string international = Convert.ToString(dataGridViewDials.Rows[i].Cells[1].Value);
                if (local.Length > 0 || international.Length > 0)
                {
                    canonicalStuff.addCanonicalDial(local, international);
                }
            }
        }

        /// <summary>
        /// Shows the settings as read from the phone and keeps them as the unchanged state.
        /// </summary>
        private void ShowSettings()
        {
            DataCacheFactorySettings settings = DataCacheFactorySettings.GetDataCacheFactory();
            loadedContrast = settings.GetContrast();
            loadedSkinId = settings.GetCurrentSkinId();
            numericUpDownContrast.Value = loadedContrast;
            comboBoxSkin.Items.Clear();
            comboBoxSkin.Items.AddRange(settings.GetSkinNames());
            // The selection is found through the name the cache gives for the loaded id.
            comboBoxSkin.SelectedItem = settings.FindSkinById(loadedSkinId);

            for (int i = 0; i < CanonicalSettingNames.Length; i++)
            {
                string value = canonicalStuff[CanonicalSettingNames[i]];
                // CANONICALSTUFF shows an unset setting as "" (two quotes)
                dataGridViewCanonical.Rows[i].Cells[1].Value = value == @"""""" ? "" : value;
            }
            for (int i = 0; i < CANONICAL_DIALS; i++)
            {
                string dial = canonicalStuff[i];
                // Each dial entry holds the local and international code joined by '|'; for
                // example "0|00" puts 0 and 00 in the two cells, and a null entry leaves both
                // cells empty.
                string[] codes = dial == null ? new string[] { "", "" } : dial.Split('|');
                dataGridViewDials.Rows[i].Cells[0].Value = codes[0];
                dataGridViewDials.Rows[i].Cells[1].Value = codes[1];
            }
            // A fresh copy becomes the baseline that CheckChangesBeforeExit and
            // UpdatePhoneSettings compare against.
            canonicalStuffLoaded = new CANONICALSTUFF(ref canonicalStuff);
            bLoaded = true;
        }

        /// <summary>
        /// Reads contrast, skin list, current skin and the canonical dial settings from the phone.
        /// </summary>
        private void backgroundWorkerFillData_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            // Polls every 300 ms on the worker thread until the shared load order allows the
            // settings to load.
            while (!LoadDataSynchronization.IsLoadPhoneSettingDataAllowed())
            {
                Thread.Sleep(300);
            }
            // A panel closed while it waited has nothing more to load.
            if (IsDisposed)
            {
                // Cancel makes the completion handler see Cancelled and skip ShowSettings.
                e.Cancel = true;
                return;
            }
            // Reset before the requests; the final result also needs it still true after them.
            Module1.PhoneSettingsRequestOk = true;
            PhoneSettingsConsistencyChecker checker = StartupSL._PhoneSettingsConsistencyChecker;
            // The cache's skin list is emptied before the download below fills it.
            DataCacheFactorySettings.GetDataCacheFactory().ClearSkinList();
            // && stops at the first failed request; for example, a failed contrast read skips both
            // skin requests.
            bool ok = checker.SendRequestToDownloadDisplayContrast(worker, e) &&
                checker.SendRequestToDownloadPhoneSkinList(worker, e) &&
                checker.SendRequestToDownloadPhoneSkin(worker, e);
            // Canonical settings are read only when the phone feature manager reports them
            // enabled, and get() must return 1 to count as success.
            if (connectionController.GetPhoneFeatureManagerInstance().isCanonicumEnabled)
            {
                ok &= canonicalStuff.get() == 1;
            }
            e.Result = ok && Module1.PhoneSettingsRequestOk;
        }

        private void backgroundWorkerFillData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Set whatever the outcome, so the panels loading after the settings are not held up.
            LoadDataSynchronization.SetLoadPhoneSettingDataReady(true);
            // After an exception neither ShowSettings nor bLoaded is set, so the panel becomes
            // enabled while save, import and the exit check stay inactive.
            if (e.Error != null)
            {
                LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LOG_ONLY);
            }
            else if (!e.Cancelled)
            {
                // A partial read is only logged; the panel still shows, and takes as its baseline,
                // whatever the cache and canonicalStuff hold.
                if (!(bool)e.Result)
                {
                    LoggingHandler.Log("PhoneSettingsUserControl: the phone settings were not read completely.", LOGCATEGORY.GUI, 0, LOGSEVERITY.WARNING);
                }
                ShowSettings();
            }
            SwitchToBusy(false);
        }

        /// <summary>
        /// Writes what has changed: contrast and skin from the settings cache, and the canonical
        /// dial settings, which CANONICALSTUFF reads back after writing.
        /// </summary>
        private void backgroundWorkerSaveData_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            bool[] changed = (bool[])e.Argument;
            // This start event is raised from the worker thread, so its handlers run off the UI
            // thread.
            DordeRixManagerEventArg startArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONESETTINGSUSER_UC, OSM_EVENTREASON.UPDATE_STARTED);
            raise_DordeRixEvent(this, ref startArg);
            PhoneSettingsConsistencyChecker checker = StartupSL._PhoneSettingsConsistencyChecker;
            bool ok = true;
            // Each part is written only if flagged; &= always calls the write, so later parts are
            // still tried after a failure.
            if (changed[0])
            {
                ok &= checker.WriteDisplayContrast(worker, e);
            }
            if (changed[1])
            {
                ok &= checker.WritePhoneSkin(worker, e);
            }
            if (changed[2])
            {
                // set() sends the working copy that TakeOverCanonicalSettings filled and must
                // return 1.
                ok &= canonicalStuff.set() == 1;
            }
            e.Result = ok;
        }

        private void backgroundWorkerSaveData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is tested first because reading Result after an exception throws.
            bool ok = e.Error == null && (bool)e.Result;
            if (e.Error != null)
            {
                LoggingHandler.ExceptionLog(e.Error, EXCEPTIONPOLICY.LOG_ONLY);
            }
            IStatusDisplayer statusDisplayer = this.ParentForm as IStatusDisplayer;
            if (statusDisplayer != null)
            {
                statusDisplayer.SetStatusBarProgress(0);
                statusDisplayer.SetStatusBarActionText(ok ? "" : "The phone settings could not be saved.");
            }
            // On failure the baseline stays, so the unsent values still count as changes.
            if (ok)
            {
                // What the phone now holds is the unchanged state.
                ShowSettings();
            }
            SwitchToBusy(false);
            // The completion event follows re-enabling the controls, whether the save succeeded or
            // not.
            DordeRixManagerEventArg doneArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.PHONESETTINGSUSER_UC, OSM_EVENTREASON.UPDATE_COMPLETED);
            raise_DordeRixEvent(this, ref doneArg);
        }

        /// <summary>
        /// Shared by both workers; when the parent form is no IStatusDisplayer, the progress is
        /// dropped.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            IStatusDisplayer statusDisplayer = this.ParentForm as IStatusDisplayer;
            if (statusDisplayer == null)
            {
                return;
            }
            statusDisplayer.SetStatusBarProgress(e.ProgressPercentage);
            if (e.UserState is string)
            {
                statusDisplayer.SetStatusBarStateText((string)e.UserState);
            }
        }

        #endregion
    }
}
