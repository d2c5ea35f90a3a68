/*
 * Backs up local phone-link data to one Rijndael-encrypted file and restores it, inside a WinForms
 * user control. A backup writes a header, an FPK flag, length-tagged sections from
 * DataCacheFactory and DataCacheFactoryFPKS, the files directly inside the images, screensavers
 * and ringtones folders, a footer and the default ringtone, then appends an MD5 of the encrypted
 * file. A restore checks that MD5, decrypts, reads everything back in the same order into the
 * caches and rewrites the three folders. Both directions take a four-entry list of key, IV, root
 * directory and file path, and report through the parent IStatusDisplayer and DordeRixEvent.
 */
using System;
using System.Collections;
using System.IO;
using System.Globalization;
using System.Drawing;
using System.Drawing.Design;
using System.Threading;
using System.Security.Cryptography;
using System.ComponentModel;

using System.Windows.Forms;

using OsmRegistry;
using PhoneCommunicationManager;
using SolbeTix;
using Logging;

namespace OperaPhoneManagerGUILib
{
    public partial class BackupRestoreUserControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Raised for backup and restore start, completion and error; the handler type takes its
        /// argument by ref, so subscribers can change the argument object the control passes.
        /// </summary>
        public event DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler DordeRixEvent;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton backupDirection_RadioButton;
        private System.Windows.Forms.RadioButton restoreDirection_RadioButton;
        private System.Windows.Forms.RadioButton totalBackup_RadioButton;
        private System.Windows.Forms.RadioButton exportPhonebook_RadioButton;
        private System.Windows.Forms.RadioButton restorePhonebook_RadioButton;
        private System.Windows.Forms.RadioButton restoreImages_RadioButton;
        private System.Windows.Forms.ComboBox backupFileName_ComboBox;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.GroupBox choose_GroupBox;
        private System.Windows.Forms.RadioButton restoreFPKs_RadioButton;
        private System.Windows.Forms.RadioButton restoreScreenSavers_RadioButton;
        private System.Windows.Forms.RadioButton importPhonebook_RadioButton;
        private System.Windows.Forms.GroupBox backup_GroupBox;
        private System.Windows.Forms.GroupBox backupFileSelection_GroupBox;
        private System.Windows.Forms.GroupBox restore_GroupBox;
        private System.Windows.Forms.Button backupFileBrowse_Button;
        private System.Windows.Forms.GroupBox restoreFileSelection_GroupBox;
        private System.Windows.Forms.Button restoreFileBrowse_Button;
        private System.Windows.Forms.ComboBox restoreFileName_ComboBox;
        /// <summary>
        /// Start button of the radio-button panel; it is disabled while an operation runs and
        /// re-enabled on every exit path of the click handlers and worker completions.
        /// </summary>
        private Button button3;
        private RadioButton restoreGroups_RadioButton;
        /// <summary>
        /// Both workers are set up in InitializeComponent to report progress and to support
        /// cancellation; their DoWork handlers run Restore and TotalBackup off the UI thread.
        /// </summary>
        private BackgroundWorker backgroundWorkerRestore;
        private BackgroundWorker backgroundWorkerBackup;
        private TabPage tabPage1;
        private ComboBox backupFileNameComboBox;
        private Label label2;
        private TabPage tabPage2;
        private Label label3;
        private GroupBox groupBoxRestoreInfo;
        private Label label4;
        private GroupBox groupBox3;
        private Button button6;
        private Button button7;
        private TextBox textBox3;
        private Label labelRestoreFile;
        private ComboBox restoreFileNameComboBox;
        private Label label5;
        private Label labelDateTime;
        private Label label7;
        private Label label8;
        private ToolStrip toolStripBackup;
        private ToolStripButton toolStripButtonBackup;
        private ToolStrip toolStripBrowseBackup;
        private ToolStripButton toolStripButtonBrowseBackup;
        private ToolStrip toolStripRestore;
        private ToolStripButton toolStripButtonRestore;
        private ToolStrip toolStripBrowseRestore;
        private ToolStripButton toolStripButtonBrowseRestore;
        private ToolStrip toolStripInfoRestore;
        private ToolStripButton toolStripButtonEscapeInfoRestore;
        private Panel panelBackup;
        private Panel panelBrowseBackup;
        private Panel panelRestore;
        private Panel panelBrowseRestore;
        private Panel panelInfoRestore;
        private TabControl tabControl1;
        private ToolStripButton toolStripButtonOkInfoRestore;
        /// <summary>
        /// Argument list kept between the backup tool-strip click, which fills it, and
        /// runSaveAndBackupWorker, which passes it to the backup worker; the backup completion
        /// handler sets it back to null.
        /// </summary>
        private ArrayList bkpArgLst;

        /// <summary>
        /// Created in the constructor after InitializeComponent, and disposed in Dispose after the
        /// components container; every message box and localized dialog text goes through it.
        /// </summary>
        private readonly LocalizeMsg localizer = null;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set once in InitializeExtraComponent from the phone feature manager; it picks the path
        /// lookup mode tried first in the three InitDirData methods.
        /// </summary>
        private bool bUseMobilityCmdIfc = false;
        /// <summary>
        /// Phone-side folder paths with forward slashes and no trailing slash, filled by InitData;
        /// sPhonePathImages is also handed to the image table after a restore.
        /// </summary>
        private string sPhonePathImages;
        private string sPhonePathScreensavers;
        private string sPhonePathRingtones;

        /// <summary>
        /// Culture name chosen by ReadCulture and applied to the current thread by SetCulture.
        /// </summary>
        private string sDialogCulture;

        /// <summary>
        /// File-type keys used to ask the file link manager for each folder path; InitData assigns
        /// them before the lookups that read them.
        /// </summary>
        private TYPE_INFO.PHONE_FILE_TYPE PhoneFileTypeImages;
        private TYPE_INFO.PHONE_FILE_TYPE PhoneFileTypeScreensavers;
        private TYPE_INFO.PHONE_FILE_TYPE PhoneFileTypeRingtones;
        /// <summary>
        /// Local relative folder paths derived in InitData from the phone paths, with backslashes
        /// and no leading or trailing separator; Restore and TotalBackup append them to the root
        /// directory, and backup entries are named under them.
        /// </summary>
        private string IMAGES_PATH;
        private string SCREENSAVERS_PATH;
        private string RINGTONES_PATH;
        /// <summary>
        /// Filled by Restore from the string that follows the footer in a backup file; left
        /// unchanged when that read fails with a cryptographic error.
        /// </summary>
        public string defaultRingtone;

        /// <summary>
        /// Order matters: the designer controls must exist before InitializeExtraComponent fills
        /// their combo boxes and colors, and the culture is set after the localizer is created.
        /// Folder paths are not computed here but on Load.
        /// </summary>
        public BackupRestoreUserControl()
        {
            this.InitializeComponent();
            this.InitializeExtraComponent();
            localizer = new LocalizeMsg(this);
            this.InitializeCulture();
        }

