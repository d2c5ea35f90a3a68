/*
 * Main window that hosts the phone-management panels, switches between them from the top tool
 * strip, the menus and Ctrl+function keys, and shows status, restore progress and phone memory
 * use. The constructor fixes the thread culture from the registry before building the controls.
 * Load, or LoadForAutoSynchronization, then creates the panels, hides features the phone lacks,
 * registers each panel with a GuiController under its tool strip tag and subscribes to the panels'
 * events. Status methods may be called from worker threads; they marshal to the UI thread with
 * Invoke and translate message keys through arrActionMsg. Exit requests go through
 * DordeRixManagerEvent, whose handlers may cancel them, and BeforeExitForm blocks exit while work
 * is busy or offers to save changed data first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Security.AccessControl;
using System.Globalization;
using System.Resources;
using System.Reflection;
using CustomGuiElements;                // own library for progress bars

using SolbeTix;                  // Eventhandling routines

using RemoteMessageBroker;

using PhoneCommunicationManager;
using PhoneCommunicationManager.Constants;
using Logging;                          // own library for debug logging
using OsmRegistry;

using OperaPhoneManagerGUILib;

namespace OperaPhoneManager
{
    public partial class OperaForm : Form, IStatusDisplayer
    {
        #region Members
	    public bool autoSynchronization = false;
	    public bool autoSynchronizationFailed = false;

   	    // DordeRix Manager Form status
	    private enum OSM_OPERA_FORM_STATUS
	    {
		    SAVE_AND_EXIT_IS_IN_PROGRESS = 4,
		    SAVE_IS_IN_PROGRESS = 3,
		    RESTORE_IS_IN_PROGRESS = 2,
		    BACKUP_IS_IN_PROGRESS = 1,
		    NOTHING = 0,
	    }

        /// <summary>
        /// Any value other than NOTHING makes BeforeExitForm refuse exit without asking the user.
        /// </summary>
        private OSM_OPERA_FORM_STATUS OperaFormStatus = OSM_OPERA_FORM_STATUS.NOTHING;

        /// <summary>
        /// Created by InitializeGUIController and null until then, so the toolbar, menu and key
        /// handlers that call it need the form to have loaded first.
        /// </summary>
        private GuiController _GuiController = null;

        /// <summary>
        /// Copied from the phone feature manager's isMobilityNewFileHandlingEnsabled flag in
        /// InitializeExtraComponent.
        /// </summary>
        private bool bUseMobilityCmdIfc = false;

        /// <summary>
        /// Culture name chosen by ReadCulture and applied to the thread by SetCulture, e.g. "de-DE"
        /// from the registry or else the system UI culture name.
        /// </summary>
        private string sDialogCulture;
        /// <summary>
        /// Colored memory bar inserted into the status strip next to
        /// toolStripProgressBarPhoneSpace; SetPhoneSpaceProgressBar gives both bars the same range
        /// and position.
        /// </summary>
        private ColorfulProgressBar toolStripColorfulProgressBarPhoneSpace;
        private OsmHelp help;
        /// <summary>
        /// Built after InitializeComponent, once the thread culture is set; GetActionMsgText reads
        /// every translated message through it.
        /// </summary>
        private ComponentResourceManager resmgr;

        // Set when the exit check has been handled
        private static bool bExitHandled = false;

        /// <summary>
        /// Lets EnableToolStripButtons marshal EnableDisableToolStripButton, which takes its bool
        /// boxed as object, onto the UI thread.
        /// </summary>
        public delegate void delegateOfTogglingToolStripButtons(object obj);

        /// <summary>
        /// Raised for form-level requests such as exit; handlers get the argument by reference and
        /// may set its Cancel flag, which OperaForm_FormClosing copies back to the closing event.
        /// </summary>
        public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixManagerEvent;

        // Mapping of action message keys to resource names
        public static string[,] arrActionMsg = new string[,]
        {
            { "GUIActMsgBeginLoadingImages", "ActionMsgListBox.Items" },
            { "GUIActMsgEndLoadingImages", "ActionMsgListBox.Items1" },
            { "GUIActMsgBeginLoadingGroups", "ActionMsgListBox.Items2" },
            { "GUIActMsgEndLoadingGroups", "ActionMsgListBox.Items3" },
            { "GUIActMsgBeginLoadingPB", "ActionMsgListBox.Items4" },
            { "GUIActMsgEndLoadingPB", "ActionMsgListBox.Items5" },
            { "GUIActMsgSavePB", "ActionMsgListBox.Items6" },
            { "GUIActMsgSendModEntries", "ActionMsgListBox.Items7" },
            { "GUIActMsgPhoneTimeOut", "ActionMsgListBox.Items8" },
            { "GUIActMsgSendNewEntries", "ActionMsgListBox.Items9" },
            { "GUIActMsgDelEntries", "ActionMsgListBox.Items10" },
            { "GUIActMsgPBSaveSucc", "ActionMsgListBox.Items11" },
            { "GUIActMsgPBSaveError", "ActionMsgListBox.Items12" },
            { "GUIActMsgDownloadGroup", "ActionMsgListBox.Items13" },
            { "GUIActMsgDownloadPB", "ActionMsgListBox.Items14" },
            { "GUIActMsgReady", "ActionMsgListBox.Items15" },
            { "GUIActMsgDownloadImages", "ActionMsgListBox.Items16" },
            { "GUIActMsgFileTrans", "ActionMsgListBox.Items17" },
            { "GUIActMsgOutlookSyncProgress", "ActionMsgListBox.Items18" },
            { "GUIActMsgOutlookSync", "ActionMsgListBox.Items19" },
            { "GUIActMsgSaveUniqueId", "ActionMsgListBox.Items20" },
            { "GUIActMsgWorking", "ActionMsgListBox.Items21" },
            { "GUIActMsgError", "ActionMsgListBox.Items22" },
            { "GUIActMsgOutlookSyncReady", "ActionMsgListBox.Items23" },
            { "GUIActMsgOutlookSyncProgStep1", "ActionMsgListBox.Items24" },
            { "GUIActMsgOutlookSyncError", "ActionMsgListBox.Items25" },
            { "GUIActMsgOutlookSyncSuccReady", "ActionMsgListBox.Items26" },
            { "GUIActMsgOutlookCache", "ActionMsgListBox.Items27" },
            { "GUIActMsgOutlookWriteCache", "ActionMsgListBox.Items28" },
            { "GUIActMsgBeginLoadingPBCSV", "ActionMsgListBox.Items29" },
            { "GUIActMsgEndLoadingPBCSV", "ActionMsgListBox.Items30" },
            { "GUIActMsgBeginLoadingImagesCSV", "ActionMsgListBox.Items31" },
            { "GUIActMsgEndLoadingImagesCSV", "ActionMsgListBox.Items32" },
            { "GUIActMsgBeginLoadingGroupsCSV", "ActionMsgListBox.Items33" },
            { "GUIActMsgEndLoadingGroupsCSV", "ActionMsgListBox.Items34" },
            { "GUIActMsgLoadFPKFct", "ActionMsgListBox.Items35" },
            { "GUIActMsgLoadFPKdata", "ActionMsgListBox.Items36" },
            { "GUIActMsgSaveFPKdata", "ActionMsgListBox.Items37" },
            { "GUIActMsgFileAccessError", "ActionMsgListBox.Items38" },
            { "GUIActMsgCreatingBackupFile", "ActionMsgListBox.Items39" },
            { "GUIActMsgOperationCancelled", "ActionMsgListBox.Items40" },
            { "GUIActMsgRestoring", "ActionMsgListBox.Items41" },
            { "SaveFPKSInProgress", "ActionMsgListBox.Items42" },
            { "BackupInProgress", "ActionMsgListBox.Items43" },
            { "SavePhonebookInProgress", "ActionMsgListBox.Items44" },
            { "WritingBackupFileInProgress", "ActionMsgListBox.Items45" },
            { "DeletingGroupsAtPhone", "ActionMsgListBox.Items46" },
            { "DeletingImagesAtPhone", "ActionMsgListBox.Items47" },
            { "DeletingKeySettingsAtPhone", "ActionMsgListBox.Items48" },
            { "DeletingPhonebookAtPhone", "ActionMsgListBox.Items49" },
            { "DeletingRingtonesAtPhone", "ActionMsgListBox.Items50" },
            { "DeletingScreensaversAtPhone", "ActionMsgListBox.Items51" },
            { "RestoreDone", "ActionMsgListBox.Items52" },
            { "RestoreError", "ActionMsgListBox.Items53" },
            { "RestoringAllData", "ActionMsgListBox.Items54" },
            { "UpdatingPhonebookAtPhone", "ActionMsgListBox.Items55" },
            { "UploadingKeySettingsAtPhone", "ActionMsgListBox.Items56" },
            { "UploadingRestoredRingtones", "ActionMsgListBox.Items57" },
            { "UploadingRestoredScreensavers", "ActionMsgListBox.Items58" },
            { "GUIActMsgErrorMemoryFull", "ActionMsgListBox.Items59" },
            { "GUIActMsgErrorWrongFileFormat", "ActionMsgListBox.Items60" },
            { "GUIActMsgErrorPhonebookFull", "ActionMsgListBox.Items61" },
            { "GUIActMsgErrorPhonebookLimitOsm", "ActionMsgListBox.Items62" },
            { "GUIActMsgErrorPhonebookLimitOutlook", "ActionMsgListBox.Items63" },
            { "GUIActMsgLoadingOutlookFolders", "ActionMsgListBox.Items64" },
        };
       
        #endregion

        #region Constructor

        /// <summary>
        /// The culture is read and set before InitializeComponent because ApplyResources loads each
        /// control's texts for the current UI culture; controls built earlier would keep the other
        /// language.
        /// </summary>
        public OperaForm()
        {
            try
            {
                InitializeCulture();
                InitializeComponent();
				resmgr = new ComponentResourceManager( typeof( OperaForm ) );
				// Help provider used by the F1 handling and the Help menu.
				help = new OsmHelpChm();
            }
            catch (Exception)
            {
                // If any step throws, the partly built form releases its components before the
                // exception is passed on.
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region Partial Methods

        /// <summary>
        /// Gives the status strip an image list holding one blank 200×10 bitmap under the key
        /// "MemoryStateProgressBar", the same name later passed to CreateColorfulProgressBar; a
        /// strip that already has an image list is left unchanged.
        /// </summary>
        private void InitializeImageList(ToolStrip ts)
        {
            if (ts.ImageList == null)
            {
                
                Bitmap emptyBitMap = new Bitmap(200, 10);
                ts.ImageList = new ImageList();
                IntPtr hBitMap;

                // The image list size is taken from an image made from the blank bitmap, so it is
                // 200×10 as well.
                Size ImageSize = Image.FromHbitmap(emptyBitMap.GetHbitmap()).Size;
                ts.ImageList.ImageSize = ImageSize;

                hBitMap = emptyBitMap.GetHbitmap();

                ts.ImageList.Images.Add("MemoryStateProgressBar", Image.FromHbitmap(hBitMap));

            }
        }




        #endregion



        #region Prototypen

        /// <summary>
        /// Initialize extra Components
        /// </summary>
        public void InitializeExtraComponent()
        {
            //
            // Initialize ToolBarButtonList
            //

            ressourceSharingUserControlObj = new RessourceSharingUserControl();
            screensaverTransferUserControlObj = new ScreensaverTransferUserControl();
            phoneBookUserControlObj = new PhoneBookUserControl();
            backupRestoreUserControlObj = new BackupRestoreUserControl();
            fpksUserControlObj = new FPKSUserControl();
            // The settings panel alone receives the shared connection controller, passed by
            // reference.
            phoneSettingsUserControlObj = new PhoneSettingsUserControl(ref StartupSL._ConnectionControllerInstance);
            manageRecordingsTransferUserControlObj = new ManageRecordingsUserControl();
            ringtoneTransferUserControlObj = new RingtoneTransferUserControl();
            holdMusicTransferUserControlObj = new HoldMusicTransferUserControl();

            // Reset first, then set from the mobility file-handling flag; both branches just copy
            // that flag.
            bUseMobilityCmdIfc = false;

            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isMobilityNewFileHandlingEnsabled == true)
            {
                bUseMobilityCmdIfc = true;
            }
            else
            {
                bUseMobilityCmdIfc = false;
            }

            // When isWorkPointLo() is true the screensaver button is hidden; if the phone software
            // type also contains "HFA", the backup/restore and ringtone buttons are hidden too.
            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isWorkPointLo() == true)
            {
                toolStripButtonScreensaverTransfer.Visible = false;
                if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().phoneSwType.Contains("HFA") == true)
                {
                    toolStripButtonBackupRestore.Visible = false;
                    toolStripButtonRingtoneTransfer.Visible = false;
                }
            }
            //
            // Hide/Show buttons according capabilities and or supported features
            //
            toolStripButtonPhoneBookMaintanance.ForeColor = Color.FromArgb(185, 192, 192);
            // (185, 192, 192) is the unselected text color; SetSelectedBopButtonImage uses the
            // same value for every button not chosen and white for the chosen one.
            toolStripButtonBackupRestore.ForeColor = Color.FromArgb(185, 192, 192);

			// The Settings menu and both mode items start hidden and are shown only when Canonicum
			// is enabled below.
			settingsToolStripMenuItem.Visible = false;
			expertModeToolStripMenuItem.Visible = false;
			userModeToolStripMenuItem.Visible = false;

			//
			// Hide FPKS
			//
			String logstring = "OperaForm::InitializeExtraComponent isFPKenabled=";
			// The FPKS button needs both the isFPKEnabled flag and isFPKSupported(); the outcome
			// is appended to the log line.
			if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled && StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKSupported())
			{
				toolStripButtonPhoneBookFpks.Visible = true;
				toolStripButtonPhoneBookFpks.ForeColor = Color.FromArgb(185, 192, 192);
				logstring += "true";
			}
			else
			{
				toolStripButtonPhoneBookFpks.Visible = false;
				logstring += "false";
			}
			LoggingHandler.Log(logstring, LOGCATEGORY.GUI, 0, LOGSEVERITY.NORMAL);

			//
			// Show/Hide Canonicum
			//
			logstring = "OperaForm::InitializeExtraComponent isCanonicumEnabled=";
			// In both branches the phone settings button stays hidden; with Canonicum enabled it
			// appears only after expertModeToolStripMenuItem_Click has verified the admin
			// password.
			if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isCanonicumEnabled == false)
			{
				cSImportSaveToolStripMenuItem.Visible = false;
				toolStripButtonPhoneSettings.Visible = false;
				logstring += "false";
			}
			else
			{
				cSImportSaveToolStripMenuItem.Visible = true;
				settingsToolStripMenuItem.Visible = true;
				expertModeToolStripMenuItem.Visible = true;
				userModeToolStripMenuItem.Visible = false;
				toolStripButtonPhoneSettings.Visible = false;
				toolStripButtonPhoneSettings.ForeColor = Color.FromArgb(185, 192, 192);
				logstring += "true";
			}
			LoggingHandler.Log(logstring, LOGCATEGORY.GUI, 0, LOGSEVERITY.NORMAL);
            // The color is set for the remaining buttons whether or not they are visible, so a
            // button shown later already has the unselected color.
            toolStripButtonScreensaverTransfer.ForeColor = Color.FromArgb(185, 192, 192);
            toolStripButtonPhoneSettings.ForeColor = Color.FromArgb(185, 192, 192);
            toolStripButtonManageRecordings.ForeColor = Color.FromArgb(185, 192, 192);
            toolStripButtonResourceSharing.ForeColor = Color.FromArgb(185, 192, 192);
            toolStripButtonRingtoneTransfer.ForeColor = Color.FromArgb(185, 192, 192);
            toolStripButtonHoldMusicTransfer.ForeColor = Color.FromArgb(185, 192, 192);

            //
            // ToolStrip Colors
            //
            menuStripTop.BackColor = Color.FromArgb(200, 208, 208);
            // Menu and status strip get a light gray background, while the top tool strip keeps
            // the dark color set in the designer.
            statusStripLeft.BackColor = Color.FromArgb(200, 208, 208);
            toolStripProgressBarObj.BackColor = Color.FromArgb(229, 235, 235);
            toolStripProgressBarPhoneSpace.BackColor = Color.FromArgb(229, 235, 235);

            //
            // Progress Bar for the Phone Space
            //
            InitializeImageList(statusStripLeft);
            // The green, yellow and red colors and the 70/90 values match those
            // SetPhoneSpaceProgressBar applies to the standard bar.
            Color clrPBdanger = Color.FromArgb(255, 96, 96);
            Color clrPBwarning = Color.FromArgb(255, 255, 96);
            Color clrPBok = Color.FromArgb(96, 255, 96);
            Color clrPBbg = Color.FromArgb(229, 235, 235);
            ColorfulProgressBar pbarControl;
            // Must follow InitializeImageList, which adds the "MemoryStateProgressBar" image this
            // call names.
            pbarControl = CreateColorfulProgressBar( statusStripLeft, "MemoryStateProgressBar", 1, 0,
                                                    clrPBbg, clrPBok, clrPBwarning, clrPBdanger,
                                                     GradientMode.MinMaxLeftRight, 70, 90 );
            toolStripColorfulProgressBarPhoneSpace = pbarControl;
            // Inserted at the index of the standard bar, so it sits just before it; the standard
            // bar is then hidden in both branches below.
            statusStripLeft.Items.Insert(statusStripLeft.Items.IndexOf(toolStripProgressBarPhoneSpace), pbarControl);

            //
            // Show tsp if already implemented on phone
            //
            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isUserDataManagementS1Enabled == true)
            {
                // The label and the colored bar are shown only when isUserDataManagementS1Enabled;
                // otherwise the memory display is hidden entirely.
                toolStripStatusLabelPhoneSpace.Visible = true;
                toolStripColorfulProgressBarPhoneSpace.Visible = true;
                toolStripProgressBarPhoneSpace.Visible = false;
            }
            else
            {
                toolStripStatusLabelPhoneSpace.Visible = false;
                toolStripColorfulProgressBarPhoneSpace.Visible = false;
                toolStripProgressBarPhoneSpace.Visible = false;
            }


            // Panel of restore in progress
            panelRestoreInProgress.BackColor = Color.FromArgb(229, 235, 235);

            // Add all created User Controls to the control host panel
            controlHostPanel.Controls.Add(ressourceSharingUserControlObj);
            // All panels are docked Fill in the same host panel, so they overlap one another;
            // which one is seen is left to GuiController.SetGuiViaTag.
            controlHostPanel.Controls.Add(screensaverTransferUserControlObj);
            controlHostPanel.Controls.Add(backupRestoreUserControlObj);
            controlHostPanel.Controls.Add(fpksUserControlObj);
            controlHostPanel.Controls.Add(phoneBookUserControlObj);
            controlHostPanel.Controls.Add(manageRecordingsTransferUserControlObj);
            controlHostPanel.Controls.Add(ringtoneTransferUserControlObj);
            controlHostPanel.Controls.Add(holdMusicTransferUserControlObj);
            controlHostPanel.Controls.Add(phoneSettingsUserControlObj);

            // ressourceSharingUserControlObj
            ressourceSharingUserControlObj.Dock = DockStyle.Fill;
            ressourceSharingUserControlObj.Location = new Point(0, 0);
            ressourceSharingUserControlObj.Name = "ressourceSharingUserControlObj";
            ressourceSharingUserControlObj.Padding = new Padding(10);
            ressourceSharingUserControlObj.Size = new Size(908, 499);
            ressourceSharingUserControlObj.TabIndex = 2;
            // Each panel Tag repeats its tool strip button's Tag and the image list keys,
            // including the spelling "RessourceSharing"; the three must stay identical for lookups
            // by tag to work.
            ressourceSharingUserControlObj.Tag = "RessourceSharing";

            // screensaverTransferUserControlObj
            screensaverTransferUserControlObj.Dock = DockStyle.Fill;
            screensaverTransferUserControlObj.Location = new Point(0, 0);
            screensaverTransferUserControlObj.Name = "screensaverTransferUserControlObj";
            screensaverTransferUserControlObj.Size = new Size(908, 499);
            screensaverTransferUserControlObj.TabIndex = 1;
            screensaverTransferUserControlObj.Tag = "ScreensaverTransfer";

            // phoneBookUserControlObj
            phoneBookUserControlObj.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            phoneBookUserControlObj.Dock = DockStyle.Fill;
            phoneBookUserControlObj.Location = new Point(0, 0);
            phoneBookUserControlObj.Name = "phoneBookUserControlObj";
            phoneBookUserControlObj.Size = new Size(908, 503);
            phoneBookUserControlObj.TabIndex = 0;
            phoneBookUserControlObj.Tag = "PhoneBook";

            // backupRestoreUserControlObj
            backupRestoreUserControlObj.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            backupRestoreUserControlObj.Dock = DockStyle.Fill;
            backupRestoreUserControlObj.Location = new Point(0, 0);
            backupRestoreUserControlObj.Name = "backupRestoreUserControlObj";
            backupRestoreUserControlObj.Size = new Size(908, 499);
            backupRestoreUserControlObj.TabIndex = 0;
            backupRestoreUserControlObj.Tag = "BackupRestore";

            // fpksUserControlObj
            fpksUserControlObj.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            fpksUserControlObj.Dock = DockStyle.Fill;
            fpksUserControlObj.Location = new Point(0, 0);
            fpksUserControlObj.Name = "fpksUserControlObj";
            fpksUserControlObj.Size = new Size(908, 499);
            fpksUserControlObj.TabIndex = 0;
            fpksUserControlObj.Tag = "FPKS";

            // manageRecordingsTransferUserControlObj
            manageRecordingsTransferUserControlObj.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            manageRecordingsTransferUserControlObj.Dock = DockStyle.Fill;
            manageRecordingsTransferUserControlObj.Location = new Point(0, 0);
            manageRecordingsTransferUserControlObj.Name = "manageRecordingsTransferUserControlObj";
            manageRecordingsTransferUserControlObj.Size = new Size(908, 499);
            manageRecordingsTransferUserControlObj.TabIndex = 0;
            manageRecordingsTransferUserControlObj.Tag = "ManageRecordings";

            // phoneSettingsUserControlObj
            phoneSettingsUserControlObj.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            phoneSettingsUserControlObj.Dock = DockStyle.Fill;
            phoneSettingsUserControlObj.Location = new Point(0, 0);
            phoneSettingsUserControlObj.Name = "phoneSettingsUserControlObj";
            phoneSettingsUserControlObj.Size = new Size(908, 503);
            phoneSettingsUserControlObj.TabIndex = 0;
            phoneSettingsUserControlObj.Tag = "PhoneSettings";

            // ringtoneTransferUserControlObj
            ringtoneTransferUserControlObj.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ringtoneTransferUserControlObj.Dock = DockStyle.Fill;
            ringtoneTransferUserControlObj.Location = new Point(0, 0);
            ringtoneTransferUserControlObj.Name = "ringtoneTransferUserControlObj";
            ringtoneTransferUserControlObj.Size = new Size(908, 503);
            ringtoneTransferUserControlObj.TabIndex = 0;
            ringtoneTransferUserControlObj.Tag = "RingtoneTransfer";

            // holdMusicTransferUserControlObj
            holdMusicTransferUserControlObj.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            holdMusicTransferUserControlObj.Dock = DockStyle.Fill;
            holdMusicTransferUserControlObj.Location = new Point(0, 0);
            holdMusicTransferUserControlObj.Name = "holdMusicTransferUserControlObj";
            holdMusicTransferUserControlObj.Size = new Size(908, 503);
            holdMusicTransferUserControlObj.TabIndex = 0;
            holdMusicTransferUserControlObj.Tag = "HoldMusicTransfer";
        }

        /// <summary>
        /// Initialize found GUI ToolBarItems and build Dictionary
        /// of GuiControllerItems
        /// </summary>
        public void InitializeGUIController()
        {
            //
            // Enter GUI controller items
            //
            _GuiController = new GuiController(this);

            // PHONE BOOK TAB
            string tag = (string)this.toolStripButtonPhoneBookMaintanance.Tag;
            // Each item ties a button's Tag to its panel and button; the cast requires every
            // button Tag to be a string, as the designer sets it.
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, phoneBookUserControlObj, this.toolStripButtonPhoneBookMaintanance));

            // RESSOURCE SHARING TAB
            tag = (string)this.toolStripButtonResourceSharing.Tag;
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, ressourceSharingUserControlObj, this.toolStripButtonResourceSharing));

            // SCREENSAVER TRANSFER TAB
            tag = (string)this.toolStripButtonScreensaverTransfer.Tag;
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, screensaverTransferUserControlObj, this.toolStripButtonScreensaverTransfer));

            // BACKUP RESTORE TAB
            tag = (string)this.toolStripButtonBackupRestore.Tag;
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, backupRestoreUserControlObj, this.toolStripButtonBackupRestore));

            // FPKS TAB
            tag = (string)this.toolStripButtonPhoneBookFpks.Tag;
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, fpksUserControlObj, this.toolStripButtonPhoneBookFpks));

            // PHONE SETTING TAB
            tag = (string)this.toolStripButtonPhoneSettings.Tag;
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, phoneSettingsUserControlObj, this.toolStripButtonPhoneSettings));

            // MANAGE RECORDINGS TAB
            tag = (string)this.toolStripButtonManageRecordings.Tag;
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, manageRecordingsTransferUserControlObj, this.toolStripButtonManageRecordings));

            // RINGTONE TAB
            tag = (string)this.toolStripButtonRingtoneTransfer.Tag;
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, ringtoneTransferUserControlObj, this.toolStripButtonRingtoneTransfer));

            // HOLD MUSIC TAB
            tag = (string)this.toolStripButtonHoldMusicTransfer.Tag;
            _GuiController._Items.Add(tag,
                new GuiControllerItem(tag, holdMusicTransferUserControlObj, this.toolStripButtonHoldMusicTransfer));



            // The phone book is the start view; selectedGuiItem is later passed to the help topic
            // lookup on F1.
            string selTag = "PhoneBook";
            this.selectedGuiItem = selTag;

            // Button images are set before the view switch, the same order the toolbar click
            // handler uses.
            this.SetSelectedBopButtonImage(selTag);
            _GuiController.SetGuiViaTag(selTag);

        }

        /// <summary>
        /// Initiaslize Culture - Loads culture setting from registry 
        /// or saves default in registry
        /// </summary>
        private void InitializeCulture()
        {
            ReadCulture();
            SetCulture();
        }

        /// <summary>
        /// Read culture setting
        /// </summary>
        private void ReadCulture()
        {
            string str = null;
            try
            {
                // Read the current culture
                str = (string)Registry.getValue("Culture", RegistrySection.DORDERIX) ?? "";
            }
            catch (Exception)
            {
                // Culture is not testet yet - if not create it
                Registry.setValue("Culture", "", RegistrySection.DORDERIX);
                // A registry read failure creates an empty Culture value; the empty string then
                // falls back to the system UI culture below.
                str = "";
            }


            // Read and check the actual culture. At least 5 characters is a valid culture, otherwise
            // use the system default

            if (str.Length >= 5)
            {
                // Separate country specified to our need
                this.sDialogCulture = str;
                // Only the first three characters decide: "de-AT" gives "de-", which is in the
                // list, so sDialogCulture stays "de-AT"; "ja-JP" gives "ja-", which is not, so the
                // system UI culture name replaces it.
                str = str.Substring(0, 3);
                // Is it our culture, otherwise set to local system default
                if (!str.Equals("zh-") && !str.Equals("cs-") && !str.Equals("nl-") &&
                    !str.Equals("en-") && !str.Equals("fi-") && !str.Equals("fr-") &&
                    !str.Equals("de-") && !str.Equals("it-") && !str.Equals("pl-") &&
                    !str.Equals("pt-") && !str.Equals("ru-") && !str.Equals("es-"))
                {
                    sDialogCulture = Thread.CurrentThread.CurrentUICulture.Name;
                }
            }
            else
            {
                // Values shorter than five characters, such as "de" or an empty string, use the
                // system UI culture name.
                sDialogCulture = Thread.CurrentThread.CurrentUICulture.Name;
            }
        }

        /// <summary>
        /// Set Culture and apply to Thread.
        /// </summary>
        private void SetCulture()
        {
            // With useUserOverride false the culture uses its default formats rather than the
            // user's customized regional settings; the UI culture gets the same object so resource
            // lookups pick the same language.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }
        #endregion

        #region Printing and About

        private void printDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Page layout and content come from the phone book panel; the designer wires this
            // handler to printDocument.PrintPage.
            phoneBookUserControlObj.PrintPage(sender, e);
        }

        private void printToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // printDialog is bound to printDocument, so the printer chosen there is used; Cancel
            // prints nothing.
            if (printDialog.ShowDialog() == DialogResult.OK)
            {
                printDocument.Print();
            }
        }

        private void printDocument_BeginPrint(object sender, System.Drawing.Printing.PrintEventArgs e)
        {
            // Lets the phone book panel prepare before the first page is printed.
            phoneBookUserControlObj.BeginPrint(sender, e);
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string title = null;
            string product = null;
            string company = null;
            string trademark = null;
            string copyright = null;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OperaForm));
            // The culture is set before the GetString calls so the About texts come in the chosen
            // language.
            SetCulture();
            string manufacturedBy = "Manufactured by";

            Assembly assembly = Assembly.GetExecutingAssembly();
            string version = assembly.GetName().Version.ToString();
            // Attributes are matched by exact type, not by inheritance.
            foreach (object attribute in assembly.GetCustomAttributes(true))
            {
                if (attribute.GetType() == typeof(AssemblyTitleAttribute))
                {
                    title = ((AssemblyTitleAttribute)attribute).Title;
                }
                if (attribute.GetType() == typeof(AssemblyProductAttribute))
                {
                    product = ((AssemblyProductAttribute)attribute).Product;
                }
                if (attribute.GetType() == typeof(AssemblyCompanyAttribute))
                {
                    company = ((AssemblyCompanyAttribute)attribute).Company;
                }
                if (attribute.GetType() == typeof(AssemblyTrademarkAttribute))
                {
                    trademark = ((AssemblyTrademarkAttribute)attribute).Trademark;
                }
                if (attribute.GetType() == typeof(AssemblyCopyrightAttribute))
                {
                    copyright = ((AssemblyCopyrightAttribute)attribute).Copyright;
                }
            }

            // The heading and version label are stored as resource items of MsgListBox, which
            // serves as a store for these texts.
            string versionLabel = resources.GetString("MsgListBox.Items1");
            string text = resources.GetString("MsgListBox.Items");
            text += "\n";
            if (product.Length > 0)
            {
                text += "\n" + product;
            }
            if (version.Length > 0)
            {
                text += "\n     " + versionLabel + ": " + "V" + version.Substring(0, version.IndexOf(".")) + " R" + version.Substring(version.IndexOf(".") + 1);
            }
            text += "\n";
            if (company.Length > 0)
            {
                if (manufacturedBy.Length > 0)
                {
                    text += "\n" + manufacturedBy;
                }
                text += "\n" + company;
                if (trademark.Length > 0)
                {
                    text += "\n" + trademark;
                }
            }
            if (copyright.Length > 0)
            {
                text += "\n\n" + copyright;
            }
            // The license text is read from the resources of textBoxLicense, not from the control;
            // the About box is shown modeless and owned by this form.
            string license = resources.GetString("textBoxLicense.Text");
            new aboutBox(text, title, license).Show(this);
        }

        #endregion

        #region Toolbar handling

        private void toolStripButtonResourceSharing_CheckedChanged(object sender, EventArgs e)
        {
            // The button has CheckOnClick, so each click toggles this. While checked the form
            // stays above other windows and every other button is disabled; unchecking re-enables
            // all.
            if (toolStripButtonResourceSharing.Checked)
            {
                TopMost = true;
                _GuiController.DisableAllButtonsWithoutRessourceSharing();
            }
            else
            {
                TopMost = false;
                _GuiController.EnableAllButtons();
            }
        }

        private void ToolBarButtonList_Click(object sender, EventArgs e)
        {
            // The button's Tag names the view; after the switch it is kept in selectedGuiItem for
            // the F1 help lookup.
            string tag = ((ToolStripButton)sender).Tag.ToString();
            SetSelectedBopButtonImage(tag);
            _GuiController.SetGuiViaTag(tag);
            selectedGuiItem = tag;
        }

        private void SetSelectedBopButtonImage(string tag)
        {
            // Every item in toolStripTop needs a Tag, as all nine buttons have; the tag also keys
            // both image lists, the selected list for the match and the normal list for all
            // others.
            foreach (ToolStripItem item in toolStripTop.Items)
            {
                if (item.Tag.Equals(tag))
                {
                    item.ForeColor = Color.FromArgb(255, 255, 255);
                    item.Image = imageListSelToolStripTop.Images[(string)item.Tag];
                }
                else
                {
                    item.ForeColor = Color.FromArgb(185, 192, 192);
                    item.Image = imageListToolStripTop.Images[(string)item.Tag];
                }
            }
        }

        public void EnableToolStripButtons(bool enable)
        {
            try
            {
                LoggingHandler.Log("operaform EnableToolStripButtons " + Convert.ToString(enable), LOGCATEGORY.GENERAL, 0, LOGSEVERITY.NORMAL);
                // Invoke blocks the calling worker until the UI thread has applied the change;
                // exceptions, including those from the marshalled call, are only logged.
                if (this.InvokeRequired)
                {
                    this.Invoke(new delegateOfTogglingToolStripButtons(EnableDisableToolStripButton), new object[] { enable });
                }
                else
                {
                    EnableDisableToolStripButton(enable);
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        private void EnableDisableToolStripButton(object obj)
        {
            // Turns off the CSV and mode menu items and the whole top tool strip;
            // OperaForm_KeyDown reads toolStripTop.Enabled to ignore view shortcuts while it is
            // off.
            cSVImportToolStripMenuItem.Enabled = (bool)obj;
            cSVExportToolStripMenuItem.Enabled = (bool)obj;
            cSImportSaveToolStripMenuItem.Enabled = (bool)obj;
            expertModeToolStripMenuItem.Enabled = (bool)obj;
            userModeToolStripMenuItem.Enabled = (bool)obj;
            toolStripTop.Enabled = (bool)obj;
        }

        #endregion

        #region Status display

        /// <summary>
        /// Looks up sKeyString in the first column of arrActionMsg and returns the translated
        /// resource named in the second; an unknown key is returned unchanged, so plain text may be
        /// passed. Example: "GUIActMsgReady" reads "ActionMsgListBox.Items15".
        /// </summary>
        private string GetActionMsgText(string sKeyString)
        {
            // ResourceManager.GetString uses the calling thread's UI culture, so the culture is
            // set here on whichever thread calls.
            SetCulture();
            string text = sKeyString;
            for (int i = 0; i < arrActionMsg.GetLength(0); i++)
            {
                if (sKeyString.Equals(arrActionMsg[i, 0]))
                {
                    text = resmgr.GetString(arrActionMsg[i, 1]);
                    // A literal "> 1000" in the translation is replaced by the phone book's
                    // maximum entry count, e.g. "> 2500" when that maximum is 2500.
                    text = text.Replace("> 1000", "> " + StartupSL._PhonebookConsistencyChecker.getPhoneBookMaxNumberOfEntries());
                    break;
                }
            }
            return text;
        }

        /// <summary>
        /// Sets the label directly with no Invoke, so callers must be on the UI thread.
        /// </summary>
        public virtual void SetStatusBarStateText(string text)
        {
            toolStripStatusLabelStateText.Text = GetActionMsgText(text);
        }

        public virtual void SetStatusBarStateText(string[] arrText)
        {
            string text = "";
            // Each part is translated on its own and joined without separators:
            // {"GUIActMsgWorking", " 3/10"} gives the working text followed by " 3/10", since the
            // second part matches no key.
            foreach (string part in arrText)
            {
                text += GetActionMsgText(part);
            }
            toolStripStatusLabelStateText.Text = text;
        }

        public virtual void SetStatusBarActionText(string text)
        {
            toolStripStatusLabelAction.Text = GetActionMsgText(text);
        }

        /// <summary>
        /// UI-thread targets of the Invoke calls below; each unboxes its object argument to the
        /// type its public wrapper passes.
        /// </summary>
        private void SetStatusBarProgressThreadSafe(object obj)
        {
            toolStripProgressBarObj.Value = (int)obj;
        }

        private void SetStatusBarRestoreProgressThreadSafe(object obj)
        {
            progressBarRestoreProgress.Value = (int)obj;
            // Update repaints at once, so the bar moves even while the UI thread is busy with a
            // long save.
            progressBarRestoreProgress.Update();
        }

        private void SetRestoreLabelThreadSafe(object obj)
        {
            SetCulture();
            label3.Text = GetActionMsgText((string)obj);
            label3.Update();
        }

        private void SetRestoreBigLabelThreadSafe(object obj)
        {
            SetCulture();
            label2.Text = GetActionMsgText((string)obj);
            label2.Update();
        }

        private void SetRestorPanelVisibleThreadSafe(object obj)
        {
            panelRestoreInProgress.Visible = (bool)obj;
            // BringToFront puts the panel above the host panel and other controls so it covers
            // them while shown; it is called when hiding too.
            panelRestoreInProgress.BringToFront();
        }

        /// <summary>
        /// On the UI thread a value outside Minimum..Maximum is skipped; from other threads it is
        /// handed to SetStatusBarProgressThreadSafe.
        /// </summary>
        public virtual void SetStatusBarProgress(int percent)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object>(SetStatusBarProgressThreadSafe), new object[] { percent });
                }
                else if (percent >= toolStripProgressBarObj.Minimum && percent <= toolStripProgressBarObj.Maximum)
                {
                    toolStripProgressBarObj.Value = percent;
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// Same pattern for the restore panel's bar; failures are logged.
        /// </summary>
        public virtual void SetRestoreStatusBarProgress(int percent)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object>(SetStatusBarRestoreProgressThreadSafe), new object[] { percent });
                }
                else
                {
                    progressBarRestoreProgress.Value = percent;
                    progressBarRestoreProgress.Update();
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// label3 is the small restore label; the key is translated and painted at once, on the UI
        /// thread when called from elsewhere.
        /// </summary>
        public virtual void SetRestoreLabel(string labelText)
        {
            SetCulture();
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object>(SetRestoreLabelThreadSafe), new object[] { labelText });
                }
                else
                {
                    label3.Text = GetActionMsgText(labelText);
                    label3.Update();
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// label2 is the large heading of the restore panel, e.g. "BackupInProgress" during
        /// backgroundWorkerSaveAndBackup_DoWork.
        /// </summary>
        public virtual void SetRestoreBigLabel(string labelText)
        {
            SetCulture();
            try
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object>(SetRestoreBigLabelThreadSafe), new object[] { labelText });
                }
                else
                {
                    label2.Text = GetActionMsgText(labelText);
                    label2.Update();
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// Shows or hides the restore progress overlay; each call is logged.
        /// </summary>
        public virtual void SetRestorePanelVisible(bool isVisible)
        {
            try
            {
                LoggingHandler.Log("SetRestorePanelVisible " + Convert.ToString(isVisible), LOGCATEGORY.GENERAL, 0, LOGSEVERITY.NORMAL);
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object>(SetRestorPanelVisibleThreadSafe), new object[] { isVisible });
                }
                else
                {
                    panelRestoreInProgress.Visible = isVisible;
                    panelRestoreInProgress.BringToFront();
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// values[0] is the maximum and values[1] the current amount. With {200, 150} the
        /// percentage is 75, so the color is yellow; {200, 180} gives 90 and red; below 70 it is
        /// green.
        /// </summary>
        private void SetPhoneSpaceProgressBar(object obj)
        {
            int[] values = (int[])obj;
            float percent = ((float)values[1] / (float)values[0]) * 100;
            if (percent >= 90f)
            {
                toolStripProgressBarPhoneSpace.ForeColor = Color.FromArgb(255, 96, 96);
            }
            else if (percent >= 70f)
            {
                toolStripProgressBarPhoneSpace.ForeColor = Color.FromArgb(255, 255, 96);
            }
            else
            {
                toolStripProgressBarPhoneSpace.ForeColor = Color.FromArgb(96, 255, 96);
            }
            // Minimum and Maximum are set before Value so the value lies within the range, which
            // the ProgressBar setter requires.
            toolStripProgressBarPhoneSpace.Minimum = 0;
            toolStripProgressBarPhoneSpace.Maximum = values[0];
            toolStripProgressBarPhoneSpace.Value = values[1];
            toolStripColorfulProgressBarPhoneSpace.PositionMin = 0;
            toolStripColorfulProgressBarPhoneSpace.PositionMax = values[0];
            toolStripColorfulProgressBarPhoneSpace.Position = values[1];
        }

        private void SetPhoneSpaceLabelText(object obj)
        {
            toolStripStatusLabelPhoneSpace.Text = (string)obj;
        }

        /// <summary>
        /// Reads used and total bytes from the file link manager and scales usage to 0..200 for the
        /// bars. Example: 614400 used of 1048576 total gives ratio 0.586, bar value 117 and the
        /// label "600 k / 1024 k".
        /// </summary>
        private void UpdateDisplayPhoneSpaceData()
        {
            int[] values = new int[2];
            try
            {
                FileLinkManager.PhoneSpaceInfo spaceInfo = StartupSL._FileLinkManager.getPhoneUserDataSpace();
                // Raising total to used keeps the ratio at most 1 for non-negative counts, so the
                // value stays within the bar maximum of 200.
                if (spaceInfo.TotalBytes < spaceInfo.UsedBytes)
                {
                    spaceInfo.TotalBytes = spaceInfo.UsedBytes;
                }
                values[0] = 200;
                float ratio = (float)spaceInfo.UsedBytes / (float)spaceInfo.TotalBytes;
                ratio = (float)values[0] * ratio;
                // With zero used and zero total the ratio is NaN and Convert.ToInt32 throws; the
                // catch logs it and neither label nor bar changes.
                values[1] = Convert.ToInt32(ratio);

                string text = "%USED_BYTE% k / %TOTAL_BYTE% k";
                // >> 10 divides by 1024 and drops the remainder, so 1500 bytes show as 1 k.
                text = text.Replace("%USED_BYTE%", (spaceInfo.UsedBytes >> 10).ToString());
                text = text.Replace("%TOTAL_BYTE%", (spaceInfo.TotalBytes >> 10).ToString());

                // Label and bars are updated by two separate Invoke calls, each blocking until the
                // UI thread has run it.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object>(SetPhoneSpaceLabelText), new object[] { text });
                }
                else
                {
                    SetPhoneSpaceLabelText(text);
                }
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action<object>(SetPhoneSpaceProgressBar), new object[] { values });
                }
                else
                {
                    SetPhoneSpaceProgressBar(values);
                }
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// The argument is unused. It exists only so the method can re-invoke itself on the UI
        /// thread as an Action of one object.
        /// </summary>
        private void updateThisControl(object obj)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object>(updateThisControl), new object[] { this });
            }
            else
            {
                // Update paints only regions already invalidated; refreshThisControl below
                // invalidates first and so repaints the whole form and its children.
                this.Update();
            }
        }

        private void refreshThisControl(object obj)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object>(refreshThisControl), new object[] { this });
            }
            else
            {
                this.Refresh();
            }
        }

        #endregion

        #region Form events

        private void OperaForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Any error message left in StartupSL is shown before closing, whatever the close
            // reason and even if closing is cancelled afterwards.
            if (StartupSL.GetLastErrorMessage() != string.Empty)
            {
                new LocalizeMsg().ShowMsgBox(StartupSL.GetLastErrorMessage());
            }
            // Only closes by the user, an owner or MDI parent, or Windows shutdown ask the exit
            // handlers; other reasons, such as Application.Exit or the task manager, go straight
            // to the cleanup.
            if (e.CloseReason == CloseReason.FormOwnerClosing || e.CloseReason == CloseReason.MdiFormClosing ||
                e.CloseReason == CloseReason.UserClosing || e.CloseReason == CloseReason.WindowsShutDown)
            {
                bool cancel = false;
                DordeRixManagerEventArg eventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.OPERAFORM, OSM_EVENTREASON.EXIT, this, ref cancel);
                RaiseDordeRixManagerEvent(this, ref eventArg);
                // A handler may set Cancel on the argument; copying it here is what keeps the form
                // open.
                e.Cancel = eventArg.Cancel;
            }

            if (e.Cancel)
            {
                return;
            }

            // Only the files directly in the root directory are listed; subdirectories and their
            // contents are not touched.
            string rootDirectory = FileLinkManager.getRootDirectory();
            string[] files = Directory.GetFiles(rootDirectory);
            // Writes back the ACL it just read, so the permissions of the root directory do not
            // change; skipped where the platform has no access control lists (Mono).
            try
            {
            FileSecurity security = File.GetAccessControl(rootDirectory);
            File.SetAccessControl(rootDirectory, security);
            }
            catch (PlatformNotSupportedException)
            { }
            // Files are deleted one by one; one that fails with an IOException, e.g. because it is
            // still open, stays and the loop continues.
            foreach (string file in files)
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Raises the same exit request as closing the window but builds the argument without a
            // cancel flag and does not close the form itself; any close is up to the event's
            // handlers.
            DordeRixManagerEventArg eventArg = new DordeRixManagerEventArg(OSM_EVENTSOURCE.OPERAFORM, OSM_EVENTREASON.EXIT, this);
            RaiseDordeRixManagerEvent(this, ref eventArg);
        }

        private void cSVImportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Switches to the phone book view and its phone book tab first so the import lands in
            // the list shown; cancelling the file dialog leaves only the view switch.
            SetSelectedBopButtonImage("PhoneBook");
            _GuiController.SetGuiViaTag("PhoneBook");
            phoneBookUserControlObj.selectPhonebook();
            if (openFileDialogCSVimport.ShowDialog() == DialogResult.OK)
            {
                phoneBookUserControlObj.ImportCsvFile(openFileDialogCSVimport.FileName);
            }
        }

        private void cSVExportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetSelectedBopButtonImage("PhoneBook");
            _GuiController.SetGuiViaTag("PhoneBook");
            phoneBookUserControlObj.selectPhonebook();
            // The save dialog is owned by this form and adds "csv" when the user types no
            // extension.
            if (saveFileDialogCSVexport.ShowDialog(this) == DialogResult.OK)
            {
                phoneBookUserControlObj.ExportCsvFile(saveFileDialogCSVexport.FileName);
            }
        }

        private void cSImportSaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            phoneSettingsUserControlObj.HandleImportCanonicalSettingsAndSave();
        }

        private void expertModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OperaForm));
            // The password dialog is modal; nothing changes if it is closed without OK.
            AdminPassword adminPassword = new AdminPassword();
            adminPassword.ShowDialog();
            if (adminPassword.OkPressed())
            {
                if (adminPassword.VerifyAdminPassword())
                {
                    // A verified password shows the Phone settings button and swaps the menu to
                    // offer User mode; a wrong one shows the MsgListBox.Items3 text.
                    toolStripButtonPhoneSettings.Visible = true;
                    expertModeToolStripMenuItem.Visible = false;
                    userModeToolStripMenuItem.Visible = true;
                }
                else
                {
                    MessageBox.Show(resources.GetString("MsgListBox.Items3"));
                }
            }
        }

        private void userModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // If the settings view is showing, the phone book view is selected first, so the
            // visible view keeps a button once the settings button hides.
            if (_GuiController.isGuiVisible("PhoneSettings"))
            {
                SetSelectedBopButtonImage("PhoneBook");
                _GuiController.SetGuiViaTag("PhoneBook");
                phoneBookUserControlObj.selectPhonebook();
            }
            toolStripButtonPhoneSettings.Visible = false;
            userModeToolStripMenuItem.Visible = false;
            expertModeToolStripMenuItem.Visible = true;
        }

        private void helpstartToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty topic is passed; errors from the help provider are only logged.
                help.display("", this);
            }
            catch (Exception ex)
            {
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        private void OperaForm_Load(object sender, EventArgs e)
        {
            // InitializeExtraComponent must run first: it creates the panels that
            // InitializeGUIController registers and that the subscriptions below need.
            InitializeExtraComponent();
            InitializeGUIController();
            phoneBookUserControlObj.DordeRixEvent += OnDordeRixEvent;
            fpksUserControlObj.DordeRixEvent += OnDordeRixEvent;
            phoneSettingsUserControlObj.DordeRixEvent += OnDordeRixEvent;
            ressourceSharingUserControlObj.DordeRixEvent += OnDordeRixEvent;
            backupRestoreUserControlObj.DordeRixEvent += OnDordeRixEvent;
            ringtoneTransferUserControlObj.DordeRixEvent += OnDordeRixEvent;
            screensaverTransferUserControlObj.DordeRixEvent += OnDordeRixEvent;
            holdMusicTransferUserControlObj.DordeRixEvent += OnDordeRixEvent;
            // Brings the finished window to the front and gives it focus.
            Activate();
        }

        /// <summary>
        /// Repeats the OperaForm_Load setup without activating the window, then has the phone book
        /// panel run its automatic synchronization load.
        /// </summary>
        public void LoadForAutoSynchronization()
        {
            LoggingHandler.Log("OperaForm::LoadForAutoSynchronization() begin", LOGCATEGORY.GUI, 0, LOGSEVERITY.NORMAL);
            InitializeExtraComponent();
            InitializeGUIController();
            phoneBookUserControlObj.DordeRixEvent += OnDordeRixEvent;
            fpksUserControlObj.DordeRixEvent += OnDordeRixEvent;
            phoneSettingsUserControlObj.DordeRixEvent += OnDordeRixEvent;
            ressourceSharingUserControlObj.DordeRixEvent += OnDordeRixEvent;
            backupRestoreUserControlObj.DordeRixEvent += OnDordeRixEvent;
            ringtoneTransferUserControlObj.DordeRixEvent += OnDordeRixEvent;
            screensaverTransferUserControlObj.DordeRixEvent += OnDordeRixEvent;
            holdMusicTransferUserControlObj.DordeRixEvent += OnDordeRixEvent;
            phoneBookUserControlObj.LoadForAutoSynchronization();
            LoggingHandler.Log("OperaForm::LoadForAutoSynchronization() end", LOGCATEGORY.GUI, 0, LOGSEVERITY.NORMAL);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
        }

        /// <summary>
        /// F1 comes here also from a grid cell being edited: under Mono its editing control takes
        /// every key before the window's key preview.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // keyData includes modifier flags, so only a plain F1 matches; returning true keeps
            // the key from the focused control. Ctrl+F1 and other keys take the normal path.
            if (keyData == Keys.F1)
            {
                OperaForm_KeyDown(this, new KeyEventArgs(keyData));
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void OperaForm_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F1 opens the context help
                if (!e.Control && !e.Alt && !e.Shift && e.KeyCode == Keys.F1)
                {
                    // The help topic is built from the focused control, its main component, the
                    // current view tag and the selected tabs of the backup/restore, phone book and
                    // FPKS panels. F1 leaves Handled false, so it also goes on to the visible
                    // panel below.
                    string focusedItem = help.getFocusedItem(this, 1);
                    int mainComponent = help.getMainComponent(focusedItem);
                    string topic = help.getTopic(focusedItem, mainComponent, selectedGuiItem,
                                                 backupRestoreUserControlObj.GetSelectedTabIndex(),
                                                 phoneBookUserControlObj.GetSelectedTabIndex(),
                                                 fpksUserControlObj.GetSelectedTabIndex());
                    help.display(topic, this);
                }

                // While EnableToolStripButtons(false) has disabled the tool strip, e.g. during a
                // background save, neither view shortcuts nor panel forwarding happen.
                if (!toolStripTop.Enabled)
                {
                    return;
                }

                // Ctrl + function key switches the view
                if (e.Control && !e.Alt && !e.Shift)
                {
                    // Ctrl+F2 phone book, F3 backup/restore, F4 FPKS, F6 screensaver, F7 ringtone,
                    // F8 phone settings. A view already showing leaves Handled false, so the key
                    // goes to that panel instead.
                    switch (e.KeyCode)
                    {
                        case Keys.F2:
                            if (!_GuiController.isGuiVisible("PhoneBook"))
                            {
                                SetSelectedBopButtonImage("PhoneBook");
                                _GuiController.SetGuiViaTag("PhoneBook");
                                e.Handled = true;
                            }
                            break;
                        case Keys.F3:
                            if (!_GuiController.isGuiVisible("BackupRestore"))
                            {
                                SetSelectedBopButtonImage("BackupRestore");
                                _GuiController.SetGuiViaTag("BackupRestore");
                                e.Handled = true;
                            }
                            break;
                        case Keys.F4:
                            // F4 switches views only when isFPKEnabled.
                            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled)
                            {
                                if (!_GuiController.isGuiVisible("FPKS"))
                                {
                                    SetSelectedBopButtonImage("FPKS");
                                    _GuiController.SetGuiViaTag("FPKS");
                                    e.Handled = true;
                                }
                            }
                            else
                            {
                                e.Handled = false;
                            }
                            break;
                        case Keys.F6:
                            if (!_GuiController.isGuiVisible("ScreensaverTransfer"))
                            {
                                SetSelectedBopButtonImage("ScreensaverTransfer");
                                _GuiController.SetGuiViaTag("ScreensaverTransfer");
                                e.Handled = true;
                            }
                            break;
                        case Keys.F7:
                            if (!_GuiController.isGuiVisible("RingtoneTransfer"))
                            {
                                SetSelectedBopButtonImage("RingtoneTransfer");
                                _GuiController.SetGuiViaTag("RingtoneTransfer");
                                e.Handled = true;
                            }
                            break;
                        case Keys.F8:
                            // Available is false while the button is hidden, so F8 works only
                            // after expert mode has shown the button.
                            if (toolStripButtonPhoneSettings.Available && !_GuiController.isGuiVisible("PhoneSettings"))
                            {
                                SetSelectedBopButtonImage("PhoneSettings");
                                _GuiController.SetGuiViaTag("PhoneSettings");
                                e.Handled = true;
                            }
                            break;
                        // Ctrl+F5 and any other key come here and go on to the visible panel.
                        default:
                            e.Handled = false;
                            break;
                    }
                }

                // Pass the key to the visible panel
                if (!e.Handled)
                {
                    // Visible panels receive the key in turn until one of them sets Handled.
                    foreach (GuiControllerItem item in _GuiController._Items.Values)
                    {
                        if (item._Panel.Visible && !e.Handled)
                        {
                            Type panelType = item._Panel.GetType();
                            // Matching is by exact type; the three file transfer panels share
                            // FileTransferUserControl's handler. Panels of any other type get
                            // nothing from here.
                            if (panelType == typeof(ScreensaverTransferUserControl) ||
                                panelType == typeof(RingtoneTransferUserControl) ||
                                panelType == typeof(HoldMusicTransferUserControl))
                            {
                                FileTransferUserControl fileTransferCtrl = (FileTransferUserControl)item._Panel;
                                // Focused is true only when the panel itself holds focus, not one
                                // of its children; in that case this handler does not forward the
                                // key.
                                if (!fileTransferCtrl.Focused)
                                {
                                    fileTransferCtrl.FileTransferUserControl_KeyDown(fileTransferCtrl, e);
                                }
                            }
                            else if (panelType == typeof(PhoneBookUserControl))
                            {
                                PhoneBookUserControl phoneBookCtrl = (PhoneBookUserControl)item._Panel;
                                if (!phoneBookCtrl.Focused)
                                {
                                    phoneBookCtrl.PhoneBookUserControl_KeyDown(phoneBookCtrl, e);
                                }
                            }
                            else if (panelType == typeof(BackupRestoreUserControl))
                            {
                                BackupRestoreUserControl backupRestoreCtrl = (BackupRestoreUserControl)item._Panel;
                                if (!backupRestoreCtrl.Focused)
                                {
                                    backupRestoreCtrl.BackupRestoreUserControl_KeyDown(backupRestoreCtrl, e);
                                }
                            }
                            else if (panelType == typeof(FPKSUserControl))
                            {
                                FPKSUserControl fpksCtrl = (FPKSUserControl)item._Panel;
                                if (!fpksCtrl.Focused)
                                {
                                    fpksCtrl.FPKSUserControl_KeyDown(fpksCtrl, e);
                                }
                            }
                            else if (panelType == typeof(PhoneSettingsUserControl))
                            {
                                PhoneSettingsUserControl phoneSettingsCtrl = (PhoneSettingsUserControl)item._Panel;
                                if (!phoneSettingsCtrl.Focused)
                                {
                                    phoneSettingsCtrl.PhoneSettingsUserControl_KeyDown(phoneSettingsCtrl, e);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Exit and save

        protected void RaiseDordeRixManagerEvent(object sender, ref DordeRixManagerEventArg eventArg)
        {
            // Copying the delegate first makes the null test and the call use the same subscriber
            // list even if one unsubscribes in between. The argument goes by reference, so a
            // handler's changes such as Cancel reach the caller.
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = DordeRixManagerEvent;
            if (handler != null)
            {
                handler(sender, ref eventArg);
            }
        }

        /// <summary>
        /// Decides whether the application may exit; Cancel true keeps it open. Each panel reports
        /// its unsaved changes and fills the shared busy flags.
        /// </summary>
        public void BeforeExitForm(ref bool Cancel)
        {
            try
            {
                Cancel = false;
                ComponentResourceManager resources = new ComponentResourceManager(typeof(OperaForm));
                OSM_BACKGROUNDWORKER_ISBUSY busy = new OSM_BACKGROUNDWORKER_ISBUSY();
                bool phoneBookChanged = phoneBookUserControlObj.CheckChangesBeforeExit(ref busy);
                bool fpksChanged = fpksUserControlObj.CheckChangesBeforeExit(ref busy);
                // Backup/restore is asked only for its busy flags; its return value is not kept.
                backupRestoreUserControlObj.CheckChangesBeforeExit(ref busy);
                bool phoneSettingsChanged = phoneSettingsUserControlObj.CheckChangesBeforeExit(ref busy);

                // Any running background job blocks exit without asking, as does a form status
                // other than NOTHING.
                if (busy.BACKUP || busy.RESTORE || busy.FILLDATA || busy.SAVE || busy.SAVEALL ||
                    busy.SYNCHUNIQUEIDS || busy.SYNCOUTLOOKTOPHONE || busy.SYNCOUTLOOKTOPHONE_STEP0 ||
                    busy.SYNCBOTH || busy.SYNCBOTH_STEP0 || busy.SYNCBOTH_STEP1 || busy.SYNCBOTH_STEP2 ||
                    busy.IMPORTCSV || busy.EXPORTCSV || busy.SAVECANON)
                {
                    Cancel = true;
                    bExitHandled = true;
                }
                else if (OperaFormStatus != OSM_OPERA_FORM_STATUS.NOTHING)
                {
                    Cancel = true;
                    bExitHandled = true;
                }
                else if (phoneBookChanged || fpksChanged || phoneSettingsChanged)
                {
                    // Yes saves and leaves closing to CloseAfterSave, No exits without saving,
                    // Cancel or closing the box stays. The answer is also kept in ans.
                    DialogResult result = MessageBox.Show(resources.GetString("MsgListBox.Items2"), Application.ProductName, MessageBoxButtons.YesNoCancel);
                    ans = result;
                    if (result == DialogResult.Yes)
                    {
                        if (fpksChanged)
                        {
                            fpksUserControlObj.throwUpdateEvent = true;
                            fpksUserControlObj.useUpdateEventExit = false;
                            // Key settings are saved first and awaited before the phone book save
                            // starts.
                            fpksUserControlObj.UpdateFPKS();
                            // Waits up to 30 s for the key settings save to finish before the
                            // phonebook save starts. After a timeout the code goes on regardless.
                            // The save finishes on this thread, so its messages are handled meanwhile.
                            bWaitingForKeySave = true;
                            // WaitOne returns true once the save signals, ending the loop;
                            // otherwise it retries every 50 ms until 30 seconds have passed.
                            for (DateTime end = DateTime.Now.AddSeconds(30);
                                 !fpksUserControlObj.fpkSavedBackgroundworkerFinished.WaitOne(50, false) && DateTime.Now < end; )
                            {
                                Application.DoEvents();
                            }
                            bWaitingForKeySave = false;
                        }
                        if (phoneBookChanged)
                        {
                            phoneBookUserControlObj.throwUpdateEvent = true;
                            // Only the phone book save sets useUpdateEventExit true; the key
                            // settings save above sets it false.
                            phoneBookUserControlObj.useUpdateEventExit = true;
                            phoneBookUserControlObj.UpdatePhoneBook(true);
                        }
                        if (phoneSettingsChanged)
                        {
                            phoneSettingsUserControlObj.UpdatePhoneSettings();
                        }
                        // Cancel stays true after saving, so this exit request does not close the
                        // form; closing is left to CloseAfterSave.
                        Cancel = true;
                        bExitHandled = true;
                        CloseAfterSave();
                    }
                    else if (result == DialogResult.No)
                    {
                        Cancel = false;
                        bExitHandled = true;
                    }
                    else
                    {
                        // Cancel or closing the message box keeps the application running and
                        // leaves bExitHandled unchanged.
                        Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception leaves Cancel as it was when thrown, which is false if it came
                // before any decision, so exit then goes ahead.
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// Uploads restored data to the phone, reporting each step on the restore label.
        /// ErrorHappened is only ever set to true here, so the caller must start it at false.
        /// </summary>
        public void SaveAllDataAfterRestore(ref bool ErrorHappened)
        {
            try
            {
                // Key settings first, then the phone book, as backgroundWorkerSaveAndBackup does.
                if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled)
                {
                    SetRestoreLabel("UploadingKeySettingsAtPhone");
                    // Key settings are uploaded only when isFPKEnabled.
                    fpksUserControlObj.UpdateFPKSForRestore();
                }
                SetRestoreLabel("UpdatingPhonebookAtPhone");
                // The phone book panel sends nothing while its Synchronisation tab is shown.
                phoneBookUserControlObj.selectPhonebook();
                phoneBookUserControlObj.UpdatePhoneBook(false);
            }
            catch (Exception ex)
            {
                ErrorHappened = true;
                LoggingHandler.ExceptionLog(ex, EXCEPTIONPOLICY.LOG_ONLY);
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker's thread, so each form-level UI change goes through the
        /// Invoke-based wrappers above. Order: lock the UI, save key settings, save the phone book
        /// if it changed, then start the backup panel's save-and-backup worker.
        /// </summary>
        private void backgroundWorkerSaveAndBackup_DoWork(object sender, DoWorkEventArgs e)
        {
            LoggingHandler.Log("backgroundWorkerSaveAndBackup_DoWork", LOGCATEGORY.GENERAL, 0, LOGSEVERITY.NORMAL);
            EnableToolStripButtons(false);
            SetRestoreStatusBarProgress(0);
            SetRestoreLabel("SaveFPKSInProgress");
            SetRestoreBigLabel("BackupInProgress");
            updateThisControl(this);
            // The panels' own tool strip buttons and bindings are switched off too, beyond the
            // form's tool strip and menus.
            phoneBookUserControlObj.EnableToolStripButtons(false);
            phoneBookUserControlObj.EnableBindingSourcesInvoker(false);
            fpksUserControlObj.EnableToolStripButtons(false);
            screensaverTransferUserControlObj.EnableToolStripButton(false);
            holdMusicTransferUserControlObj.EnableToolStripButton(false);
            ringtoneTransferUserControlObj.EnableToolStripButton(false);

            // Save the key settings
            fpksUserControlObj.throwUpdateEvent = true;
            fpksUserControlObj.useUpdateEventExit = false;
            fpksUserControlObj.UpdateFPKS();
            // Waits at most 30 seconds; after a timeout the method carries on regardless, and
            // progress is set to 30.
            fpksUserControlObj.fpkSavedBackgroundworkerFinished.WaitOne(30000, false);
            SetRestoreStatusBarProgress(30);

            // Save the phonebook if it has changes
            if (DataCacheFactory.GetDataCacheFactory().GetPhoneBookMaintenanceTable().GetChanges() != null)
            {
                // The phone book is saved only when the maintenance table's GetChanges() is
                // non-null; the wait for it is capped at 60 seconds.
                SetRestoreLabel("SavePhonebookInProgress");
                phoneBookUserControlObj.throwUpdateEvent = true;
                phoneBookUserControlObj.useUpdateEventExit = false;
                phoneBookUserControlObj.UpdatePhoneBook(false);
                phoneBookUserControlObj.phonebookSavedBackgroundworkerFinished.WaitOne(60000, false);
            }
            // Hands over to the backup panel's worker once both saves have finished or timed out.
            backupRestoreUserControlObj.runSaveAndBackupWorker();
        }

        #endregion
    }

}
