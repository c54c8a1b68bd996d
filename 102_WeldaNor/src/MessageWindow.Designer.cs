namespace WeldaNor
{
    partial class MessageWindow
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageWindow));
            events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(components);
            bars = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(components);
            barStandard = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            cmdSaveToFile = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            cmdClearLog = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            cmdAutoScroll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            cmdWordWrap = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            cmdDataView = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            popupDataView = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(components);
            cmdDataViewDontDisplay = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            cmdDataViewOnRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            cmdDataViewOnBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            chkEnableLogging = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
            barDockControl1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControl2 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControl3 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            barDockControl4 = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            ilBars = new System.Windows.Forms.ImageList(components);
            cmdExpandAll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            cmdCollapseAll = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            tlLogItems = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            colMessage = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            colCategory = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            colHasData = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            colData = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            colTimeStamp = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            colIndex = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            memLogItem = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemMemoEdit();
            popupLogItems = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(components);
            dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
            pnlFull = new System.Windows.Forms.Panel();
            pnlLogItems = new System.Windows.Forms.Panel();
            split = new System.Windows.Forms.Splitter();
            pnlDataView = new System.Windows.Forms.Panel();
            memDataView = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
            status = new System.Windows.Forms.StatusBar();
            tmrAutoScroll = new System.Windows.Forms.Timer(components);
            ((System.ComponentModel.ISupportInitialize)(events)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(bars)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(popupDataView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tlLogItems)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(memLogItem)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(popupLogItems)).BeginInit();
            pnlFull.SuspendLayout();
            pnlLogItems.SuspendLayout();
            pnlDataView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(memDataView.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            SuspendLayout();
            // 
            // bars
            // 
            bars.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] { barStandard });
            bars.DockControls.Add(barDockControl1);
            bars.DockControls.Add(barDockControl2);
            bars.DockControls.Add(barDockControl3);
            bars.DockControls.Add(barDockControl4);
            bars.Form = this;
            bars.Images = ilBars;
            bars.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] { cmdExpandAll, cmdCollapseAll, cmdSaveToFile, cmdAutoScroll, cmdClearLog, cmdWordWrap, cmdDataView, cmdDataViewOnRight, cmdDataViewOnBottom, cmdDataViewDontDisplay, chkEnableLogging });
            bars.MaxItemId = 12;
            // 
            // barStandard
            // 
            barStandard.BarName = "Standard";
            barStandard.DockCol = 0;
            barStandard.DockRow = 0;
            barStandard.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            barStandard.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdSaveToFile),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdClearLog),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdAutoScroll, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdWordWrap),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdDataView),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(chkEnableLogging)});
            barStandard.OptionsBar.AllowQuickCustomization = false;
            barStandard.OptionsBar.DrawDragBorder = false;
            barStandard.OptionsBar.UseWholeRow = true;
            barStandard.Text = "Standard";
            // 
            // cmdSaveToFile
            // 
            cmdSaveToFile.Caption = "&Save";
            cmdSaveToFile.Glyph = ((System.Drawing.Image)(resources.GetObject("cmdSaveToFile.Glyph")));
            cmdSaveToFile.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("cmdSaveToFile.GlyphDisabled")));
            cmdSaveToFile.Hint = "Save log";
            cmdSaveToFile.Id = 2;
            cmdSaveToFile.Name = "cmdSaveToFile";
            cmdSaveToFile.ItemClick += cmdSaveToFile_ItemClick;
            // 
            // cmdClearLog
            // 
            cmdClearLog.Caption = "&Clear log";
            cmdClearLog.Glyph = ((System.Drawing.Image)(resources.GetObject("cmdClearLog.Glyph")));
            cmdClearLog.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("cmdClearLog.GlyphDisabled")));
            cmdClearLog.Hint = "Clear log";
            cmdClearLog.Id = 4;
            cmdClearLog.Name = "cmdClearLog";
            cmdClearLog.ItemClick += cmdClearLog_ItemClick;
            // 
            // cmdAutoScroll
            // 
            cmdAutoScroll.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            cmdAutoScroll.Caption = "&Auto scroll";
            cmdAutoScroll.Glyph = ((System.Drawing.Image)(resources.GetObject("cmdAutoScroll.Glyph")));
            cmdAutoScroll.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("cmdAutoScroll.GlyphDisabled")));
            cmdAutoScroll.Hint = "Auto scroll";
            cmdAutoScroll.Id = 3;
            cmdAutoScroll.Name = "cmdAutoScroll";
            // 
            // cmdWordWrap
            // 
            cmdWordWrap.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            cmdWordWrap.Caption = "&Word wrap";
            cmdWordWrap.Glyph = ((System.Drawing.Image)(resources.GetObject("cmdWordWrap.Glyph")));
            cmdWordWrap.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("cmdWordWrap.GlyphDisabled")));
            cmdWordWrap.Hint = "Word wrap";
            cmdWordWrap.Id = 6;
            cmdWordWrap.Name = "cmdWordWrap";
            cmdWordWrap.DownChanged += cmdWordWrap_DownChanged;
            // 
            // cmdDataView
            // 
            cmdDataView.ActAsDropDown = true;
            cmdDataView.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.DropDown;
            cmdDataView.Caption = "&Data View";
            cmdDataView.DropDownControl = popupDataView;
            cmdDataView.Glyph = ((System.Drawing.Image)(resources.GetObject("cmdDataView.Glyph")));
            cmdDataView.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("cmdDataView.GlyphDisabled")));
            cmdDataView.Hint = "Data view";
            cmdDataView.Id = 7;
            cmdDataView.Name = "cmdDataView";
            // 
            // popupDataView
            // 
            popupDataView.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdDataViewDontDisplay),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdDataViewOnRight),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdDataViewOnBottom)});
            popupDataView.Manager = bars;
            popupDataView.Name = "popupDataView";
            // 
            // cmdDataViewDontDisplay
            // 
            cmdDataViewDontDisplay.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            cmdDataViewDontDisplay.Caption = "&Don't Display";
            cmdDataViewDontDisplay.Down = true;
            cmdDataViewDontDisplay.GroupIndex = 1;
            cmdDataViewDontDisplay.Id = 10;
            cmdDataViewDontDisplay.Name = "cmdDataViewDontDisplay";
            cmdDataViewDontDisplay.DownChanged += cmdDataViewDontDisplay_DownChanged;
            // 
            // cmdDataViewOnRight
            // 
            cmdDataViewOnRight.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            cmdDataViewOnRight.Caption = "On &Right";
            cmdDataViewOnRight.GroupIndex = 1;
            cmdDataViewOnRight.Id = 8;
            cmdDataViewOnRight.Name = "cmdDataViewOnRight";
            cmdDataViewOnRight.DownChanged += cmdDataViewOnRight_DownChanged;
            // 
            // cmdDataViewOnBottom
            // 
            cmdDataViewOnBottom.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            cmdDataViewOnBottom.Caption = "On &Bottom";
            cmdDataViewOnBottom.GroupIndex = 1;
            cmdDataViewOnBottom.Id = 9;
            cmdDataViewOnBottom.Name = "cmdDataViewOnBottom";
            cmdDataViewOnBottom.DownChanged += cmdDataViewOnBottom_DownChanged;
            // 
            // chkEnableLogging
            // 
            chkEnableLogging.Caption = "Enable";
            chkEnableLogging.Checked = true;
            chkEnableLogging.Hint = "Enables/Disables message logging.";
            chkEnableLogging.Id = 11;
            chkEnableLogging.ImageIndex = 0;
            chkEnableLogging.Name = "chkEnableLogging";
            chkEnableLogging.CheckedChanged += chkEnableLogging_CheckedChanged;
            // 
            // ilBars
            // 
            ilBars.ImageStream = (System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilBars.ImageStream"));
            ilBars.TransparentColor = System.Drawing.Color.White;
            ilBars.Images.SetKeyName(0, "");
            ilBars.Images.SetKeyName(1, "");
            // 
            // cmdExpandAll
            // 
            cmdExpandAll.Caption = "&Expand all";
            cmdExpandAll.Id = 0;
            cmdExpandAll.Name = "cmdExpandAll";
            cmdExpandAll.ItemClick += cmdExpandAll_ItemClick;
            // 
            // cmdCollapseAll
            // 
            cmdCollapseAll.Caption = "&Collapse all";
            cmdCollapseAll.Id = 1;
            cmdCollapseAll.Name = "cmdCollapseAll";
            cmdCollapseAll.ItemClick += cmdCollapseAll_ItemClick;
            // 
            // tlLogItems
            // 
            tlLogItems.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            colMessage,
            colCategory,
            colHasData,
            colData,
            colTimeStamp,
            colIndex});
            tlLogItems.Dock = System.Windows.Forms.DockStyle.Fill;
            tlLogItems.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            tlLogItems.KeyFieldName = "Index";
            tlLogItems.Location = new System.Drawing.Point(0, 0);
            tlLogItems.Name = "tlLogItems";
            tlLogItems.OptionsBehavior.Editable = false;
            tlLogItems.OptionsBehavior.ShowToolTips = false;
            tlLogItems.OptionsView.ShowHorzLines = false;
            tlLogItems.OptionsView.ShowIndicator = false;
            tlLogItems.ParentFieldName = "ParentIndex";
            tlLogItems.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] { memLogItem });
            tlLogItems.RowHeight = 16;
            tlLogItems.Size = new System.Drawing.Size(336, 282);
            tlLogItems.TabIndex = 6;
            tlLogItems.NodeCellStyle += tlLogItems_NodeCellStyle;
            tlLogItems.NodesReloaded += tlLogItems_NodesReloaded;
            tlLogItems.MouseDown += tlLogItems_MouseDown;
            tlLogItems.CustomDrawNodeCell += tlLogItems_CustomDrawNodeCell;
            tlLogItems.FocusedNodeChanged += tlLogItems_FocusedNodeChanged;
            tlLogItems.CustomDrawNodeButton += tlLogItems_CustomDrawNodeButton;
            // 
            // colMessage
            // 
            colMessage.Caption = "Message";
            colMessage.FieldName = "Message";
            colMessage.Name = "colMessage";
            colMessage.OptionsColumn.AllowSort = false;
            colMessage.Visible = true;
            colMessage.VisibleIndex = 0;
            // 
            // colCategory
            // 
            colCategory.Caption = "Category";
            colCategory.FieldName = "Category";
            colCategory.Name = "colCategory";
            colCategory.OptionsColumn.AllowFocus = false;
            colCategory.OptionsColumn.AllowSort = false;
            colCategory.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // colHasData
            // 
            colHasData.Caption = "Has data";
            colHasData.FieldName = "HasData";
            colHasData.Name = "colHasData";
            colHasData.OptionsColumn.AllowFocus = false;
            colHasData.OptionsColumn.AllowSort = false;
            colHasData.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // colData
            // 
            colData.Caption = "Data";
            colData.FieldName = "Data";
            colData.Name = "colData";
            colData.OptionsColumn.AllowFocus = false;
            colData.OptionsColumn.AllowSort = false;
            colData.OptionsColumn.ShowInCustomizationForm = false;
            // 
            // colTimeStamp
            // 
            colTimeStamp.Caption = "Time stamp";
            colTimeStamp.FieldName = "TimeStamp";
            colTimeStamp.Name = "colTimeStamp";
            colTimeStamp.OptionsColumn.AllowFocus = false;
            colTimeStamp.OptionsColumn.AllowSort = false;
            colTimeStamp.Visible = true;
            colTimeStamp.VisibleIndex = 1;
            // 
            // colIndex
            // 
            colIndex.Caption = "Index";
            colIndex.FieldName = "Index";
            colIndex.Name = "colIndex";
            // 
            // memLogItem
            // 
            memLogItem.Appearance.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            memLogItem.Appearance.Options.UseFont = true;
            memLogItem.Name = "memLogItem";
            // 
            // popupLogItems
            // 
            popupLogItems.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdAutoScroll),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdWordWrap),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdExpandAll, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(cmdCollapseAll)});
            popupLogItems.Manager = bars;
            popupLogItems.Name = "popupLogItems";
            // 
            // dlgSaveFile
            // 
            dlgSaveFile.Filter = "ZenmeRix Log Files (*.dxlog)|*.dxlog";
            dlgSaveFile.Title = "Save ZenmeRix Log";
            // 
            // pnlFull
            // 
            pnlFull.Controls.Add(pnlLogItems);
            pnlFull.Controls.Add(split);
            pnlFull.Controls.Add(pnlDataView);
            pnlFull.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlFull.Location = new System.Drawing.Point(0, 24);
            pnlFull.Name = "pnlFull";
            pnlFull.Size = new System.Drawing.Size(496, 282);
            pnlFull.TabIndex = 9;
            // 
            // pnlLogItems
            // 
            pnlLogItems.Controls.Add(tlLogItems);
            pnlLogItems.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlLogItems.Location = new System.Drawing.Point(0, 0);
            pnlLogItems.Name = "pnlLogItems";
            pnlLogItems.Size = new System.Drawing.Size(336, 282);
            pnlLogItems.TabIndex = 11;
            // 
            // split
            // 
            split.Dock = System.Windows.Forms.DockStyle.Right;
            split.Location = new System.Drawing.Point(336, 0);
            split.Name = "split";
            split.Size = new System.Drawing.Size(4, 282);
            split.TabIndex = 8;
            split.TabStop = false;
            split.Visible = false;
            // 
            // pnlDataView
            // 
            pnlDataView.Controls.Add(memDataView);
            pnlDataView.Dock = System.Windows.Forms.DockStyle.Right;
            pnlDataView.Location = new System.Drawing.Point(340, 0);
            pnlDataView.Name = "pnlDataView";
            pnlDataView.Size = new System.Drawing.Size(156, 282);
            pnlDataView.TabIndex = 7;
            pnlDataView.Visible = false;
            // 
            // memDataView
            // 
            memDataView.Dock = System.Windows.Forms.DockStyle.Fill;
            memDataView.EditValue = "";
            memDataView.Location = new System.Drawing.Point(0, 0);
            memDataView.Name = "memDataView";
            memDataView.Size = new System.Drawing.Size(156, 282);
            memDataView.TabIndex = 0;
            // 
            // status
            // 
            status.Location = new System.Drawing.Point(0, 306);
            status.Name = "status";
            status.Size = new System.Drawing.Size(496, 22);
            status.SizingGrip = false;
            status.TabIndex = 7;
            status.Text = "0 Items";
            // 
            // tmrAutoScroll
            // 
            tmrAutoScroll.Tick += tmrAutoScroll_Tick;
            // 
            // MessageWindow
            // 
            Controls.Add(pnlFull);
            Controls.Add(status);
            Controls.Add(barDockControl3);
            Controls.Add(barDockControl4);
            Controls.Add(barDockControl2);
            Controls.Add(barDockControl1);
            Image = ((System.Drawing.Bitmap)(resources.GetObject("$this.Image")));
            ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            Name = "MessageWindow";
            Size = new System.Drawing.Size(496, 328);
            HandleCreated += EventLogWindow_HandleCreated;
            ((System.ComponentModel.ISupportInitialize)(events)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(bars)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(popupDataView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tlLogItems)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(memLogItem)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(popupLogItems)).EndInit();
            pnlFull.ResumeLayout(false);
            pnlLogItems.ResumeLayout(false);
            pnlDataView.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(memDataView.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
            ResumeLayout(false);
        }

        #endregion
        private System.ComponentModel.IContainer components;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager bars;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControl1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControl2;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControl3;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControl4;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar barStandard;
        private DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu popupLogItems;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdSaveToFile;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdExpandAll;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdCollapseAll;
        private System.Windows.Forms.SaveFileDialog dlgSaveFile;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdAutoScroll;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdClearLog;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdWordWrap;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdDataView;
        private System.Windows.Forms.Panel pnlDataView;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memDataView;
        private System.Windows.Forms.Splitter split;
        private System.Windows.Forms.Panel pnlLogItems;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlLogItems;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colMessage;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colCategory;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colHasData;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemMemoEdit memLogItem;
        private System.Windows.Forms.Panel pnlFull;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colData;
        private System.Windows.Forms.StatusBar status;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colTimeStamp;
        private DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu popupDataView;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdDataViewOnRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdDataViewOnBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem cmdDataViewDontDisplay;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colIndex;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem chkEnableLogging;
        private System.Windows.Forms.ImageList ilBars;
        private System.Windows.Forms.Timer tmrAutoScroll;
    }
}