        /// <summary>
        /// Invokes DordeRixEvent with the argument by reference; when no handler is attached
        /// nothing happens.
        /// </summary>
        protected void RaiseDordeRixEvent(object sender, ref DordeRixManagerEventArg args)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance even if a handler unsubscribes in between.
            DordeRixManagerEventArg.DordeRixManagerEventArg_EventHandler handler = DordeRixEvent;
            if (handler != null)
            {
                handler(sender, ref args);
            }
        }

        /// <summary>
        /// Looks up the images folder on the phone side, first in the mode chosen by
        /// bUseMobilityCmdIfc and then, if that gives an empty path, in the non-mobility mode.
        /// Returns false and leaves sPhonePathImages untouched when both lookups are empty.
        /// </summary>
        private bool InitDirDataImages()
        {
            bool bReturnCode = false;
            string phoneDir;
            // Assumes the lookup returns a string and not null, since its Length is read straight
            // away.
            phoneDir = StartupSL._FileLinkManager.GetPhonePathFromPhoneFileType((int)PhoneFileTypeImages, bUseMobilityCmdIfc);
            if (phoneDir.Length <= 0)
            {
                // retry non Mobility
                phoneDir = StartupSL._FileLinkManager.GetPhonePathFromPhoneFileType((int)PhoneFileTypeImages, false);
            }
            // Strips one trailing slash, for example "/data/images/" becomes "/data/images"; only
            // a single slash is removed.
            if (phoneDir.EndsWith("/") == true)
            {
                phoneDir = phoneDir.Remove(phoneDir.Length - 1);
            }
            // The length test comes after trimming, so a path of just "/" ends up empty and counts
            // as not found.
            if (phoneDir.Length > 0)
            {
                this.sPhonePathImages = phoneDir;
                bReturnCode = true;
            }
            return bReturnCode;
        }

        /// <summary>
        /// Same two-step lookup and trimming as InitDirDataImages, for the screensavers folder.
        /// </summary>
        private bool InitDirDataScreensavers()
        {
            bool bReturnCode = false;
            string phoneDir;
            phoneDir = StartupSL._FileLinkManager.GetPhonePathFromPhoneFileType((int)PhoneFileTypeScreensavers, bUseMobilityCmdIfc);
            if (phoneDir.Length <= 0)
            {
                // retry non Mobility
                phoneDir = StartupSL._FileLinkManager.GetPhonePathFromPhoneFileType((int)PhoneFileTypeScreensavers, false);
            }
            if (phoneDir.EndsWith("/") == true)
            {
                phoneDir = phoneDir.Remove(phoneDir.Length - 1);
            }
            if (phoneDir.Length > 0)
            {
                this.sPhonePathScreensavers = phoneDir;
                bReturnCode = true;
            }
            return bReturnCode;
        }

        /// <summary>
        /// Same two-step lookup and trimming as InitDirDataImages, for the ringtones folder.
        /// </summary>
        private bool InitDirDataRingtones()
        {
            bool bReturnCode = false;
            string phoneDir;
            phoneDir = StartupSL._FileLinkManager.GetPhonePathFromPhoneFileType((int)PhoneFileTypeRingtones, bUseMobilityCmdIfc);
            if (phoneDir.Length <= 0)
            {
                // retry non Mobility
                phoneDir = StartupSL._FileLinkManager.GetPhonePathFromPhoneFileType((int)PhoneFileTypeRingtones, false);
            }
            if (phoneDir.EndsWith("/") == true)
            {
                phoneDir = phoneDir.Remove(phoneDir.Length - 1);
            }
            if (phoneDir.Length > 0)
            {
                this.sPhonePathRingtones = phoneDir;
                bReturnCode = true;
            }
            return bReturnCode;
        }

        /// <summary>
        /// Runs on Load and fills the phone paths and the local relative paths; Restore and
        /// TotalBackup concatenate IMAGES_PATH, SCREENSAVERS_PATH and RINGTONES_PATH, so they rely
        /// on this having run first.
        /// </summary>
        private void InitData()
        {
            // The file-type key has to be set before InitDirDataImages, which reads it.
            PhoneFileTypeImages = TYPE_INFO.PHONE_FILE_TYPE.PICTURE_CLIP;
            // When the lookup fails, a fixed default folder is used; both branches set the same
            // value.
            if (!InitDirDataImages())
            {
                if (bUseMobilityCmdIfc == true)
                {
                    sPhonePathImages = "/data/images";
                }
                else
                {
                    sPhonePathImages = "/data/images";
                }
            }

            PhoneFileTypeScreensavers = TYPE_INFO.PHONE_FILE_TYPE.SCREENSAVER;
            if (!InitDirDataScreensavers())
            {
                if (bUseMobilityCmdIfc == true)
                {
                    sPhonePathScreensavers = "/data/screensavers";
                }
                else
                {
                    sPhonePathScreensavers = "/data/screensavers";
                }
            }

            PhoneFileTypeRingtones = TYPE_INFO.PHONE_FILE_TYPE.RINGER;
            if (!InitDirDataRingtones())
            {
                if (bUseMobilityCmdIfc == true)
                {
                    sPhonePathRingtones = "/data/ringtones";
                }
                else
                {
                    sPhonePathRingtones = "/data/ringtones";
                }
            }

            // Turns the phone path into a local relative path. Example: "/data/images" becomes
            // "\data\images" after the slash swap, no trailing backslash is left, and the leading
            // one is removed, giving "data\images".
            IMAGES_PATH = this.sPhonePathImages;
            IMAGES_PATH = IMAGES_PATH.Replace("/", @"\");
            // Collapses doubled backslashes in one pass, so "//data" first becomes "\\data" and
            // then "\data".
            IMAGES_PATH = IMAGES_PATH.Replace(@"\\", @"\");
            if (IMAGES_PATH.EndsWith(@"\") == true)
            {
                IMAGES_PATH = IMAGES_PATH.Remove(IMAGES_PATH.Length - 1);
            }
            // Removing the leading separator lets the path be appended directly to a root
            // directory that already ends in a separator.
            if (IMAGES_PATH.StartsWith(@"\") == true)
            {
                IMAGES_PATH = IMAGES_PATH.Remove(0, 1);
            }
            // Same normalization as for the images path.
            SCREENSAVERS_PATH = this.sPhonePathScreensavers;
            SCREENSAVERS_PATH = SCREENSAVERS_PATH.Replace("/", @"\");
            SCREENSAVERS_PATH = SCREENSAVERS_PATH.Replace(@"\\", @"\");
            if (SCREENSAVERS_PATH.EndsWith(@"\") == true)
            {
                SCREENSAVERS_PATH = SCREENSAVERS_PATH.Remove(SCREENSAVERS_PATH.Length - 1);
            }
            if (SCREENSAVERS_PATH.StartsWith(@"\") == true)
            {
                SCREENSAVERS_PATH = SCREENSAVERS_PATH.Remove(0, 1);
            }
            // Same normalization as for the images path.
            RINGTONES_PATH = this.sPhonePathRingtones;
            RINGTONES_PATH = RINGTONES_PATH.Replace("/", @"\");
            RINGTONES_PATH = RINGTONES_PATH.Replace(@"\\", @"\");
            if (RINGTONES_PATH.EndsWith(@"\") == true)
            {
                RINGTONES_PATH = RINGTONES_PATH.Remove(RINGTONES_PATH.Length - 1);
            }
            if (RINGTONES_PATH.StartsWith(@"\") == true)
            {
                RINGTONES_PATH = RINGTONES_PATH.Remove(0, 1);
            }
        }

        /// <summary>
        /// Reads the culture before applying it; SetCulture relies on sDialogCulture having been
        /// filled by ReadCulture.
        /// </summary>
        private void InitializeCulture()
        {
            ReadCulture();
            SetCulture();
        }

        /// <summary>
        /// Picks the dialog culture: a stored value is kept only if it has at least five characters
        /// and one of twelve listed language prefixes; in every other case the thread's current UI
        /// culture name is used.
        /// </summary>
        private void ReadCulture()
        {
            string culture = null;

            try
            {
                // A null value from the registry helper is turned into an empty string so the
                // length test below never sees null.
                culture = (string)Registry.getValue("Culture", RegistrySection.PHONE_LINK) ?? "";
            }
            catch (Exception)
            {
                // if culture is empty in registry, generate the exception: Cannot read empty string
                Registry.setValue("Culture", "", RegistrySection.PHONE_LINK); //set culture to ""
                // After the failing read, the stored value is reset and the empty culture leads to
                // the UI-culture branch below.
                culture = "";
            }

            // Example: "fr-FR" has five characters and the prefix "fr-", so it is kept; "sv-SE"
            // fails the prefix list and "fr" is too short, and both fall back to the UI culture.
            if (culture.Length >= 5)
            {
                this.sDialogCulture = culture;
                // The local now holds only the first three characters, such as "de-", for the
                // prefix comparison; the full name was already stored above.
                culture = culture.Substring(0, 3);
                if (!culture.Equals("zh-") &&
                    !culture.Equals("cs-") &&
                    !culture.Equals("nl-") &&
                    !culture.Equals("en-") &&
                    !culture.Equals("fi-") &&
                    !culture.Equals("fr-") &&
                    !culture.Equals("de-") &&
                    !culture.Equals("it-") &&
                    !culture.Equals("pl-") &&
                    !culture.Equals("pt-") &&
                    !culture.Equals("ru-") &&
                    !culture.Equals("es-"))
                {
                    // A stored culture whose language prefix is not listed is discarded in favour
                    // of the UI culture.
                    this.sDialogCulture = Thread.CurrentThread.CurrentUICulture.Name;
                }
            }
            else
            {
                this.sDialogCulture = Thread.CurrentThread.CurrentUICulture.Name;
            }
        }

        /// <summary>
        /// Applies the chosen culture to both formatting and resource lookup on the current thread,
        /// so later localized texts and date strings follow it.
        /// </summary>
        private void SetCulture()
        {
            // Passing false means the user's overrides in the system settings are not used for
            // this culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(this.sDialogCulture, false);
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BackupRestoreUserControl));
            this.label1 = new System.Windows.Forms.Label();
            this.backupDirection_RadioButton = new System.Windows.Forms.RadioButton();
            this.restoreDirection_RadioButton = new System.Windows.Forms.RadioButton();
            this.totalBackup_RadioButton = new System.Windows.Forms.RadioButton();
            this.exportPhonebook_RadioButton = new System.Windows.Forms.RadioButton();
            this.restorePhonebook_RadioButton = new System.Windows.Forms.RadioButton();
            this.restoreImages_RadioButton = new System.Windows.Forms.RadioButton();
            this.backupFileName_ComboBox = new System.Windows.Forms.ComboBox();
            this.choose_GroupBox = new System.Windows.Forms.GroupBox();
            this.restoreFPKs_RadioButton = new System.Windows.Forms.RadioButton();
            this.restoreScreenSavers_RadioButton = new System.Windows.Forms.RadioButton();
            this.importPhonebook_RadioButton = new System.Windows.Forms.RadioButton();
            this.backup_GroupBox = new System.Windows.Forms.GroupBox();
            this.backupFileSelection_GroupBox = new System.Windows.Forms.GroupBox();
            this.backupFileBrowse_Button = new System.Windows.Forms.Button();
            this.restore_GroupBox = new System.Windows.Forms.GroupBox();
            this.restoreGroups_RadioButton = new System.Windows.Forms.RadioButton();
            this.restoreFileSelection_GroupBox = new System.Windows.Forms.GroupBox();
            this.restoreFileBrowse_Button = new System.Windows.Forms.Button();
            this.restoreFileName_ComboBox = new System.Windows.Forms.ComboBox();
            this.button3 = new System.Windows.Forms.Button();
            this.backgroundWorkerRestore = new System.ComponentModel.BackgroundWorker();
            this.backgroundWorkerBackup = new System.ComponentModel.BackgroundWorker();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panelBackup = new System.Windows.Forms.Panel();
            this.toolStripBackup = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonBackup = new System.Windows.Forms.ToolStripButton();
            this.panelBrowseBackup = new System.Windows.Forms.Panel();
            this.toolStripBrowseBackup = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonBrowseBackup = new System.Windows.Forms.ToolStripButton();
            this.backupFileNameComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.panelRestore = new System.Windows.Forms.Panel();
            this.toolStripRestore = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonRestore = new System.Windows.Forms.ToolStripButton();
            this.panelBrowseRestore = new System.Windows.Forms.Panel();
            this.toolStripBrowseRestore = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonBrowseRestore = new System.Windows.Forms.ToolStripButton();
            this.restoreFileNameComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBoxRestoreInfo = new System.Windows.Forms.GroupBox();
            this.panelInfoRestore = new System.Windows.Forms.Panel();
            this.toolStripInfoRestore = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonEscapeInfoRestore = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonOkInfoRestore = new System.Windows.Forms.ToolStripButton();
            this.labelDateTime = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.labelRestoreFile = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button6 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.choose_GroupBox.SuspendLayout();
            this.backup_GroupBox.SuspendLayout();
            this.backupFileSelection_GroupBox.SuspendLayout();
            this.restore_GroupBox.SuspendLayout();
            this.restoreFileSelection_GroupBox.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panelBackup.SuspendLayout();
            this.toolStripBackup.SuspendLayout();
            this.panelBrowseBackup.SuspendLayout();
            this.toolStripBrowseBackup.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panelRestore.SuspendLayout();
            this.toolStripRestore.SuspendLayout();
            this.panelBrowseRestore.SuspendLayout();
            this.toolStripBrowseRestore.SuspendLayout();
            this.groupBoxRestoreInfo.SuspendLayout();
            this.panelInfoRestore.SuspendLayout();
            this.toolStripInfoRestore.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // backupDirection_RadioButton
            // 
            resources.ApplyResources(this.backupDirection_RadioButton, "backupDirection_RadioButton");
            this.backupDirection_RadioButton.Checked = true;
            this.backupDirection_RadioButton.Name = "backupDirection_RadioButton";
            this.backupDirection_RadioButton.TabStop = true;
            this.backupDirection_RadioButton.UseVisualStyleBackColor = true;
            this.backupDirection_RadioButton.CheckedChanged += new System.EventHandler(this.backupDirection_RadioButton_CheckedChanged);
            // 
            // restoreDirection_RadioButton
            // 
            resources.ApplyResources(this.restoreDirection_RadioButton, "restoreDirection_RadioButton");
            this.restoreDirection_RadioButton.Name = "restoreDirection_RadioButton";
            this.restoreDirection_RadioButton.UseVisualStyleBackColor = true;
            this.restoreDirection_RadioButton.CheckedChanged += new System.EventHandler(this.restoreDirection_RadioButton_CheckedChanged);
            // 
            // totalBackup_RadioButton
            // 
            resources.ApplyResources(this.totalBackup_RadioButton, "totalBackup_RadioButton");
            this.totalBackup_RadioButton.Checked = true;
            this.totalBackup_RadioButton.Name = "totalBackup_RadioButton";
            this.totalBackup_RadioButton.TabStop = true;
            this.totalBackup_RadioButton.UseVisualStyleBackColor = true;
            // 
            // exportPhonebook_RadioButton
            // 
            resources.ApplyResources(this.exportPhonebook_RadioButton, "exportPhonebook_RadioButton");
            this.exportPhonebook_RadioButton.Name = "exportPhonebook_RadioButton";
            this.exportPhonebook_RadioButton.TabStop = true;
            this.exportPhonebook_RadioButton.UseVisualStyleBackColor = true;
            // 
            // restorePhonebook_RadioButton
            // 
            resources.ApplyResources(this.restorePhonebook_RadioButton, "restorePhonebook_RadioButton");
            this.restorePhonebook_RadioButton.Checked = true;
            this.restorePhonebook_RadioButton.Name = "restorePhonebook_RadioButton";
            this.restorePhonebook_RadioButton.TabStop = true;
            this.restorePhonebook_RadioButton.UseVisualStyleBackColor = true;
            // 
            // restoreImages_RadioButton
            // 
            resources.ApplyResources(this.restoreImages_RadioButton, "restoreImages_RadioButton");
            this.restoreImages_RadioButton.Name = "restoreImages_RadioButton";
            this.restoreImages_RadioButton.TabStop = true;
            this.restoreImages_RadioButton.UseVisualStyleBackColor = true;
            // 
            // backupFileName_ComboBox
            // 
            this.backupFileName_ComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.backupFileName_ComboBox, "backupFileName_ComboBox");
            this.backupFileName_ComboBox.Name = "backupFileName_ComboBox";
            // 
            // choose_GroupBox
            // 
            this.choose_GroupBox.Controls.Add(this.backupDirection_RadioButton);
            this.choose_GroupBox.Controls.Add(this.restoreDirection_RadioButton);
            resources.ApplyResources(this.choose_GroupBox, "choose_GroupBox");
            this.choose_GroupBox.Name = "choose_GroupBox";
            this.choose_GroupBox.TabStop = false;
            // 
            // restoreFPKs_RadioButton
            // 
            resources.ApplyResources(this.restoreFPKs_RadioButton, "restoreFPKs_RadioButton");
            this.restoreFPKs_RadioButton.Name = "restoreFPKs_RadioButton";
            this.restoreFPKs_RadioButton.TabStop = true;
            this.restoreFPKs_RadioButton.UseVisualStyleBackColor = true;
            // 
            // restoreScreenSavers_RadioButton
            // 
            resources.ApplyResources(this.restoreScreenSavers_RadioButton, "restoreScreenSavers_RadioButton");
            this.restoreScreenSavers_RadioButton.Name = "restoreScreenSavers_RadioButton";
            this.restoreScreenSavers_RadioButton.TabStop = true;
            this.restoreScreenSavers_RadioButton.UseVisualStyleBackColor = true;
            // 
            // importPhonebook_RadioButton
            // 
            resources.ApplyResources(this.importPhonebook_RadioButton, "importPhonebook_RadioButton");
            this.importPhonebook_RadioButton.Name = "importPhonebook_RadioButton";
            this.importPhonebook_RadioButton.TabStop = true;
            this.importPhonebook_RadioButton.UseVisualStyleBackColor = true;
            // 
            // backup_GroupBox
            // 
            this.backup_GroupBox.Controls.Add(this.backupFileSelection_GroupBox);
            this.backup_GroupBox.Controls.Add(this.totalBackup_RadioButton);
            this.backup_GroupBox.Controls.Add(this.exportPhonebook_RadioButton);
            resources.ApplyResources(this.backup_GroupBox, "backup_GroupBox");
            this.backup_GroupBox.Name = "backup_GroupBox";
            this.backup_GroupBox.TabStop = false;
            // 
            // backupFileSelection_GroupBox
            // 
            this.backupFileSelection_GroupBox.Controls.Add(this.backupFileBrowse_Button);
            this.backupFileSelection_GroupBox.Controls.Add(this.backupFileName_ComboBox);
            resources.ApplyResources(this.backupFileSelection_GroupBox, "backupFileSelection_GroupBox");
            this.backupFileSelection_GroupBox.Name = "backupFileSelection_GroupBox";
            this.backupFileSelection_GroupBox.TabStop = false;
            // 
            // backupFileBrowse_Button
            // 
            resources.ApplyResources(this.backupFileBrowse_Button, "backupFileBrowse_Button");
            this.backupFileBrowse_Button.Name = "backupFileBrowse_Button";
            this.backupFileBrowse_Button.UseVisualStyleBackColor = true;
            this.backupFileBrowse_Button.Click += new System.EventHandler(this.backupFileBrowse_Button_Click);
            // 
            // restore_GroupBox
            // 
            this.restore_GroupBox.Controls.Add(this.restoreGroups_RadioButton);
            this.restore_GroupBox.Controls.Add(this.restoreFileSelection_GroupBox);
            this.restore_GroupBox.Controls.Add(this.importPhonebook_RadioButton);
            this.restore_GroupBox.Controls.Add(this.restorePhonebook_RadioButton);
            this.restore_GroupBox.Controls.Add(this.restoreImages_RadioButton);
            this.restore_GroupBox.Controls.Add(this.restoreScreenSavers_RadioButton);
            this.restore_GroupBox.Controls.Add(this.restoreFPKs_RadioButton);
            resources.ApplyResources(this.restore_GroupBox, "restore_GroupBox");
            this.restore_GroupBox.Name = "restore_GroupBox";
            this.restore_GroupBox.TabStop = false;
            // 
            // restoreGroups_RadioButton
            // 
            resources.ApplyResources(this.restoreGroups_RadioButton, "restoreGroups_RadioButton");
            this.restoreGroups_RadioButton.Name = "restoreGroups_RadioButton";
            this.restoreGroups_RadioButton.TabStop = true;
            this.restoreGroups_RadioButton.UseVisualStyleBackColor = true;
            // 
            // restoreFileSelection_GroupBox
            // 
            this.restoreFileSelection_GroupBox.Controls.Add(this.restoreFileBrowse_Button);
            this.restoreFileSelection_GroupBox.Controls.Add(this.restoreFileName_ComboBox);
            resources.ApplyResources(this.restoreFileSelection_GroupBox, "restoreFileSelection_GroupBox");
            this.restoreFileSelection_GroupBox.Name = "restoreFileSelection_GroupBox";
            this.restoreFileSelection_GroupBox.TabStop = false;
            // 
            // restoreFileBrowse_Button
            // 
            resources.ApplyResources(this.restoreFileBrowse_Button, "restoreFileBrowse_Button");
            this.restoreFileBrowse_Button.Name = "restoreFileBrowse_Button";
            this.restoreFileBrowse_Button.UseVisualStyleBackColor = true;
            this.restoreFileBrowse_Button.Click += new System.EventHandler(this.restoreFileBrowse_Button_Click);
            // 
            // restoreFileName_ComboBox
            // 
            this.restoreFileName_ComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.restoreFileName_ComboBox, "restoreFileName_ComboBox");
            this.restoreFileName_ComboBox.Name = "restoreFileName_ComboBox";
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // backgroundWorkerRestore
            // 
            this.backgroundWorkerRestore.WorkerReportsProgress = true;
            this.backgroundWorkerRestore.WorkerSupportsCancellation = true;
            this.backgroundWorkerRestore.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerRestore_DoWork);
            this.backgroundWorkerRestore.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerRestore_RunWorkerCompleted);
            this.backgroundWorkerRestore.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerRestore_ProgressChanged);
            // 
            // backgroundWorkerBackup
            // 
            this.backgroundWorkerBackup.WorkerReportsProgress = true;
            this.backgroundWorkerBackup.WorkerSupportsCancellation = true;
            this.backgroundWorkerBackup.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerBackup_DoWork);
            this.backgroundWorkerBackup.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerBackup_RunWorkerCompleted);
            this.backgroundWorkerBackup.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorkerBackup_ProgressChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabControl1_DrawItem);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.panelBackup);
            this.tabPage1.Controls.Add(this.panelBrowseBackup);
            this.tabPage1.Controls.Add(this.backupFileNameComboBox);
            this.tabPage1.Controls.Add(this.label2);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // panelBackup
            // 
            this.panelBackup.Controls.Add(this.toolStripBackup);
            resources.ApplyResources(this.panelBackup, "panelBackup");
            this.panelBackup.Name = "panelBackup";
            // 
            // toolStripBackup
            // 
            resources.ApplyResources(this.toolStripBackup, "toolStripBackup");
            this.toolStripBackup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripBackup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonBackup});
            this.toolStripBackup.Name = "toolStripBackup";
            // 
            // toolStripButtonBackup
            // 
            this.toolStripButtonBackup.AutoToolTip = false;
            resources.ApplyResources(this.toolStripButtonBackup, "toolStripButtonBackup");
            this.toolStripButtonBackup.Name = "toolStripButtonBackup";
            this.toolStripButtonBackup.Click += new System.EventHandler(this.toolStripButtonBackup_Click);
            // 
            // panelBrowseBackup
            // 
            this.panelBrowseBackup.Controls.Add(this.toolStripBrowseBackup);
            resources.ApplyResources(this.panelBrowseBackup, "panelBrowseBackup");
            this.panelBrowseBackup.Name = "panelBrowseBackup";
            // 
            // toolStripBrowseBackup
            // 
            resources.ApplyResources(this.toolStripBrowseBackup, "toolStripBrowseBackup");
            this.toolStripBrowseBackup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripBrowseBackup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonBrowseBackup});
            this.toolStripBrowseBackup.Name = "toolStripBrowseBackup";
            // 
            // toolStripButtonBrowseBackup
            // 
            this.toolStripButtonBrowseBackup.AutoToolTip = false;
            resources.ApplyResources(this.toolStripButtonBrowseBackup, "toolStripButtonBrowseBackup");
            this.toolStripButtonBrowseBackup.Name = "toolStripButtonBrowseBackup";
            this.toolStripButtonBrowseBackup.Click += new System.EventHandler(this.toolStripButtonBrowseBackup_Click);
            // 
            // backupFileNameComboBox
            // 
            this.backupFileNameComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.backupFileNameComboBox, "backupFileNameComboBox");
            this.backupFileNameComboBox.Name = "backupFileNameComboBox";
            this.backupFileNameComboBox.TextChanged += new System.EventHandler(this.backupFileNameComboBox_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.panelRestore);
            this.tabPage2.Controls.Add(this.panelBrowseRestore);
            this.tabPage2.Controls.Add(this.restoreFileNameComboBox);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.groupBoxRestoreInfo);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // panelRestore
            // 
            this.panelRestore.Controls.Add(this.toolStripRestore);
            resources.ApplyResources(this.panelRestore, "panelRestore");
            this.panelRestore.Name = "panelRestore";
            // 
            // toolStripRestore
            // 
            resources.ApplyResources(this.toolStripRestore, "toolStripRestore");
            this.toolStripRestore.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripRestore.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonRestore});
            this.toolStripRestore.Name = "toolStripRestore";
            // 
            // toolStripButtonRestore
            // 
            this.toolStripButtonRestore.AutoToolTip = false;
            resources.ApplyResources(this.toolStripButtonRestore, "toolStripButtonRestore");
            this.toolStripButtonRestore.Name = "toolStripButtonRestore";
            this.toolStripButtonRestore.Click += new System.EventHandler(this.toolStripButtonRestore_Click);
            // 
            // panelBrowseRestore
            // 
            this.panelBrowseRestore.Controls.Add(this.toolStripBrowseRestore);
            resources.ApplyResources(this.panelBrowseRestore, "panelBrowseRestore");
            this.panelBrowseRestore.Name = "panelBrowseRestore";
            // 
            // toolStripBrowseRestore
            // 
            resources.ApplyResources(this.toolStripBrowseRestore, "toolStripBrowseRestore");
            this.toolStripBrowseRestore.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripBrowseRestore.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonBrowseRestore});
            this.toolStripBrowseRestore.Name = "toolStripBrowseRestore";
            // 
            // toolStripButtonBrowseRestore
            // 
            this.toolStripButtonBrowseRestore.AutoToolTip = false;
            resources.ApplyResources(this.toolStripButtonBrowseRestore, "toolStripButtonBrowseRestore");
            this.toolStripButtonBrowseRestore.Name = "toolStripButtonBrowseRestore";
            this.toolStripButtonBrowseRestore.Click += new System.EventHandler(this.toolStripButtonBrowseRestore_Click);
            // 
            // restoreFileNameComboBox
            // 
            this.restoreFileNameComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.restoreFileNameComboBox, "restoreFileNameComboBox");
            this.restoreFileNameComboBox.Name = "restoreFileNameComboBox";
            this.restoreFileNameComboBox.TextChanged += new System.EventHandler(this.restoreFileNameComboBox_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBoxRestoreInfo
            // 
            this.groupBoxRestoreInfo.Controls.Add(this.panelInfoRestore);
            this.groupBoxRestoreInfo.Controls.Add(this.labelDateTime);
            this.groupBoxRestoreInfo.Controls.Add(this.label7);
            this.groupBoxRestoreInfo.Controls.Add(this.label5);
            this.groupBoxRestoreInfo.Controls.Add(this.label8);
            this.groupBoxRestoreInfo.Controls.Add(this.labelRestoreFile);
            resources.ApplyResources(this.groupBoxRestoreInfo, "groupBoxRestoreInfo");
            this.groupBoxRestoreInfo.Name = "groupBoxRestoreInfo";
            this.groupBoxRestoreInfo.TabStop = false;
            // 
            // panelInfoRestore
            // 
            this.panelInfoRestore.Controls.Add(this.toolStripInfoRestore);
            resources.ApplyResources(this.panelInfoRestore, "panelInfoRestore");
            this.panelInfoRestore.Name = "panelInfoRestore";
            // 
            // toolStripInfoRestore
            // 
            resources.ApplyResources(this.toolStripInfoRestore, "toolStripInfoRestore");
            this.toolStripInfoRestore.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripInfoRestore.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonEscapeInfoRestore,
            this.toolStripButtonOkInfoRestore});
            this.toolStripInfoRestore.Name = "toolStripInfoRestore";
            // 
            // toolStripButtonEscapeInfoRestore
            // 
            this.toolStripButtonEscapeInfoRestore.AutoToolTip = false;
            resources.ApplyResources(this.toolStripButtonEscapeInfoRestore, "toolStripButtonEscapeInfoRestore");
            this.toolStripButtonEscapeInfoRestore.Name = "toolStripButtonEscapeInfoRestore";
            this.toolStripButtonEscapeInfoRestore.Click += new System.EventHandler(this.toolStripButtonEscapeInfoRestore_Click);
            // 
            // toolStripButtonOkInfoRestore
            // 
            this.toolStripButtonOkInfoRestore.AutoToolTip = false;
            resources.ApplyResources(this.toolStripButtonOkInfoRestore, "toolStripButtonOkInfoRestore");
            this.toolStripButtonOkInfoRestore.Margin = new System.Windows.Forms.Padding(70, 1, 0, 2);
            this.toolStripButtonOkInfoRestore.Name = "toolStripButtonOkInfoRestore";
            this.toolStripButtonOkInfoRestore.Click += new System.EventHandler(this.toolStripButtonOkInfoRestore_Click);
            // 
            // labelDateTime
            // 
            resources.ApplyResources(this.labelDateTime, "labelDateTime");
            this.labelDateTime.Name = "labelDateTime";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // labelRestoreFile
            // 
            resources.ApplyResources(this.labelRestoreFile, "labelRestoreFile");
            this.labelRestoreFile.Name = "labelRestoreFile";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // button6
            // 
            resources.ApplyResources(this.button6, "button6");
            this.button6.Name = "button6";
            this.button6.UseVisualStyleBackColor = true;
            // 
            // button7
            // 
            resources.ApplyResources(this.button7, "button7");
            this.button7.Name = "button7";
            this.button7.UseVisualStyleBackColor = true;
            // 
            // textBox3
            // 
            resources.ApplyResources(this.textBox3, "textBox3");
            this.textBox3.Name = "textBox3";
            // 
            // BackupRestoreUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.restore_GroupBox);
            this.Controls.Add(this.backup_GroupBox);
            this.Controls.Add(this.choose_GroupBox);
            this.Name = "BackupRestoreUserControl";
            this.Load += new System.EventHandler(this.BackupRestoreUserControl_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BackupRestoreUserControl_KeyDown);
            this.choose_GroupBox.ResumeLayout(false);
            this.choose_GroupBox.PerformLayout();
            this.backup_GroupBox.ResumeLayout(false);
            this.backup_GroupBox.PerformLayout();
            this.backupFileSelection_GroupBox.ResumeLayout(false);
            this.restore_GroupBox.ResumeLayout(false);
            this.restore_GroupBox.PerformLayout();
            this.restoreFileSelection_GroupBox.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.panelBackup.ResumeLayout(false);
            this.panelBackup.PerformLayout();
            this.toolStripBackup.ResumeLayout(false);
            this.toolStripBackup.PerformLayout();
            this.panelBrowseBackup.ResumeLayout(false);
            this.panelBrowseBackup.PerformLayout();
            this.toolStripBrowseBackup.ResumeLayout(false);
            this.toolStripBrowseBackup.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.panelRestore.ResumeLayout(false);
            this.panelRestore.PerformLayout();
            this.toolStripRestore.ResumeLayout(false);
            this.toolStripRestore.PerformLayout();
            this.panelBrowseRestore.ResumeLayout(false);
            this.panelBrowseRestore.PerformLayout();
            this.toolStripBrowseRestore.ResumeLayout(false);
            this.toolStripBrowseRestore.PerformLayout();
            this.groupBoxRestoreInfo.ResumeLayout(false);
            this.groupBoxRestoreInfo.PerformLayout();
            this.panelInfoRestore.ResumeLayout(false);
            this.panelInfoRestore.PerformLayout();
            this.toolStripInfoRestore.ResumeLayout(false);
            this.toolStripInfoRestore.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Runs right after InitializeComponent: sets the mobility flag, creates the file dialogs,
        /// puts a default backup path in the panel combo boxes, applies the fixed colors, and loads
        /// the tab-page combo boxes from the stored path histories.
        /// </summary>
        private void InitializeExtraComponent()
        {
            // Only the feature flag decides the first lookup mode used later in InitData.
            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isMobilityNewFileHandlingEnsabled == true)
            {
                bUseMobilityCmdIfc = true;
            }
            else
            {
                bUseMobilityCmdIfc = false;
            }

            // The dialogs are created here, not in the designer code, and reused by every browse
            // click.
            this.saveFileDialog = new SaveFileDialog();
            this.openFileDialog = new OpenFileDialog();

            // Default entry is backup.OSM in a subfolder of the user's Personal folder; the same
            // path goes into the restore combo box below.
            backupFileName_ComboBox.Items.Add(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DordeRixManager\\backup.OSM");
            // Drop-down width is estimated as six pixels per character; a path of 50 characters
            // gives 300 pixels.
            backupFileName_ComboBox.DropDownWidth = (Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DordeRixManager\\backup.OSM").Length * 6;
            // The item was just added, so the count is at least one and the first entry gets
            // selected.
            if (backupFileName_ComboBox.Items.Count != 0)
            {
                backupFileName_ComboBox.SelectedIndex = 0;
            }

            restoreFileName_ComboBox.Items.Add(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DordeRixManager\\backup.OSM");
            restoreFileName_ComboBox.DropDownWidth = (Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\DordeRixManager\\backup.OSM").Length * 6;
            if (restoreFileName_ComboBox.Items.Count != 0)
            {
                restoreFileName_ComboBox.SelectedIndex = 0;
            }

            // The control, pages and tool strips share one light background, while the tab strip
            // uses the darker color that tabControl1_DrawItem also paints next to the last tab.
            this.BackColor = Color.FromArgb(229, 235, 235);
            this.tabControl1.BackColor = Color.FromArgb(200, 208, 208);
            this.tabPage1.BackColor = Color.FromArgb(229, 235, 235);
            this.tabPage2.BackColor = Color.FromArgb(229, 235, 235);
            this.toolStripBackup.BackColor = Color.FromArgb(229, 235, 235);
            this.toolStripBrowseBackup.BackColor = Color.FromArgb(229, 235, 235);
            this.toolStripRestore.BackColor = Color.FromArgb(229, 235, 235);
            this.toolStripBrowseRestore.BackColor = Color.FromArgb(229, 235, 235);
            this.toolStripInfoRestore.BackColor = Color.FromArgb(229, 235, 235);
            // Stored histories are appended after the designer items; a missing or empty history
            // gives null and nothing is added.
            object[] restoreComboPaths = LoadDropdownFromRegistry("RestoreComboBoxHistory", restoreFileNameComboBox);
            if (restoreComboPaths != null) 
            {
                this.restoreFileNameComboBox.Items.AddRange(restoreComboPaths);
            }
            object[] backupComboPaths = LoadDropdownFromRegistry("BackupComboBoxHistory", backupFileNameComboBox);
            if (backupComboPaths != null)
            {
              this.backupFileNameComboBox.Items.AddRange(backupComboPaths);
            }

            // Selecting the first entry fills the combo text, which fires the TextChanged handlers
            // that enable or disable the backup and restore buttons.
            if (backupFileNameComboBox.Items.Count > 0)
            {
  		        this.backupFileNameComboBox.SelectedIndex = 0;
            }

		    if(restoreFileNameComboBox.Items.Count > 0)
            {
                this.restoreFileNameComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Folder paths are computed on Load, so they are not ready until the control is first
        /// shown.
        /// </summary>
        private void BackupRestoreUserControl_Load(object sender, EventArgs e)
        {
            InitData();
        }

        /// <summary>
        /// Owner-draws each tab header: the selected tab gets the light background and dark text,
        /// others a near-white background and grey text, and the strip to the right of the last tab
        /// is filled with the tab-strip color.
        /// </summary>
        private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
        {
            TabControl tabControl = (TabControl)sender;
            Graphics grfx = e.Graphics;

            // Same color as the tab control background set in InitializeExtraComponent, so the
            // filled strip blends with it.
            Brush brTabBack = new SolidBrush(Color.FromArgb(200, 208, 208));

            TabPage page = tabControl.TabPages[e.Index];
            Rectangle rect = tabControl.GetTabRect(e.Index);

            // The last tab's rectangle locates the free area of the header row, whatever tab is
            // being drawn.
            Rectangle rLastTab = tabControl.GetTabRect(tabControl.TabPages.Count - 1);

            // Fill the area to the right of the last tab.
            Rectangle rc = tabControl.ClientRectangle; 
            // Example: client width 400 and last tab at X 100 with width 80 give myWidthRest 300,
            // and the rectangle below starts at X 180 with width 220.
            int myWidthRest = rc.Width - rLastTab.X; 
            // The rectangle starts 5 pixels above the tab row and is 5 pixels taller, so it also
            // covers the gap above the tabs.
            Rectangle remainingRect = new Rectangle(rLastTab.Left + rLastTab.Width, rLastTab.Y - 5, myWidthRest - rLastTab.Width, rLastTab.Height + 5); 

            Rectangle rtab = remainingRect;

            Font normal = page.Font;
            StringFormat format = new StringFormat();

            Brush foreBrush;

            Brush brTabSelected = new SolidBrush(Color.FromArgb(229, 235, 235));

            // Only the exact Selected state counts; any other combination of state flags is drawn
            // as not selected.
            if (e.State == DrawItemState.Selected)
            {
                Rectangle r = e.Bounds;

                // For the first tab the fill is moved 3 pixels right and 1 up and shrunk to match,
                // so it does not paint over the control's left border.
                if (e.Index == 0) //the first tab will cover the left border
                {                               
                    Rectangle newBounds = new Rectangle(e.Bounds.X + 3, e.Bounds.Y - 1, e.Bounds.Width - 3, e.Bounds.Height - 1);
                    r = newBounds;
                }
                
                // Make it look selected.
                foreBrush = new SolidBrush(SystemColors.ControlText);
                grfx.FillRectangle(brTabSelected, r); 
            }
            else
            {                   
                Brush brTabNotSelected = new SolidBrush(Color.FromArgb(250, 250, 250));

                // Unselected tabs are filled 3 pixels lower than their bounds so no gap shows
                // under them.
                Rectangle r = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height + 3);   
                foreBrush = new SolidBrush(SystemColors.ControlDark);
                grfx.FillRectangle(brTabNotSelected, r);
            }
 
            // Text is centred both ways inside the tab rectangle from GetTabRect, not inside the
            // adjusted fill rectangle.
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            RectangleF rect2 = (RectangleF)rect;
            grfx.DrawString(page.Text, normal, foreBrush, rect2, format);                     

            // The free strip is painted on every tab draw, after the tab itself.
            grfx.FillRectangle(brTabBack, rtab);

            // Update makes the control process pending paint requests now.
            this.Update();

            // The brushes are disposed here because each DrawItem call creates new ones.
            if (brTabBack != null) brTabBack.Dispose();

            if (brTabSelected != null) brTabSelected.Dispose();

            if (foreBrush != null) foreBrush.Dispose(); 

        }

        /// <summary>
        /// Enables the backup group only while the backup direction is chosen; the two direction
        /// buttons share a group box, so checking one unchecks the other and both handlers run.
        /// </summary>
        private void backupDirection_RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (backupDirection_RadioButton.Checked)
            {
                backup_GroupBox.Enabled = true;
            }
            else
            {
                backup_GroupBox.Enabled = false;
            }    
        }

        /// <summary>
        /// Mirror of the backup-direction handler for the restore group.
        /// </summary>
        private void restoreDirection_RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (restoreDirection_RadioButton.Checked)
            {
                restore_GroupBox.Enabled = true;
            }
            else
            {
                restore_GroupBox.Enabled = false;
            }
        }
                        
        /// <summary>
        /// Runs a backup or restore from the radio-button panel: asks for the password, builds the
        /// four-entry argument list and starts the matching worker. Importing a phonebook in either
        /// direction only shows a not-implemented message.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)//Start button
        {
            try
            {
                // The import option is checked first so it never reaches the password dialog.
                if (importPhonebook_RadioButton.Checked && this.backupDirection_RadioButton.Checked)
                {
                    localizer.ShowMsgBoxNotOnActiveDeskTop("BRUnotImplemented");
                }
                else if (importPhonebook_RadioButton.Checked && this.restoreDirection_RadioButton.Checked)
                {
                    localizer.ShowMsgBoxNotOnActiveDeskTop("BRUnotImplemented");
                }
                else
                {
                    // The dialog is set to encrypt for a backup and decrypt for a restore; its Key
                    // and IV become the first two arguments.
                    EncryptDecryptForm pwddialog = new EncryptDecryptForm();

                    if (backupDirection_RadioButton.Checked)
                    {
                        pwddialog.EncryptionActive = true;
                    }
                    else if(restoreDirection_RadioButton.Checked)
                    {
                        pwddialog.EncryptionActive = false;
                    }

                    // Modal; nothing below runs until the dialog closes.
                    pwddialog.ShowDialog();


                    if (pwddialog.PasswordAccepted)//OK button pressed
                    {
                        // Disabled before the worker starts so a second click cannot start another
                        // run; every failing path below turns it back on, and the completion
                        // handlers do so after a run.
                        this.button3.Enabled = false;

                        ArrayList argList = new ArrayList();
                        string bkPath = string.Empty;
                        string rtPath = string.Empty;
                        
                        DataCacheFactory myDataCacheFactory = DataCacheFactory.GetDataCacheFactory();
                        
                        DataCacheFactoryFPKS myDataCacheFactoryFPKS = DataCacheFactoryFPKS.GetDataCacheFactory();
                        
                        // The argument order key, IV, root directory, file path is fixed: Restore
                        // and TotalBackup read the entries by index 0 to 3.
                        argList.Add(pwddialog.Key);
                        argList.Add(pwddialog.IV);
                        
                        // Trailing separators are trimmed and exactly one is added, so "X\data\"
                        // and "X\data" both become "X\data\"; the relative folder paths are
                        // appended to this without a separator.
                        string rootDirectory = FileLinkManager.getRootDirectory().TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                        argList.Add(rootDirectory);

                        if (backupDirection_RadioButton.Checked)
                        {
                            // Takes the selected item, not the typed text, so only entries that
                            // were added to the list are used.
                            String backupFilePath = this.backupFileName_ComboBox.SelectedItem.ToString();
                            argList.Add(backupFilePath);
                            
                            // The folder of the backup file is created if missing; if that fails
                            // the user is told and the run is abandoned.
                            if ((Directory.Exists(Path.GetDirectoryName(backupFilePath)) == false))
                            {
                                try
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(backupFilePath));
                                }
                                catch (Exception exc)
                                {
                                    LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                                    this.localizer.ShowMsgBoxNotOnActiveDeskTop("BRUcrBkpDir");
                                    this.button3.Enabled = true;
                                    return;
                                }
                            }

                            // TotalBackup runs on the worker thread and reports through the backup
                            // worker events.
                            backgroundWorkerBackup.RunWorkerAsync(argList);
                        }
                        else
                            if (restoreDirection_RadioButton.Checked)
                            {
                                // The restore path is taken the same way, and the file must exist
                                // before the worker starts.
                                String restoreFilePath = this.restoreFileName_ComboBox.SelectedItem.ToString();
                                argList.Add(restoreFilePath);

                                if (File.Exists(restoreFilePath))
                                {
                                    backgroundWorkerRestore.RunWorkerAsync(argList);
                                }
                                else
                                {
                                    localizer.ShowMsgBoxNotOnActiveDeskTop("BRUfileAbsent");
                                    this.button3.Enabled = true;
                                }					
                            }
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception in the set-up is logged and the start button is re-enabled.
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                this.button3.Enabled = true;
            }    
        }

        /// <summary>
        /// Tells the caller whether either worker is still running, through the fields of the ref
        /// argument; the return value is false in every case.
        /// </summary>
        public bool CheckChangesBeforeExit(ref OSM_BACKGROUNDWORKER_ISBUSY backgroundWorkers)
        {
            DataCacheFactory myDataCacheFactory = DataCacheFactory.GetDataCacheFactory();       

            backgroundWorkers.BACKUP = backgroundWorkerBackup.IsBusy;
            backgroundWorkers.RESTORE = backgroundWorkerRestore.IsBusy;
            return false;
        }

        /// <summary>
        /// Index 0 is the backup page and 1 the restore page, as used by the keyboard shortcuts.
        /// </summary>
        public int GetSelectedTabIndex()
        {
            return tabControl1.SelectedIndex;
        }
        /// <summary>
        /// Converts an image for the backup: copies the source to a temporary "tmp_" file, converts
        /// it, saves the result in tempDirectory under the name from changedImageName, and returns
        /// that name and full path through the ref arguments. Returns false after logging on any
        /// exception.
        /// </summary>
        private bool FileConverter(String tempDirectory, String changedImageName, String insertedImagesLocation, ref String fileName, ref String filePath)
        {
            try
            {
                // Convert a temporary copy of the inserted image
               String tempOriginalFileName = "tmp_" + Path.GetFileName(changedImageName);
                
                // tempDirectory must end in a separator, because it is joined by plain string
                // concatenation here and below.
                if (File.Exists(tempDirectory + Path.GetFileName(changedImageName)))
                    File.Delete(tempDirectory + Path.GetFileName(changedImageName));
                if (File.Exists(tempDirectory + tempOriginalFileName))
                    File.Delete(tempDirectory + tempOriginalFileName);

                // Working on a copy leaves the file at insertedImagesLocation unchanged.
                File.Copy(insertedImagesLocation, Path.Combine(tempDirectory, tempOriginalFileName));
                // Clearing attributes such as read-only lets the copy be deleted afterwards.
                File.SetAttributes(Path.Combine(tempDirectory, tempOriginalFileName), FileAttributes.Normal);

                // A Bitmap opened from a file keeps that file locked until disposed, which is why
                // the temporary copy is deleted only after the dispose calls.
                Bitmap originalBitmap = new Bitmap(Path.Combine(tempDirectory, tempOriginalFileName));
                bool isVertImg = false;
                // Converted to PNG with the fixed arguments the converter takes; isVertImg is
                // filled by the converter and not read here.
                Bitmap changedBitmap = OperaBitmapConverter.PrepareBitmapForFileTransfer(originalBitmap, System.Drawing.Imaging.ImageFormat.Png, 185, 240, 50000, ref isVertImg);//converts and stores it in a temp location
                changedBitmap.Save(tempDirectory + Path.GetFileName(changedImageName));

                // The outputs are set only after the converted file is saved, so on failure the
                // caller's values stay as they were.
                fileName = Path.GetFileName(changedImageName);
                filePath = tempDirectory + Path.GetFileName(changedImageName);

                originalBitmap.Dispose();
                changedBitmap.Dispose();
                File.Delete(Path.Combine(tempDirectory, tempOriginalFileName));
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves the combo items as one string joined by '|', for example items "A" and "B" give
        /// "A|B"; LoadDropdownFromRegistry splits it back. Returns false after logging if anything
        /// throws.
        /// </summary>
        private bool StoreDropdownToRegistry(string regKey, ComboBox.ObjectCollection dropdownItems)
        {
            try
            {
                IEnumerator e = dropdownItems.GetEnumerator();
                Object tkn;
                string tmp = "";

                // A separator is added before every item except the first, decided by whether the
                // text built so far is empty.
                while (e.MoveNext())
                {
                    if (tmp.Length == 0)
                    {
                        tkn = "";
                    }
                    else
                    {
                        tkn = "|";
                    }
                    tmp = tmp + tkn + e.Current.ToString();
                }

                // The whole history is written as a single value under the given key.
                Registry.setValue(regKey, tmp, RegistrySection.PHONE_LINK);
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads a '|'-joined history string and returns its parts as combo items, or null when the
        /// value is empty or the read fails. Windows file names cannot contain '|', so paths split
        /// cleanly.
        /// </summary>
        private Object[] LoadDropdownFromRegistry(string regKey, ComboBox myComboBox)
        {
            try
            {
                // A missing value makes Split below throw, which the catch turns into null.
                string input = (string)Registry.getValue(regKey, RegistrySection.PHONE_LINK);
                char[] delimiterChars = { '|' };
                string[] tokens = input.Split(delimiterChars);

                int cnt = tokens.Length;

                // The array is sized before the empty check, so an empty value allocates one slot
                // that is then dropped by returning null.
                object[] myFileNames = new object[cnt];

                if (cnt == 1 && tokens[0]== "")
                {
                    return null;//splitting an empty string gives an array with one element - an empty string
                }

                // Example: "A|B|C" gives three items in stored order, so the most recent path,
                // inserted at index 0, is still first.
                for (int i = 0; i < tokens.Length; i++)
                {
                    myFileNames[i] = tokens[i];
                }

                return (myFileNames);
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                return null;
            }                                   
        }

        /// <summary>
        /// Appends one file entry to the backup: a string with the relative path directory plus "\"
        /// plus file name, the length as a decimal string, then the raw bytes. Restore reads
        /// entries in the same three steps.
        /// </summary>
        private bool AddFileToBackupFile(string directory, string fileName, string filePath, BinaryWriter binaryWriter)
        {
            try
            {
                byte[] byteIn;
                byteIn = null;

                // The length comes from FileInfo and the read is for exactly that many bytes, cast
                // to int.
                FileInfo finfo = new FileInfo(filePath);
                // Opened for reading only as long as this entry is copied; closed after the bytes
                // are written.
                BinaryReader binRead = new BinaryReader(File.Open(filePath, FileMode.Open));

                byteIn = binRead.ReadBytes((int)finfo.Length);

                // The entry name is relative, such as "data\images\a.png"; Restore joins it to its
                // own root directory.
                binaryWriter.Write(directory + "\\" + fileName);
                // Written as a text string because BinaryWriter.Write(byte[]) writes no length of
                // its own; Restore parses it back with Convert.ToInt32.
                binaryWriter.Write(Convert.ToString(finfo.Length));
                binaryWriter.Write(byteIn);
                binRead.Close();

                //add to backup
                binaryWriter.Flush();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lets the user choose a backup file for the panel combo box; the chosen path is added as
        /// a new item and selected, with the drop-down widened to six pixels per character when
        /// needed.
        /// </summary>
        private void backupFileBrowse_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // Every browse starts in the root of drive C; RestoreDirectory puts the process
                // working directory back after the dialog closes.
                saveFileDialog.InitialDirectory = "C:\\";
                saveFileDialog.Filter = localizer.GetTextString("BRUfileFilter");
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.Title = localizer.GetTextString("BRUbrowseTitle");
                saveFileDialog.AddExtension = true;
                saveFileDialog.DefaultExt = "xml";
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    backupFileName_ComboBox.BeginUpdate();
                    // Add returns the new item's index, which is then selected.
                    int index = backupFileName_ComboBox.Items.Add(saveFileDialog.FileName);
                    if (saveFileDialog.FileName.Length * 6 > backupFileName_ComboBox.DropDownWidth)
                    {
                        backupFileName_ComboBox.DropDownWidth = (saveFileDialog.FileName.Length * 6);
                    }
                    backupFileName_ComboBox.SelectedIndex = index;
                    backupFileName_ComboBox.EndUpdate();
                }
                this.Update();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }

        /// <summary>
        /// Restore counterpart of backupFileBrowse_Button_Click, using the open dialog.
        /// </summary>
        private void restoreFileBrowse_Button_Click(object sender, EventArgs e)
        {
            try
            {
                openFileDialog.InitialDirectory = "C:\\";
                openFileDialog.Filter = localizer.GetTextString("BRUfileFilter");
                openFileDialog.FilterIndex = 1;
                openFileDialog.Title = localizer.GetTextString("BRUbrowseFile");
                openFileDialog.AddExtension = true;
                openFileDialog.DefaultExt = "xml";
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    restoreFileName_ComboBox.BeginUpdate();
                    int index = restoreFileName_ComboBox.Items.Add(openFileDialog.FileName);
                    if (openFileDialog.FileName.Length * 6 > restoreFileName_ComboBox.DropDownWidth)
                    {
                        restoreFileName_ComboBox.DropDownWidth = (openFileDialog.FileName.Length * 6);
                    }
                    restoreFileName_ComboBox.SelectedIndex = index;
                    restoreFileName_ComboBox.EndUpdate();
                }
                this.Update();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }
        
        /// <summary>
        /// Pushes a percentage and a message to the parent form's status bar; if the parent form
        /// does not implement IStatusDisplayer, the cast throws and the error is only logged.
        /// </summary>
        private void ShowProgress(int progressPercentage, string statusMessage)
        {
            try
            {
                IStatusDisplayer myStatusDisplayer = (IStatusDisplayer)this.ParentForm;
                myStatusDisplayer.SetStatusBarProgress(progressPercentage);
                myStatusDisplayer.SetStatusBarStateText(statusMessage);
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }
        
        /// <summary>
        /// Runs on the worker thread: raises the restore-started event there, so its handlers also
        /// run off the UI thread, and then performs the restore.
        /// </summary>
        private void backgroundWorkerRestore_DoWork(object sender, DoWorkEventArgs e)
        {
            DordeRixManagerEventArg ev = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.RESTORE_FROM_FILE_STARTED, this);
            this.RaiseDordeRixEvent(this, ref ev);

            Restore(this.backgroundWorkerRestore, ref e);
        }

        /// <summary>
        /// Runs on the UI thread; UserState carries the message key passed to ReportProgress and
        /// the action text is cleared.
        /// </summary>
        private void backgroundWorkerRestore_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {            
            IStatusDisplayer myStatusDisplayer = (IStatusDisplayer)this.ParentForm;
            myStatusDisplayer.SetStatusBarProgress(e.ProgressPercentage);
            myStatusDisplayer.SetStatusBarStateText((string)e.UserState);
            myStatusDisplayer.SetStatusBarActionText("");
        }

        /// <summary>
        /// Shows the outcome in the status bar, resets the restore info box to its finished state,
        /// re-enables the start button and raises the restore-completed event whatever the outcome.
        /// </summary>
        private void backgroundWorkerRestore_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                IStatusDisplayer myStatusDisplayer = (IStatusDisplayer)this.ParentForm;

                string resStr = "GUIActMsgReady";

                // Error is checked first; reading Result when the worker threw would raise an
                // exception, and the short-circuit avoids that.
                if (e.Error != null || ((bool)e.Result == false))
                {
                    resStr = "GUIActMsgError";
                }

                // Cancellation overrides the error message.
                if (e.Cancelled == true)
                {
                    resStr = "GUIActMsgOperationCancelled";
                }

                // On success the restoring text is shown first and then replaced by the ready
                // text.
                if (resStr == "GUIActMsgReady")
                {
                    myStatusDisplayer.SetStatusBarStateText("GUIActMsgRestoring");
                }

                myStatusDisplayer.SetStatusBarStateText(resStr);
                myStatusDisplayer.SetStatusBarProgress(0);
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
            finally
            {
                // The finally block puts the info box into its finished state even if the status
                // update failed: the question label and the OK and escape buttons are hidden, the
                // date labels stay visible.
                groupBoxRestoreInfo.Visible = true;
                toolStripButtonOkInfoRestore.Visible = false;
                toolStripButtonEscapeInfoRestore.Visible = false;
                label8.Visible = false;
                label7.Visible = true;
                labelDateTime.Visible = true;

                this.button3.Enabled = true;
            }

            // Raised after the finally block, on success and on failure alike.
            DordeRixManagerEventArg ev = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.RESTORE_FROM_FILE_COMPLETED, this);
            this.RaiseDordeRixEvent(this, ref ev);
        }

        /// <summary>
        /// Runs TotalBackup on the worker thread; the result flag is left in e.Result.
        /// </summary>
        private void backgroundWorkerBackup_DoWork(object sender, DoWorkEventArgs e)
        {
            TotalBackup(this.backgroundWorkerBackup, e);
        }

        /// <summary>
        /// Same as the restore progress handler, with exceptions only logged.
        /// </summary>
        private void backgroundWorkerBackup_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                IStatusDisplayer myStatusDisplayer = (IStatusDisplayer)this.ParentForm;
                myStatusDisplayer.SetStatusBarProgress(e.ProgressPercentage);
                myStatusDisplayer.SetStatusBarStateText((string)e.UserState);
                myStatusDisplayer.SetStatusBarActionText("");
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }

        /// <summary>
        /// Shows the backup outcome, raises the backup-completed event and re-enables the start
        /// button; the saved argument list is cleared at the end.
        /// </summary>
        private void backgroundWorkerBackup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                IStatusDisplayer myStatusDisplayer = (IStatusDisplayer)this.ParentForm;

                string resStr = "GUIActMsgReady";

                // As in the restore handler, Error is tested before Result is read.
                if (e.Error != null || ((bool)e.Result == false))
                {
                    resStr = "GUIActMsgError";
                }

                if (e.Cancelled == true)
                {
                    resStr = "GUIActMsgOperationCancelled";
                }

                // On success the bar shows 100 percent for 100 milliseconds on the UI thread
                // before being reset to 0.
                if (resStr == "GUIActMsgReady")
                {
                    myStatusDisplayer.SetStatusBarStateText("GUIActMsgCreatingBackupFile");
                    myStatusDisplayer.SetStatusBarProgress(100);
                    System.Threading.Thread.Sleep(100);
                }

                myStatusDisplayer.SetStatusBarStateText(resStr);
                myStatusDisplayer.SetStatusBarProgress(0);

                // Raised only when the status updates above did not throw.
                DordeRixManagerEventArg ev = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.BACKUP_TO_FILE_COMPLETED, this);
                this.RaiseDordeRixEvent(this, ref ev);
            }            
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
            finally
            {
                this.button3.Enabled = true;
            }

            // Cleared so a later runSaveAndBackupWorker call needs a fresh tool-strip backup click
            // to fill it.
            bkpArgLst = null;
        }

        /// <summary>
        /// Reads a backup file back into the caches and folders. Checks the appended MD5, decrypts
        /// with the given key and IV, then expects the header, the FPK flag and the five tagged
        /// sections in the order TotalBackup wrote them, and then file entries up to the footer.
        /// Any mismatch closes the streams and sets e.Result to false; worker is not used, so a
        /// null one is accepted.
        /// </summary>
        private void Restore(BackgroundWorker worker, ref DoWorkEventArgs e)
        {
            BinaryReader binReader = null;
            FileStream fStreamRestore = null;
            CryptoStream cStreamRestore = null;
            DataCacheFactory myDataCacheFactory;
            DataCacheFactoryFPKS myDataCacheFactoryFPKS;
            MemoryStream memStreamPhoneBookBackup;
            MemoryStream memStreamPhoneBookMaintananceTable;
            MemoryStream memStreamImagesDataTable;
            MemoryStream memStreamDefaultDialImagesDataTable;
            MemoryStream memStreamGroupDataTable;
            MemoryStream memStreamDataCacheFPKS;
            BinaryWriter backupWriter;
            FileStream fileStream;
            byte[] byteIn;
            string rtn = null;
            string entryName = null;
            Exception readerException = null;

            // Replaced by the caller's list below; that list must hold key, IV, root directory and
            // restore path at indexes 0 to 3.
            ArrayList inArguments = new System.Collections.ArrayList();

            try
            {
                memStreamPhoneBookBackup = new System.IO.MemoryStream();
                memStreamPhoneBookMaintananceTable = new System.IO.MemoryStream();
                memStreamImagesDataTable = new System.IO.MemoryStream();
                memStreamDefaultDialImagesDataTable = new System.IO.MemoryStream();
                memStreamGroupDataTable = new System.IO.MemoryStream();
                memStreamDataCacheFPKS = new System.IO.MemoryStream();

                byteIn = null;

                Rijndael rijndael;
                // The default Rijndael settings must match those used by TotalBackup, since both
                // call Rijndael.Create with no changes.
                rijndael = Rijndael.Create();

                myDataCacheFactory = DataCacheFactory.GetDataCacheFactory();
                myDataCacheFactoryFPKS = DataCacheFactoryFPKS.GetDataCacheFactory();

                // Starts as success; each failing step below sets it to false.
                e.Result = true;

                if (e.Argument != null)
                {
                    try
                    {
                        inArguments = (ArrayList)e.Argument;

                        byte[] key = (byte[])inArguments[0];
                        byte[] initVect = (byte[])inArguments[1];
                        string rootDirectory = (string)inArguments[2];
                        string restoreFilePath = (string)inArguments[3];
                        // The root directory ends in a separator, so "X\" plus "data\images" gives
                        // "X\data\images".
                        string imagesPath = rootDirectory + IMAGES_PATH;
                        string screensaversPath = rootDirectory + SCREENSAVERS_PATH;
                        string ringtonesPath = rootDirectory + RINGTONES_PATH;

                        // The checksum is checked on the encrypted file before anything is
                        // changed; a mismatch stops the restore with no change made.
                        if (!VerifyCheckSum(restoreFilePath, rootDirectory))
                        {
                            e.Result = false;
                            return;
                        }

                        // The 16 checksum bytes are still at the end of this file; the footer
                        // check makes the reader stop before them.
                        fStreamRestore = File.Open(restoreFilePath, System.IO.FileMode.Open);
                        // With a wrong password the decrypted bytes usually fail to parse, or the
                        // padding check throws.
                        cStreamRestore = new CryptoStream(fStreamRestore, rijndael.CreateDecryptor(key, initVect), CryptoStreamMode.Read);
                        binReader = new BinaryReader(cStreamRestore);

                        try
                        {
                            // The first read is the usual place where a wrong key shows, so its
                            // failure is reported as a wrong password.
                            rtn = binReader.ReadString();
                        }
                        catch (Exception readerEx)
                        {
                            readerException = readerEx;
                            CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                            LoggingHandler.ExceptionLog(readerException, EXCEPTIONPOLICY.LOGONLY);
                            this.localizer.ShowMsgBoxNotOnActiveDeskTop("BRUwrongPwd");
                            e.Result = false;
                            return;
                        }
                        // A decrypted first string other than the header is also treated as a
                        // wrong password, in the else branch below.
                        if (rtn == "DordeRix Manager Backup Header")
                        {
                            rtn = binReader.ReadString();
                            bool fpkIsEnabled;

                            // Only the two values TotalBackup writes are accepted.
                            if (rtn != "FPKON" && rtn != "FPKOFF")
                            {
                                CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                                e.Result = false;
                                return;
                            }

                            // Records whether the backup was made with FPKs on; it decides below
                            // whether the FPK section is loaded.
                            fpkIsEnabled = (rtn == "FPKON");

                            rtn = binReader.ReadString();
                            // Every section is a tag string, then a length string, then that many
                            // bytes; the tag must match or the restore stops.
                            if (rtn != "PhoneBookMaintananceTable")
                            {
                                CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                                e.Result = false;
                                return;
                            }
                            rtn = binReader.ReadString();
                            // A length that is not a number throws here, which the outer catch
                            // turns into a failed result.
                            int len = Convert.ToInt32(rtn);
                            // The bytes are staged in a memory stream and rewound, so the cache
                            // can later load them from the start.
                            memStreamPhoneBookMaintananceTable.Write(binReader.ReadBytes(len), 0, len);
                            memStreamPhoneBookMaintananceTable.Seek(0, System.IO.SeekOrigin.Begin);
                            // The current maintenance table is cleared around a save into
                            // memStreamPhoneBookBackup before the restored table is loaded further
                            // down.
                            myDataCacheFactory.ClearPhoneBookMaintananceTable();
                            myDataCacheFactory.GetPhoneBookMaintenanceTable().AcceptChanges();
                            myDataCacheFactory.SavePhoneBookMaintananceTable(memStreamPhoneBookBackup);
                            myDataCacheFactory.ClearPhoneBookMaintananceTable();
                            myDataCacheFactory.GetPhoneBookMaintenanceTable().AcceptChanges();

                            //images
                            rtn = binReader.ReadString();
                            if (rtn != "ImagesTable")
                            {
                                CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                                e.Result = false;
                                return;
                            }
                            rtn = binReader.ReadString();
                            len = Convert.ToInt32(rtn);
                            // A fresh stream replaces the one created at the top of the method
                            // before the image section is staged.
                            memStreamImagesDataTable = new System.IO.MemoryStream();
                            memStreamImagesDataTable.Write(binReader.ReadBytes(len), 0, len);
                            memStreamImagesDataTable.Seek(0, System.IO.SeekOrigin.Begin);
                            // The image table is cleared now and refilled only after the group
                            // table below.
                            myDataCacheFactory.ClearImagesTable();

                            //default dial images
                            rtn = binReader.ReadString();
                            if (rtn != "DefaultDialImagesTable")
                            {
                                CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                                e.Result = false;
                                return;
                            }
                            rtn = binReader.ReadString();
                            len = Convert.ToInt32(rtn);
                            // The default-dial section is read into a buffer so the reader moves
                            // past it to the group section; the buffer is not loaded into any
                            // cache here.
                            byte[] bufDefaultDial = binReader.ReadBytes(len);

                            //groups
                            rtn = binReader.ReadString();
                            if (rtn != "GroupTable")
                            {
                                CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                                e.Result = false;
                                return;
                            }
                            rtn = binReader.ReadString();
                            len = Convert.ToInt32(rtn);
                            memStreamGroupDataTable = new System.IO.MemoryStream();
                            memStreamGroupDataTable.Write(binReader.ReadBytes(len), 0, len);

                            // The group table must be loaded before the image table because the images rely on it

                            memStreamGroupDataTable.Seek(0, System.IO.SeekOrigin.Begin);
                            // Clearing the group table before LoadGroupTable keeps old groups out
                            // of the restored data.
                            myDataCacheFactory.ClearGroupTable();

                            memStreamPhoneBookBackup.Seek(0, System.IO.SeekOrigin.Begin);

                            // Groups, then images, then the maintenance table; the comment above
                            // gives the reason for groups before images.
                            myDataCacheFactory.LoadGroupTable(memStreamGroupDataTable);
                            myDataCacheFactory.LoadImagesTable(memStreamImagesDataTable);
                            // The image table is given the phone-side images path filled by
                            // InitData.
                            myDataCacheFactory.ReAllocateTempDirInImageTable(sPhonePathImages);

                            myDataCacheFactory.LoadPhoneBookMaintananceTable(memStreamPhoneBookMaintananceTable);

                            // Marks the cache as changed after all three tables are loaded.
                            myDataCacheFactory.SetDataCacheFactoryModified();
                            
                            memStreamPhoneBookMaintananceTable.Dispose();
                            memStreamImagesDataTable.Dispose();
                            memStreamDefaultDialImagesDataTable.Dispose();
                            memStreamGroupDataTable.Dispose();

                            //FPKs
                            rtn = binReader.ReadString();
                            if (rtn != "DataCacheFpks")
                            {
                                CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                                e.Result = false;
                                return;
                            }
                            rtn = binReader.ReadString();
                            len = Convert.ToInt32(rtn);
                            // The local FPK feature flag and the flag in the backup together
                            // decide what happens with the FPK section.
                            if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled == true)
                            {
                                // The section is loaded only when both sides have FPKs on and it
                                // holds data; a backup made with FPKs off stores a length of 0.
                                if (fpkIsEnabled && len != 0)
                                {
                                    memStreamDataCacheFPKS.Write(binReader.ReadBytes(len), 0, len);
                                    memStreamDataCacheFPKS.Seek(0, System.IO.SeekOrigin.Begin);
                                    myDataCacheFactoryFPKS.ClearDataSet();
                                    myDataCacheFactoryFPKS.LoadDataCacheFactoryFPKS(memStreamDataCacheFPKS);
                                    myDataCacheFactoryFPKS.SetDataCacheFactoryFPKSModified();
                                    memStreamDataCacheFPKS.Dispose();
                                }
                            }
                            else
                            {
                                // With the feature off the bytes are still read, so the next read
                                // starts at the first file entry.
                                binReader.ReadBytes(len);
                            }

                            // The three folders are emptied only after all table sections were
                            // read, so a malformed section stops the restore before any file is
                            // removed.
                            if (Directory.Exists(imagesPath))
                            {
                                Directory.Delete(imagesPath, true);//deletes a whole directory
                            }
                            Directory.CreateDirectory(imagesPath);

                            // The cache's image lists are cleared after the images folder is
                            // emptied.
                            myDataCacheFactory.ClearImagesArrayLists();

                            if (Directory.Exists(screensaversPath))
                            {
                                Directory.Delete(screensaversPath, true);//deletes a whole directory
                            }
                            Directory.CreateDirectory(screensaversPath);

                            if (Directory.Exists(ringtonesPath))
                            {
                                Directory.Delete(ringtonesPath, true);//deletes a whole directory
                            }
                            Directory.CreateDirectory(ringtonesPath);

                            //read rest
                            entryName = binReader.ReadString();
                            // Each entry is a relative name, a length string and the bytes, ending
                            // at the footer string that TotalBackup writes after the last file.
                            while (entryName != "DordeRix Manager Backup Footer")
                            {
                                rtn = binReader.ReadString();
                                len = Convert.ToInt32(rtn);
                                // The bytes are always read, even for entries not written out
                                // below, so the reader stays on entry boundaries.
                                byteIn = binReader.ReadBytes(len);

                                bool inRightFolder = false;
                                // The entry name was written as a path relative to the root, as in
                                // "data\images\a.png".
                                string targetPath = rootDirectory + entryName;

                                // An entry is written only when its full path lies inside one of
                                // the three folders; names that resolve elsewhere, for example
                                // through "..", are skipped.
                                if (IsInsideFolder(targetPath, imagesPath) || IsInsideFolder(targetPath, screensaversPath) || IsInsideFolder(targetPath, ringtonesPath))
                                {
                                    inRightFolder = true;
                                }
                                if (inRightFolder)
                                {
                                    // FileMode.Create overwrites a file of the same name left by
                                    // an earlier entry.
                                    fileStream = File.Open(targetPath, System.IO.FileMode.Create);
                                    backupWriter = new BinaryWriter(fileStream);
                                    backupWriter.Write(byteIn);
                                    backupWriter.Close();
                                }
                                
                                entryName = binReader.ReadString();
                            }

                            try
                            {
                                // The default ringtone string follows the footer; if decryption
                                // fails while reading it, the restore still succeeds and
                                // defaultRingtone keeps its old value.
                                this.defaultRingtone = binReader.ReadString();
                            }
                            catch (System.Security.Cryptography.CryptographicException)
                            {
                                //no default ringtone to restore
                            }



                        }
                        else
                        {
                            // Decryption gave readable data that does not start with the header,
                            // which is shown as a wrong password.
                            this.localizer.ShowMsgBoxNotOnActiveDeskTop("BRUwrongPwd");
                            e.Result = false;
                        }

                    }
                    catch (Exception exc)
                    {
                        // Any error while reading or applying the backup marks the restore as
                        // failed; tables or folders already replaced stay as they are.
                        LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                        e.Result = false;
                    }
                    // Closing runs after both success and caught failures; streams that were never
                    // opened are skipped because they are still null.
                    CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                }
                else
                {
                    // A call without an argument list counts as failed.
                    e.Result = false;
                }
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                e.Result = false;
            }
        }

        /// <summary>
        /// Writes a full backup to the file at index 3 of the argument list. Through an encrypting
        /// stream it writes the header, the FPK flag, five tagged sections, the files of the three
        /// folders and a footer with the default ringtone, then closes the streams and appends an
        /// MD5. A file that ends with e.Result false is deleted.
        /// </summary>
        private void TotalBackup(BackgroundWorker worker, DoWorkEventArgs e)
        {
            BinaryWriter backupWriter = null;
            FileStream fileStream = null;
            ArrayList inArguments = new ArrayList(); ;
            String FileFullName = null;
		
            DataCacheFactory myDataCacheFactory;
            DataCacheFactoryFPKS myDataCacheFactoryFPKS;
            MemoryStream memStreamPhoneBookMaintananceTable;
            MemoryStream memStreamDataCacheFPKS;
            CryptoStream cStreamBackup = null;

            try
            {
                inArguments = new System.Collections.ArrayList();
                myDataCacheFactory = DataCacheFactory.GetDataCacheFactory();
                myDataCacheFactoryFPKS = DataCacheFactoryFPKS.GetDataCacheFactory();

                memStreamPhoneBookMaintananceTable = new System.IO.MemoryStream();
                memStreamDataCacheFPKS = new System.IO.MemoryStream();

                Rijndael rijndael = Rijndael.Create();

                // Starts as success; individual file failures set it to false but the loop goes on
                // with the next file.
                e.Result = true;

                if (e.Argument != null)
                {
                    try
                    {
                        inArguments = (ArrayList)e.Argument;
                        byte[] key = (byte[])inArguments[0];
                        byte[] initVect = (byte[])inArguments[1];
                        string rootDirectory = (string)inArguments[2];

		                FileFullName = (string)inArguments[3];
                        string imagesPath = rootDirectory + IMAGES_PATH;
		                string screensaversPath = rootDirectory + SCREENSAVERS_PATH;
		                string ringtonesPath = rootDirectory + RINGTONES_PATH;

                        
                        // Missing folders are created so Directory.GetFiles below finds them,
                        // empty or not.
                        if ((Directory.Exists(imagesPath) == false))
                        {
                            Directory.CreateDirectory(imagesPath);
                        }

		                if ((Directory.Exists(screensaversPath) == false))
		                {
			                Directory.CreateDirectory(screensaversPath);
		                }

		                if ((Directory.Exists(ringtonesPath) == false))
		                {
			                Directory.CreateDirectory(ringtonesPath);
		                }                       
                        
                        // An existing file is opened with FileMode.Create, which truncates it. Its
                        // creation time is set to now so the file carries the time of this backup.
                        if (File.Exists(FileFullName))
                        {
                            DateTime creationDate = DateTime.Now;
                            File.SetCreationTime(FileFullName, creationDate);
                            fileStream   = File.Open(FileFullName, System.IO.FileMode.Create);
                        }
                        else
                        {
                            fileStream = File.Open(FileFullName, System.IO.FileMode.Create);
                        }
                        
                        // Rijndael in its default settings, with the password dialog's key and IV;
                        // Restore must use the same settings to read the file.
                        cStreamBackup = new CryptoStream(fileStream, rijndael.CreateEncryptor(key, initVect), CryptoStreamMode.Write);                        
                        // Every string written through this writer carries its own length prefix,
                        // which ReadString in Restore relies on.
                        backupWriter = new BinaryWriter(cStreamBackup);

                        // Include whether the link is in FPK-ON mode to avoid several connect requests upon restore
                        backupWriter.Write("DordeRix Manager Backup Header");
                        // The flag is the second string of the file; Restore and the tool-strip OK
                        // handler both read it right after the header.
                        if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled == true)
                        {
                            backupWriter.Write("FPKON");
                        }
                        else
                        {
                            backupWriter.Write("FPKOFF");
                        }
                        
                        //add phonebook
                        worker.ReportProgress(0, "GUIActMsgCreatingBackupFile");
                        // SaveTable writes into a memory stream first so its length is known
                        // before the section is written.
                        myDataCacheFactory.SavePhoneBookMaintananceTable(memStreamPhoneBookMaintananceTable);
                        backupWriter.Write("PhoneBookMaintananceTable");
                        // The recorded length is the length of the data written to the stream,
                        // and exactly that data is written. Restore reads back precisely
                        // this many bytes, so the length string and the written bytes must always
                        // come from the same source.
                        backupWriter.Write(Convert.ToString(memStreamPhoneBookMaintananceTable.Length));
                        backupWriter.Write(memStreamPhoneBookMaintananceTable.ToArray());
                        backupWriter.Flush();

                        memStreamPhoneBookMaintananceTable.Dispose();

                        //add images
                        worker.ReportProgress(5, "GUIActMsgCreatingBackupFile");
                        // A fresh memory stream is used for each section, since the previous one
                        // was disposed.
                        memStreamPhoneBookMaintananceTable = new System.IO.MemoryStream();
                        myDataCacheFactory.SaveImagesTable(memStreamPhoneBookMaintananceTable);
                        backupWriter.Write("ImagesTable");
                        backupWriter.Write(Convert.ToString(memStreamPhoneBookMaintananceTable.Length));
                        backupWriter.Write(memStreamPhoneBookMaintananceTable.ToArray());
                        backupWriter.Flush();
                        memStreamPhoneBookMaintananceTable.Dispose();

           	            //add defaultdialimages
                        worker.ReportProgress(10, "GUIActMsgCreatingBackupFile");
                        memStreamPhoneBookMaintananceTable = new System.IO.MemoryStream();
                        // The default-dial section is written even though Restore only skips over
                        // it, so the section order stays the same for both.
                        myDataCacheFactory.SaveDefaultDialImagesTable(memStreamPhoneBookMaintananceTable);
                        backupWriter.Write("DefaultDialImagesTable");
                        backupWriter.Write(Convert.ToString(memStreamPhoneBookMaintananceTable.Length));
                        backupWriter.Write(memStreamPhoneBookMaintananceTable.ToArray());
                        backupWriter.Flush();
                        memStreamPhoneBookMaintananceTable.Dispose();

                        //add groups
                        worker.ReportProgress(15, "GUIActMsgCreatingBackupFile");
                        memStreamPhoneBookMaintananceTable = new System.IO.MemoryStream();
                        myDataCacheFactory.SaveGroupTable(memStreamPhoneBookMaintananceTable);
                        backupWriter.Write("GroupTable");
                        backupWriter.Write(Convert.ToString(memStreamPhoneBookMaintananceTable.Length));
                        backupWriter.Write(memStreamPhoneBookMaintananceTable.ToArray());
                        backupWriter.Flush();
                        memStreamPhoneBookMaintananceTable.Dispose();

                        //add dataCachefpks
                        worker.ReportProgress(20, "GUIActMsgCreatingBackupFile");
                        // The FPK cache is always saved to memory, but its bytes are written only
                        // when FPKs are enabled.
                        myDataCacheFactoryFPKS.SaveDataCacheFactoryFPKS(memStreamDataCacheFPKS);

                        backupWriter.Write("DataCacheFpks");
                        // With FPKs off the section has length 0 and no bytes, which matches the
                        // check in Restore that loads the section only if its length is not 0.
                        if (StartupSL._ConnectionControllerInstance.GetPhoneFeatureManagerInstance().isFPKEnabled == true)
                        {
                            backupWriter.Write(Convert.ToString(memStreamDataCacheFPKS.Length));
                            backupWriter.Write(memStreamDataCacheFPKS.ToArray());
                            backupWriter.Flush();
                        }
                        else
                        {
                            backupWriter.Write(Convert.ToString(0));
                            backupWriter.Flush();
                        }
                        memStreamDataCacheFPKS.Dispose();
                                            
                        ArrayList myFileNameArray = new System.Collections.ArrayList();
                        int progressDistribution;
                        progressDistribution = 0;

                        // Converted images are staged in a Temp folder under the root; it is
                        // deleted after the image loops.
                        string tempDirectory = rootDirectory + "Temp\\";
                        if (!Directory.Exists(tempDirectory))
                        {
                            Directory.CreateDirectory(tempDirectory);
                        }

                        //add images files
                        myFileNameArray.Clear();
                        // GetFiles lists only files directly in the folder; subfolders are not
                        // backed up.
                        myFileNameArray.AddRange(Directory.GetFiles(imagesPath));                       
                        if (myFileNameArray != null)
                        {
                            if (myFileNameArray.Count>0)
                            {
                                // Images take the 30 to 60 percent range. Example: 4 files give a
                                // step of 30 / 4 = 7, reporting 30, 37, 44 and 51; with more than
                                // 30 files the step is 0 and every file reports 30.
                                progressDistribution = 30 / myFileNameArray.Count;
                            }
                            for (int i = 0; i < myFileNameArray.Count; i++)
                            {
                                try
                                {
                                    // The progress value goes to ReportProgress, which needs a
                                    // value in the 0 to 100 range.
                                    worker.ReportProgress((i * progressDistribution + 30), "GUIActMsgCreatingBackupFile");                                    
                                    String clientFilePath = myFileNameArray[i].ToString();
                                    String clientFileName = Path.GetFileName(clientFilePath);

                                    // Images changed but not yet saved are converted again from
                                    // their inserted source, so the backup holds the new picture
                                    // under the file's own name.
                                    if (DataCacheFactory.changedImageName.Count > 0) //Image changed case where the changes have been applied but Backup is clicked before Save
                                    {
                                        if (DataCacheFactory.changedImageName.Contains(clientFilePath))
                                        {
                                            int indexOfChangedFile = DataCacheFactory.changedImageName.IndexOf(clientFilePath); 

                                            // Lookups use the index of the folder path in
                                            // changedImageName, so that list and
                                            // insertedImagesLocation must stay index-aligned.
                                            if (!this.FileConverter(tempDirectory, (string)DataCacheFactory.changedImageName[indexOfChangedFile], (string)DataCacheFactory.insertedImagesLocation[indexOfChangedFile], ref clientFileName, ref clientFilePath))
                                            {
                                                e.Result = false;
                                                continue;
                                            }
                                        }

                                    }
                                               
                                    //replace images that are added after last save with the ID name
                                    if (DataCacheFactory.newImageFileNameList.Count > 0)
                                    {
                                        // For images added since the last save, the data is read
                                        // from the matching entry in oldImageFileNameList, while
                                        // the entry name stays the one found in the folder.
                                        if (DataCacheFactory.newImageFileNameList.Contains(clientFilePath))
                                        {
                                            int index = DataCacheFactory.newImageFileNameList.IndexOf(clientFilePath);
                                            clientFilePath = DataCacheFactory.oldImageFileNameList[index].ToString();
                                        }
                                    }

                                    // Entries are named under IMAGES_PATH, the same relative
                                    // folder Restore checks.
                                    if (!this.AddFileToBackupFile(this.IMAGES_PATH, clientFileName, clientFilePath, backupWriter))
                                    {
                                        e.Result = false;
                                        continue;
                                    }

                                }
                                catch (Exception exc)
                                {
                                    LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                                    e.Result = false;
                                }
                            }//end for
                        }//end null
                        else
                        {
                            e.Result = false;
                        }

                        //finally backup the changed files that were saved but DIDNOT do a restart of OSM. In this case, the changed images are not shown in the table, so two lists are used
                        //to find which images were changed after last save. Hence the new names are seen in the lists and are loaded from temporary staring location
                        for (int i = DataCacheFactory.preChangedImageName.Count - 1; i >= 0; i--)
                        {
                            // Walks the three lists from the end and takes only entries that
                            // preChangedImageName marks as new images, converting each and adding
                            // it under its converted name.
                            if (DataCacheFactory.preChangedImageName[i] == (object)"") //new image added since last save
                            {
                                String filenameFinal = null;
                                String filepathFinal = null;
                                if (!this.FileConverter(tempDirectory, (string)DataCacheFactory.changedImageName[i], (string)DataCacheFactory.insertedImagesLocation[i], ref filenameFinal, ref filepathFinal))
                                {
                                    e.Result = false;
                                    continue;
                                }
                                else
                                {
                                    if (!this.AddFileToBackupFile(this.IMAGES_PATH, filenameFinal, filepathFinal, backupWriter))
                                    {
                                        e.Result = false;
                                        continue;
                                    }
                                }
                            }
                        }

                        //delete temp files (if they were created)
                        try
                        {
                            // The Temp folder is removed even if nothing was converted; a failure
                            // to delete it is only logged.
                            Directory.Delete(tempDirectory,true);
                        }
                        catch (Exception exc)
                        {
                            LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                        }

                        //add screensavers
                        worker.ReportProgress(60, "GUIActMsgCreatingBackupFile");
                        // Screensavers take the 60 to 90 percent range with the same step formula
                        // as images.
                        myFileNameArray.Clear();
                        myFileNameArray.AddRange(Directory.GetFiles(screensaversPath));   
                        if (myFileNameArray != null)
                        {
                            if (myFileNameArray.Count > 0)
                            {
                                progressDistribution = 30 / myFileNameArray.Count;
                            }
                            for (int i = 0; i < myFileNameArray.Count; i++)
                            {
                                try
                                {
                                    worker.ReportProgress((i * progressDistribution + 60), "GUIActMsgCreatingBackupFile");
                                    String clientFilePath = myFileNameArray[i].ToString();
                                    String clientFileName = Path.GetFileName(clientFilePath);

                                    if (!this.AddFileToBackupFile(this.SCREENSAVERS_PATH, clientFileName, clientFilePath, backupWriter))
                                    {
                                        e.Result = false;
                                        continue;
                                    }
                                }
                                catch (Exception exc)
                                {
                                    LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                                    e.Result = false;
                                }
                            }
                        }
                        else
                        {
                            e.Result = false;
                        }

                        //add ringtones
                        worker.ReportProgress(80, "GUIActMsgCreatingBackupFile");
                        // Ringtones start at 80 percent and use a 20-point range, so with 5 files
                        // the values are 80, 84, 88, 92 and 96.
                        myFileNameArray.Clear();
                        myFileNameArray.AddRange(Directory.GetFiles(ringtonesPath)); 
                        if (myFileNameArray != null)
                        {
                            if (myFileNameArray.Count > 0)
                            {
                                progressDistribution = 20 / myFileNameArray.Count; 
                            }
                            for (int i = 0; i < myFileNameArray.Count; i++)
                            {
                                try
                                {
                                    worker.ReportProgress((i * progressDistribution + 80), "GUIActMsgCreatingBackupFile");
                                    String clientFilePath = myFileNameArray[i].ToString();
                                    String clientFileName = Path.GetFileName(clientFilePath);

                                    if (!this.AddFileToBackupFile(this.RINGTONES_PATH, clientFileName, clientFilePath, backupWriter))
                                    {
                                        e.Result = false;
                                        continue;
                                    }
                                }
                                catch (Exception exc)
                                {
                                    LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                                    e.Result = false;
                                }
                            }
                        }
                        else
                        {
                            e.Result = false;
                        }    	                

                        // Restore stops reading entries at this exact string, so no entry may use
                        // it as its name.
                        backupWriter.Write("DordeRix Manager Backup Footer");

                        // The default ringtone is the last string in the encrypted data, read by
                        // Restore after the footer.
                        backupWriter.Write(StartupSL._FileLinkManager.getDefaultRingtone());
                        // FlushFinalBlock writes the last padded block; without it the file would
                        // end in an incomplete block that Restore cannot decrypt.
                        cStreamBackup.FlushFinalBlock();
                    }
                    catch (Exception exc)
                    {
                        LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                        e.Result = false;
                    }


                    // Streams are closed before the checksum because AddCheckSum opens the file
                    // again and hashes its finished encrypted content.
                    CloseBackupStreams(backupWriter, cStreamBackup, fileStream);

                    // The checksum is added only to a backup that succeeded; a failed one is
                    // deleted below instead.
                    if ((bool)e.Result == true)
                    {
                        if (AddCheckSum(FileFullName) == false)
                        {
                            e.Result = false;
                        }
                    }
                }
                else
                {
                    e.Result = false;
                }
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                e.Result = false;
            }

            //Dumping the backup
            if (e.Result.Equals(false))
            {
                // Extract data used in logging
                string sFilename;
                // The file name is null when the argument list was missing, so "?" is logged
                // instead.
                if (FileFullName == null)
                {
                    sFilename = "?";
                }
                else
                {
                    sFilename = FileFullName;
                }

                // Log problem
                Logging.LoggingHandler.Log(
                      "TotalBackup " + sFilename + " failed"
                    , Logging.LOGCATEGORY.APPLICATION
                    , 0
                    , Logging.LOGSEVERITY.ERROR);

                // A failed backup removes its file, so no partial backup is left behind.
                if (FileFullName != null && File.Exists(FileFullName))
                    File.Delete(FileFullName);
            }
        }

        /// <summary>
        /// True when filePath, after resolving ".." and relative parts, lies inside folderPath;
        /// case is ignored, which suits Windows paths.
        /// </summary>
        private static bool IsInsideFolder(string filePath, string folderPath)
        {
            // The separator appended to the folder keeps a sibling like "images2" from matching
            // "images"; for "X\data\images" the prefix tested is "X\data\images\".
            string folder = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Example: "X\data\images\..\other.bin" resolves to "X\data\other.bin", which does not
            // start with the prefix, so the result is false.
            return Path.GetFullPath(filePath).StartsWith(folder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Closes the writer, the crypto stream and the file stream in that order, each in its own
        /// try so one failure does not keep the others open; errors are only logged.
        /// </summary>
        private void CloseBackupStreams(BinaryWriter binaryWriter, CryptoStream cStream, FileStream fStream)
        {
            try
            {
                binaryWriter.Close();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
            try
            {
                cStream.Close();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
            try
            {
                fStream.Close();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }

        /// <summary>
        /// Restore counterpart of CloseBackupStreams: each close is tried on its own and a failure
        /// only logged. A stream that was never opened (null) is skipped.
        /// </summary>
        private void CloseRestoreStreams(BinaryReader binaryReader, CryptoStream cStream, FileStream fStream)
        {
            try
            {
                if (binaryReader != null) binaryReader.Close();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
            try
            {
                if (cStream != null) cStream.Close();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
            try
            {
                if (fStream != null) fStream.Close();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }

        /// <summary>
        /// Checks the MD5 stored in the last 16 bytes of the backup against a hash of everything
        /// before them. Works on a temporary copy in the root directory so the original file is
        /// never shortened, and returns false, after logging, on any error.
        /// </summary>
        private bool VerifyCheckSum(string fileFullName, string rootDirectory)
        {
            FileStream fileStr;
            int i;
            string tempCopy;
            byte checkSumResult;
            
            try
            {
                // The copy is named after the backup file with ".tmp" added; an older copy with
                // that name is deleted first.
                tempCopy = rootDirectory + Path.GetFileName(fileFullName)+".tmp";
                if ((Directory.Exists(rootDirectory) == false))
                {
                    Directory.CreateDirectory(rootDirectory);
                }
                if (File.Exists(tempCopy))
                {
                    File.Delete(tempCopy);
                }
                File.Copy(fileFullName,tempCopy);

                fileStr = File.Open(tempCopy, System.IO.FileMode.Open);
                // Example: in a file of 1,000 bytes the stored hash is bytes 984 to 999; a file
                // shorter than 16 bytes makes this seek throw and the check fails.
                fileStr.Seek(fileStr.Length - 16, SeekOrigin.Begin);

                BinaryReader binReader;
                byte[] orgCheckSum;
                byte[] temp;
                binReader = new BinaryReader(fileStr);
                orgCheckSum = new byte[16];
                for (i = 0; i < 16; i++)
                {
                    orgCheckSum[i] = binReader.ReadByte();
                }
                fileStr.Close();
                //remove the last 16 bytes before computing the checksum
                fileStr = File.Open(tempCopy, System.IO.FileMode.Open);
                // Cutting the last 16 bytes leaves exactly the data AddCheckSum hashed before
                // appending them.
                fileStr.SetLength(fileStr.Length - 16);
                fileStr.Close();
                fileStr = File.Open(tempCopy, System.IO.FileMode.Open);

                MD5 myMD5 = new MD5CryptoServiceProvider();
                // MD5 always gives 16 bytes, which is why both loops run to 16.
                temp = myMD5.ComputeHash(fileStr);
                bool matchingCS = true;
                // All 16 bytes are compared; one differing byte is enough to reject the file.
                for (i = 0; i < 16; i++)
                {
                    if (temp[i] != orgCheckSum[i])
                    {
                        matchingCS = false;
                    }
                }
                fileStr.Close();

                // The copy is deleted only on this path; when an exception is thrown above it may
                // remain in the root directory.
                File.Delete(tempCopy);

                if (matchingCS == false)
                {
                    // Only a real mismatch shows the checksum message; errors while reading return
                    // false without a message.
                    this.localizer.ShowMsgBoxNotOnActiveDeskTop("BRUchecksumMismatch");
                    checkSumResult = 0;
                    return false;
                }
                checkSumResult = 1;
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                checkSumResult = 0;
                return false;
            }
            return checkSumResult == 1;
        }

        /// <summary>
        /// Appends the MD5 of the whole encrypted file as 16 raw bytes at its end; VerifyCheckSum
        /// strips and checks them on restore. Returns false, after logging, if any step throws.
        /// </summary>
        private bool AddCheckSum(string fileFullName)
        {
            FileStream fileStr;
            byte checkSumResult;
            int i;
            try
            {
                fileStr = File.Open(fileFullName, System.IO.FileMode.Open);
                int origLen;
                origLen = (int)fileStr.Length;

                MD5 myMD5 = new MD5CryptoServiceProvider();
                byte[] checkSum;
                // The hash covers every byte currently in the file, from its start to its end.
                checkSum = myMD5.ComputeHash(fileStr);
                fileStr.Close();
                // Reopened in append mode so the 16 bytes go after the existing content.
                fileStr = File.Open(fileFullName, System.IO.FileMode.Append);
                BinaryWriter binWriter;
                binWriter = new BinaryWriter(fileStr);
                for (i = 0; i < 16; i++)
                {
                    binWriter.Write(checkSum[i]);
                }
                fileStr.Close();
                checkSumResult = 1;
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                checkSumResult = 0;
                return false;
            }
            return checkSumResult == 1;
        }

        /// <summary>
        /// Enables the backup button only when the typed text has both a file name and a path root.
        /// Example: a full path ending in "b.osm" passes, "b.osm" alone has no root and a path
        /// ending in "\" has no file name, so both disable it.
        /// </summary>
        private void backupFileNameComboBox_TextChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            if (comboBox.Text.Length > 0)
            {
                string file = Path.GetFileName(comboBox.Text);
                // GetPathRoot gives a drive or share root, or an empty string for relative paths.
                string path = Path.GetPathRoot(comboBox.Text);
                if (file.Length > 0 && path.Length > 0)
                {
                    toolStripButtonBackup.Enabled = true;
                }
                else
                {
                    toolStripButtonBackup.Enabled = false;
                }
            }
            else
            {
                toolStripButtonBackup.Enabled = false;
            }
        }

        /// <summary>
        /// Second step of a tab-page restore: asks for the password, checks the file and reads its
        /// FPK flag, adds the path to the restore history, then runs Restore synchronously on the
        /// UI thread and raises the completion or error events.
        /// </summary>
        private void toolStripButtonOkInfoRestore_Click(object sender, EventArgs e)
        {
            String currentSelectedPath = null;
            Exception backupEx = null;
            
            try
            {
                // Decrypt mode; the dialog's key and IV are used both for the pre-check here and
                // for the restore.
                EncryptDecryptForm pwddialog = new EncryptDecryptForm();

                pwddialog.EncryptionActive = false;
                pwddialog.ShowDialog();

                if (pwddialog.PasswordAccepted)//OK button pressed
                {
                    ArrayList argList = new ArrayList();
                    string bkPath = string.Empty;
                    string rtPath = string.Empty;

                    DataCacheFactory myDataCacheFactory = DataCacheFactory.GetDataCacheFactory();

                    DataCacheFactoryFPKS myDataCacheFactoryFPKS = DataCacheFactoryFPKS.GetDataCacheFactory();

                    // Same four-entry argument order as in button3_Click.
                    argList.Add(pwddialog.Key);
                    argList.Add(pwddialog.IV);

                    string rootDirectory = FileLinkManager.getRootDirectory().TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                    argList.Add(rootDirectory);

                    // Uses the typed text, so any existing path can be restored, not only history
                    // entries.
                    currentSelectedPath = restoreFileNameComboBox.Text;
                    argList.Add(currentSelectedPath);

                    if (File.Exists(currentSelectedPath))
                    {
                       // The checksum is checked here, before reading the header, and checked
                       // again inside Restore.
                       if (!VerifyCheckSum(currentSelectedPath, rootDirectory))
                       {
                           this.localizer.ShowMsgBox("BRUchecksumMismatch");
                           // The exception ends the handler through the outer catch, which logs it
                           // and re-enables the start button.
                           throw new Exception("");
                       }

                       bool isFPKEnabled = false;
                       Rijndael rijndael;
                       rijndael = Rijndael.Create();

                       // These streams exist only to read the first two strings; they are closed
                       // before Restore opens the file again.
                       FileStream fStreamRestore = File.Open(currentSelectedPath, System.IO.FileMode.Open);
                       CryptoStream cStreamRestore = new CryptoStream(fStreamRestore, rijndael.CreateDecryptor(pwddialog.Key, pwddialog.IV), CryptoStreamMode.Read);
                       BinaryReader binReader = new BinaryReader(cStreamRestore);

                       string rtn = null;
                       try
                       {
                           // A failure on the first read is reported as a wrong password and ends
                           // the click with nothing changed.
                           rtn = binReader.ReadString();
                       }
                       catch (Exception backupException)
                       {
                           backupEx = backupException;
                           CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                           LoggingHandler.ExceptionLog(backupEx, EXCEPTIONPOLICY.LOGONLY);
                           this.localizer.ShowMsgBox("BRUwrongPwd");
                           return;
                       }

                       if (rtn == "DordeRix Manager Backup Header")
                       {
                           // Only the FPK flag is needed here; it picks the completion event
                           // raised after the restore.
                           rtn = binReader.ReadString();

                           if (rtn != "FPKON" && rtn != "FPKOFF")
                           {
                               CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);
                               this.localizer.ShowMsgBox("BRUchecksumMismatch");
                               throw new Exception("");
                           }

                           // A first string other than the header leaves isFPKEnabled false;
                           // Restore then rejects the file itself.
                           isFPKEnabled = (rtn == "FPKON");
                       }

                       // Closed on both paths so Restore can open the file again.
                       CloseRestoreStreams(binReader, cStreamRestore, fStreamRestore);

                       

				        //check if path is already in the restore combo box
				        string input = currentSelectedPath.ToUpper();
                        // Searches the history case-insensitively by comparing upper-case forms;
                        // index ends at Count when no entry matches.
                        int index = 0;

                        // Example: with "X\A.OSM" in the list, typing "x\a.osm" finds it at its
                        // index and no new item is added.
                        while (index < restoreFileNameComboBox.Items.Count && !input.Equals(restoreFileNameComboBox.Items[index].ToString().ToUpper()))
				        {
					        index++;
				        }

				        if (index == restoreFileNameComboBox.Items.Count) //new path
				        {
					        restoreFileNameComboBox.BeginUpdate(); //stop ComboBox from drawing while items are being added and moved
					        // New paths go to the top, so the list is ordered from most recent to
					        // oldest.
					        restoreFileNameComboBox.Items.Insert(0, currentSelectedPath);

                            if (currentSelectedPath.Length * 6 > restoreFileNameComboBox.DropDownWidth)
					        {
                                restoreFileNameComboBox.DropDownWidth = (currentSelectedPath.Length * 6);
					        }

					        // The list is capped at seven entries; inserting an eighth drops the
					        // oldest, at index 7.
					        if (restoreFileNameComboBox.Items.Count > 7)
					        {
						        restoreFileNameComboBox.Items.RemoveAt(7);
					        }
					        restoreFileNameComboBox.SelectedIndex = 0;
					        restoreFileNameComboBox.EndUpdate(); //continue drawing ComboBox
					        // The history is stored only when a new path was added; reselecting an
					        // existing one changes nothing stored.
					        StoreDropdownToRegistry("RestoreComboBoxHistory", restoreFileNameComboBox.Items);
				        }
				        else //path exists
				        {
					        restoreFileNameComboBox.SelectedIndex = index;
				        }

                        // The argument list is wrapped in DoWorkEventArgs so Restore can be called
                        // directly and its result read back from Result.
                        DoWorkEventArgs myEventArgs = new DoWorkEventArgs(argList);
                        // The started event is raised on the UI thread here, unlike the worker
                        // path, where it runs on the worker thread.
                        DordeRixManagerEventArg startedEvent = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.RESTORE_FROM_FILE_STARTED, this);
                        this.RaiseDordeRixEvent(this, ref startedEvent);
		                // A null worker is passed because Restore reports no progress; the UI is
		                // blocked until it returns.
		                this.Restore(null, ref myEventArgs);
                        // After the restore the info box goes to its finished state, the same as
                        // in the escape handler.
                        groupBoxRestoreInfo.Visible = true;
                        toolStripButtonOkInfoRestore.Visible = false;
                        toolStripButtonEscapeInfoRestore.Visible = false;
                        label8.Visible = false;
                        label7.Visible = true;
                        labelDateTime.Visible = true;
                        this.button3.Enabled = true;
		
		                //check if restore was successful
		                if ((bool)myEventArgs.Result == true)
		                {
                            // A backup made with FPKs on raises the plain completed event; one
                            // made with FPKs off raises the variant without FPKs.
                            if (isFPKEnabled == true)
                            {
                                DordeRixManagerEventArg finishedEvent = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.RESTORE_FROM_FILE_COMPLETED, this);
                                this.RaiseDordeRixEvent(this, ref finishedEvent);
                            }
                            else
                            {
                                DordeRixManagerEventArg activateFpkEvent = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.RESTORE_FROM_FILE_COMPLETED_WITHOUT_FPKS, this);
                                this.RaiseDordeRixEvent(this, ref activateFpkEvent);
                            }
		                }
		                else
		                {
                            // A failed restore raises the error event and then the disconnect
                            // event, in that order.
                            DordeRixManagerEventArg failedEvent = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.RESTORE_FROM_FILE_ERROR, this);
                            this.RaiseDordeRixEvent(this, ref failedEvent);
                            DordeRixManagerEventArg disconnectEvent = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.PI_DISCONNECT_PHONE, this);
                            this.RaiseDordeRixEvent(this, ref disconnectEvent);
		                }
                    }
                    else
                    {
                        localizer.ShowMsgBoxNotOnActiveDeskTop("BRUfileAbsent");
                        this.button3.Enabled = true;
                    }                	
                }
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                this.button3.Enabled = true;
            }
            
        }

        /// <summary>
        /// Prepares a tab-page backup: asks for the password, checks the target folder, stores the
        /// argument list in bkpArgLst, raises the backup-started event and updates the history. The
        /// worker is not started here; runSaveAndBackupWorker starts it with the stored list.
        /// </summary>
        private void toolStripButtonBackup_Click(object sender, EventArgs e)
        {
            try
            {
                EncryptDecryptForm pwddialog = new EncryptDecryptForm();

                pwddialog.EncryptionActive = true;
                pwddialog.ShowDialog();

                if (pwddialog.PasswordAccepted)//OK button pressed
                {
                    ArrayList argList = new ArrayList();
                    string bkPath = string.Empty;
                    string rtPath = string.Empty;

                    DataCacheFactory myDataCacheFactory = DataCacheFactory.GetDataCacheFactory();

                    DataCacheFactoryFPKS myDataCacheFactoryFPKS = DataCacheFactoryFPKS.GetDataCacheFactory();

                    argList.Add(pwddialog.Key);
                    argList.Add(pwddialog.IV);

                    string rootDirectory = FileLinkManager.getRootDirectory().TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                    argList.Add(rootDirectory);

                    // The typed text is used as the backup path, so it need not be in the history.
                    String backupFilePath = this.backupFileNameComboBox.Text;
                    argList.Add(backupFilePath);

                    // A missing target folder is created now so the later worker run can open the
                    // file.
                    if ((Directory.Exists(Path.GetDirectoryName(backupFilePath)) == false))
                    {
                        try
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(backupFilePath));
                        }
                        catch (Exception exc)
                        {
                            LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                            this.localizer.ShowMsgBoxNotOnActiveDeskTop("BRUcrBkpDir");
                            this.button3.Enabled = true;
                            return;
                        }
                    }

                    // Stored before the event is raised, so a handler that calls
                    // runSaveAndBackupWorker already finds the list.
                    bkpArgLst = argList;
                    DordeRixManagerEventArg connectEvent = new DordeRixManagerEventArg(OSM_EVENTSOURCE.BACKUPRESTORE_UC, OSM_EVENTREASON.BACKUP_TO_FILE_STARTED, this);
                    this.RaiseDordeRixEvent(this, ref connectEvent);
                    
                    
                    //check if path is already in backupFileNameComboBox
                    string input = backupFileNameComboBox.Text.ToUpper();
                    // History search works as on the restore side: upper-case comparison, with
                    // index equal to Count meaning not found.
                    int index = 0;

                    while (index < backupFileNameComboBox.Items.Count && !input.Equals(backupFileNameComboBox.Items[index].ToString().ToUpper()))
                    {
                        index++;
                    }

                    if (index == backupFileNameComboBox.Items.Count) //new path
                    {
                        backupFileNameComboBox.BeginUpdate(); //stop ComboBox from drawing while items are being added and moved
                        // The new path goes to the top and the list is capped at seven entries, as
                        // for restores.
                        this.backupFileNameComboBox.Items.Insert(0, backupFileNameComboBox.Text);
                        if (backupFileNameComboBox.Text.Length * 6 > backupFileNameComboBox.DropDownWidth)
                        {
                            backupFileNameComboBox.DropDownWidth = (backupFileNameComboBox.Text.Length*6);
                        }

                        if (backupFileNameComboBox.Items.Count > 7)
                        {
                            this.backupFileNameComboBox.Items.RemoveAt(7);
                        }
                        this.backupFileNameComboBox.SelectedIndex = 0;
                        this.backupFileNameComboBox.EndUpdate(); //continue drawing ComboBox
                        // Saved to the registry at once, so the history survives even if the
                        // backup later fails.
                        StoreDropdownToRegistry("BackupComboBoxHistory", this.backupFileNameComboBox.Items);
                    }
                    else //path exists
                    {
                        this.backupFileNameComboBox.SelectedIndex = index;
                    }
                                         
                    this.Update();
                }
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
                this.button3.Enabled = true;
            }
        }

        /// <summary>
        /// Starts the backup worker with the list saved by the last backup tool-strip click;
        /// calling it while the worker is busy makes RunWorkerAsync throw.
        /// </summary>
        public void runSaveAndBackupWorker()
        {
            this.backgroundWorkerBackup.RunWorkerAsync(this.bkpArgLst);
            return;
        }
        
        /// <summary>
        /// Puts the chosen file into the backup combo text, which fires TextChanged and so updates
        /// the backup button; the path joins the history only when a backup is run.
        /// </summary>
        private void toolStripButtonBrowseBackup_Click(object sender, EventArgs e)
        {
            try
            {
                saveFileDialog.InitialDirectory = "C:\\";
                saveFileDialog.Filter = localizer.GetTextString("BRUfileFilter");
                saveFileDialog.FilterIndex = 1;
                saveFileDialog.Title = localizer.GetTextString("BRUbrowseTitle");
                saveFileDialog.AddExtension = true;
                saveFileDialog.DefaultExt = "xml";
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.backupFileNameComboBox.Text = saveFileDialog.FileName;
                }
                this.Update();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }

        /// <summary>
        /// Restore counterpart of the backup browse handler, filling the restore combo text.
        /// </summary>
        private void toolStripButtonBrowseRestore_Click(object sender, EventArgs e)
        {
            try
            {
                openFileDialog.InitialDirectory = "C:\\";
                openFileDialog.Filter = localizer.GetTextString("BRUfileFilter");
                openFileDialog.FilterIndex = 1;
                openFileDialog.Title = localizer.GetTextString("BRUbrowseFile");
                openFileDialog.AddExtension = true;
                openFileDialog.DefaultExt = "xml";
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.restoreFileNameComboBox.Text = openFileDialog.FileName;
                }
                this.Update();
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }

        /// <summary>
        /// First step of a restore from the tab page: shows the chosen file and the time of its
        /// backup (TotalBackup stamps it as the creation time) with the question and the OK and
        /// escape buttons. The restore itself starts from OK.
        /// </summary>
        private void toolStripButtonRestore_Click(object sender, EventArgs e)
        {
            try
            {
                string restoreFilePath = restoreFileNameComboBox.Text;
                // A missing file only shows a message; the info box keeps whatever it showed
                // before.
                if (!File.Exists(restoreFilePath))
                {
                    localizer.ShowMsgBoxNotOnActiveDeskTop("BRUfileAbsent");
                    return;
                }
                labelRestoreFile.Text = restoreFilePath;
                // Shown in the current culture's date format, which SetCulture set for this
                // thread.
                labelDateTime.Text = File.GetCreationTime(restoreFilePath).ToString();
                groupBoxRestoreInfo.Visible = true;
                label7.Visible = true;
                labelDateTime.Visible = true;
                label8.Visible = true;
                toolStripButtonOkInfoRestore.Visible = true;
                toolStripButtonEscapeInfoRestore.Visible = true;
            }
            catch (Exception exc)
            {
                LoggingHandler.ExceptionLog(exc, EXCEPTIONPOLICY.LOGONLY);
            }
        }

        /// <summary>
        /// Same rule as backupFileNameComboBox_TextChanged, for the restore button.
        /// </summary>
        private void restoreFileNameComboBox_TextChanged(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            if (comboBox.Text.Length > 0)
            {
                string file = Path.GetFileName(comboBox.Text);
                string path = Path.GetPathRoot(comboBox.Text);
                toolStripButtonRestore.Enabled = (file.Length > 0 && path.Length > 0);
            }
            else
            {
                toolStripButtonRestore.Enabled = false;
            }
        }

        /// <summary>
        /// Cancels the question step: hides the question label and both buttons, but leaves the
        /// file and date shown.
        /// </summary>
        private void toolStripButtonEscapeInfoRestore_Click(object sender, EventArgs e)
        {
            groupBoxRestoreInfo.Visible = true;
            toolStripButtonOkInfoRestore.Visible = false;
            toolStripButtonEscapeInfoRestore.Visible = false;
            label8.Visible = false;
            label7.Visible = true;
            labelDateTime.Visible = true;
        }

        /// <summary>
        /// Handles Ctrl shortcuts without Alt or Shift; keys not listed stay unhandled so the
        /// focused control still gets them.
        /// </summary>
        public void BackupRestoreUserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control == true && e.Alt == false && e.Shift == false) //ctrl is pressed
            {
                e.Handled = true; //set to handled and change to false if the key combination is not used.
                switch (e.KeyCode)
                {
                    // On the backup page Ctrl+A clicks the backup button; on the restore page it
                    // stays unhandled so select-all works in the text box.
                    case Keys.A:
                        e.Handled = false; //"select all" (ctrl+A) should work here
                        if (tabControl1.SelectedIndex == 0)
                        {
                            e.Handled = true;
                            toolStripButtonBackup.PerformClick(); //this adds file to the list
                        }
                        break;
                    // Ctrl+B switches to the backup page and focuses the backup combo box of the
                    // radio-button panel.
                    case Keys.B:
                        tabControl1.SelectedIndex = 0;
                        backupFileName_ComboBox.Focus();
                        break;
                    // Ctrl+O opens the browse dialog of whichever page is selected.
                    case Keys.O:
                        e.Handled = false;
                        if (tabControl1.SelectedIndex == 0)
                        {
                            e.Handled = true;
                            toolStripButtonBrowseBackup.PerformClick();
                        }
                        else if (tabControl1.SelectedIndex == 1)
                        {
                            e.Handled = true;
                            toolStripButtonBrowseRestore.PerformClick();
                        }
                        break;
                    // Ctrl+R switches to the restore page and focuses the restore combo box of the
                    // radio-button panel.
                    case Keys.R:
                        tabControl1.SelectedIndex = 1;
                        restoreFileName_ComboBox.Focus();
                        break;
                    default:
                        e.Handled = false;
                        break;
            
                }
            }
        }
        /// <summary>
        /// On disposal the components container, the base control and then the localizer are
        /// disposed; the nested finally blocks make each step run even if the one before throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    try
                    {
                        base.Dispose(disposing);
                    }
                    finally
                    {
                        localizer.Dispose();
                    }
                }
            }
            else base.Dispose(disposing);
        }
    }
}
