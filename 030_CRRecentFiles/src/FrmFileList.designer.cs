namespace CR_RecentFiles {

	using System;
	using System.Drawing;
	using System.Windows.Forms;

	#region FrmFileList
	public partial class FrmFileList {
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents CREvents;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem itmRemoveEntries;
		private System.Windows.Forms.MenuItem itmCopyFilePaths;
		private System.Windows.Forms.ToolTip ttpList;

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FrmFileList));
			this.cntMenu = new System.Windows.Forms.ContextMenu();
			this.itmFilter = new System.Windows.Forms.MenuItem();
			this.itmDateFilter = new System.Windows.Forms.MenuItem();
			this.itmOptions = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.itmRemoveEntries = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.itmActivateFiles = new System.Windows.Forms.MenuItem();
			this.itmCopyFilePaths = new System.Windows.Forms.MenuItem();
			this.panelFilterTools = new System.Windows.Forms.Panel();
			this.edFilter = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.chbFilter = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.panelDateTools = new System.Windows.Forms.Panel();
			this.edOldVal = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.cmbOldPar = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.edDateTo = new DevExpress.ZenmeRix.Controls.XtraEditors.DateEdit();
			this.edDateFrom = new DevExpress.ZenmeRix.Controls.XtraEditors.DateEdit();
			this.label3 = new System.Windows.Forms.Label();
			this.chbOlder = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chbDateFrom = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.trFiles = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.colFileName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.colLastAccess = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.timeFilterExecute = new System.Windows.Forms.Timer(this.components);
			this.ttpList = new System.Windows.Forms.ToolTip(this.components);
			this.imList = new System.Windows.Forms.ImageList(this.components);
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.CREvents = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
			this.panelFilterTools.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edFilter.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chbFilter.Properties)).BeginInit();
			this.panelDateTools.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edOldVal.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbOldPar.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edDateTo.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edDateFrom.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chbOlder.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chbDateFrom.Properties)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trFiles)).BeginInit();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.CREvents)).BeginInit();
			this.SuspendLayout();
			// 
			// cntMenu
			// 
			this.cntMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.itmFilter,
				this.itmDateFilter,
				this.itmOptions,
				this.menuItem1,
				this.itmRemoveEntries,
				this.menuItem2,
				this.itmActivateFiles,
				this.itmCopyFilePaths});
			this.cntMenu.Popup += new System.EventHandler(this.cntMenu_Popup);
			// 
			// itmFilter
			// 
			this.itmFilter.Checked = true;
			this.itmFilter.Index = 0;
			this.itmFilter.Text = "Show Filter";
			this.itmFilter.Click += new System.EventHandler(this.itmFilter_Click);
			// 
			// itmDateFilter
			// 
			this.itmDateFilter.Index = 1;
			this.itmDateFilter.Text = "Show Date Filter";
			this.itmDateFilter.Click += new System.EventHandler(this.itmDateFilter_Click);
			// 
			// itmOptions
			// 
			this.itmOptions.Index = 2;
			this.itmOptions.Text = "Show Options";
			this.itmOptions.Click += new System.EventHandler(this.itmOptions_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			this.menuItem1.Text = "-";
			// 
			// itmRemoveEntries
			// 
			this.itmRemoveEntries.Index = 4;
			this.itmRemoveEntries.Text = "Remove Selected Entries from List";
			this.itmRemoveEntries.Click += new System.EventHandler(this.itmRemoveEntries_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 5;
			this.menuItem2.Text = "-";
			// 
			// itmActivateFiles
			// 
			this.itmActivateFiles.Index = 6;
			this.itmActivateFiles.Text = "Activate Files";
			this.itmActivateFiles.Click += new System.EventHandler(this.itmActivateFiles_Click);
			// 
			// itmCopyFilePaths
			// 
			this.itmCopyFilePaths.Index = 7;
			this.itmCopyFilePaths.Text = "Copy file full path(s)";
			this.itmCopyFilePaths.Click += new System.EventHandler(this.itmCopyFilePaths_Click);
			// 
			// panelFilterTools
			// 
			this.panelFilterTools.ContextMenu = this.cntMenu;
			this.panelFilterTools.Controls.Add(this.edFilter);
			this.panelFilterTools.Controls.Add(this.chbFilter);
			this.panelFilterTools.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelFilterTools.DockPadding.All = 4;
			this.panelFilterTools.Location = new System.Drawing.Point(0, 0);
			this.panelFilterTools.Name = "panelFilterTools";
			this.panelFilterTools.Size = new System.Drawing.Size(399, 32);
			this.panelFilterTools.TabIndex = 8;
			// 
			// edFilter
			// 
			this.edFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edFilter.EditValue = "";
			this.edFilter.Location = new System.Drawing.Point(64, 6);
			this.edFilter.Name = "edFilter";
			this.edFilter.Size = new System.Drawing.Size(329, 20);
			this.edFilter.TabIndex = 1;
			this.edFilter.TextChanged += new System.EventHandler(this.edFilter_EditValueChanged);
			// 
			// chbFilter
			// 
			this.chbFilter.Location = new System.Drawing.Point(6, 6);
			this.chbFilter.Name = "chbFilter";
			this.chbFilter.Properties.Caption = "Filter:";
			this.chbFilter.Size = new System.Drawing.Size(62, 18);
			this.chbFilter.TabIndex = 0;
			this.chbFilter.EditValueChanged += new System.EventHandler(this.chbFilter_CheckedChanged);
			// 
			// panelDateTools
			// 
			this.panelDateTools.ContextMenu = this.cntMenu;
			this.panelDateTools.Controls.Add(this.edOldVal);
			this.panelDateTools.Controls.Add(this.cmbOldPar);
			this.panelDateTools.Controls.Add(this.edDateTo);
			this.panelDateTools.Controls.Add(this.edDateFrom);
			this.panelDateTools.Controls.Add(this.label3);
			this.panelDateTools.Controls.Add(this.chbOlder);
			this.panelDateTools.Controls.Add(this.chbDateFrom);
			this.panelDateTools.Controls.Add(this.label1);
			this.panelDateTools.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelDateTools.DockPadding.All = 4;
			this.panelDateTools.Location = new System.Drawing.Point(0, 32);
			this.panelDateTools.Name = "panelDateTools";
			this.panelDateTools.Size = new System.Drawing.Size(399, 79);
			this.panelDateTools.TabIndex = 12;
			// 
			// edOldVal
			// 
			this.edOldVal.EditValue = new decimal(new int[] {
				0,
				0,
				0,
				0});
			this.edOldVal.Location = new System.Drawing.Point(127, 21);
			this.edOldVal.Name = "edOldVal";
			this.edOldVal.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
				new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edOldVal.Properties.DisplayFormat.FormatString = "n0";
			this.edOldVal.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.edOldVal.Properties.Mask.EditMask = "n0";
			this.edOldVal.Size = new System.Drawing.Size(95, 20);
			this.edOldVal.TabIndex = 3;
			this.edOldVal.EditValueChanged += new System.EventHandler(this.edDateFrom_EditValueChanged);
			// 
			// cmbOldPar
			// 
			this.cmbOldPar.EditValue = "Days";
			this.cmbOldPar.Location = new System.Drawing.Point(260, 21);
			this.cmbOldPar.Name = "cmbOldPar";
			this.cmbOldPar.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
				new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbOldPar.Properties.Items.AddRange(new object[] {
				"Days",
				"Months",
				"Years"});
			this.cmbOldPar.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cmbOldPar.Size = new System.Drawing.Size(104, 20);
			this.cmbOldPar.TabIndex = 4;
			this.cmbOldPar.EditValueChanged += new System.EventHandler(this.edDateFrom_EditValueChanged);
			// 
			// edDateTo
			// 
			this.edDateTo.EditValue = new System.DateTime(2004, 1, 8, 0, 0, 0, 0);
			this.edDateTo.Location = new System.Drawing.Point(260, 49);
			this.edDateTo.Name = "edDateTo";
			this.edDateTo.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
				new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.edDateTo.Size = new System.Drawing.Size(104, 20);
			this.edDateTo.TabIndex = 7;
			this.edDateTo.EditValueChanged += new System.EventHandler(this.edDateFrom_EditValueChanged);
			// 
			// edDateFrom
			// 
			this.edDateFrom.EditValue = new System.DateTime(2004, 1, 8, 0, 0, 0, 0);
			this.edDateFrom.Location = new System.Drawing.Point(127, 49);
			this.edDateFrom.Name = "edDateFrom";
			this.edDateFrom.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
				new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.edDateFrom.Size = new System.Drawing.Size(95, 20);
			this.edDateFrom.TabIndex = 6;
			this.edDateFrom.EditValueChanged += new System.EventHandler(this.edDateFrom_EditValueChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(227, 48);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(33, 23);
			this.label3.TabIndex = 32;
			this.label3.Text = "and";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// chbOlder
			// 
			this.chbOlder.Location = new System.Drawing.Point(6, 22);
			this.chbOlder.Name = "chbOlder";
			this.chbOlder.Properties.Caption = "Modified in the last:";
			this.chbOlder.Size = new System.Drawing.Size(142, 18);
			this.chbOlder.TabIndex = 2;
			this.chbOlder.CheckedChanged += new System.EventHandler(this.chbOlder_CheckedChanged);
			// 
			// chbDateFrom
			// 
			this.chbDateFrom.Location = new System.Drawing.Point(6, 49);
			this.chbDateFrom.Name = "chbDateFrom";
			this.chbDateFrom.Properties.Caption = "Modified between:";
			this.chbDateFrom.Size = new System.Drawing.Size(156, 18);
			this.chbDateFrom.TabIndex = 5;
			this.chbDateFrom.CheckedChanged += new System.EventHandler(this.chbDateFrom_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(84, 20);
			this.label1.TabIndex = 36;
			this.label1.Text = "Show Files";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.trFiles);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 111);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(399, 181);
			this.panel1.TabIndex = 14;
			// 
			// trFiles
			// 
			this.trFiles.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
				this.colFileName,
				this.colLastAccess});
			this.trFiles.ContextMenu = this.cntMenu;
			this.trFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.trFiles.Location = new System.Drawing.Point(0, 0);
			this.trFiles.Name = "trFiles";
			this.trFiles.OptionsBehavior.CloseEditorOnLostFocus = false;
			this.trFiles.OptionsBehavior.Editable = false;
			this.trFiles.OptionsBehavior.ExpandNodeOnDrag = false;
			this.trFiles.OptionsBehavior.MoveOnEdit = false;
			this.trFiles.OptionsBehavior.ShowToolTips = false;
			this.trFiles.OptionsSelection.MultiSelect = true;
			this.trFiles.OptionsView.ShowButtons = false;
			this.trFiles.OptionsView.ShowFocusedFrame = false;
			this.trFiles.OptionsView.ShowHorzLines = false;
			this.trFiles.OptionsView.ShowIndicator = false;
			this.trFiles.OptionsView.ShowRoot = false;
			this.trFiles.RowHeight = 21;
			this.trFiles.Size = new System.Drawing.Size(399, 181);
			this.trFiles.TabIndex = 8;
			this.trFiles.MouseLeave += new System.EventHandler(this.trFiles_MouseLeave);
			this.trFiles.DoubleClick += new System.EventHandler(this.trFiles_DoubleClick);
			this.trFiles.MouseHover += new System.EventHandler(this.trFiles_MouseHover);
			this.trFiles.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.trFiles_CompareNodeValues);
			this.trFiles.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trFiles_MouseMove);
			this.trFiles.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.trFiles_CustomDrawNodeCell);
			// 
			// colFileName
			// 
			this.colFileName.Caption = "File Name";
			this.colFileName.FieldName = "Name";
			this.colFileName.Name = "colFileName";
			this.colFileName.OptionsColumn.AllowMove = false;
			this.colFileName.OptionsColumn.AllowSize = false;
			this.colFileName.VisibleIndex = 0;
			this.colFileName.Width = 140;
			// 
			// colLastAccess
			// 
			this.colLastAccess.Caption = "Last Access";
			this.colLastAccess.FieldName = "LastAccess";
			this.colLastAccess.Name = "colLastAccess";
			this.colLastAccess.OptionsColumn.AllowMove = false;
			this.colLastAccess.OptionsColumn.AllowSize = false;
			this.colLastAccess.SortOrder = System.Windows.Forms.SortOrder.Descending;
			this.colLastAccess.VisibleIndex = 1;
			this.colLastAccess.Width = 20;
			// 
			// timeFilterExecute
			// 
			this.timeFilterExecute.Interval = 400;
			this.timeFilterExecute.Tick += new System.EventHandler(this.timeFilterExecute_Tick);
			// 
			// ttpList
			// 
			this.ttpList.AutomaticDelay = 50;
			this.ttpList.AutoPopDelay = 1000;
			this.ttpList.InitialDelay = 50;
			this.ttpList.ReshowDelay = 10;
			// 
			// imList
			// 
			this.imList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imList.ImageSize = new System.Drawing.Size(16, 16);
			this.imList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imList.ImageStream")));
			this.imList.TransparentColor = System.Drawing.Color.Lime;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.btnCancel);
			this.panel2.Controls.Add(this.btnOK);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 292);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(399, 32);
			this.panel2.TabIndex = 15;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(319, 5);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(239, 5);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 9;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// CREvents
			// 
			this.CREvents.KeyPressed += new DevExpress.SolriNex.Core.KeyPressedEventHandler(this.CREvents_KeyPressed);
			// 
			// FrmFileList
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(399, 324);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panelDateTools);
			this.Controls.Add(this.panelFilterTools);
			this.Controls.Add(this.panel2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "FrmFileList";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Recent Files";
			this.Resize += new System.EventHandler(this.FrmFileList_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FrmFileList_Closing);
			this.Load += new System.EventHandler(this.FrmFileList_Load);
			this.Activated += new System.EventHandler(this.FrmFileList_Activated);
			this.Deactivate += new System.EventHandler(this.FrmFileList_Deactivate);
			this.panelFilterTools.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edFilter.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chbFilter.Properties)).EndInit();
			this.panelDateTools.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edOldVal.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbOldPar.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edDateTo.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edDateFrom.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chbOlder.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chbDateFrom.Properties)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trFiles)).EndInit();
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.CREvents)).EndInit();
			this.ResumeLayout(false);
		}
	}
	#endregion{FrmFileList}
}
