using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// Password dialog of the backup and restore panel. For a backup (EncryptionActive) the
    /// password is typed twice and both must match; for a restore it is typed once. On OK the
    /// Rijndael key and IV are derived from the password, so the same password always gives the
    /// same pair and a restore can decrypt what the backup encrypted.
    /// </summary>
    public class EncryptDecryptForm : Form
    {
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Label labelRetype;
        private TextBox textBoxRetype;
        private Button buttonOk;
        private Button buttonCancel;

        private readonly LocalizeMsg localizer = new LocalizeMsg();
        private bool encryptionActive;
        private bool passwordAccepted;
        private byte[] key;
        private byte[] iv;

        public EncryptDecryptForm()
        {
            InitializeComponent();
            EncryptionActive = false;
        }

        /// <summary>
        /// True for a backup: the retype box is shown and must match.
        /// </summary>
        public bool EncryptionActive
        {
            get { return encryptionActive; }
            set
            {
                encryptionActive = value;
                labelRetype.Visible = value;
                textBoxRetype.Visible = value;
            }
        }

        /// <summary>
        /// True once OK was pressed with an accepted password; Key and IV are set then.
        /// </summary>
        public bool PasswordAccepted
        {
            get { return passwordAccepted; }
        }

        public byte[] Key
        {
            get { return key; }
        }

        public byte[] IV
        {
            get { return iv; }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptDecryptForm));
            this.labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.labelRetype = new Label();
            this.textBoxRetype = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            resources.ApplyResources(this.labelPassword, "labelPassword");
            this.labelPassword.Name = "labelPassword";
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.UseSystemPasswordChar = true;
            resources.ApplyResources(this.labelRetype, "labelRetype");
            this.labelRetype.Name = "labelRetype";
            resources.ApplyResources(this.textBoxRetype, "textBoxRetype");
            this.textBoxRetype.Name = "textBoxRetype";
            this.textBoxRetype.UseSystemPasswordChar = true;
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.labelRetype);
            this.Controls.Add(this.textBoxRetype);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Name = "EncryptDecryptForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// For a backup an empty retype box asks to retype and a different one is refused; the
        /// dialog then stays open with the retype box cleared.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (encryptionActive)
            {
                if (textBoxRetype.Text.Length == 0)
                {
                    localizer.ShowMsgBoxNotOnActiveDeskTop("EDFretype");
                    textBoxRetype.Focus();
                    return;
                }
                if (textBoxRetype.Text != textBoxPassword.Text)
                {
                    localizer.ShowMsgBoxNotOnActiveDeskTop("EDFdontMatch");
                    textBoxRetype.Text = "";
                    textBoxRetype.Focus();
                    return;
                }
            }

            GenerateKey(Encoding.UTF8.GetBytes(textBoxPassword.Text), ref key, ref iv);
            passwordAccepted = true;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Same way as the service's password encryption: one SHA-256 hash of the password, the
        /// first part is the key, the rest the IV. Here a 128 bit AES key and a 16 byte IV, the
        /// Rijndael block size the panel's streams use.
        /// </summary>
        private static void GenerateKey(byte[] data, ref byte[] key, ref byte[] iv)
        {
            SHA256Managed cryptHelper = new SHA256Managed();
            byte[] hash = cryptHelper.ComputeHash(data);
            key = new byte[(int)ENCRYPTIONMETHOD.AES_128Bit];
            iv = new byte[hash.Length - key.Length];
            Buffer.BlockCopy(hash, 0, key, 0, key.Length);
            Buffer.BlockCopy(hash, key.Length, iv, 0, iv.Length);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                localizer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
