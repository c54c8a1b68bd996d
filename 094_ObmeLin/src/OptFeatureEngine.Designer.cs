namespace ObmeLin
{
    partial class OptFeatureEngine
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptFeatureEngine));
			this.rbtnVSShortcut = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.rbtnDXShortcut = new System.Windows.Forms.RadioButton();
			this.rbtnTemplatesNotApply = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.rbtnTemplatesApply = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.cbShowWindow = new System.Windows.Forms.CheckBox();
			this.tlFeatures = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.tlcName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.tlcDecription = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.imgsStatus = new System.Windows.Forms.ImageList(this.components);
			this.legendPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl2 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl3 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.labelControl4 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tlFeatures)).BeginInit();
			this.legendPanel.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// rbtnVSShortcut
			// 
			this.rbtnVSShortcut.AutoSize = true;
			this.rbtnVSShortcut.Location = new System.Drawing.Point(3, 26);
			this.rbtnVSShortcut.Name = "rbtnVSShortcut";
			this.rbtnVSShortcut.Size = new System.Drawing.Size(181, 17);
			this.rbtnVSShortcut.TabIndex = 1;
			this.rbtnVSShortcut.TabStop = true;
			this.rbtnVSShortcut.Text = "Default to Visual Studio shortcuts";
			this.rbtnVSShortcut.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label1.Location = new System.Drawing.Point(3, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(193, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "When conflicting shortcuts exist:";
			// 
			// rbtnDXShortcut
			// 
			this.rbtnDXShortcut.AutoSize = true;
			this.rbtnDXShortcut.Location = new System.Drawing.Point(3, 3);
			this.rbtnDXShortcut.Name = "rbtnDXShortcut";
			this.rbtnDXShortcut.Size = new System.Drawing.Size(157, 17);
			this.rbtnDXShortcut.TabIndex = 0;
			this.rbtnDXShortcut.TabStop = true;
			this.rbtnDXShortcut.Text = "Default to ZenmeRix shortcuts";
			this.rbtnDXShortcut.UseVisualStyleBackColor = true;
			// 
			// rbtnTemplatesNotApply
			// 
			this.rbtnTemplatesNotApply.AutoSize = true;
			this.rbtnTemplatesNotApply.Location = new System.Drawing.Point(3, 26);
			this.rbtnTemplatesNotApply.Name = "rbtnTemplatesNotApply";
			this.rbtnTemplatesNotApply.Size = new System.Drawing.Size(111, 17);
			this.rbtnTemplatesNotApply.TabIndex = 5;
			this.rbtnTemplatesNotApply.TabStop = true;
			this.rbtnTemplatesNotApply.Text = "Prevent execution";
			this.rbtnTemplatesNotApply.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.label2.Location = new System.Drawing.Point(3, 88);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(192, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "When feature is being executed:";
			// 
			// rbtnTemplatesApply
			// 
			this.rbtnTemplatesApply.AutoSize = true;
			this.rbtnTemplatesApply.Location = new System.Drawing.Point(3, 3);
			this.rbtnTemplatesApply.Name = "rbtnTemplatesApply";
			this.rbtnTemplatesApply.Size = new System.Drawing.Size(99, 17);
			this.rbtnTemplatesApply.TabIndex = 4;
			this.rbtnTemplatesApply.TabStop = true;
			this.rbtnTemplatesApply.Text = "Allow execution";
			this.rbtnTemplatesApply.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			this.panel1.AutoSize = true;
			this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel1.Controls.Add(this.rbtnVSShortcut);
			this.panel1.Controls.Add(this.rbtnDXShortcut);
			this.panel1.Location = new System.Drawing.Point(25, 39);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(187, 46);
			this.panel1.TabIndex = 1;
			// 
			// panel2
			// 
			this.panel2.AutoSize = true;
			this.panel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panel2.Controls.Add(this.rbtnTemplatesApply);
			this.panel2.Controls.Add(this.rbtnTemplatesNotApply);
			this.panel2.Location = new System.Drawing.Point(25, 104);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(117, 46);
			this.panel2.TabIndex = 3;
			// 
			// cbShowWindow
			// 
			this.cbShowWindow.AutoSize = true;
			this.cbShowWindow.Location = new System.Drawing.Point(6, 3);
			this.cbShowWindow.Name = "cbShowWindow";
			this.cbShowWindow.Size = new System.Drawing.Size(145, 17);
			this.cbShowWindow.TabIndex = 0;
			this.cbShowWindow.Text = "Show Feature UI window";
			this.cbShowWindow.UseVisualStyleBackColor = true;
			this.cbShowWindow.CheckedChanged += new System.EventHandler(this.cbShowWindow_CheckedChanged);
			// 
			// tlFeatures
			// 
			this.tlFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.tlFeatures.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcName,
            this.tlcDecription});
			this.tlFeatures.Location = new System.Drawing.Point(0, 0);
			this.tlFeatures.Margin = new System.Windows.Forms.Padding(0);
			this.tlFeatures.Name = "tlFeatures";
			this.tlFeatures.OptionsBehavior.Editable = false;
			this.tlFeatures.OptionsBehavior.ImmediateEditor = false;
			this.tlFeatures.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.tlFeatures.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.tlFeatures.OptionsSelection.UseIndicatorForSelection = true;
			this.tlFeatures.OptionsView.AutoCalcPreviewLineCount = true;
			this.tlFeatures.OptionsView.ShowHorzLines = false;
			this.tlFeatures.OptionsView.ShowIndicator = false;
			this.tlFeatures.OptionsView.ShowPreview = true;
			this.tlFeatures.OptionsView.ShowVertLines = false;
			this.tlFeatures.Size = new System.Drawing.Size(697, 484);
			this.tlFeatures.StateImageList = this.imgsStatus;
			this.tlFeatures.TabIndex = 5;
			this.tlFeatures.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlFeatures_CustomDrawNodeCell);
			this.tlFeatures.StateImageClick += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeClickEventHandler(this.tlFeatures_StateImageClick);
			this.tlFeatures.GetStateImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetStateImageEventHandler(this.tlFeatures_GetStateImage);
			// 
			// tlcName
			// 
			this.tlcName.Caption = "Name";
			this.tlcName.FieldName = "Name";
			this.tlcName.Name = "tlcName";
			this.tlcName.Visible = true;
			this.tlcName.VisibleIndex = 0;
			// 
			// tlcDecription
			// 
			this.tlcDecription.Caption = "Description";
			this.tlcDecription.FieldName = "Description";
			this.tlcDecription.Name = "tlcDecription";
			this.tlcDecription.Visible = true;
			this.tlcDecription.VisibleIndex = 1;
			// 
			// imgsStatus
			// 
			this.imgsStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgsStatus.ImageStream")));
			this.imgsStatus.TransparentColor = System.Drawing.Color.Transparent;
			this.imgsStatus.Images.SetKeyName(0, "");
			this.imgsStatus.Images.SetKeyName(1, "");
			this.imgsStatus.Images.SetKeyName(2, "");
			this.imgsStatus.Images.SetKeyName(3, "mixed.bmp");
			// 
			// legendPanel
			// 
			this.legendPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.legendPanel.AutoSize = true;
			this.legendPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.legendPanel.BackColor = System.Drawing.SystemColors.Control;
			this.legendPanel.Controls.Add(this.labelControl1);
			this.legendPanel.Controls.Add(this.labelControl2);
			this.legendPanel.Controls.Add(this.labelControl3);
			this.legendPanel.Controls.Add(this.labelControl4);
			this.legendPanel.Location = new System.Drawing.Point(0, 484);
			this.legendPanel.Margin = new System.Windows.Forms.Padding(0);
			this.legendPanel.Name = "legendPanel";
			this.legendPanel.Size = new System.Drawing.Size(697, 22);
			this.legendPanel.TabIndex = 6;
			// 
			// labelControl1
			// 
			this.labelControl1.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelControl1.Appearance.ImageIndex = 0;
			this.labelControl1.Appearance.ImageList = this.imgsStatus;
			this.labelControl1.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
			this.labelControl1.Location = new System.Drawing.Point(10, 3);
			this.labelControl1.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(242, 16);
			this.labelControl1.TabIndex = 0;
			this.labelControl1.Text = "Show Feature window and apply default action";
			// 
			// labelControl2
			// 
			this.labelControl2.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelControl2.Appearance.ImageIndex = 1;
			this.labelControl2.Appearance.ImageList = this.imgsStatus;
			this.labelControl2.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
			this.labelControl2.Location = new System.Drawing.Point(262, 3);
			this.labelControl2.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(90, 16);
			this.labelControl2.TabIndex = 1;
			this.labelControl2.Text = "Enable Feature";
			// 
			// labelControl3
			// 
			this.labelControl3.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelControl3.Appearance.ImageIndex = 2;
			this.labelControl3.Appearance.ImageList = this.imgsStatus;
			this.labelControl3.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
			this.labelControl3.Location = new System.Drawing.Point(362, 3);
			this.labelControl3.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
			this.labelControl3.Name = "labelControl3";
			this.labelControl3.Size = new System.Drawing.Size(92, 16);
			this.labelControl3.TabIndex = 2;
			this.labelControl3.Text = "Disable Feature";
			// 
			// labelControl4
			// 
			this.labelControl4.Appearance.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelControl4.Appearance.ImageIndex = 3;
			this.labelControl4.Appearance.ImageList = this.imgsStatus;
			this.labelControl4.ImageAlignToText = DevExpress.ZenmeRix.Controls.XtraEditors.ImageAlignToText.LeftCenter;
			this.labelControl4.Location = new System.Drawing.Point(464, 3);
			this.labelControl4.Margin = new System.Windows.Forms.Padding(10, 3, 0, 3);
			this.labelControl4.Name = "labelControl4";
			this.labelControl4.Size = new System.Drawing.Size(129, 16);
			this.labelControl4.TabIndex = 3;
			this.labelControl4.Text = "Mixed (only for groups)";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.tlFeatures, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.legendPanel, 0, 1);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 156);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(697, 506);
			this.tableLayoutPanel1.TabIndex = 7;
			// 
			// OptFeatureEngine
			// 
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.cbShowWindow);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "OptFeatureEngine";
			this.Size = new System.Drawing.Size(706, 665);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptFeatureEngine_PreparePage);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptFeatureEngine_RestoreDefaults);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptFeatureEngine_CommitChanges);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tlFeatures)).EndInit();
			this.legendPanel.ResumeLayout(false);
			this.legendPanel.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton rbtnVSShortcut;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbtnDXShortcut;
        private System.Windows.Forms.RadioButton rbtnTemplatesNotApply;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rbtnTemplatesApply;
		private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox cbShowWindow;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlFeatures;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcName;
		private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn tlcDecription;
        private System.Windows.Forms.ImageList imgsStatus;
		private System.Windows.Forms.FlowLayoutPanel legendPanel;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl1;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl3;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl labelControl4;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
