namespace OperaPhoneManager
{
    partial class OperaForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ListBox MsgListBox;
        private System.Windows.Forms.ListBox ActionMsgListBox;
        private string selectedGuiItem;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.Windows.Forms.ToolStripButton toolStripButtonRingtoneTransfer;
        private System.Windows.Forms.ToolStripButton toolStripButtonHoldMusicTransfer;
        private System.Windows.Forms.ImageList imageListToolStripTop;
        private System.Windows.Forms.ImageList imageListSelToolStripTop;
        private System.Windows.Forms.Panel panelRestoreInProgress;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ProgressBar progressBarRestoreProgress;
        private System.Windows.Forms.Label label2;
        private System.ComponentModel.BackgroundWorker backgroundWorkerSaveAndBackup;
        private System.Windows.Forms.ToolStripMenuItem cSVExportToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialogCSVexport;
        private System.Windows.Forms.ToolStripMenuItem cSImportSaveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cSVImportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.OpenFileDialog openFileDialogCSVimport;
        private System.Windows.Forms.TextBox textBoxLicense;
        private System.Windows.Forms.ToolStripMenuItem expertModeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem userModeToolStripMenuItem;
        private System.Windows.Forms.DialogResult ans;
        private System.Windows.Forms.MenuStrip menuStripTop;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpstartToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStripLeft;
        private System.Windows.Forms.ToolStrip toolStripTop;
        private System.Windows.Forms.ToolStripButton toolStripButtonPhoneBookMaintanance;
        private System.Windows.Forms.ToolStripButton toolStripButtonBackupRestore;
        private System.Windows.Forms.ToolStripButton toolStripButtonPhoneBookFpks;
        private System.Windows.Forms.ToolStripButton toolStripButtonPhoneSettings;
        private System.Windows.Forms.ToolStripButton toolStripButtonManageRecordings;
        private System.Windows.Forms.ToolStripButton toolStripButtonScreensaverTransfer;
        private System.Windows.Forms.ToolStripButton toolStripButtonResourceSharing;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelPhoneSpace;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBarPhoneSpace;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelStateText;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBarObj;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelAction;
        private System.Windows.Forms.Panel controlHostPanel;
        private OperaPhoneManagerGUILib.PhoneBookUserControl phoneBookUserControlObj;
        private System.Windows.Forms.ToolStripMenuItem printToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.PrintDialog printDialog;
        private System.Drawing.Printing.PrintDocument printDocument;
        private OperaPhoneManagerGUILib.RessourceSharingUserControl ressourceSharingUserControlObj;
        private OperaPhoneManagerGUILib.ScreensaverTransferUserControl screensaverTransferUserControlObj;
        private OperaPhoneManagerGUILib.BackupRestoreUserControl backupRestoreUserControlObj;
        private OperaPhoneManagerGUILib.FPKSUserControl fpksUserControlObj;
        private OperaPhoneManagerGUILib.PhoneSettingsUserControl phoneSettingsUserControlObj;
        private OperaPhoneManagerGUILib.ManageRecordingsUserControl manageRecordingsTransferUserControlObj;
        private OperaPhoneManagerGUILib.RingtoneTransferUserControl ringtoneTransferUserControlObj;
        private OperaPhoneManagerGUILib.HoldMusicTransferUserControl holdMusicTransferUserControlObj;

