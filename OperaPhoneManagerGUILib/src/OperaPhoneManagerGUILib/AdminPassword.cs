/*
 * Shows a modal dialog with a masked password box. Pressing OK records that choice, and
 * VerifyAdminPassword compares the typed text with the AdminPassword value read from the
 * local-machine section of OsmRegistry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OperaPhoneManagerGUILib
{
    /// <summary>
    /// Asks for the administrator password that opens the expert mode. The password is the
    /// AdminPassword setting the administrator keeps in the program's machine settings; while
    /// that setting is missing or empty no password opens the expert mode.
    /// </summary>
    public class AdminPassword : Form
    {
        private const string ADMIN_PASSWORD_SETTING = "AdminPassword";

        private bool bOkPressed;
        private TextBox textBoxPassword;
        private Button buttonOk;
        private Button buttonCancel;

        public AdminPassword()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Label labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();

            labelPassword.Text = "Administrator password:";
            labelPassword.Location = new Point(12, 15);
            labelPassword.AutoSize = true;
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.UseSystemPasswordChar = true;
            this.textBoxPassword.Location = new Point(12, 35);
            this.textBoxPassword.Width = 260;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Text = "OK";
            this.buttonOk.Location = new Point(116, 70);
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Location = new Point(197, 70);
            this.buttonCancel.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(284, 105);
            this.Controls.Add(labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "AdminPassword";
            this.Text = "Expert mode";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Only this handler sets the flag, so Cancel, Escape or closing the window leave
            // OkPressed false.
            bOkPressed = true;
            this.Close();
        }

        /// <summary>
        /// True when the dialog was left with OK.
        /// </summary>
        public bool OkPressed()
        {
            return bOkPressed;
        }

        /// <summary>
        /// Checks the entered password against the AdminPassword setting.
        /// </summary>
        public bool VerifyAdminPassword()
        {
            object adminPassword = null;
            try
            {
                // A read failure is only logged, so the value stays null and the check below
                // refuses every entry.
                adminPassword = OsmRegistry.Registry.getValue(ADMIN_PASSWORD_SETTING, OsmRegistry.RegistrySection.LOCAL_MACHINE);
            }
            catch (Exception ex)
            {
                Logging.LoggingHandler.ExceptionLog(ex, Logging.EXCEPTIONPOLICY.LOG_ONLY);
            }
            // A stored value that is not a string also becomes null here and is refused.
            string password = adminPassword as string;
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            // String equality is ordinal, so case and spaces must match exactly.
            return textBoxPassword.Text == password;
        }
    }
}
