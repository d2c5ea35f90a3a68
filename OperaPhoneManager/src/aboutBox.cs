/*
 * Shows a fixed-size about window whose caption, info line and read-only license text come from
 * the constructor. The designer sets placeholder texts, which the Load handler replaces with the
 * stored strings, and OK closes the form.
 */
using System;
using System.Windows.Forms;
using Logging;
using System.Runtime.InteropServices;
using System.Drawing;

namespace OperaPhoneManager
{
	/// <summary>
	/// Zusammenfassung für aboutBox.
	/// </summary>
	public class aboutBox : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Label labelInfo;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>

        private System.Windows.Forms.TextBox licenseBox;

        private System.ComponentModel.Container components;

		string infoText;
		string captionText;
		string licenseText;

		void destroyComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		/// <summary>
		/// If InitializeComponent throws, success stays false and the finally block disposes the
		/// partly built form before the exception propagates.
		/// </summary>
		public aboutBox(string infoText, string captionText, string licenseText)
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//

			bool success = false;

			try
			{
				this.infoText = infoText;
				this.captionText = captionText;
				this.licenseText = licenseText;

				InitializeComponent();
				
				success = true; // setting success == true means that the
								// constructor ran successfully
			}
			finally
			{
				if (success == false)
				{
					base.Dispose(true);
				}
			}
		}

        private void InitializeComponent()
        {
            this.buttonOk = new System.Windows.Forms.Button();
            this.labelInfo = new System.Windows.Forms.Label();
            this.licenseBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(124, 307);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(64, 24);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.AutoSize = true;
            this.labelInfo.Location = new System.Drawing.Point(27, 17);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(45, 13);
            this.labelInfo.TabIndex = 1;
            this.labelInfo.Text = "infoText";
            // 
            // licenseBox
            // 
            this.licenseBox.Location = new System.Drawing.Point(12, 164);
            this.licenseBox.Multiline = true;
            this.licenseBox.Name = "licenseBox";
            this.licenseBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.licenseBox.Size = new System.Drawing.Size(288, 128);
            this.licenseBox.TabIndex = 2;
            this.licenseBox.Text = "euliText\r\nzweite Zeile";
            // 
            // aboutBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 332);
            this.Controls.Add(this.licenseBox);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.buttonOk);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(320, 370);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(320, 370);
            this.Name = "aboutBox";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "captionText";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.aboutBox_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        private void buttonOk_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void aboutBox_Load(object sender, System.EventArgs e)
		{
            labelInfo.Text = infoText;
            licenseBox.Text = licenseText;
			Text = captionText;
			licenseBox.ReadOnly = true;
			// A read-only TextBox takes the grey control colour by default; resetting it to Window
			// keeps the license as readable as an editable box.
			licenseBox.BackColor = System.Drawing.SystemColors.Window;
		}

		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
		{
			if( disposing )
			{
				try
				{
					destroyComponents();
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