        public void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperaForm));
            this.menuStripTop = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cSVImportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cSVExportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cSImportSaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expertModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.userModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpstartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStripLeft = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelStateText = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBarObj = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabelPhoneSpace = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBarPhoneSpace = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabelAction = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripTop = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonPhoneBookMaintanance = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonBackupRestore = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPhoneBookFpks = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonScreensaverTransfer = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRingtoneTransfer = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPhoneSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonHoldMusicTransfer = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonManageRecordings = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonResourceSharing = new System.Windows.Forms.ToolStripButton();
            this.controlHostPanel = new System.Windows.Forms.Panel();
            this.panelRestoreInProgress = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.progressBarRestoreProgress = new System.Windows.Forms.ProgressBar();
            this.label2 = new System.Windows.Forms.Label();
            this.backgroundWorkerSaveAndBackup = new System.ComponentModel.BackgroundWorker();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.MsgListBox = new System.Windows.Forms.ListBox();
            this.ActionMsgListBox = new System.Windows.Forms.ListBox();
            this.imageListToolStripTop = new System.Windows.Forms.ImageList(this.components);
            this.imageListSelToolStripTop = new System.Windows.Forms.ImageList(this.components);
            this.openFileDialogCSVimport = new System.Windows.Forms.OpenFileDialog();
            this.textBoxLicense = new System.Windows.Forms.TextBox();
            this.saveFileDialogCSVexport = new System.Windows.Forms.SaveFileDialog();
            this.menuStripTop.SuspendLayout();
            this.statusStripLeft.SuspendLayout();
            this.toolStripTop.SuspendLayout();
            this.panelRestoreInProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStripTop
            // 
            this.menuStripTop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.settingsToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.menuStripTop, "menuStripTop");
            this.menuStripTop.Name = "menuStripTop";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cSVImportToolStripMenuItem,
            this.cSVExportToolStripMenuItem,
            this.cSImportSaveToolStripMenuItem,
            this.printToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
            // 
            // cSVImportToolStripMenuItem
            // 
            this.cSVImportToolStripMenuItem.Name = "cSVImportToolStripMenuItem";
            resources.ApplyResources(this.cSVImportToolStripMenuItem, "cSVImportToolStripMenuItem");
            this.cSVImportToolStripMenuItem.Click += new System.EventHandler(this.cSVImportToolStripMenuItem_Click);
            // 
            // cSVExportToolStripMenuItem
            // 
            this.cSVExportToolStripMenuItem.Name = "cSVExportToolStripMenuItem";
            resources.ApplyResources(this.cSVExportToolStripMenuItem, "cSVExportToolStripMenuItem");
            this.cSVExportToolStripMenuItem.Click += new System.EventHandler(this.cSVExportToolStripMenuItem_Click);
            // 
            // cSImportSaveToolStripMenuItem
            // 
            this.cSImportSaveToolStripMenuItem.Name = "cSImportSaveToolStripMenuItem";
            resources.ApplyResources(this.cSImportSaveToolStripMenuItem, "cSImportSaveToolStripMenuItem");
            this.cSImportSaveToolStripMenuItem.Click += new System.EventHandler(this.cSImportSaveToolStripMenuItem_Click);
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
            this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.expertModeToolStripMenuItem,
            this.userModeToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            resources.ApplyResources(this.settingsToolStripMenuItem, "settingsToolStripMenuItem");
            // 
            // expertModeToolStripMenuItem
            // 
            this.expertModeToolStripMenuItem.Name = "expertModeToolStripMenuItem";
            resources.ApplyResources(this.expertModeToolStripMenuItem, "expertModeToolStripMenuItem");
            this.expertModeToolStripMenuItem.Click += new System.EventHandler(this.expertModeToolStripMenuItem_Click);
            // 
            // userModeToolStripMenuItem
            // 
            this.userModeToolStripMenuItem.Name = "userModeToolStripMenuItem";
            resources.ApplyResources(this.userModeToolStripMenuItem, "userModeToolStripMenuItem");
            this.userModeToolStripMenuItem.Click += new System.EventHandler(this.userModeToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpstartToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // helpstartToolStripMenuItem
            // 
            this.helpstartToolStripMenuItem.Name = "helpstartToolStripMenuItem";
            resources.ApplyResources(this.helpstartToolStripMenuItem, "helpstartToolStripMenuItem");
            this.helpstartToolStripMenuItem.Click += new System.EventHandler(this.helpstartToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // statusStripLeft
            // 
            this.statusStripLeft.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.statusStripLeft.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelStateText,
            this.toolStripProgressBarObj,
            this.toolStripStatusLabelPhoneSpace,
            this.toolStripProgressBarPhoneSpace,
            this.toolStripStatusLabelAction});
            resources.ApplyResources(this.statusStripLeft, "statusStripLeft");
            this.statusStripLeft.Name = "statusStripLeft";
            this.statusStripLeft.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            // 
            // toolStripStatusLabelStateText
            // 
            resources.ApplyResources(this.toolStripStatusLabelStateText, "toolStripStatusLabelStateText");
            this.toolStripStatusLabelStateText.Name = "toolStripStatusLabelStateText";
            // 
            // toolStripProgressBarObj
            // 
            this.toolStripProgressBarObj.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripProgressBarObj.Name = "toolStripProgressBarObj";
            resources.ApplyResources(this.toolStripProgressBarObj, "toolStripProgressBarObj");
            // 
            // toolStripStatusLabelPhoneSpace
            // 
            resources.ApplyResources(this.toolStripStatusLabelPhoneSpace, "toolStripStatusLabelPhoneSpace");
            this.toolStripStatusLabelPhoneSpace.Name = "toolStripStatusLabelPhoneSpace";
            // 
            // toolStripProgressBarPhoneSpace
            // 
            this.toolStripProgressBarPhoneSpace.Name = "toolStripProgressBarPhoneSpace";
            resources.ApplyResources(this.toolStripProgressBarPhoneSpace, "toolStripProgressBarPhoneSpace");
            this.toolStripProgressBarPhoneSpace.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // toolStripStatusLabelAction
            // 
            this.toolStripStatusLabelAction.Name = "toolStripStatusLabelAction";
            resources.ApplyResources(this.toolStripStatusLabelAction, "toolStripStatusLabelAction");
            this.toolStripStatusLabelAction.Spring = true;
            // 
            // toolStripTop
            // 
            this.toolStripTop.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(49)))), ((int)(((byte)(54)))));
            this.toolStripTop.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripTop.ImageScalingSize = new System.Drawing.Size(92, 72);
            this.toolStripTop.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPhoneBookMaintanance,
            this.toolStripButtonBackupRestore,
            this.toolStripButtonPhoneBookFpks,
            this.toolStripButtonScreensaverTransfer,
            this.toolStripButtonRingtoneTransfer,
            this.toolStripButtonPhoneSettings,
            this.toolStripButtonHoldMusicTransfer,
            this.toolStripButtonManageRecordings,
            this.toolStripButtonResourceSharing});
            this.toolStripTop.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(this.toolStripTop, "toolStripTop");
            this.toolStripTop.Name = "toolStripTop";
            this.toolStripTop.Stretch = true;
            this.toolStripTop.TabStop = true;
            // 
            // toolStripButtonPhoneBookMaintanance
            // 
            resources.ApplyResources(this.toolStripButtonPhoneBookMaintanance, "toolStripButtonPhoneBookMaintanance");
            this.toolStripButtonPhoneBookMaintanance.AutoToolTip = false;
            this.toolStripButtonPhoneBookMaintanance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolStripButtonPhoneBookMaintanance.Name = "toolStripButtonPhoneBookMaintanance";
            this.toolStripButtonPhoneBookMaintanance.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripButtonPhoneBookMaintanance.Tag = "PhoneBook";
            this.toolStripButtonPhoneBookMaintanance.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // toolStripButtonBackupRestore
            // 
            resources.ApplyResources(this.toolStripButtonBackupRestore, "toolStripButtonBackupRestore");
            this.toolStripButtonBackupRestore.AutoToolTip = false;
            this.toolStripButtonBackupRestore.Name = "toolStripButtonBackupRestore";
            this.toolStripButtonBackupRestore.Tag = "BackupRestore";
            this.toolStripButtonBackupRestore.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // toolStripButtonPhoneBookFpks
            // 
            resources.ApplyResources(this.toolStripButtonPhoneBookFpks, "toolStripButtonPhoneBookFpks");
            this.toolStripButtonPhoneBookFpks.AutoToolTip = false;
            this.toolStripButtonPhoneBookFpks.Name = "toolStripButtonPhoneBookFpks";
            this.toolStripButtonPhoneBookFpks.Tag = "FPKS";
            this.toolStripButtonPhoneBookFpks.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // toolStripButtonScreensaverTransfer
            // 
            resources.ApplyResources(this.toolStripButtonScreensaverTransfer, "toolStripButtonScreensaverTransfer");
            this.toolStripButtonScreensaverTransfer.AutoToolTip = false;
            this.toolStripButtonScreensaverTransfer.Name = "toolStripButtonScreensaverTransfer";
            this.toolStripButtonScreensaverTransfer.Tag = "ScreensaverTransfer";
            this.toolStripButtonScreensaverTransfer.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // toolStripButtonRingtoneTransfer
            // 
            resources.ApplyResources(this.toolStripButtonRingtoneTransfer, "toolStripButtonRingtoneTransfer");
            this.toolStripButtonRingtoneTransfer.AutoToolTip = false;
            this.toolStripButtonRingtoneTransfer.Name = "toolStripButtonRingtoneTransfer";
            this.toolStripButtonRingtoneTransfer.Tag = "RingtoneTransfer";
            this.toolStripButtonRingtoneTransfer.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // toolStripButtonPhoneSettings
            // 
            resources.ApplyResources(this.toolStripButtonPhoneSettings, "toolStripButtonPhoneSettings");
            this.toolStripButtonPhoneSettings.AutoToolTip = false;
            this.toolStripButtonPhoneSettings.Name = "toolStripButtonPhoneSettings";
            this.toolStripButtonPhoneSettings.Tag = "PhoneSettings";
            this.toolStripButtonPhoneSettings.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // toolStripButtonHoldMusicTransfer
            // 
            resources.ApplyResources(this.toolStripButtonHoldMusicTransfer, "toolStripButtonHoldMusicTransfer");
            this.toolStripButtonHoldMusicTransfer.AutoToolTip = false;
            this.toolStripButtonHoldMusicTransfer.Name = "toolStripButtonHoldMusicTransfer";
            this.toolStripButtonHoldMusicTransfer.Tag = "HoldMusicTransfer";
            this.toolStripButtonHoldMusicTransfer.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // toolStripButtonManageRecordings
            // 
            resources.ApplyResources(this.toolStripButtonManageRecordings, "toolStripButtonManageRecordings");
            this.toolStripButtonManageRecordings.AutoToolTip = false;
            this.toolStripButtonManageRecordings.Name = "toolStripButtonManageRecordings";
            this.toolStripButtonManageRecordings.Tag = "ManageRecordings";
            this.toolStripButtonManageRecordings.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // toolStripButtonResourceSharing
            // 
            resources.ApplyResources(this.toolStripButtonResourceSharing, "toolStripButtonResourceSharing");
            this.toolStripButtonResourceSharing.AutoToolTip = false;
            this.toolStripButtonResourceSharing.CheckOnClick = true;
            this.toolStripButtonResourceSharing.Name = "toolStripButtonResourceSharing";
            this.toolStripButtonResourceSharing.Tag = "RessourceSharing";
            this.toolStripButtonResourceSharing.CheckedChanged += new System.EventHandler(this.toolStripButtonResourceSharing_CheckedChanged);
            this.toolStripButtonResourceSharing.Click += new System.EventHandler(this.ToolBarButtonList_Click);
            // 
            // controlHostPanel
            // 
            resources.ApplyResources(this.controlHostPanel, "controlHostPanel");
            this.controlHostPanel.Name = "controlHostPanel";
            // 
            // panelRestoreInProgress
            // 
            this.panelRestoreInProgress.Controls.Add(this.label3);
            this.panelRestoreInProgress.Controls.Add(this.progressBarRestoreProgress);
            this.panelRestoreInProgress.Controls.Add(this.label2);
            resources.ApplyResources(this.panelRestoreInProgress, "panelRestoreInProgress");
            this.panelRestoreInProgress.Name = "panelRestoreInProgress";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // progressBarRestoreProgress
            // 
            resources.ApplyResources(this.progressBarRestoreProgress, "progressBarRestoreProgress");
            this.progressBarRestoreProgress.Name = "progressBarRestoreProgress";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // backgroundWorkerSaveAndBackup
            // 
            this.backgroundWorkerSaveAndBackup.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerSaveAndBackup_DoWork);
            // 
            // printDialog
            // 
            this.printDialog.Document = this.printDocument;
            this.printDialog.UseEXDialog = true;
            // 
            // printDocument
            // 
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
            this.printDocument.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument_BeginPrint);
            // 
            // MsgListBox
            // 
            resources.ApplyResources(this.MsgListBox, "MsgListBox");
            this.MsgListBox.FormattingEnabled = true;
            this.MsgListBox.Items.AddRange(new object[] {
            resources.GetString("MsgListBox.Items"),
            resources.GetString("MsgListBox.Items1"),
            resources.GetString("MsgListBox.Items2"),
            resources.GetString("MsgListBox.Items3")});
            this.MsgListBox.Name = "MsgListBox";
            // 
            // ActionMsgListBox
            // 
            resources.ApplyResources(this.ActionMsgListBox, "ActionMsgListBox");
            this.ActionMsgListBox.FormattingEnabled = true;
            this.ActionMsgListBox.Items.AddRange(new object[] {
            resources.GetString("ActionMsgListBox.Items"),
            resources.GetString("ActionMsgListBox.Items1"),
            resources.GetString("ActionMsgListBox.Items2"),
            resources.GetString("ActionMsgListBox.Items3"),
            resources.GetString("ActionMsgListBox.Items4"),
            resources.GetString("ActionMsgListBox.Items5"),
            resources.GetString("ActionMsgListBox.Items6"),
            resources.GetString("ActionMsgListBox.Items7"),
            resources.GetString("ActionMsgListBox.Items8"),
            resources.GetString("ActionMsgListBox.Items9"),
            resources.GetString("ActionMsgListBox.Items10"),
            resources.GetString("ActionMsgListBox.Items11"),
            resources.GetString("ActionMsgListBox.Items12"),
            resources.GetString("ActionMsgListBox.Items13"),
            resources.GetString("ActionMsgListBox.Items14"),
            resources.GetString("ActionMsgListBox.Items15"),
            resources.GetString("ActionMsgListBox.Items16"),
            resources.GetString("ActionMsgListBox.Items17"),
            resources.GetString("ActionMsgListBox.Items18"),
            resources.GetString("ActionMsgListBox.Items19"),
            resources.GetString("ActionMsgListBox.Items20"),
            resources.GetString("ActionMsgListBox.Items21"),
            resources.GetString("ActionMsgListBox.Items22"),
            resources.GetString("ActionMsgListBox.Items23"),
            resources.GetString("ActionMsgListBox.Items24"),
            resources.GetString("ActionMsgListBox.Items25"),
            resources.GetString("ActionMsgListBox.Items26"),
            resources.GetString("ActionMsgListBox.Items27"),
            resources.GetString("ActionMsgListBox.Items28"),
            resources.GetString("ActionMsgListBox.Items29"),
            resources.GetString("ActionMsgListBox.Items30"),
            resources.GetString("ActionMsgListBox.Items31"),
            resources.GetString("ActionMsgListBox.Items32"),
            resources.GetString("ActionMsgListBox.Items33"),
            resources.GetString("ActionMsgListBox.Items34"),
            resources.GetString("ActionMsgListBox.Items35"),
            resources.GetString("ActionMsgListBox.Items36"),
            resources.GetString("ActionMsgListBox.Items37"),
            resources.GetString("ActionMsgListBox.Items38"),
            resources.GetString("ActionMsgListBox.Items39"),
            resources.GetString("ActionMsgListBox.Items40"),
            resources.GetString("ActionMsgListBox.Items41"),
            resources.GetString("ActionMsgListBox.Items42"),
            resources.GetString("ActionMsgListBox.Items43"),
            resources.GetString("ActionMsgListBox.Items44"),
            resources.GetString("ActionMsgListBox.Items45"),
            resources.GetString("ActionMsgListBox.Items46"),
            resources.GetString("ActionMsgListBox.Items47"),
            resources.GetString("ActionMsgListBox.Items48"),
            resources.GetString("ActionMsgListBox.Items49"),
            resources.GetString("ActionMsgListBox.Items50"),
            resources.GetString("ActionMsgListBox.Items51"),
            resources.GetString("ActionMsgListBox.Items52"),
            resources.GetString("ActionMsgListBox.Items53"),
            resources.GetString("ActionMsgListBox.Items54"),
            resources.GetString("ActionMsgListBox.Items55"),
            resources.GetString("ActionMsgListBox.Items56"),
            resources.GetString("ActionMsgListBox.Items57"),
            resources.GetString("ActionMsgListBox.Items58"),
            resources.GetString("ActionMsgListBox.Items59"),
            resources.GetString("ActionMsgListBox.Items60"),
            resources.GetString("ActionMsgListBox.Items61"),
            resources.GetString("ActionMsgListBox.Items62"),
            resources.GetString("ActionMsgListBox.Items63"),
            resources.GetString("ActionMsgListBox.Items64")});
            this.ActionMsgListBox.Name = "ActionMsgListBox";
            // 
            // imageListToolStripTop
            // 
            this.imageListToolStripTop.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolStripTop.ImageStream")));
            this.imageListToolStripTop.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListToolStripTop.Images.SetKeyName(0, "PhoneBook");
            this.imageListToolStripTop.Images.SetKeyName(1, "BackupRestore");
            this.imageListToolStripTop.Images.SetKeyName(2, "FPKS");
            this.imageListToolStripTop.Images.SetKeyName(3, "ScreensaverTransfer");
            this.imageListToolStripTop.Images.SetKeyName(4, "RingtoneTransfer");
            this.imageListToolStripTop.Images.SetKeyName(5, "HoldMusicTransfer");
            this.imageListToolStripTop.Images.SetKeyName(6, "PhoneSettings");
            this.imageListToolStripTop.Images.SetKeyName(7, "ManageRecordings");
            this.imageListToolStripTop.Images.SetKeyName(8, "RessourceSharing");
            // 
            // imageListSelToolStripTop
            // 
            this.imageListSelToolStripTop.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSelToolStripTop.ImageStream")));
            this.imageListSelToolStripTop.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListSelToolStripTop.Images.SetKeyName(0, "PhoneBook");
            this.imageListSelToolStripTop.Images.SetKeyName(1, "BackupRestore");
            this.imageListSelToolStripTop.Images.SetKeyName(2, "FPKS");
            this.imageListSelToolStripTop.Images.SetKeyName(3, "ScreensaverTransfer");
            this.imageListSelToolStripTop.Images.SetKeyName(4, "RingtoneTransfer");
            this.imageListSelToolStripTop.Images.SetKeyName(5, "HoldMusicTransfer");
            this.imageListSelToolStripTop.Images.SetKeyName(6, "PhoneSettings");
            this.imageListSelToolStripTop.Images.SetKeyName(7, "ManageRecordings");
            this.imageListSelToolStripTop.Images.SetKeyName(8, "RessourceSharing");
            // 
            // openFileDialogCSVimport
            // 
            resources.ApplyResources(this.openFileDialogCSVimport, "openFileDialogCSVimport");
            this.openFileDialogCSVimport.RestoreDirectory = true;
            // 
            // textBoxLicense
            // 
            resources.ApplyResources(this.textBoxLicense, "textBoxLicense");
            this.textBoxLicense.Name = "textBoxLicense";
            // 
            // saveFileDialogCSVexport
            // 
            this.saveFileDialogCSVexport.DefaultExt = "csv";
            resources.ApplyResources(this.saveFileDialogCSVexport, "saveFileDialogCSVexport");
            this.saveFileDialogCSVexport.RestoreDirectory = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelRestoreInProgress);
            this.Controls.Add(this.textBoxLicense);
            this.Controls.Add(this.ActionMsgListBox);
            this.Controls.Add(this.MsgListBox);
            this.Controls.Add(this.controlHostPanel);
            this.Controls.Add(this.toolStripTop);
            this.Controls.Add(this.statusStripLeft);
            this.Controls.Add(this.menuStripTop);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStripTop;
            this.Name = "OperaForm";
            this.Load += new System.EventHandler(this.OperaForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OperaForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OperaForm_KeyDown);
            this.menuStripTop.ResumeLayout(false);
            this.menuStripTop.PerformLayout();
            this.statusStripLeft.ResumeLayout(false);
            this.statusStripLeft.PerformLayout();
            this.toolStripTop.ResumeLayout(false);
            this.toolStripTop.PerformLayout();
            this.panelRestoreInProgress.ResumeLayout(false);
            this.panelRestoreInProgress.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
