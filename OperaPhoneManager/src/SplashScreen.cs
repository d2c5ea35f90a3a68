/*
 * Shows a borderless, centred splash window that fills its client area with an image loaded from
 * the form's resources. IsActive records whether the window is still usable: it is set only after
 * InitializeComponent succeeds, and it is cleared by KillMe and by the FormClosing handler.
 * Because of that flag, a second close request does nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace OperaPhoneManager
{
    /// <summary>
    /// Zusammenfassung für SplashScreen.
    /// </summary>
    public class SplashScreen : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox pictureBox1;
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Stays false if construction failed, which lets callers tell a disposed splash from a
        /// live one.
        /// </summary>
        public bool IsActive = false;
        public SplashScreen()
        {
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            try
            {
                InitializeComponent();
                IsActive = true;
            }
            catch
            {
                // Any failure while building the form disposes it at once instead of throwing to
                // the caller.
                this.Dispose();
            }
        }

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        private void DisposeMe()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Matches the EventHandler signature so it can be hooked directly to an event; the
        /// IsActive check ensures Close runs at most once.
        /// </summary>
        public void KillMe(object o, EventArgs e)
        {
            if (IsActive)
            {
                IsActive = false;
                this.Close();
            }            
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        public void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();                                                
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(-1, -1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(644, 405);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.UseWaitCursor = true;
            this.pictureBox1.WaitOnLoad = true;
            // 
            // SplashScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(642, 403);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.UseWaitCursor = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SplashScreen_FormClosing);                  
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private void SplashScreen_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Covers closes that bypass KillMe, keeping IsActive accurate however the form ends.
            IsActive = false;
        }

        /// <summary>
        /// Static slot that can hold one shared splash instance; it starts out null.
        /// </summary>
        public static SplashScreen theSplashScreen = null;


        protected override void Dispose(bool disposing) {
            if (disposing) {
                try { 
                    

                    // Releases the designer container first; the finally block guarantees the base
                    // form is still disposed if that throws.
                    DisposeMe();

                    // Microsoft Code Analysis correctly suggested that Controls should not be disposed manually,
                    // since they may have already been added to a control that is already disposed.

                } finally {
                    base.Dispose(true);
                }
            } else {
                base.Dispose(false);
            }
        }


    }
}
