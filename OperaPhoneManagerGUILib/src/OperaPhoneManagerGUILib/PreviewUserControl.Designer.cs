namespace OperaPhoneManagerGUILib
{
    partial class PreviewUserControl
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewUserControl));
            this.previewOpenFileDlg = new System.Windows.Forms.OpenFileDialog();
            this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
            this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
            this.picturePreviewMenu = new System.Windows.Forms.ToolStrip();
            this.picturePreviewButtonA = new System.Windows.Forms.ToolStripButton();
            this.picturePreviewButtonB = new System.Windows.Forms.ToolStripButton();
            this.picturePreviewButtonC = new System.Windows.Forms.ToolStripButton();
            this.picturePreviewButtonD = new System.Windows.Forms.ToolStripButton();
            this.soundPreviewMenu = new System.Windows.Forms.ToolStrip();
            this.soundPreviewButtonA = new System.Windows.Forms.ToolStripButton();
            this.soundPreviewButtonB = new System.Windows.Forms.ToolStripButton();
            this.soundPreviewButtonC = new System.Windows.Forms.ToolStripButton();
            this.textPreviewMenu = new System.Windows.Forms.ToolStrip();
            this.panel1 = new System.Windows.Forms.Panel();
            this.soundPreviewProgress = new System.Windows.Forms.ProgressBar();
            this.textPreviewBox = new System.Windows.Forms.RichTextBox();
            this.soundPreviewBox = new System.Windows.Forms.PictureBox();
            this.picturePreviewBox = new System.Windows.Forms.PictureBox();
            this.picturePreviewMenu.SuspendLayout();
            this.soundPreviewMenu.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.soundPreviewBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picturePreviewBox)).BeginInit();
            this.SuspendLayout();
            // 
            // previewOpenFileDlg
            // 
            resources.ApplyResources(this.previewOpenFileDlg, "previewOpenFileDlg");
            // 
            // BottomToolStripPanel
            // 
            this.BottomToolStripPanel.AccessibleDescription = null;
            this.BottomToolStripPanel.AccessibleName = null;
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.BackgroundImage = null;
            this.BottomToolStripPanel.Font = null;
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // TopToolStripPanel
            // 
            this.TopToolStripPanel.AccessibleDescription = null;
            this.TopToolStripPanel.AccessibleName = null;
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.BackgroundImage = null;
            this.TopToolStripPanel.Font = null;
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // RightToolStripPanel
            // 
            this.RightToolStripPanel.AccessibleDescription = null;
            this.RightToolStripPanel.AccessibleName = null;
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.BackgroundImage = null;
            this.RightToolStripPanel.Font = null;
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // LeftToolStripPanel
            // 
            this.LeftToolStripPanel.AccessibleDescription = null;
            this.LeftToolStripPanel.AccessibleName = null;
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.BackgroundImage = null;
            this.LeftToolStripPanel.Font = null;
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            // 
            // ContentPanel
            // 
            this.ContentPanel.AccessibleDescription = null;
            this.ContentPanel.AccessibleName = null;
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            this.ContentPanel.BackgroundImage = null;
            this.ContentPanel.Font = null;
            // 
            // picturePreviewMenu
            // 
            this.picturePreviewMenu.AccessibleDescription = null;
            this.picturePreviewMenu.AccessibleName = null;
            resources.ApplyResources(this.picturePreviewMenu, "picturePreviewMenu");
            this.picturePreviewMenu.BackgroundImage = null;
            this.picturePreviewMenu.Font = null;
            this.picturePreviewMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.picturePreviewMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.picturePreviewButtonA,
            this.picturePreviewButtonB,
            this.picturePreviewButtonC,
            this.picturePreviewButtonD});
            this.picturePreviewMenu.Name = "picturePreviewMenu";
            this.picturePreviewMenu.Stretch = true;
            // 
            // picturePreviewButtonA
            // 
            this.picturePreviewButtonA.AccessibleDescription = null;
            this.picturePreviewButtonA.AccessibleName = null;
            resources.ApplyResources(this.picturePreviewButtonA, "picturePreviewButtonA");
            this.picturePreviewButtonA.BackgroundImage = null;
            this.picturePreviewButtonA.Name = "picturePreviewButtonA";
            this.picturePreviewButtonA.Click += new System.EventHandler(this.picturePreviewButtonA_Click);
            // 
            // picturePreviewButtonB
            // 
            this.picturePreviewButtonB.AccessibleDescription = null;
            this.picturePreviewButtonB.AccessibleName = null;
            resources.ApplyResources(this.picturePreviewButtonB, "picturePreviewButtonB");
            this.picturePreviewButtonB.BackgroundImage = null;
            this.picturePreviewButtonB.Name = "picturePreviewButtonB";
            this.picturePreviewButtonB.Click += new System.EventHandler(this.picturePreviewButtonB_Click);
            // 
            // picturePreviewButtonC
            // 
            this.picturePreviewButtonC.AccessibleDescription = null;
            this.picturePreviewButtonC.AccessibleName = null;
            resources.ApplyResources(this.picturePreviewButtonC, "picturePreviewButtonC");
            this.picturePreviewButtonC.BackgroundImage = null;
            this.picturePreviewButtonC.Name = "picturePreviewButtonC";
            this.picturePreviewButtonC.Click += new System.EventHandler(this.picturePreviewButtonC_Click);
            // 
            // picturePreviewButtonD
            // 
            this.picturePreviewButtonD.AccessibleDescription = null;
            this.picturePreviewButtonD.AccessibleName = null;
            resources.ApplyResources(this.picturePreviewButtonD, "picturePreviewButtonD");
            this.picturePreviewButtonD.BackgroundImage = null;
            this.picturePreviewButtonD.Name = "picturePreviewButtonD";
            this.picturePreviewButtonD.Click += new System.EventHandler(this.picturePreviewButtonD_Click);
            // 
            // soundPreviewMenu
            // 
            this.soundPreviewMenu.AccessibleDescription = null;
            this.soundPreviewMenu.AccessibleName = null;
            resources.ApplyResources(this.soundPreviewMenu, "soundPreviewMenu");
            this.soundPreviewMenu.BackgroundImage = null;
            this.soundPreviewMenu.Font = null;
            this.soundPreviewMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.soundPreviewMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.soundPreviewButtonA,
            this.soundPreviewButtonB,
            this.soundPreviewButtonC});
            this.soundPreviewMenu.Name = "soundPreviewMenu";
            // 
            // soundPreviewButtonA
            // 
            this.soundPreviewButtonA.AccessibleDescription = null;
            this.soundPreviewButtonA.AccessibleName = null;
            resources.ApplyResources(this.soundPreviewButtonA, "soundPreviewButtonA");
            this.soundPreviewButtonA.BackgroundImage = null;
            this.soundPreviewButtonA.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.soundPreviewButtonA.Name = "soundPreviewButtonA";
            this.soundPreviewButtonA.Click += new System.EventHandler(this.soundPreviewButtonA_Click);
            // 
            // soundPreviewButtonB
            // 
            this.soundPreviewButtonB.AccessibleDescription = null;
            this.soundPreviewButtonB.AccessibleName = null;
            resources.ApplyResources(this.soundPreviewButtonB, "soundPreviewButtonB");
            this.soundPreviewButtonB.BackgroundImage = null;
            this.soundPreviewButtonB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.soundPreviewButtonB.Name = "soundPreviewButtonB";
            this.soundPreviewButtonB.Click += new System.EventHandler(this.soundPreviewButtonB_Click);
            // 
            // soundPreviewButtonC
            // 
            this.soundPreviewButtonC.AccessibleDescription = null;
            this.soundPreviewButtonC.AccessibleName = null;
            resources.ApplyResources(this.soundPreviewButtonC, "soundPreviewButtonC");
            this.soundPreviewButtonC.BackgroundImage = null;
            this.soundPreviewButtonC.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.soundPreviewButtonC.Name = "soundPreviewButtonC";
            this.soundPreviewButtonC.Click += new System.EventHandler(this.soundPreviewButtonC_Click);
            // 
            // textPreviewMenu
            // 
            this.textPreviewMenu.AccessibleDescription = null;
            this.textPreviewMenu.AccessibleName = null;
            resources.ApplyResources(this.textPreviewMenu, "textPreviewMenu");
            this.textPreviewMenu.BackgroundImage = null;
            this.textPreviewMenu.Font = null;
            this.textPreviewMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.textPreviewMenu.Name = "textPreviewMenu";
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = null;
            this.panel1.AccessibleName = null;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackgroundImage = null;
            this.panel1.Controls.Add(this.soundPreviewProgress);
            this.panel1.Controls.Add(this.textPreviewBox);
            this.panel1.Controls.Add(this.soundPreviewBox);
            this.panel1.Controls.Add(this.picturePreviewBox);
            this.panel1.Font = null;
            this.panel1.Name = "panel1";
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            this.panel1.SizeChanged += new System.EventHandler(this.panel1_SizeChanged);
            // 
            // soundPreviewProgress
            // 
            this.soundPreviewProgress.AccessibleDescription = null;
            this.soundPreviewProgress.AccessibleName = null;
            resources.ApplyResources(this.soundPreviewProgress, "soundPreviewProgress");
            this.soundPreviewProgress.BackgroundImage = null;
            this.soundPreviewProgress.Font = null;
            this.soundPreviewProgress.Name = "soundPreviewProgress";
            // 
            // textPreviewBox
            // 
            this.textPreviewBox.AccessibleDescription = null;
            this.textPreviewBox.AccessibleName = null;
            resources.ApplyResources(this.textPreviewBox, "textPreviewBox");
            this.textPreviewBox.BackgroundImage = null;
            this.textPreviewBox.Font = null;
            this.textPreviewBox.Name = "textPreviewBox";
            // 
            // soundPreviewBox
            // 
            this.soundPreviewBox.AccessibleDescription = null;
            this.soundPreviewBox.AccessibleName = null;
            resources.ApplyResources(this.soundPreviewBox, "soundPreviewBox");
            this.soundPreviewBox.BackgroundImage = null;
            this.soundPreviewBox.Font = null;
            this.soundPreviewBox.ImageLocation = null;
            this.soundPreviewBox.Name = "soundPreviewBox";
            this.soundPreviewBox.TabStop = false;
            // 
            // picturePreviewBox
            // 
            this.picturePreviewBox.AccessibleDescription = null;
            this.picturePreviewBox.AccessibleName = null;
            resources.ApplyResources(this.picturePreviewBox, "picturePreviewBox");
            this.picturePreviewBox.BackgroundImage = null;
            this.picturePreviewBox.Font = null;
            this.picturePreviewBox.ImageLocation = null;
            this.picturePreviewBox.Name = "picturePreviewBox";
            this.picturePreviewBox.TabStop = false;
            // 
            // PreviewUserControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.textPreviewMenu);
            this.Controls.Add(this.soundPreviewMenu);
            this.Controls.Add(this.picturePreviewMenu);
            this.Font = null;
            this.Name = "PreviewUserControl";
            this.Resize += new System.EventHandler(this.PreviewUserControl_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PreviewUserControl_KeyDown);
            this.picturePreviewMenu.ResumeLayout(false);
            this.picturePreviewMenu.PerformLayout();
            this.soundPreviewMenu.ResumeLayout(false);
            this.soundPreviewMenu.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.soundPreviewBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picturePreviewBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.OpenFileDialog previewOpenFileDlg;
        private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
        private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
        private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
        private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
        private System.Windows.Forms.ToolStripContentPanel ContentPanel;
        private System.Windows.Forms.ToolStrip picturePreviewMenu;
        private System.Windows.Forms.ToolStripButton picturePreviewButtonA;
        private System.Windows.Forms.ToolStripButton picturePreviewButtonB;
        private System.Windows.Forms.ToolStripButton picturePreviewButtonC;
        private System.Windows.Forms.ToolStrip soundPreviewMenu;
        private System.Windows.Forms.ToolStrip textPreviewMenu;
        private System.Windows.Forms.ToolStripButton soundPreviewButtonA;
        private System.Windows.Forms.ToolStripButton soundPreviewButtonB;
        private System.Windows.Forms.ToolStripButton soundPreviewButtonC;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ProgressBar soundPreviewProgress;
        private System.Windows.Forms.RichTextBox textPreviewBox;
        private System.Windows.Forms.PictureBox soundPreviewBox;
        private System.Windows.Forms.PictureBox picturePreviewBox;
        private System.Windows.Forms.ToolStripButton picturePreviewButtonD;
    }
}
