namespace Brirera.Desktop.Module.Forms
{
    partial class AboutForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.Root = new DevExpress.XtraLayout.LayoutControlGroup();
            this.txtCompanyName = new DevExpress.XtraEditors.TextEdit();
            this.layoutCompanyName = new DevExpress.XtraLayout.LayoutControlItem();
            this.txtVersion = new DevExpress.XtraEditors.TextEdit();
            this.layoutVersion = new DevExpress.XtraLayout.LayoutControlItem();
            this.txtDescription = new DevExpress.XtraEditors.MemoEdit();
            this.layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
            this.hyperlinkHelp = new DevExpress.XtraEditors.HyperLinkEdit();
            this.layoutHelp = new DevExpress.XtraLayout.LayoutControlItem();
            this.groupDescription = new DevExpress.XtraLayout.LayoutControlGroup();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Root)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutCompanyName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVersion.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutVersion)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hyperlinkHelp.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutHelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupDescription)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.Controls.Add(this.hyperlinkHelp);
            this.layoutControl1.Controls.Add(this.txtDescription);
            this.layoutControl1.Controls.Add(this.txtVersion);
            this.layoutControl1.Controls.Add(this.txtCompanyName);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.Root = this.Root;
            this.layoutControl1.Size = new System.Drawing.Size(505, 286);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // Root
            // 
            this.Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.Root.GroupBordersVisible = false;
            this.Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutCompanyName,
            this.layoutVersion,
            this.layoutHelp,
            this.groupDescription});
            this.Root.Name = "Root";
            this.Root.Size = new System.Drawing.Size(505, 286);
            this.Root.TextVisible = false;
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.Location = new System.Drawing.Point(99, 12);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Properties.ReadOnly = true;
            this.txtCompanyName.Size = new System.Drawing.Size(394, 20);
            this.txtCompanyName.StyleController = this.layoutControl1;
            this.txtCompanyName.TabIndex = 5;
            // 
            // layoutCompanyName
            // 
            this.layoutCompanyName.Control = this.txtCompanyName;
            this.layoutCompanyName.Location = new System.Drawing.Point(0, 0);
            this.layoutCompanyName.Name = "layoutCompanyName";
            this.layoutCompanyName.Size = new System.Drawing.Size(485, 24);
            this.layoutCompanyName.Text = "Company Name";
            this.layoutCompanyName.TextSize = new System.Drawing.Size(75, 13);
            // 
            // txtVersion
            // 
            this.txtVersion.Location = new System.Drawing.Point(99, 36);
            this.txtVersion.Name = "txtVersion";
            this.txtVersion.Properties.ReadOnly = true;
            this.txtVersion.Size = new System.Drawing.Size(394, 20);
            this.txtVersion.StyleController = this.layoutControl1;
            this.txtVersion.TabIndex = 6;
            // 
            // layoutVersion
            // 
            this.layoutVersion.Control = this.txtVersion;
            this.layoutVersion.Location = new System.Drawing.Point(0, 24);
            this.layoutVersion.Name = "layoutVersion";
            this.layoutVersion.Size = new System.Drawing.Size(485, 24);
            this.layoutVersion.Text = "Version";
            this.layoutVersion.TextSize = new System.Drawing.Size(75, 13);
            // 
            // txtDescription
            // 
            this.txtDescription.Location = new System.Drawing.Point(24, 117);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Properties.ReadOnly = true;
            this.txtDescription.Size = new System.Drawing.Size(457, 145);
            this.txtDescription.StyleController = this.layoutControl1;
            this.txtDescription.TabIndex = 7;
            // 
            // layoutControlItem3
            // 
            this.layoutControlItem3.Control = this.txtDescription;
            this.layoutControlItem3.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItem3.Name = "layoutControlItem3";
            this.layoutControlItem3.Size = new System.Drawing.Size(461, 149);
            this.layoutControlItem3.Text = "Description";
            this.layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem3.TextVisible = false;
            // 
            // hyperlinkHelp
            // 
            this.hyperlinkHelp.Location = new System.Drawing.Point(99, 60);
            this.hyperlinkHelp.Name = "hyperlinkHelp";
            this.hyperlinkHelp.Properties.ReadOnly = true;
            this.hyperlinkHelp.Size = new System.Drawing.Size(394, 20);
            this.hyperlinkHelp.StyleController = this.layoutControl1;
            this.hyperlinkHelp.TabIndex = 9;
            this.hyperlinkHelp.Click += new System.EventHandler(this.hyperlinkHelp_Click);
            // 
            // layoutHelp
            // 
            this.layoutHelp.Control = this.hyperlinkHelp;
            this.layoutHelp.Location = new System.Drawing.Point(0, 48);
            this.layoutHelp.Name = "layoutHelp";
            this.layoutHelp.Size = new System.Drawing.Size(485, 24);
            this.layoutHelp.Text = "Help";
            this.layoutHelp.TextSize = new System.Drawing.Size(75, 13);
            // 
            // groupDescription
            // 
            this.groupDescription.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItem3});
            this.groupDescription.Location = new System.Drawing.Point(0, 72);
            this.groupDescription.Name = "groupDescription";
            this.groupDescription.Size = new System.Drawing.Size(485, 194);
            this.groupDescription.Text = "Description";
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(505, 286);
            this.Controls.Add(this.layoutControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.Text = "About";
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Root)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCompanyName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutCompanyName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtVersion.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutVersion)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDescription.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hyperlinkHelp.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutHelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupDescription)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraEditors.HyperLinkEdit hyperlinkHelp;
        private DevExpress.XtraEditors.MemoEdit txtDescription;
        private DevExpress.XtraEditors.TextEdit txtVersion;
        private DevExpress.XtraEditors.TextEdit txtCompanyName;
        private DevExpress.XtraLayout.LayoutControlItem layoutCompanyName;
        private DevExpress.XtraLayout.LayoutControlItem layoutVersion;
        private DevExpress.XtraLayout.LayoutControlItem layoutHelp;
        private DevExpress.XtraLayout.LayoutControlGroup groupDescription;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    }
}
