using System;
using System.ComponentModel;
using System.Windows.Forms;
using Logging;
using MailSynch;
using PhoneCommunicationManager;
using OperaPhoneManager;

namespace OperaPhoneManagerGUILib
{
    public partial class PhoneBookUserControl
    {
        #region fields

        private IContainer components = null;

        private ToolStrip toolStripPhoneBook;
        private ToolStripButton toolStripSendButton;
        private ToolStripSplitButton toolStripSplitButtonSynchronize;
        private ToolStripMenuItem toolStripMenuItemSynchO2P;
        private ToolStripMenuItem toolStripMenuItemSynchP2O;
        private ToolStripSeparator toolStripSeparatorSynch;
        private ToolStripMenuItem toolStripMenuItemSynchBoth;
        private ToolStripSeparator toolStripSeparatorSearch;
        private ToolStripLabel toolStripLabelSearch;
        private ToolStripTextBox toolStripTextBoxSearch;
        private ToolStripButton toolStripButtonCall;

        private TabControl tabControl;
        private TabPage tabPagePhoneBook;
        private TabPage tabPageImages;
        private TabPage tabPageGroups;
        private TabPage tabPageSynchronisation;

        private BoundDataGridView dataGridViewDatas;
        private DataGridViewComboBoxColumn defDialImageIdDataGridViewComboBoxColumn;
        private DataGridViewTextBoxColumn lastNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn firstNameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn business1DataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn business2DataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn mobileDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn privateDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn companyDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn positionDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn address1DataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn address2DataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn emailDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn groupIdDataGridViewTextBoxColumn;
        private DataGridViewComboBoxColumn imageIdDataGridViewComboBoxColumn;
        private ContextMenuStrip contextMenuStripDatas;
        private ToolStripMenuItem toolStripMenuItemCall;

        private BoundDataGridView dataGridViewImages;
        private PictureBox pictureBoxImagesTab;
        private SplitContainer splitContainerImages;
        private BoundDataGridView dataGridViewGroups;
        private DataGridView dataGridView1;
        private DataGridView dataGridView2;
        private SplitContainer splitContainerSynchronisation;

        private BindingSource phoneBookMaintenanceTableBindingSource;
        private BindingSource imagesTableBindingSourceForImagesTable;
        private BindingSource groupTableBindingSourceForGroupTable;

        private BackgroundWorker backgroundWorkerFillData;
        private BackgroundWorker backgroundWorkerSave;
        private BackgroundWorker backgroundWorkerSaveAll;
        private BackgroundWorker backgroundWorkerOutlookSynchronizeUniqueIDS;
        private BackgroundWorker backgroundWorkerOutlookSynchronisationOutlookToPhone;
        private BackgroundWorker backgroundWorkerOutlookSynchronisationPhoneToOutlook;
        private BackgroundWorker backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0;
        private BackgroundWorker backgroundWorkerImportCsv;
        private BackgroundWorker backgroundWorkerExportCsv;

        /// <summary>Reads and writes the phone book on the phone.</summary>
        private PhoneBookMaintananceActionSL pbmActionSL;
        /// <summary>Reads and writes the phone book as CSV file.</summary>
        private PhoneBookMaintananceActionCsv pbmActionCSV;
        /// <summary>The mail client the phone book is synchronised with.</summary>
        private CommonMailSynch pOutlookSynch;
        private LocalizeMsg localizer;
        /// <summary>The search of the grid; made anew after every load.</summary>
        private Filter m_filterO;
        private FileDropTarget fileDropTarget;

        /// <summary>
        /// False while someone disabled the buttons on purpose (EnableToolStripButtons), so that
        /// a finished load does not enable them again.
        /// </summary>
        private bool bButtonEnableAllowed = true;
        /// <summary>
        /// True when the next save is started by the main window itself, which then gets no
        /// UpdateStarting event; reset by the save.
        /// </summary>
        private bool mthrowEventUpdate = false;
        /// <summary>True when the running save is the last step after a unique ID sync.</summary>
        private bool phbUpdateAfterUidSync = false;
        private bool blnValidOutlookCache = false;
        private bool loadMapiCacheFailed = false;
        /// <summary>Rows the Outlook-to-phone sync found without counterpart; deleted on completion.</summary>
        private System.Collections.ArrayList drsToDelete = new System.Collections.ArrayList();
        /// <summary>Index of the next grid row to print.</summary>
        private int printRowIndex;
        /// <summary>Column widths (points) and font size of the print job, from its first page.</summary>
        private float[] printWidths;
        private float printFontSize;

