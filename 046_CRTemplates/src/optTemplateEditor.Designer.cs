using System;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

namespace CR_Templates
{
	public partial class optTemplateEditor : DevExpress.SolriNex.Core.OptionsPage
	{
		/// <summary>
		/// Designer-generated layout; panels are added fill-last so pnlCategory takes the remaining
		/// width.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new ResourceManager(typeof (optTemplateEditor));
			this.tlTemplates = new DevExpress.SolriNex.UserControls.TreeListWithInsideMargins();
			this.tlcName = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.cmTreeview = new System.Windows.Forms.ContextMenu();
			this.miNewTemplate = new System.Windows.Forms.MenuItem();
			this.miNewRootCategory = new System.Windows.Forms.MenuItem();
			this.miNewCategory = new System.Windows.Forms.MenuItem();
			this.miEnabled = new System.Windows.Forms.MenuItem();
			this.miCreateAlias = new System.Windows.Forms.MenuItem();
			this.miDuplicate = new System.Windows.Forms.MenuItem();
			this.miMoveToRoot = new System.Windows.Forms.MenuItem();
			this.miMoveTo = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miRename = new System.Windows.Forms.MenuItem();
			this.miInsertAlias0 = new System.Windows.Forms.MenuItem();
			this.miExport = new System.Windows.Forms.MenuItem();
			this.miImport = new System.Windows.Forms.MenuItem();
			this.miEISeparator = new System.Windows.Forms.MenuItem();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miCopyContext = new System.Windows.Forms.MenuItem();
			this.miPasteContext = new System.Windows.Forms.MenuItem();
			this.miCNSeparator = new System.Windows.Forms.MenuItem();
			this.miCollapseNodes = new System.Windows.Forms.MenuItem();
			this.SelectImages = new System.Windows.Forms.ImageList(this.components);
			this.StateImages = new System.Windows.Forms.ImageList(this.components);
			this.lblTemplateComment = new System.Windows.Forms.Label();
			this.ContextPicker1 = new DevExpress.SolriNex.UserControls.ContextPicker();
			this.lblUseIn1 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.btnNewCategory = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnNewTemplate = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnDeleteNode = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnPrevExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnNextExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnNewExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnDeleteExpansion = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnRaisePriority = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnLowerPriority = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnCmdPaste = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnCmdCursor = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnCmdMarker = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.grpTrigger = new System.Windows.Forms.GroupBox();
			this.rbnSecondaryTrigger = new System.Windows.Forms.RadioButton();
			this.rbnEitherTrigger = new System.Windows.Forms.RadioButton();
			this.rbnPrimaryTrigger = new System.Windows.Forms.RadioButton();
			this.cmbCommand = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.lblTemplate = new System.Windows.Forms.Label();
			this.edDependentNamespaces = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
			this.btnTestActionHint = new System.Windows.Forms.Button();
			this.cbActionHintColor = new DevExpress.ZenmeRix.Controls.XtraEditors.ColorEdit();
			this.edActionHint = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.btnBlockAnchor = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnBrowseBack = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnBrowseForward = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnSearchDeep = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.BarImages = new System.Windows.Forms.ImageList(this.components);
			this.cmEditor = new System.Windows.Forms.ContextMenu();
			this.miInsertAlias = new System.Windows.Forms.MenuItem();
			this.miExpansionUndo = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miInsertCommand = new System.Windows.Forms.MenuItem();
			this.miInsertStringProvider = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miExpansionCut = new System.Windows.Forms.MenuItem();
			this.miExpansionCopy = new System.Windows.Forms.MenuItem();
			this.miExpansionPaste = new System.Windows.Forms.MenuItem();
			this.miExpansionDelete = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miExpansionSelectAll = new System.Windows.Forms.MenuItem();
			this.lblExpansion = new System.Windows.Forms.Label();
			this.chkAutomaticDoubleEquals = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkAutoSemiColon = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkCaseSensitiveTemplateName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblCommand = new System.Windows.Forms.Label();
			this.lblSearch = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.edSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.pnlTemplate = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.lblUseIn = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.label6 = new System.Windows.Forms.Label();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.chkIsMultiFile = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.edTemplateComment = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.pnlExpansionBorder = new System.Windows.Forms.Panel();
			this.edExpansion = new DevExpress.ZenmeRix.Controls.Compona.Windows.Forms.SyntaxBoxControl();
			this.sdExpansion = new DevExpress.ZenmeRix.Controls.Compona.SourceCode.SyntaxDocument(this.components);
			this.chkSuppressLast = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.pnlCategory = new System.Windows.Forms.Panel();
			this.memoCategoryComment = new DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.lblCategory = new System.Windows.Forms.Label();
			this.tlCatTemplates = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.repositoryItemTextEdit2 = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit();
			this.actHntTest = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.actionHint1 = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
			this.SearchTimer = new System.Windows.Forms.Timer(this.components);
			this.dlgSave = new System.Windows.Forms.SaveFileDialog();
			this.dlgOpen = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.tlTemplates)).BeginInit();
			this.grpTrigger.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbCommand.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edDependentNamespaces.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbActionHintColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edActionHint.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutomaticDoubleEquals.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutoSemiColon.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkCaseSensitiveTemplateName.Properties)).BeginInit();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edSearch.Properties)).BeginInit();
			this.pnlTemplate.SuspendLayout();
			this.panel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.lblUseIn.Properties)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkIsMultiFile.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edTemplateComment.Properties)).BeginInit();
			this.pnlExpansionBorder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkSuppressLast.Properties)).BeginInit();
			this.pnlCategory.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.memoCategoryComment.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tlCatTemplates)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntTest)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actionHint1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// tlTemplates
			// 
			this.tlTemplates.AllowDrop = true;
			this.tlTemplates.Appearance.Row.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.tlTemplates.Appearance.Row.Options.UseFont = true;
			this.tlTemplates.Appearance.SelectedRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tlTemplates.Appearance.SelectedRow.Options.UseFont = true;
			this.tlTemplates.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
																														  this.tlcName});
			this.tlTemplates.ContextMenu = this.cmTreeview;
			this.tlTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlTemplates.LeftMargin = 2;
			this.tlTemplates.Location = new System.Drawing.Point(0, 52);
			this.tlTemplates.Name = "tlTemplates";
			this.tlTemplates.OptionsBehavior.AutoNodeHeight = false;
			this.tlTemplates.OptionsBehavior.DragNodes = true;
			this.tlTemplates.OptionsBehavior.EnterMovesNextColumn = true;
			this.tlTemplates.OptionsBehavior.ExpandNodeOnDrag = false;
			this.tlTemplates.OptionsBehavior.KeepSelectedOnClick = false;
			this.tlTemplates.OptionsBehavior.ShowToolTips = false;
			this.tlTemplates.OptionsBehavior.SmartMouseHover = false;
			this.tlTemplates.OptionsView.ShowButtons = false;
			this.tlTemplates.OptionsView.ShowColumns = false;
			this.tlTemplates.OptionsView.ShowHorzLines = false;
			this.tlTemplates.OptionsView.ShowIndicator = false;
			this.tlTemplates.OptionsView.ShowRoot = false;
			this.tlTemplates.OptionsView.ShowVertLines = false;
			this.tlTemplates.RowHeight = 18;
			this.tlTemplates.SelectImageList = this.SelectImages;
			this.tlTemplates.Size = new System.Drawing.Size(160, 428);
			this.tlTemplates.StateImageList = this.StateImages;
			this.tlTemplates.TabIndex = 0;
			this.tlTemplates.TopMargin = 0;
			this.tlTemplates.MouseLeave += new System.EventHandler(this.tlTemplates_MouseLeave);
			this.tlTemplates.DoubleClick += new System.EventHandler(this.tlTemplates_DoubleClick);
			this.tlTemplates.MouseHover += new System.EventHandler(this.tlTemplates_MouseHover);
			this.tlTemplates.CellValueChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.CellValueChangedEventHandler(this.tlTemplates_CellValueChanged);
			this.tlTemplates.BeforeExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeExpandEventHandler(this.tlTemplates_BeforeExpand);
			this.tlTemplates.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlTemplates_CompareNodeValues);
			this.tlTemplates.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlTemplates_FocusedNodeChanged);
			this.tlTemplates.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlTemplates_MouseDown);
			this.tlTemplates.DragDrop += new System.Windows.Forms.DragEventHandler(this.tlTemplates_DragDrop);
			this.tlTemplates.BeforeDragNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeDragNodeEventHandler(this.tlTemplates_BeforeDragNode);
			this.tlTemplates.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tlTemplates_MouseMove);
			this.tlTemplates.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.tlTemplates_ShowingEditor);
			this.tlTemplates.DragOver += new System.Windows.Forms.DragEventHandler(this.tlTemplates_DragOver);
			this.tlTemplates.CalcNodeDragImageIndex += new DevExpress.ZenmeRix.Controls.XtraTreeList.CalcNodeDragImageIndexEventHandler(this.tlTemplates_CalcNodeDragImageIndex);
			this.tlTemplates.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlTemplates_CustomDrawNodeCell);
			this.tlTemplates.GetSelectImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetSelectImageEventHandler(this.tlTemplates_GetSelectImage);
			this.tlTemplates.BeforeCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeCollapseEventHandler(this.tlTemplates_BeforeCollapse);
			this.tlTemplates.CustomDrawNodeImages += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeImagesEventHandler(this.tlTemplates_CustomDrawNodeImages);
			this.tlTemplates.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tlTemplates_KeyUp);
			this.tlTemplates.AfterFocusNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlTemplates_AfterFocusNode);
			this.tlTemplates.ShownEditor += new System.EventHandler(this.tlTemplates_ShownEditor);
			// 
			// tlcName
			// 
			this.tlcName.Caption = "Name";
			this.tlcName.FieldName = "Name";
			this.tlcName.MinWidth = 43;
			this.tlcName.Name = "tlcName";
			this.tlcName.OptionsColumn.AllowMove = false;
			this.tlcName.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.tlcName.OptionsColumn.AllowSize = false;
			this.tlcName.OptionsColumn.ShowInCustomizationForm = false;
			this.tlcName.VisibleIndex = 0;
			this.tlcName.Width = 161;
			// 
			// cmTreeview
			// 
			this.cmTreeview.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.miNewTemplate,
																					   this.miNewRootCategory,
																					   this.miNewCategory,
																					   this.miEnabled,
																					   this.miCreateAlias,
																					   this.miDuplicate,
																					   this.miMoveToRoot,
																					   this.miMoveTo,
																					   this.miRename,
																					   this.miInsertAlias0,
																					   this.miExport,
																					   this.miImport,
																					   this.miEISeparator,
																					   this.miDelete,
																					   this.menuItem5,
																					   this.miCopyContext,
																					   this.miPasteContext,
																					   this.miCNSeparator,
																					   this.miCollapseNodes});
			this.cmTreeview.Popup += new System.EventHandler(this.cmTreeview_Popup);
			// 
			// miNewTemplate
			// 
			this.miNewTemplate.Index = 0;
			this.miNewTemplate.Text = "New Template...";
			this.miNewTemplate.Click += new System.EventHandler(this.btnNewTemplate_Click);
			// 
			// miNewRootCategory
			// 
			this.miNewRootCategory.Index = 1;
			this.miNewRootCategory.Text = "New Root Category...";
			this.miNewRootCategory.Click += new System.EventHandler(this.miNewRootCategory_Click);
			// 
			// miNewCategory
			// 
			this.miNewCategory.Index = 2;
			this.miNewCategory.Text = "New Category...";
			this.miNewCategory.Click += new System.EventHandler(this.btnNewCategory_Click);
			// 
			// miEnabled
			// 
			this.miEnabled.Index = 3;
			this.miEnabled.Text = "Enabled";
			this.miEnabled.Click += new System.EventHandler(this.miEnabled_Click);
			// 
			// miCreateAlias
			// 
			this.miCreateAlias.Index = 4;
			this.miCreateAlias.Text = "Create alias...";
			this.miCreateAlias.Click += new System.EventHandler(this.miCreateAlias_Click);
			// 
			// miDuplicate
			// 
			this.miDuplicate.Index = 5;
			this.miDuplicate.Text = "Create duplicate...";
			this.miDuplicate.Click += new System.EventHandler(this.miDuplicate_Click);
			// 
			// miMoveToRoot
			// 
			this.miMoveToRoot.Index = 6;
			this.miMoveToRoot.Text = "Move to Root";
			this.miMoveToRoot.Click += new System.EventHandler(this.miMoveToRoot_Click);
			// 
			// miMoveTo
			// 
			this.miMoveTo.Index = 7;
			this.miMoveTo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItem2});
			this.miMoveTo.Text = "Move To";
			this.miMoveTo.Popup += new System.EventHandler(this.miMoveTo_Popup);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "asfd";
			// 
			// miRename
			// 
			this.miRename.Index = 8;
			this.miRename.Text = "Rename...";
			this.miRename.Visible = false;
			// 
			// miInsertAlias0
			// 
			this.miInsertAlias0.Index = 9;
			this.miInsertAlias0.Text = "-";
			// 
			// miExport
			// 
			this.miExport.Index = 10;
			this.miExport.Text = "Export Folder...";
			this.miExport.Click += new System.EventHandler(this.miExport_Click);
			// 
			// miImport
			// 
			this.miImport.Index = 11;
			this.miImport.Text = "Import Templates...";
			this.miImport.Click += new System.EventHandler(this.miImport_Click);
			// 
			// miEISeparator
			// 
			this.miEISeparator.Index = 12;
			this.miEISeparator.Text = "-";
			// 
			// miDelete
			// 
			this.miDelete.Index = 13;
			this.miDelete.Text = "Delete";
			this.miDelete.Click += new System.EventHandler(this.btnDeleteNode_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 14;
			this.menuItem5.Text = "-";
			// 
			// miCopyContext
			// 
			this.miCopyContext.Index = 15;
			this.miCopyContext.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftC;
			this.miCopyContext.Text = "Copy Context";
			this.miCopyContext.Click += new System.EventHandler(this.miCopyContext_Click);
			// 
			// miPasteContext
			// 
			this.miPasteContext.Index = 16;
			this.miPasteContext.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftV;
			this.miPasteContext.Text = "Paste Context";
			this.miPasteContext.Click += new System.EventHandler(this.miPasteContext_Click);
			// 
			// miCNSeparator
			// 
			this.miCNSeparator.Index = 17;
			this.miCNSeparator.Text = "-";
			// 
			// miCollapseNodes
			// 
			this.miCollapseNodes.Index = 18;
			this.miCollapseNodes.Text = "Collapse all nodes";
			this.miCollapseNodes.Click += new System.EventHandler(this.miCollapseNodes_Click);
			// 
			// SelectImages
			// 
			this.SelectImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.SelectImages.ImageSize = new System.Drawing.Size(16, 14);
			this.SelectImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SelectImages.ImageStream")));
			this.SelectImages.TransparentColor = System.Drawing.Color.Lime;
			// 
			// StateImages
			// 
			this.StateImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.StateImages.ImageSize = new System.Drawing.Size(16, 16);
			this.StateImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StateImages.ImageStream")));
			this.StateImages.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// lblTemplateComment
			// 
			this.lblTemplateComment.AutoSize = true;
			this.lblTemplateComment.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblTemplateComment.Location = new System.Drawing.Point(0, 32);
			this.lblTemplateComment.Name = "lblTemplateComment";
			this.lblTemplateComment.Size = new System.Drawing.Size(56, 16);
			this.lblTemplateComment.TabIndex = 2;
			this.lblTemplateComment.Text = "&Comment:";
			// 
			// ContextPicker1
			// 
			this.ContextPicker1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.ContextPicker1.HintDisplayTime = 6000;
			this.ContextPicker1.HintWindowWidth = 200;
			this.ContextPicker1.LegendBackground = System.Drawing.SystemColors.Window;
			this.ContextPicker1.LegendFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ContextPicker1.Location = new System.Drawing.Point(0, 24);
			this.ContextPicker1.Name = "ContextPicker1";
			this.ContextPicker1.RootContext = "";
			this.ContextPicker1.ShowHint = true;
			this.ContextPicker1.ShowLegend = true;
			this.ContextPicker1.Size = new System.Drawing.Size(361, 120);
			this.ContextPicker1.TabIndex = 20;
			this.ContextPicker1.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// lblUseIn1
			// 
			this.lblUseIn1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblUseIn1.AutoSize = true;
			this.lblUseIn1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblUseIn1.Location = new System.Drawing.Point(0, 6);
			this.lblUseIn1.Name = "lblUseIn1";
			this.lblUseIn1.Size = new System.Drawing.Size(27, 16);
			this.lblUseIn1.TabIndex = 20;
			this.lblUseIn1.Text = "Use:";
			// 
			// btnNewCategory
			// 
			this.btnNewCategory.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNewCategory.Image = ((System.Drawing.Image)(resources.GetObject("btnNewCategory.Image")));
			this.btnNewCategory.Location = new System.Drawing.Point(3, 28);
			this.btnNewCategory.Name = "btnNewCategory";
			this.btnNewCategory.Size = new System.Drawing.Size(22, 22);
			this.btnNewCategory.TabIndex = 4;
			this.toolTip1.SetToolTip(this.btnNewCategory, "New Category");
			this.btnNewCategory.Click += new System.EventHandler(this.btnNewCategory_Click);
			// 
			// btnNewTemplate
			// 
			this.btnNewTemplate.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNewTemplate.Image = ((System.Drawing.Image)(resources.GetObject("btnNewTemplate.Image")));
			this.btnNewTemplate.Location = new System.Drawing.Point(26, 28);
			this.btnNewTemplate.Name = "btnNewTemplate";
			this.btnNewTemplate.Size = new System.Drawing.Size(24, 22);
			this.btnNewTemplate.TabIndex = 4;
			this.toolTip1.SetToolTip(this.btnNewTemplate, "New Template");
			this.btnNewTemplate.Click += new System.EventHandler(this.btnNewTemplate_Click);
			// 
			// btnDeleteNode
			// 
			this.btnDeleteNode.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnDeleteNode.Image = ((System.Drawing.Image)(resources.GetObject("btnDeleteNode.Image")));
			this.btnDeleteNode.Location = new System.Drawing.Point(51, 28);
			this.btnDeleteNode.Name = "btnDeleteNode";
			this.btnDeleteNode.Size = new System.Drawing.Size(22, 22);
			this.btnDeleteNode.TabIndex = 5;
			this.toolTip1.SetToolTip(this.btnDeleteNode, "Delete");
			this.btnDeleteNode.Click += new System.EventHandler(this.btnDeleteNode_Click);
			// 
			// btnPrevExpansion
			// 
			this.btnPrevExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrevExpansion.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnPrevExpansion.Image = ((System.Drawing.Image)(resources.GetObject("btnPrevExpansion.Image")));
			this.btnPrevExpansion.Location = new System.Drawing.Point(236, 52);
			this.btnPrevExpansion.Name = "btnPrevExpansion";
			this.btnPrevExpansion.Size = new System.Drawing.Size(20, 20);
			this.btnPrevExpansion.TabIndex = 6;
			this.toolTip1.SetToolTip(this.btnPrevExpansion, "Show previous alternate expansion for this template.");
			this.btnPrevExpansion.Click += new System.EventHandler(this.btnPrevExpansion_Click);
			// 
			// btnNextExpansion
			// 
			this.btnNextExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNextExpansion.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNextExpansion.Image = ((System.Drawing.Image)(resources.GetObject("btnNextExpansion.Image")));
			this.btnNextExpansion.Location = new System.Drawing.Point(256, 52);
			this.btnNextExpansion.Name = "btnNextExpansion";
			this.btnNextExpansion.Size = new System.Drawing.Size(20, 20);
			this.btnNextExpansion.TabIndex = 7;
			this.toolTip1.SetToolTip(this.btnNextExpansion, "Show next alternate expansion for this template.");
			this.btnNextExpansion.Click += new System.EventHandler(this.btnNextExpansion_Click);
			// 
			// btnNewExpansion
			// 
			this.btnNewExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnNewExpansion.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnNewExpansion.Image = ((System.Drawing.Image)(resources.GetObject("btnNewExpansion.Image")));
			this.btnNewExpansion.Location = new System.Drawing.Point(276, 52);
			this.btnNewExpansion.Name = "btnNewExpansion";
			this.btnNewExpansion.Size = new System.Drawing.Size(20, 20);
			this.btnNewExpansion.TabIndex = 8;
			this.toolTip1.SetToolTip(this.btnNewExpansion, "Create a new alternate expansion for this template.");
			this.btnNewExpansion.Click += new System.EventHandler(this.btnNewExpansion_Click);
			// 
			// btnDeleteExpansion
			// 
			this.btnDeleteExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnDeleteExpansion.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnDeleteExpansion.Image = ((System.Drawing.Image)(resources.GetObject("btnDeleteExpansion.Image")));
			this.btnDeleteExpansion.Location = new System.Drawing.Point(296, 52);
			this.btnDeleteExpansion.Name = "btnDeleteExpansion";
			this.btnDeleteExpansion.Size = new System.Drawing.Size(20, 20);
			this.btnDeleteExpansion.TabIndex = 9;
			this.toolTip1.SetToolTip(this.btnDeleteExpansion, "Remove this alternate expansion.");
			this.btnDeleteExpansion.Click += new System.EventHandler(this.btnDeleteExpansion_Click);
			// 
			// btnSearch
			// 
			this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearch.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
			this.btnSearch.Location = new System.Drawing.Point(112, 4);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(22, 22);
			this.btnSearch.TabIndex = 2;
			this.toolTip1.SetToolTip(this.btnSearch, "Find next template starting with the specified text.");
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// btnRaisePriority
			// 
			this.btnRaisePriority.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnRaisePriority.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnRaisePriority.Image = ((System.Drawing.Image)(resources.GetObject("btnRaisePriority.Image")));
			this.btnRaisePriority.Location = new System.Drawing.Point(316, 52);
			this.btnRaisePriority.Name = "btnRaisePriority";
			this.btnRaisePriority.Size = new System.Drawing.Size(20, 20);
			this.btnRaisePriority.TabIndex = 10;
			this.toolTip1.SetToolTip(this.btnRaisePriority, "Increase the priority of this alternate expansion.");
			this.btnRaisePriority.Click += new System.EventHandler(this.btnRaisePriority_Click);
			// 
			// btnLowerPriority
			// 
			this.btnLowerPriority.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnLowerPriority.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnLowerPriority.Image = ((System.Drawing.Image)(resources.GetObject("btnLowerPriority.Image")));
			this.btnLowerPriority.Location = new System.Drawing.Point(336, 52);
			this.btnLowerPriority.Name = "btnLowerPriority";
			this.btnLowerPriority.Size = new System.Drawing.Size(20, 20);
			this.btnLowerPriority.TabIndex = 11;
			this.toolTip1.SetToolTip(this.btnLowerPriority, "Decrease the priority of this alternate expansion.");
			this.btnLowerPriority.Click += new System.EventHandler(this.btnLowerPriority_Click);
			// 
			// btnCmdPaste
			// 
			this.btnCmdPaste.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCmdPaste.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnCmdPaste.Image = ((System.Drawing.Image)(resources.GetObject("btnCmdPaste.Image")));
			this.btnCmdPaste.Location = new System.Drawing.Point(0, 176);
			this.btnCmdPaste.LookAndFeel.Style = DevExpress.ZenmeRix.Controls.LookAndFeel.LookAndFeelStyle.UltraFlat;
			this.btnCmdPaste.Name = "btnCmdPaste";
			this.btnCmdPaste.Size = new System.Drawing.Size(22, 22);
			this.btnCmdPaste.TabIndex = 12;
			this.toolTip1.SetToolTip(this.btnCmdPaste, "Insert clipboard paste command.");
			this.btnCmdPaste.Click += new System.EventHandler(this.btnCmdPaste_Click);
			// 
			// btnCmdCursor
			// 
			this.btnCmdCursor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCmdCursor.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnCmdCursor.Image = ((System.Drawing.Image)(resources.GetObject("btnCmdCursor.Image")));
			this.btnCmdCursor.Location = new System.Drawing.Point(22, 176);
			this.btnCmdCursor.Name = "btnCmdCursor";
			this.btnCmdCursor.Size = new System.Drawing.Size(22, 22);
			this.btnCmdCursor.TabIndex = 13;
			this.toolTip1.SetToolTip(this.btnCmdCursor, "Positions the caret (the flashing cursor in the editor) at the specified position." +
				" Only one Caret command is valid per template expansion.");
			this.btnCmdCursor.Click += new System.EventHandler(this.btnCmdCursor_Click);
			// 
			// btnCmdMarker
			// 
			this.btnCmdMarker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnCmdMarker.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnCmdMarker.Image = ((System.Drawing.Image)(resources.GetObject("btnCmdMarker.Image")));
			this.btnCmdMarker.Location = new System.Drawing.Point(68, 176);
			this.btnCmdMarker.Name = "btnCmdMarker";
			this.btnCmdMarker.Size = new System.Drawing.Size(22, 22);
			this.btnCmdMarker.TabIndex = 15;
			this.toolTip1.SetToolTip(this.btnCmdMarker, "Insert drop marker command.");
			this.btnCmdMarker.Click += new System.EventHandler(this.btnCmdMarker_Click);
			// 
			// grpTrigger
			// 
			this.grpTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.grpTrigger.Controls.Add(this.rbnSecondaryTrigger);
			this.grpTrigger.Controls.Add(this.rbnEitherTrigger);
			this.grpTrigger.Controls.Add(this.rbnPrimaryTrigger);
			this.grpTrigger.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.grpTrigger.Location = new System.Drawing.Point(0, 149);
			this.grpTrigger.Name = "grpTrigger";
			this.grpTrigger.Size = new System.Drawing.Size(216, 80);
			this.grpTrigger.TabIndex = 21;
			this.grpTrigger.TabStop = false;
			this.grpTrigger.Text = "&Trigger this template with";
			this.toolTip1.SetToolTip(this.grpTrigger, "The key or keys that will trigger this template.");
			// 
			// rbnSecondaryTrigger
			// 
			this.rbnSecondaryTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rbnSecondaryTrigger.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbnSecondaryTrigger.Location = new System.Drawing.Point(8, 34);
			this.rbnSecondaryTrigger.Name = "rbnSecondaryTrigger";
			this.rbnSecondaryTrigger.Size = new System.Drawing.Size(201, 24);
			this.rbnSecondaryTrigger.TabIndex = 1;
			this.rbnSecondaryTrigger.Text = "Secondary key (shift+space)";
			this.rbnSecondaryTrigger.CheckedChanged += new System.EventHandler(this.BindingChanged);
			// 
			// rbnEitherTrigger
			// 
			this.rbnEitherTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rbnEitherTrigger.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbnEitherTrigger.Location = new System.Drawing.Point(8, 55);
			this.rbnEitherTrigger.Name = "rbnEitherTrigger";
			this.rbnEitherTrigger.Size = new System.Drawing.Size(135, 19);
			this.rbnEitherTrigger.TabIndex = 2;
			this.rbnEitherTrigger.Text = "Either key";
			this.rbnEitherTrigger.CheckedChanged += new System.EventHandler(this.BindingChanged);
			// 
			// rbnPrimaryTrigger
			// 
			this.rbnPrimaryTrigger.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.rbnPrimaryTrigger.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbnPrimaryTrigger.Location = new System.Drawing.Point(8, 15);
			this.rbnPrimaryTrigger.Name = "rbnPrimaryTrigger";
			this.rbnPrimaryTrigger.Size = new System.Drawing.Size(199, 24);
			this.rbnPrimaryTrigger.TabIndex = 0;
			this.rbnPrimaryTrigger.Text = "Primary key (space)";
			this.rbnPrimaryTrigger.CheckedChanged += new System.EventHandler(this.BindingChanged);
			// 
			// cmbCommand
			// 
			this.cmbCommand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cmbCommand.EditValue = "(Select to insert)";
			this.cmbCommand.Location = new System.Drawing.Point(192, 176);
			this.cmbCommand.Name = "cmbCommand";
			this.cmbCommand.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																															  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbCommand.Properties.DropDownRows = 20;
			this.cmbCommand.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cmbCommand.Size = new System.Drawing.Size(148, 20);
			this.cmbCommand.TabIndex = 16;
			this.toolTip1.SetToolTip(this.cmbCommand, "Insert custom command or string provider.");
			this.cmbCommand.SelectedIndexChanged += new System.EventHandler(this.cmbCommand_SelectedIndexChanged);
			// 
			// lblTemplate
			// 
			this.lblTemplate.AutoSize = true;
			this.lblTemplate.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblTemplate.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTemplate.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.lblTemplate.Location = new System.Drawing.Point(0, 0);
			this.lblTemplate.Name = "lblTemplate";
			this.lblTemplate.Size = new System.Drawing.Size(71, 26);
			this.lblTemplate.TabIndex = 0;
			this.lblTemplate.Text = "tmpNm";
			this.toolTip1.SetToolTip(this.lblTemplate, "The name of the selected template.");
			this.lblTemplate.UseMnemonic = false;
			// 
			// edDependentNamespaces
			// 
			this.edDependentNamespaces.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edDependentNamespaces.Location = new System.Drawing.Point(220, 163);
			this.edDependentNamespaces.Name = "edDependentNamespaces";
			this.edDependentNamespaces.Properties.WordWrap = false;
			this.edDependentNamespaces.Size = new System.Drawing.Size(140, 66);
			this.edDependentNamespaces.TabIndex = 22;
			this.toolTip1.SetToolTip(this.edDependentNamespaces, "List any namespaces that are required for this template expansion.");
			this.edDependentNamespaces.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// btnTestActionHint
			// 
			this.btnTestActionHint.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnTestActionHint.Location = new System.Drawing.Point(194, 183);
			this.btnTestActionHint.Name = "btnTestActionHint";
			this.btnTestActionHint.TabIndex = 8;
			this.btnTestActionHint.Text = "Test";
			this.toolTip1.SetToolTip(this.btnTestActionHint, "Click here to test your action hint.");
			this.btnTestActionHint.Click += new System.EventHandler(this.btnTestActionHint_Click);
			// 
			// cbActionHintColor
			// 
			this.cbActionHintColor.EditValue = System.Drawing.Color.Black;
			this.cbActionHintColor.Location = new System.Drawing.Point(0, 184);
			this.cbActionHintColor.Name = "cbActionHintColor";
			this.cbActionHintColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																													   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbActionHintColor.Size = new System.Drawing.Size(184, 20);
			this.cbActionHintColor.TabIndex = 7;
			this.toolTip1.SetToolTip(this.cbActionHintColor, "The color of the action hint associated with this category.");
			this.cbActionHintColor.EditValueChanged += new System.EventHandler(this.BindingChanged);
			// 
			// edActionHint
			// 
			this.edActionHint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edActionHint.Location = new System.Drawing.Point(0, 140);
			this.edActionHint.Name = "edActionHint";
			this.edActionHint.Size = new System.Drawing.Size(328, 20);
			this.edActionHint.TabIndex = 5;
			this.toolTip1.SetToolTip(this.edActionHint, "If specified, this action hint will be displayed when any of the templates in thi" +
				"s category expand.");
			this.edActionHint.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// btnBlockAnchor
			// 
			this.btnBlockAnchor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnBlockAnchor.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnBlockAnchor.Image = ((System.Drawing.Image)(resources.GetObject("btnBlockAnchor.Image")));
			this.btnBlockAnchor.Location = new System.Drawing.Point(44, 176);
			this.btnBlockAnchor.Name = "btnBlockAnchor";
			this.btnBlockAnchor.Size = new System.Drawing.Size(22, 22);
			this.btnBlockAnchor.TabIndex = 14;
			this.toolTip1.SetToolTip(this.btnBlockAnchor, @"Insert a BlockAnchor command (code is selected from this marker to the caret). Only one BlockAnchor command is valid per template expansion.");
			this.btnBlockAnchor.Click += new System.EventHandler(this.btnBlockAnchor_Click);
			// 
			// btnBrowseBack
			// 
			this.btnBrowseBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseBack.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnBrowseBack.Image = ((System.Drawing.Image)(resources.GetObject("btnBrowseBack.Image")));
			this.btnBrowseBack.Location = new System.Drawing.Point(120, 32);
			this.btnBrowseBack.Name = "btnBrowseBack";
			this.btnBrowseBack.Size = new System.Drawing.Size(20, 20);
			this.btnBrowseBack.TabIndex = 7;
			this.toolTip1.SetToolTip(this.btnBrowseBack, "Browse back");
			this.btnBrowseBack.Click += new System.EventHandler(this.btnBrowseBack_Click);
			// 
			// btnBrowseForward
			// 
			this.btnBrowseForward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowseForward.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnBrowseForward.Image = ((System.Drawing.Image)(resources.GetObject("btnBrowseForward.Image")));
			this.btnBrowseForward.Location = new System.Drawing.Point(140, 32);
			this.btnBrowseForward.Name = "btnBrowseForward";
			this.btnBrowseForward.Size = new System.Drawing.Size(20, 20);
			this.btnBrowseForward.TabIndex = 9;
			this.toolTip1.SetToolTip(this.btnBrowseForward, "Browse forward");
			this.btnBrowseForward.Click += new System.EventHandler(this.btnBrowseForward_Click);
			// 
			// btnSearchDeep
			// 
			this.btnSearchDeep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearchDeep.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnSearchDeep.Image = ((System.Drawing.Image)(resources.GetObject("btnSearchDeep.Image")));
			this.btnSearchDeep.Location = new System.Drawing.Point(136, 4);
			this.btnSearchDeep.Name = "btnSearchDeep";
			this.btnSearchDeep.Size = new System.Drawing.Size(22, 22);
			this.btnSearchDeep.TabIndex = 3;
			this.toolTip1.SetToolTip(this.btnSearchDeep, "Find text inside templates.");
			this.btnSearchDeep.Click += new System.EventHandler(this.btnSearchDeep_Click);
			// 
			// BarImages
			// 
			this.BarImages.ImageSize = new System.Drawing.Size(16, 16);
			this.BarImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("BarImages.ImageStream")));
			this.BarImages.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// cmEditor
			// 
			this.cmEditor.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.miInsertAlias,
																					 this.miExpansionUndo,
																					 this.menuItem1,
																					 this.miInsertCommand,
																					 this.miInsertStringProvider,
																					 this.menuItem4,
																					 this.miExpansionCut,
																					 this.miExpansionCopy,
																					 this.miExpansionPaste,
																					 this.miExpansionDelete,
																					 this.menuItem3,
																					 this.miExpansionSelectAll});
			this.cmEditor.Popup += new System.EventHandler(this.cmExpansion_Popup);
			// 
			// miInsertAlias
			// 
			this.miInsertAlias.Index = 0;
			this.miInsertAlias.Text = "Insert Alias...";
			this.miInsertAlias.Click += new System.EventHandler(this.miInsertAlias_Click);
			// 
			// miExpansionUndo
			// 
			this.miExpansionUndo.Index = 1;
			this.miExpansionUndo.Text = "Undo";
			this.miExpansionUndo.Click += new System.EventHandler(this.miExpansionUndo_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// miInsertCommand
			// 
			this.miInsertCommand.Index = 3;
			this.miInsertCommand.Text = "Insert Comand";
			// 
			// miInsertStringProvider
			// 
			this.miInsertStringProvider.Index = 4;
			this.miInsertStringProvider.Text = "Insert StringProvider";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 5;
			this.menuItem4.Text = "-";
			// 
			// miExpansionCut
			// 
			this.miExpansionCut.Index = 6;
			this.miExpansionCut.Text = "Cut";
			this.miExpansionCut.Click += new System.EventHandler(this.miExpansionCut_Click);
			// 
			// miExpansionCopy
			// 
			this.miExpansionCopy.Index = 7;
			this.miExpansionCopy.Text = "Copy";
			this.miExpansionCopy.Click += new System.EventHandler(this.miExpansionCopy_Click);
			// 
			// miExpansionPaste
			// 
			this.miExpansionPaste.Index = 8;
			this.miExpansionPaste.Text = "Paste";
			this.miExpansionPaste.Click += new System.EventHandler(this.miExpansionPaste_Click);
			// 
			// miExpansionDelete
			// 
			this.miExpansionDelete.Index = 9;
			this.miExpansionDelete.Text = "Delete";
			this.miExpansionDelete.Click += new System.EventHandler(this.miExpansionDelete_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 10;
			this.menuItem3.Text = "-";
			// 
			// miExpansionSelectAll
			// 
			this.miExpansionSelectAll.Index = 11;
			this.miExpansionSelectAll.Text = "Select All";
			this.miExpansionSelectAll.Click += new System.EventHandler(this.miExpansionSelectAll_Click);
			// 
			// lblExpansion
			// 
			this.lblExpansion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblExpansion.AutoSize = true;
			this.lblExpansion.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblExpansion.Location = new System.Drawing.Point(0, 56);
			this.lblExpansion.Name = "lblExpansion";
			this.lblExpansion.Size = new System.Drawing.Size(60, 16);
			this.lblExpansion.TabIndex = 4;
			this.lblExpansion.Text = "&Expansion:";
			// 
			// chkAutomaticDoubleEquals
			// 
			this.chkAutomaticDoubleEquals.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkAutomaticDoubleEquals.Location = new System.Drawing.Point(0, 204);
			this.chkAutomaticDoubleEquals.Name = "chkAutomaticDoubleEquals";
			this.chkAutomaticDoubleEquals.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chkAutomaticDoubleEquals.Properties.Appearance.Options.UseForeColor = true;
			this.chkAutomaticDoubleEquals.Properties.Caption = "Auto double equals (\"==\")";
			this.chkAutomaticDoubleEquals.Size = new System.Drawing.Size(204, 18);
			this.chkAutomaticDoubleEquals.TabIndex = 17;
			this.chkAutomaticDoubleEquals.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// chkAutoSemiColon
			// 
			this.chkAutoSemiColon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkAutoSemiColon.Location = new System.Drawing.Point(218, 204);
			this.chkAutoSemiColon.Name = "chkAutoSemiColon";
			this.chkAutoSemiColon.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chkAutoSemiColon.Properties.Appearance.Options.UseForeColor = true;
			this.chkAutoSemiColon.Properties.Caption = "Auto line terminator";
			this.chkAutoSemiColon.Size = new System.Drawing.Size(184, 18);
			this.chkAutoSemiColon.TabIndex = 18;
			this.chkAutoSemiColon.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// chkCaseSensitiveTemplateName
			// 
			this.chkCaseSensitiveTemplateName.Location = new System.Drawing.Point(236, 4);
			this.chkCaseSensitiveTemplateName.Name = "chkCaseSensitiveTemplateName";
			this.chkCaseSensitiveTemplateName.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chkCaseSensitiveTemplateName.Properties.Appearance.Options.UseForeColor = true;
			this.chkCaseSensitiveTemplateName.Properties.Caption = "Case-sensitive";
			this.chkCaseSensitiveTemplateName.Size = new System.Drawing.Size(124, 18);
			this.chkCaseSensitiveTemplateName.TabIndex = 1;
			this.chkCaseSensitiveTemplateName.CheckedChanged += new System.EventHandler(this.BindingChanged);
			// 
			// lblCommand
			// 
			this.lblCommand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblCommand.AutoSize = true;
			this.lblCommand.Location = new System.Drawing.Point(117, 180);
			this.lblCommand.Name = "lblCommand";
			this.lblCommand.Size = new System.Drawing.Size(60, 16);
			this.lblCommand.TabIndex = 15;
			this.lblCommand.Text = "&Command:";
			// 
			// lblSearch
			// 
			this.lblSearch.AutoSize = true;
			this.lblSearch.Location = new System.Drawing.Point(8, 8);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(43, 16);
			this.lblSearch.TabIndex = 0;
			this.lblSearch.Text = "&Search:";
			// 
			// panel2
			// 
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tlTemplates,
																				 this.panel3});
			this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(160, 480);
			this.panel2.TabIndex = 0;
			// 
			// panel3
			// 
			this.panel3.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.btnSearchDeep,
																				 this.btnBrowseBack,
																				 this.btnBrowseForward,
																				 this.edSearch,
																				 this.btnDeleteNode,
																				 this.btnNewCategory,
																				 this.btnSearch,
																				 this.btnNewTemplate,
																				 this.lblSearch});
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(160, 52);
			this.panel3.TabIndex = 1;
			// 
			// edSearch
			// 
			this.edSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.edSearch.EditValue = "";
			this.edSearch.Location = new System.Drawing.Point(58, 5);
			this.edSearch.Name = "edSearch";
			this.edSearch.Size = new System.Drawing.Size(54, 20);
			this.edSearch.TabIndex = 1;
			this.edSearch.TextChanged += new System.EventHandler(this.edSearch_TextChanged);
			// 
			// pnlTemplate
			// 
			this.pnlTemplate.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.panel4,
																					  this.splitter2,
																					  this.panel1});
			this.pnlTemplate.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlTemplate.Location = new System.Drawing.Point(167, 0);
			this.pnlTemplate.Name = "pnlTemplate";
			this.pnlTemplate.Size = new System.Drawing.Size(361, 480);
			this.pnlTemplate.TabIndex = 2;
			// 
			// panel4
			// 
			this.panel4.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.ContextPicker1,
																				 this.grpTrigger,
																				 this.edDependentNamespaces,
																				 this.lblUseIn,
																				 this.lblUseIn1,
																				 this.label6});
			this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel4.Location = new System.Drawing.Point(0, 251);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(361, 229);
			this.panel4.TabIndex = 2;
			// 
			// lblUseIn
			// 
			this.lblUseIn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblUseIn.EditValue = "textEdit1";
			this.lblUseIn.Location = new System.Drawing.Point(32, 4);
			this.lblUseIn.Name = "lblUseIn";
			this.lblUseIn.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.lblUseIn.Properties.Appearance.Options.UseBackColor = true;
			this.lblUseIn.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lblUseIn.Properties.ReadOnly = true;
			this.lblUseIn.Size = new System.Drawing.Size(328, 18);
			this.lblUseIn.TabIndex = 21;
			this.lblUseIn.TabStop = false;
			// 
			// label6
			// 
			this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label6.AutoSize = true;
			this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label6.Location = new System.Drawing.Point(220, 147);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(132, 16);
			this.label6.TabIndex = 24;
			this.label6.Text = "Dependent &Namespaces:";
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Location = new System.Drawing.Point(0, 244);
			this.splitter2.MinExtra = 190;
			this.splitter2.MinSize = 200;
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(361, 7);
			this.splitter2.TabIndex = 1;
			this.splitter2.TabStop = false;
			this.splitter2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitter2_Paint);
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.chkIsMultiFile,
																				 this.btnBlockAnchor,
																				 this.btnPrevExpansion,
																				 this.btnNextExpansion,
																				 this.lblTemplateComment,
																				 this.btnDeleteExpansion,
																				 this.btnRaisePriority,
																				 this.btnLowerPriority,
																				 this.chkCaseSensitiveTemplateName,
																				 this.btnNewExpansion,
																				 this.edTemplateComment,
																				 this.pnlExpansionBorder,
																				 this.chkSuppressLast,
																				 this.btnCmdPaste,
																				 this.btnCmdCursor,
																				 this.btnCmdMarker,
																				 this.cmbCommand,
																				 this.chkAutoSemiColon,
																				 this.chkAutomaticDoubleEquals,
																				 this.lblExpansion,
																				 this.lblCommand,
																				 this.lblTemplate});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(361, 244);
			this.panel1.TabIndex = 0;
			// 
			// chkIsMultiFile
			// 
			this.chkIsMultiFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkIsMultiFile.Location = new System.Drawing.Point(218, 224);
			this.chkIsMultiFile.Name = "chkIsMultiFile";
			this.chkIsMultiFile.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chkIsMultiFile.Properties.Appearance.Options.UseForeColor = true;
			this.chkIsMultiFile.Properties.Caption = "Multi-file template";
			this.chkIsMultiFile.Size = new System.Drawing.Size(184, 18);
			this.chkIsMultiFile.TabIndex = 20;
			this.chkIsMultiFile.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// edTemplateComment
			// 
			this.edTemplateComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edTemplateComment.Location = new System.Drawing.Point(72, 28);
			this.edTemplateComment.Name = "edTemplateComment";
			this.edTemplateComment.Size = new System.Drawing.Size(288, 20);
			this.edTemplateComment.TabIndex = 3;
			this.edTemplateComment.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// pnlExpansionBorder
			// 
			this.pnlExpansionBorder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlExpansionBorder.Controls.AddRange(new System.Windows.Forms.Control[] {
																							 this.edExpansion});
			this.pnlExpansionBorder.DockPadding.All = 1;
			this.pnlExpansionBorder.Location = new System.Drawing.Point(0, 72);
			this.pnlExpansionBorder.Name = "pnlExpansionBorder";
			this.pnlExpansionBorder.Size = new System.Drawing.Size(360, 100);
			this.pnlExpansionBorder.TabIndex = 5;
			this.pnlExpansionBorder.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlExpansionBorder_Paint);
			// 
			// edExpansion
			// 
			this.edExpansion.ActiveView = DevExpress.ZenmeRix.Controls.Compona.Windows.Forms.SyntaxBox.ActiveView.BottomRight;
			this.edExpansion.AutoListPosition = null;
			this.edExpansion.AutoListSelectedText = "a123";
			this.edExpansion.AutoListVisible = false;
			this.edExpansion.BackColor = System.Drawing.Color.White;
			this.edExpansion.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.edExpansion.BracketMatching = false;
			this.edExpansion.ChildBorderStyle = DevExpress.ZenmeRix.Controls.Compona.Windows.Forms.BorderStyle.None;
			this.edExpansion.ContextMenu = this.cmEditor;
			this.edExpansion.CopyAsRTF = false;
			this.edExpansion.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edExpansion.Document = this.sdExpansion;
			this.edExpansion.FontName = "Courier new";
			this.edExpansion.InfoTipCount = 1;
			this.edExpansion.InfoTipPosition = null;
			this.edExpansion.InfoTipSelectedIndex = 1;
			this.edExpansion.InfoTipVisible = false;
			this.edExpansion.Location = new System.Drawing.Point(1, 1);
			this.edExpansion.LockCursorUpdate = false;
			this.edExpansion.Name = "edExpansion";
			this.edExpansion.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.edExpansion.ShowGutterMargin = false;
			this.edExpansion.ShowLineNumbers = false;
			this.edExpansion.Size = new System.Drawing.Size(358, 98);
			this.edExpansion.SmoothScroll = false;
			this.edExpansion.SplitviewH = -4;
			this.edExpansion.SplitviewV = -4;
			this.edExpansion.TabGuideColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(243)), ((System.Byte)(234)));
			this.edExpansion.TabIndex = 0;
			this.edExpansion.TabSize = 2;
			this.edExpansion.WhitespaceColor = System.Drawing.SystemColors.ControlDark;
			this.edExpansion.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edExpansion_KeyDown);
			this.edExpansion.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// sdExpansion
			// 
			this.sdExpansion.Folding = false;
			this.sdExpansion.Lines = new string[] {
													  ""};
			this.sdExpansion.MaxUndoBufferSize = 1000;
			this.sdExpansion.Modified = false;
			this.sdExpansion.UndoStep = 0;
			// 
			// chkSuppressLast
			// 
			this.chkSuppressLast.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkSuppressLast.Location = new System.Drawing.Point(0, 224);
			this.chkSuppressLast.Name = "chkSuppressLast";
			this.chkSuppressLast.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chkSuppressLast.Properties.Appearance.Options.UseForeColor = true;
			this.chkSuppressLast.Properties.Caption = "Suppress last character if present in code";
			this.chkSuppressLast.Size = new System.Drawing.Size(288, 18);
			this.chkSuppressLast.TabIndex = 19;
			this.chkSuppressLast.CheckStateChanged += new System.EventHandler(this.BindingChanged);
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(160, 0);
			this.splitter1.MinExtra = 372;
			this.splitter1.MinSize = 140;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(7, 480);
			this.splitter1.TabIndex = 51;
			this.splitter1.TabStop = false;
			// 
			// pnlCategory
			// 
			this.pnlCategory.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.btnTestActionHint,
																					  this.cbActionHintColor,
																					  this.edActionHint,
																					  this.memoCategoryComment,
																					  this.label1,
																					  this.lblCategory,
																					  this.tlCatTemplates,
																					  this.label2,
																					  this.label4,
																					  this.label8,
																					  this.label3});
			this.pnlCategory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlCategory.Location = new System.Drawing.Point(528, 0);
			this.pnlCategory.Name = "pnlCategory";
			this.pnlCategory.Size = new System.Drawing.Size(328, 480);
			this.pnlCategory.TabIndex = 0;
			// 
			// memoCategoryComment
			// 
			this.memoCategoryComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.memoCategoryComment.Location = new System.Drawing.Point(0, 40);
			this.memoCategoryComment.Name = "memoCategoryComment";
			this.memoCategoryComment.Size = new System.Drawing.Size(328, 80);
			this.memoCategoryComment.TabIndex = 3;
			this.memoCategoryComment.TextChanged += new System.EventHandler(this.BindingChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(0, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Category";
			// 
			// lblCategory
			// 
			this.lblCategory.AutoSize = true;
			this.lblCategory.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCategory.Location = new System.Drawing.Point(66, 4);
			this.lblCategory.Name = "lblCategory";
			this.lblCategory.Size = new System.Drawing.Size(26, 16);
			this.lblCategory.TabIndex = 1;
			this.lblCategory.Text = "asdf";
			this.lblCategory.UseMnemonic = false;
			// 
			// tlCatTemplates
			// 
			this.tlCatTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tlCatTemplates.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
																														  this.treeListColumn1});
			this.tlCatTemplates.Location = new System.Drawing.Point(0, 236);
			this.tlCatTemplates.Name = "tlCatTemplates";
			this.tlCatTemplates.OptionsBehavior.AutoNodeHeight = false;
			this.tlCatTemplates.OptionsBehavior.DragNodes = true;
			this.tlCatTemplates.OptionsBehavior.Editable = false;
			this.tlCatTemplates.OptionsBehavior.KeepSelectedOnClick = false;
			this.tlCatTemplates.OptionsBehavior.MoveOnEdit = false;
			this.tlCatTemplates.OptionsBehavior.ResizeNodes = false;
			this.tlCatTemplates.OptionsBehavior.ShowToolTips = false;
			this.tlCatTemplates.OptionsBehavior.SmartMouseHover = false;
			this.tlCatTemplates.OptionsSelection.MultiSelect = true;
			this.tlCatTemplates.OptionsView.ShowColumns = false;
			this.tlCatTemplates.OptionsView.ShowHorzLines = false;
			this.tlCatTemplates.OptionsView.ShowIndicator = false;
			this.tlCatTemplates.OptionsView.ShowRoot = false;
			this.tlCatTemplates.OptionsView.ShowVertLines = false;
			this.tlCatTemplates.Size = new System.Drawing.Size(328, 244);
			this.tlCatTemplates.TabIndex = 10;
			this.tlCatTemplates.DoubleClick += new System.EventHandler(this.tlCatTemplates_DoubleClick);
			this.tlCatTemplates.DragOver += new System.Windows.Forms.DragEventHandler(this.tlCatTemplates_DragOver);
			// 
			// treeListColumn1
			// 
			this.treeListColumn1.Caption = "treeListColumn1";
			this.treeListColumn1.FieldName = "treeListColumn1";
			this.treeListColumn1.Name = "treeListColumn1";
			this.treeListColumn1.VisibleIndex = 0;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(0, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "&Comment:";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(0, 168);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(92, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Action &Hint Color:";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label8.Location = new System.Drawing.Point(0, 220);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(57, 16);
			this.label8.TabIndex = 9;
			this.label8.Text = "&Templates";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(0, 124);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(62, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "&Action Hint:";
			// 
			// repositoryItemTextEdit2
			// 
			this.repositoryItemTextEdit2.AllowFocused = false;
			this.repositoryItemTextEdit2.AutoHeight = false;
			this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
			// 
			// actHntTest
			// 
			this.actHntTest.Color = System.Drawing.Color.DarkGray;
			this.actHntTest.Feature = null;
			this.actHntTest.OptionsPath = "Editor\\Templates";
			this.actHntTest.ResetDisplayCountOnStartup = false;
			this.actHntTest.Text = null;
			// 
			// actionHint1
			// 
			this.actionHint1.Color = System.Drawing.Color.ForestGreen;
			this.actionHint1.Feature = null;
			this.actionHint1.OptionsPath = "Editor\\Templates";
			this.actionHint1.ResetDisplayCountOnStartup = false;
			this.actionHint1.Text = "Duplicate template created";
			// 
			// SearchTimer
			// 
			this.SearchTimer.Interval = 250;
			this.SearchTimer.Tick += new System.EventHandler(this.SearchTimer_Tick);
			// 
			// dlgSave
			// 
			this.dlgSave.AddExtension = false;
			this.dlgSave.DefaultExt = "xml";
			this.dlgSave.Filter = "Template Files (*.xml)|*.xml";
			this.dlgSave.Title = "Export Template Folder";
			// 
			// dlgOpen
			// 
			this.dlgOpen.DefaultExt = "xml";
			this.dlgOpen.Filter = "Template Files (*.xml)|*.xml";
			this.dlgOpen.Title = "Import Template Folder";
			// 
			// optTemplateEditor
			// 
			this.Controls.Add(this.pnlCategory);
			this.Controls.Add(this.pnlTemplate);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel2);
			this.Name = "optTemplateEditor";
			this.Size = new System.Drawing.Size(856, 480);
			this.Resize += new System.EventHandler(this.optTemplateEditor_Resize);
			this.SizeChanged += new System.EventHandler(this.optTemplateEditor_SizeChanged);
			this.CancelChanges += new DevExpress.SolriNex.Core.OptionsPage.CancelChangesEventHandler(this.optTemplateEditor_CancelChanges);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.optTemplateEditor_RestoreDefaults);
			this.LanguageChange += new DevExpress.SolriNex.Core.OptionsPage.LanguageChangeEventHandler(this.optTemplateEditor_LanguageChange);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.optTemplateEditor_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.optTemplateEditor_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.tlTemplates)).EndInit();
			this.grpTrigger.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.cmbCommand.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edDependentNamespaces.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbActionHintColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edActionHint.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutomaticDoubleEquals.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkAutoSemiColon.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkCaseSensitiveTemplateName.Properties)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edSearch.Properties)).EndInit();
			this.pnlTemplate.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.lblUseIn.Properties)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkIsMultiFile.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edTemplateComment.Properties)).EndInit();
			this.pnlExpansionBorder.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkSuppressLast.Properties)).EndInit();
			this.pnlCategory.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.memoCategoryComment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tlCatTemplates)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntTest)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actionHint1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