        /// <summary>
        /// When true, the end of a save chain started from outside raises UPDATE_COMPLETED_EXIT.
        /// </summary>
        public bool useUpdateEventExit;

        /// <summary>
        /// Set when a save chain (save and unique ID sync) has finished.
        /// </summary>
        public System.Threading.EventWaitHandle phonebookSavedBackgroundworkerFinished;

        #endregion

        public delegate bool delegateOfUpdatePhoneBookMaintenanceDataRow(ref System.Data.DataRow dr, PhoneBookEntry pbeItem);

        public PhoneBookUserControl()
        {
            InitializeComponent();

            pbmActionSL = new PhoneBookMaintananceActionSL();
            pbmActionCSV = new PhoneBookMaintananceActionCsv();
            pOutlookSynch = new OutlookSynch();
            localizer = new LocalizeMsg(this);
            fileDropTarget = new FileDropTarget(this);
            phonebookSavedBackgroundworkerFinished = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);

            toolStripMenuItemSynchO2P.ToolTipText = localizer.GetTextString("PBSyncTooltipO2P");
            toolStripMenuItemSynchP2O.ToolTipText = localizer.GetTextString("PBSyncTooltipP2O");
            toolStripMenuItemSynchBoth.ToolTipText = localizer.GetTextString("PBSyncTooltipBW");
            setToolStripSplitButtonSynchronizeMenuItemChecked(getSynchronizeStatusFromReg());
            // Run after the workers' own completion handlers.
            backgroundWorkerFillData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerFillData_AutoSynchronization);
            backgroundWorkerOutlookSynchronisationPhoneToOutlook.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorkerOutlookSynchronisationPhoneToOutlook_EndOfChain);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PhoneBookUserControl));
            this.toolStripPhoneBook = new ToolStrip();
            this.toolStripSendButton = new ToolStripButton();
            this.toolStripSplitButtonSynchronize = new ToolStripSplitButton();
            this.toolStripMenuItemSynchO2P = new ToolStripMenuItem();
            this.toolStripMenuItemSynchP2O = new ToolStripMenuItem();
            this.toolStripSeparatorSynch = new ToolStripSeparator();
            this.toolStripMenuItemSynchBoth = new ToolStripMenuItem();
            this.toolStripSeparatorSearch = new ToolStripSeparator();
            this.toolStripLabelSearch = new ToolStripLabel();
            this.toolStripTextBoxSearch = new ToolStripTextBox();
            this.toolStripButtonCall = new ToolStripButton();
            this.tabControl = new TabControl();
            this.tabPagePhoneBook = new TabPage();
            this.tabPageImages = new TabPage();
            this.tabPageGroups = new TabPage();
            this.tabPageSynchronisation = new TabPage();
            this.dataGridViewDatas = new BoundDataGridView();
            this.defDialImageIdDataGridViewComboBoxColumn = new DataGridViewComboBoxColumn();
            this.lastNameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.firstNameDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.business1DataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.business2DataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.mobileDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.privateDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.companyDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.positionDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.address1DataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.address2DataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.emailDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.groupIdDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            this.imageIdDataGridViewComboBoxColumn = new DataGridViewComboBoxColumn();
            this.contextMenuStripDatas = new ContextMenuStrip(this.components);
            this.toolStripMenuItemCall = new ToolStripMenuItem();
            this.splitContainerImages = new SplitContainer();
            this.dataGridViewImages = new BoundDataGridView();
            this.pictureBoxImagesTab = new PictureBox();
            this.dataGridViewGroups = new BoundDataGridView();
            this.splitContainerSynchronisation = new SplitContainer();
            this.dataGridView1 = new DataGridView();
            this.dataGridView2 = new DataGridView();
            this.phoneBookMaintenanceTableBindingSource = new BindingSource(this.components);
            this.imagesTableBindingSourceForImagesTable = new BindingSource(this.components);
            this.groupTableBindingSourceForGroupTable = new BindingSource(this.components);
            this.backgroundWorkerFillData = new BackgroundWorker();
            this.backgroundWorkerSave = new BackgroundWorker();
            this.backgroundWorkerSaveAll = new BackgroundWorker();
            this.backgroundWorkerOutlookSynchronizeUniqueIDS = new BackgroundWorker();
            this.backgroundWorkerOutlookSynchronisationOutlookToPhone = new BackgroundWorker();
            this.backgroundWorkerOutlookSynchronisationPhoneToOutlook = new BackgroundWorker();
            this.backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0 = new BackgroundWorker();
            this.backgroundWorkerImportCsv = new BackgroundWorker();
            this.backgroundWorkerExportCsv = new BackgroundWorker();
            this.toolStripPhoneBook.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            //
            // toolStripPhoneBook
            //
            this.toolStripPhoneBook.Items.AddRange(new ToolStripItem[] {
                this.toolStripSendButton,
                this.toolStripSplitButtonSynchronize,
                this.toolStripButtonCall,
                this.toolStripSeparatorSearch,
                this.toolStripLabelSearch,
                this.toolStripTextBoxSearch});
            this.toolStripPhoneBook.Name = "toolStripPhoneBook";
            this.toolStripPhoneBook.Dock = DockStyle.Top;
            //
            // toolStripSendButton
            //
            this.toolStripSendButton.Name = "toolStripSendButton";
            this.toolStripSendButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripSendButton, "toolStripSendButton");
            this.toolStripSendButton.Enabled = false;
            this.toolStripSendButton.Click += new EventHandler(this.toolStripSendButton_Click);
            //
            // toolStripSplitButtonSynchronize
            //
            this.toolStripSplitButtonSynchronize.Name = "toolStripSplitButtonSynchronize";
            this.toolStripSplitButtonSynchronize.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripSplitButtonSynchronize, "toolStripSplitButtonSynchronize");
            this.toolStripSplitButtonSynchronize.Enabled = false;
            this.toolStripSplitButtonSynchronize.DropDownItems.AddRange(new ToolStripItem[] {
                this.toolStripMenuItemSynchO2P,
                this.toolStripMenuItemSynchP2O,
                this.toolStripSeparatorSynch,
                this.toolStripMenuItemSynchBoth});
            this.toolStripSplitButtonSynchronize.ButtonClick += new EventHandler(this.toolStripSplitButtonSynchronize_ButtonClick);
            this.toolStripMenuItemSynchO2P.Name = "toolStripMenuItemSynchO2P";
            this.toolStripMenuItemSynchO2P.Tag = "O2P";
            resources.ApplyResources(this.toolStripMenuItemSynchO2P, "toolStripMenuItemSynchO2P");
            this.toolStripMenuItemSynchO2P.Click += new EventHandler(this.toolStripMenuItemSynch_Click);
            this.toolStripMenuItemSynchP2O.Name = "toolStripMenuItemSynchP2O";
            this.toolStripMenuItemSynchP2O.Tag = "P2O";
            resources.ApplyResources(this.toolStripMenuItemSynchP2O, "toolStripMenuItemSynchP2O");
            this.toolStripMenuItemSynchP2O.Click += new EventHandler(this.toolStripMenuItemSynch_Click);
            this.toolStripSeparatorSynch.Name = "toolStripSeparatorSynch";
            this.toolStripSeparatorSynch.Tag = "SEP";
            this.toolStripMenuItemSynchBoth.Name = "toolStripMenuItemSynchBoth";
            this.toolStripMenuItemSynchBoth.Tag = "BOTH";
            resources.ApplyResources(this.toolStripMenuItemSynchBoth, "toolStripMenuItemSynchBoth");
            this.toolStripMenuItemSynchBoth.Click += new EventHandler(this.toolStripMenuItemSynch_Click);
            //
            // toolStripButtonCall
            //
            this.toolStripButtonCall.Name = "toolStripButtonCall";
            this.toolStripButtonCall.DisplayStyle = ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripButtonCall, "toolStripButtonCall");
            this.toolStripButtonCall.Click += new EventHandler(this.toolStripButtonCall_Click);
            //
            // search
            //
            this.toolStripSeparatorSearch.Name = "toolStripSeparatorSearch";
            this.toolStripLabelSearch.Name = "toolStripLabelSearch";
            resources.ApplyResources(this.toolStripLabelSearch, "toolStripLabelSearch");
            this.toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            this.toolStripTextBoxSearch.TextBox.MinimumSize = new System.Drawing.Size(100, 0);
            this.toolStripTextBoxSearch.TextChanged += new EventHandler(this.toolStripTextBoxSearch_TextChanged);
            //
            // tabControl
            //
            this.tabControl.Controls.Add(this.tabPagePhoneBook);
            this.tabControl.Controls.Add(this.tabPageGroups);
            this.tabControl.Controls.Add(this.tabPageImages);
            this.tabControl.Controls.Add(this.tabPageSynchronisation);
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            this.tabControl.Enabled = false;
            this.tabControl.SelectedIndexChanged += new EventHandler(this.tabControl_SelectedIndexChanged);
            this.tabPagePhoneBook.Name = "PhoneBook";
            resources.ApplyResources(this.tabPagePhoneBook, "tabPagePhoneBook");
            this.tabPagePhoneBook.Controls.Add(this.dataGridViewDatas);
            this.tabPageImages.Name = "Images";
            resources.ApplyResources(this.tabPageImages, "tabPageImages");
            this.tabPageImages.Controls.Add(this.splitContainerImages);
            this.tabPageGroups.Name = "Groups";
            resources.ApplyResources(this.tabPageGroups, "tabPageGroups");
            this.tabPageGroups.Controls.Add(this.dataGridViewGroups);
            this.tabPageSynchronisation.Name = "Synchronisation";
            resources.ApplyResources(this.tabPageSynchronisation, "tabPageSynchronisation");
            this.tabPageSynchronisation.Controls.Add(this.splitContainerSynchronisation);
            //
            // dataGridViewDatas
            //
            this.dataGridViewDatas.Name = "dataGridViewDatas";
            this.dataGridViewDatas.Dock = DockStyle.Fill;
            this.dataGridViewDatas.AutoGenerateColumns = false;
            this.dataGridViewDatas.AllowUserToAddRows = false;
            this.dataGridViewDatas.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dataGridViewDatas.ContextMenuStrip = this.contextMenuStripDatas;
            this.dataGridViewDatas.Columns.AddRange(new DataGridViewColumn[] {
                this.defDialImageIdDataGridViewComboBoxColumn,
                this.lastNameDataGridViewTextBoxColumn,
                this.firstNameDataGridViewTextBoxColumn,
                this.business1DataGridViewTextBoxColumn,
                this.business2DataGridViewTextBoxColumn,
                this.mobileDataGridViewTextBoxColumn,
                this.privateDataGridViewTextBoxColumn,
                this.companyDataGridViewTextBoxColumn,
                this.positionDataGridViewTextBoxColumn,
                this.address1DataGridViewTextBoxColumn,
                this.address2DataGridViewTextBoxColumn,
                this.emailDataGridViewTextBoxColumn,
                this.groupIdDataGridViewTextBoxColumn,
                this.imageIdDataGridViewComboBoxColumn});
            this.dataGridViewDatas.DataSource = this.phoneBookMaintenanceTableBindingSource;
            this.phoneBookMaintenanceTableBindingSource.ListChanged += new ListChangedEventHandler(this.phoneBookMaintenanceTableBindingSource_ListChanged);
            this.dataGridViewDatas.KeyDown += new KeyEventHandler(this.dataGridViewDatas_KeyDown);
            this.dataGridViewDatas.MouseEnter += new EventHandler(this.dataGridViewDatas_MouseEnter);
            this.dataGridViewDatas.CellEndEdit += new DataGridViewCellEventHandler(this.dataGridViewDatas_CellEndEdit);
            this.dataGridViewDatas.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            this.dataGridViewDatas.HandleCreated += new EventHandler(this.dataGridViewDatas_HandleCreated);
            this.dataGridViewDatas.DragEnter += new DragEventHandler(this.dataGridViewDatas_DragEnter);
            this.dataGridViewDatas.DragDrop += new DragEventHandler(this.dataGridViewDatas_DragDrop);
            SetColumn(this.defDialImageIdDataGridViewComboBoxColumn, "DefDialImageId", resources);
            this.defDialImageIdDataGridViewComboBoxColumn.Items.AddRange(new object[] { "DF", "B1", "B2", "M1", "P1" });
            SetColumn(this.lastNameDataGridViewTextBoxColumn, "LastName", resources);
            SetColumn(this.firstNameDataGridViewTextBoxColumn, "FirstName", resources);
            SetColumn(this.business1DataGridViewTextBoxColumn, "Business1", resources);
            SetColumn(this.business2DataGridViewTextBoxColumn, "Business2", resources);
            SetColumn(this.mobileDataGridViewTextBoxColumn, "Mobile", resources);
            SetColumn(this.privateDataGridViewTextBoxColumn, "Private", resources);
            SetColumn(this.companyDataGridViewTextBoxColumn, "Company", resources);
            SetColumn(this.positionDataGridViewTextBoxColumn, "Position", resources);
            SetColumn(this.address1DataGridViewTextBoxColumn, "Address1", resources);
            SetColumn(this.address2DataGridViewTextBoxColumn, "Address2", resources);
            SetColumn(this.emailDataGridViewTextBoxColumn, "Email", resources);
            SetColumn(this.groupIdDataGridViewTextBoxColumn, "GroupId", resources);
            SetColumn(this.imageIdDataGridViewComboBoxColumn, "ImageId", resources);
            //
            // contextMenuStripDatas
            //
            this.contextMenuStripDatas.Items.Add(this.toolStripMenuItemCall);
            this.contextMenuStripDatas.Name = "contextMenuStripDatas";
            this.toolStripMenuItemCall.Name = "toolStripMenuItemCall";
            resources.ApplyResources(this.toolStripMenuItemCall, "toolStripButtonCall");
            this.toolStripMenuItemCall.Click += new EventHandler(this.toolStripButtonCall_Click);
            //
            // images tab
            //
            this.splitContainerImages.Dock = DockStyle.Fill;
            this.splitContainerImages.Name = "splitContainerImages";
            this.splitContainerImages.Panel1.Controls.Add(this.dataGridViewImages);
            this.splitContainerImages.Panel2.Controls.Add(this.pictureBoxImagesTab);
            this.dataGridViewImages.Name = "dataGridViewImages";
            this.dataGridViewImages.Dock = DockStyle.Fill;
            this.dataGridViewImages.DataSource = this.imagesTableBindingSourceForImagesTable;
            this.dataGridViewImages.SelectionChanged += new EventHandler(this.dataGridViewImages_SelectionChanged);
            this.dataGridViewImages.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            this.pictureBoxImagesTab.Name = "pictureBoxImagesTab";
            this.pictureBoxImagesTab.Dock = DockStyle.Fill;
            this.pictureBoxImagesTab.SizeMode = PictureBoxSizeMode.Zoom;
            //
            // groups tab
            //
            this.dataGridViewGroups.Name = "dataGridViewGroups";
            this.dataGridViewGroups.Dock = DockStyle.Fill;
            this.dataGridViewGroups.DataSource = this.groupTableBindingSourceForGroupTable;
            this.groupTableBindingSourceForGroupTable.ListChanged += new ListChangedEventHandler(this.groupTableBindingSourceForGroupTable_ListChanged);
            this.dataGridViewGroups.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            //
            // synchronisation tab: the phone's entries with their IDs and the mail client's cache
            //
            this.splitContainerSynchronisation.Dock = DockStyle.Fill;
            this.splitContainerSynchronisation.Name = "splitContainerSynchronisation";
            this.splitContainerSynchronisation.Panel1.Controls.Add(this.dataGridView1);
            this.splitContainerSynchronisation.Panel2.Controls.Add(this.dataGridView2);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.DataSource = this.phoneBookMaintenanceTableBindingSource;
            this.dataGridView1.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.Dock = DockStyle.Fill;
            this.dataGridView2.ReadOnly = true;
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.ColumnCount = 4;
            this.dataGridView2.Columns[0].Name = "LastName";
            this.dataGridView2.Columns[1].Name = "FirstName";
            this.dataGridView2.Columns[2].Name = "UniqueId";
            this.dataGridView2.Columns[3].Name = "EntryId";
            //
            // background workers
            //
            InitializeWorker(this.backgroundWorkerFillData, this.backgroundWorkerFillData_DoWork,
                this.backgroundWorkerFillData_ProgressChanged, this.backgroundWorkerFillData_RunWorkerCompleted);
            InitializeWorker(this.backgroundWorkerSave, this.backgroundWorkerSave_DoWork,
                this.backgroundWorkerSave_ProgressChanged, this.backgroundWorkerSave_RunWorkerCompleted);
            InitializeWorker(this.backgroundWorkerSaveAll, this.backgroundWorkerSaveAll_DoWork,
                this.backgroundWorkerSaveAll_ProgressChanged, this.backgroundWorkerSaveAll_RunWorkerCompleted);
            InitializeWorker(this.backgroundWorkerOutlookSynchronizeUniqueIDS, this.backgroundWorkerOutlookSynchronizeUniqueIDS_DoWork,
                this.backgroundWorkerOutlookSynchronizeUniqueIDS_ProgressChanged, this.backgroundWorkerOutlookSynchronizeUniqueIDS_RunWorkerCompleted);
            InitializeWorker(this.backgroundWorkerOutlookSynchronisationOutlookToPhone, this.backgroundWorkerOutlookSynchronisationOutlookToPhone_DoWork,
                this.backgroundWorkerOutlookSynchronisationOutlookToPhone_ProgressChanged, this.backgroundWorkerOutlookSynchronisationOutlookToPhone_RunWorkerCompleted);
            InitializeWorker(this.backgroundWorkerOutlookSynchronisationPhoneToOutlook, this.backgroundWorkerOutlookSynchronisationPhoneToOutlook_DoWork,
                this.backgroundWorkerOutlookSynchronisationPhoneToOutlook_ProgressChanged, this.backgroundWorkerOutlookSynchronisationPhoneToOutlook_RunWorkerCompleted);
            InitializeWorker(this.backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0, this.backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_DoWork,
                this.backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_ProgressChanged, this.backgroundWorkerOutlookSynchronisationPhoneToOutlook_Step0_RunWorkerCompleted);
            InitializeWorker(this.backgroundWorkerImportCsv, this.backgroundWorkerImportCsv_DoWork,
                this.backgroundWorkerFillData_ProgressChanged, this.backgroundWorkerImportCsv_RunWorkerCompleted);
            InitializeWorker(this.backgroundWorkerExportCsv, this.backgroundWorkerExportCsv_DoWork,
                this.backgroundWorkerFillData_ProgressChanged, this.backgroundWorkerExportCsv_RunWorkerCompleted);
            //
            // PhoneBookUserControl
            //
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.toolStripPhoneBook);
            this.Name = "PhoneBookUserControl";
            this.Load += new EventHandler(this.PhoneBookUserControl_Load);
            this.KeyDown += new KeyEventHandler(this.PhoneBookUserControl_KeyDown);
            this.toolStripPhoneBook.ResumeLayout(false);
            this.toolStripPhoneBook.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static void SetColumn(DataGridViewColumn column, string dataPropertyName, ComponentResourceManager resources)
        {
            column.Name = dataPropertyName;
            column.DataPropertyName = dataPropertyName;
            column.HeaderText = resources.GetString(dataPropertyName + ".HeaderText");
        }

        private static void InitializeWorker(BackgroundWorker worker, DoWorkEventHandler doWork,
            ProgressChangedEventHandler progressChanged, RunWorkerCompletedEventHandler completed)
        {
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += doWork;
            worker.ProgressChanged += progressChanged;
            worker.RunWorkerCompleted += completed;
        }
    }
}
