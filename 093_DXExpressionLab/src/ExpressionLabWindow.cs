/*
 * Shows the active document's parse tree in a source tree, with a property grid and two large
 * labels describing whichever node has focus. Editor events drive reloading: a document switch
 * loads that file, and a full parse reloads everything while a partial parse reloads only the
 * re-parsed parent. Both handlers do nothing unless the shared _Enabled flag is set, which happens
 * only while the window is shown. Check buttons on the toolbar copy their state into the tree's
 * display options. A separate button walks the active file's tree recursively, logs the first
 * structural problem and reports the result in a message box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraBars;
using Label = System.Windows.Forms.Label;

namespace DX_ExpressionLab
{
	/// <summary>
	/// ShowWindow opens the window by this type's GUID, so the Guid given here is the window's
	/// identity.
	/// </summary>
	[TitleAttribute("Expressions Lab"), SubMenu("&Diagnostics"), Guid("d82839ee-1270-40de-9adf-b806de77ba55")]
	public class ExpressionLabWindow : ToolWindowPlugIn
	{
		/// <summary>
		/// Raises TextDocumentActivated, AfterParse and EditorFontChanged, which
		/// InitializeComponent wires to the handlers below.
		/// </summary>
		private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
		private Panel pnlTreeView;
		private Panel pnlPropertyGrid;
		private DevExpress.ZenmeRix.Controls.Utils.Frames.PropertyGridEx pgProp;
		private Splitter spSplit;
		
		#region Component Designer generated code
		/// <summary>
		/// Owns events, barTools and ilImages, so disposing it in Dispose releases those components
		/// too.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barTools;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnToggleProperties;
        private ImageList ilImages;
        private Label lblSelectedName;
        private Label lblDetailDescription;
        private Panel pnlBigDetails;
        private DevExpress.SolriNex.UserControls.SourceTree sourceTree1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowComments;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowXmlDocComments;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowAttributes;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnTrackCaret;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnSelectCodeOnClick;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowDetailNodes;
		private Label lblMemory;
		private Label lblMemoryValue;
		private CheckBox cbMemoryEnabled;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnValidateParseTree;

		public ExpressionLabWindow()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}
		
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpressionLabWindow));
			this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
			this.pnlTreeView = new System.Windows.Forms.Panel();
            this.lblMemoryValue = new System.Windows.Forms.Label();
            this.cbMemoryEnabled = new System.Windows.Forms.CheckBox();
            this.lblMemory = new System.Windows.Forms.Label();
			this.sourceTree1 = new DevExpress.SolriNex.UserControls.SourceTree();
			this.pnlPropertyGrid = new System.Windows.Forms.Panel();
			this.pgProp = new DevExpress.ZenmeRix.Controls.Utils.Frames.PropertyGridEx();
            this.pnlBigDetails = new System.Windows.Forms.Panel();
            this.lblDetailDescription = new System.Windows.Forms.Label();
            this.lblSelectedName = new System.Windows.Forms.Label();
			this.spSplit = new System.Windows.Forms.Splitter();
            this.barTools = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.btnToggleProperties = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowComments = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowXmlDocComments = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowAttributes = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnShowDetailNodes = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnSelectCodeOnClick = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnTrackCaret = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnValidateParseTree = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.ilImages = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            this.pnlTreeView.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sourceTree1)).BeginInit();
			this.pnlPropertyGrid.SuspendLayout();
            this.pnlBigDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barTools)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
			// 
			// events
			// 
			this.events.TextDocumentActivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.events_TextDocumentActivated);
			this.events.AfterParse += new DevExpress.SolriNex.Core.AfterParseEventHandler(this.events_AfterParse);
			this.events.EditorFontChanged += new DevExpress.SolriNex.Core.SimpleEventHandler(this.events_EditorFontChanged);
			// 
			// pnlTreeView
			// 
			this.pnlTreeView.BackColor = System.Drawing.Color.Transparent;
			this.pnlTreeView.Controls.Add(this.lblMemoryValue);
			this.pnlTreeView.Controls.Add(this.cbMemoryEnabled);
			this.pnlTreeView.Controls.Add(this.lblMemory);
			this.pnlTreeView.Controls.Add(this.sourceTree1);
			this.pnlTreeView.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlTreeView.Location = new System.Drawing.Point(0, 26);
			this.pnlTreeView.Name = "pnlTreeView";
			this.pnlTreeView.Size = new System.Drawing.Size(272, 286);
			this.pnlTreeView.TabIndex = 0;
            // 
            // lblMemoryValue
            // 
            this.lblMemoryValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMemoryValue.AutoSize = true;
            this.lblMemoryValue.Location = new System.Drawing.Point(224, 262);
            this.lblMemoryValue.Name = "lblMemoryValue";
            this.lblMemoryValue.Size = new System.Drawing.Size(10, 13);
            this.lblMemoryValue.TabIndex = 3;
            this.lblMemoryValue.Text = "-";
            // 
            // cbMemoryEnabled
            // 
            this.cbMemoryEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbMemoryEnabled.Location = new System.Drawing.Point(8, 258);
            this.cbMemoryEnabled.Name = "cbMemoryEnabled";
            this.cbMemoryEnabled.Size = new System.Drawing.Size(76, 24);
            this.cbMemoryEnabled.TabIndex = 4;
            this.cbMemoryEnabled.Text = "Enabled";
            // 
            // lblMemory
            // 
            this.lblMemory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblMemory.AutoSize = true;
            this.lblMemory.Location = new System.Drawing.Point(96, 262);
            this.lblMemory.Name = "lblMemory";
            this.lblMemory.Size = new System.Drawing.Size(109, 13);
            this.lblMemory.TabIndex = 2;
            this.lblMemory.Text = "Memory Used (bytes):";
			// 
			// sourceTree1
			// 
			this.sourceTree1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.sourceTree1.AttributeBackgroundColor = System.Drawing.SystemColors.Window;
			this.sourceTree1.AttributeTextColor = System.Drawing.SystemColors.WindowText;
			this.sourceTree1.CommentBackgroundColor = System.Drawing.SystemColors.Window;
			this.sourceTree1.CommentTextColor = System.Drawing.SystemColors.WindowText;
			this.sourceTree1.DetailBackgroundColor = System.Drawing.SystemColors.Window;
			this.sourceTree1.DetailTextColor = System.Drawing.Color.Blue;
			this.sourceTree1.Location = new System.Drawing.Point(8, 8);
			this.sourceTree1.Name = "sourceTree1";
			this.sourceTree1.OptionsBehavior.AllowExpandOnDblClick = false;
			this.sourceTree1.OptionsBehavior.AutoNodeHeight = false;
			this.sourceTree1.OptionsBehavior.AutoPopulateColumns = false;
			this.sourceTree1.OptionsBehavior.Editable = false;
			this.sourceTree1.OptionsBehavior.ImmediateEditor = false;
			this.sourceTree1.OptionsBehavior.ShowToolTips = false;
			this.sourceTree1.OptionsView.AutoWidth = false;
			this.sourceTree1.OptionsView.ShowColumns = false;
			this.sourceTree1.OptionsView.ShowHorzLines = false;
			this.sourceTree1.OptionsView.ShowIndicator = false;
			this.sourceTree1.OptionsView.ShowVertLines = false;
			this.sourceTree1.PlainTextBackgroundColor = System.Drawing.SystemColors.Window;
			this.sourceTree1.PlainTextColor = System.Drawing.SystemColors.WindowText;
			this.sourceTree1.SelectCodeOnFocus = true;
			this.sourceTree1.ShowAttributes = true;
			this.sourceTree1.ShowComments = true;
			this.sourceTree1.ShowDetailNodes = true;
			this.sourceTree1.ShowXmlDocComments = true;
			this.sourceTree1.Size = new System.Drawing.Size(256, 246);
			this.sourceTree1.TabIndex = 1;
			this.sourceTree1.TrackActiveNode = true;
			this.sourceTree1.XmlDocCommentBackgroundColor = System.Drawing.SystemColors.Window;
			this.sourceTree1.XmlDocCommentTextColor = System.Drawing.SystemColors.WindowText;
			this.sourceTree1.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.sourceTree1_FocusedNodeChanged);
			// 
			// pnlPropertyGrid
			// 
			this.pnlPropertyGrid.BackColor = System.Drawing.Color.Transparent;
			this.pnlPropertyGrid.Controls.Add(this.pgProp);
			this.pnlPropertyGrid.Controls.Add(this.pnlBigDetails);
			this.pnlPropertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlPropertyGrid.Location = new System.Drawing.Point(276, 26);
			this.pnlPropertyGrid.Name = "pnlPropertyGrid";
			this.pnlPropertyGrid.Size = new System.Drawing.Size(276, 286);
			this.pnlPropertyGrid.TabIndex = 1;
			// 
			// pgProp
			// 
			this.pgProp.CommandsActiveLinkColor = System.Drawing.SystemColors.ActiveCaption;
			this.pgProp.CommandsDisabledLinkColor = System.Drawing.SystemColors.ControlDark;
			this.pgProp.CommandsLinkColor = System.Drawing.SystemColors.ActiveCaption;
			this.pgProp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pgProp.DrawFlat = true;
			this.pgProp.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.pgProp.Location = new System.Drawing.Point(0, 60);
			this.pgProp.Name = "pgProp";
			this.pgProp.Size = new System.Drawing.Size(276, 226);
			this.pgProp.TabIndex = 0;
			// 
			// pnlBigDetails
			// 
			this.pnlBigDetails.Controls.Add(this.lblDetailDescription);
			this.pnlBigDetails.Controls.Add(this.lblSelectedName);
			this.pnlBigDetails.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlBigDetails.Location = new System.Drawing.Point(0, 0);
			this.pnlBigDetails.Name = "pnlBigDetails";
			this.pnlBigDetails.Size = new System.Drawing.Size(276, 60);
			this.pnlBigDetails.TabIndex = 1;
			// 
			// lblDetailDescription
			// 
			this.lblDetailDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lblDetailDescription.BackColor = System.Drawing.Color.Transparent;
			this.lblDetailDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDetailDescription.Location = new System.Drawing.Point(4, 32);
			this.lblDetailDescription.Name = "lblDetailDescription";
			this.lblDetailDescription.Size = new System.Drawing.Size(268, 23);
			this.lblDetailDescription.TabIndex = 1;
			// 
			// lblSelectedName
			// 
			this.lblSelectedName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lblSelectedName.BackColor = System.Drawing.Color.Transparent;
			this.lblSelectedName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSelectedName.Location = new System.Drawing.Point(4, 4);
			this.lblSelectedName.Name = "lblSelectedName";
			this.lblSelectedName.Size = new System.Drawing.Size(268, 23);
			this.lblSelectedName.TabIndex = 0;
			// 
			// spSplit
			// 
			this.spSplit.Location = new System.Drawing.Point(272, 26);
			this.spSplit.Name = "spSplit";
			this.spSplit.Size = new System.Drawing.Size(4, 286);
			this.spSplit.TabIndex = 2;
			this.spSplit.TabStop = false;
			// 
			// barTools
			// 
			this.barTools.AllowCustomization = false;
			this.barTools.AllowMoveBarOnToolbar = false;
			this.barTools.AllowQuickCustomization = false;
			this.barTools.AllowShowToolbarsPopup = false;
			this.barTools.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.bar1});
			this.barTools.DockControls.Add(this.barDockControlTop);
			this.barTools.DockControls.Add(this.barDockControlBottom);
			this.barTools.DockControls.Add(this.barDockControlLeft);
			this.barTools.DockControls.Add(this.barDockControlRight);
			this.barTools.Form = this;
			this.barTools.Images = this.ilImages;
			this.barTools.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.btnToggleProperties,
            this.btnShowComments,
            this.btnShowXmlDocComments,
            this.btnShowAttributes,
            this.btnTrackCaret,
            this.btnSelectCodeOnClick,
            this.btnShowDetailNodes,
            this.btnValidateParseTree});
			this.barTools.MaxItemId = 10;
			// 
			// bar1
			// 
			this.bar1.BarName = "Tools";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
			this.bar1.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnToggleProperties),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowComments),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowXmlDocComments),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowAttributes),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnShowDetailNodes),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnSelectCodeOnClick),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnTrackCaret),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnValidateParseTree, true)});
			this.bar1.OptionsBar.DrawDragBorder = false;
			this.bar1.Text = "Tools";
			// 
			// btnToggleProperties
			// 
			this.btnToggleProperties.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.btnToggleProperties.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnToggleProperties.Caption = "Show/hide property grid";
			this.btnToggleProperties.Down = true;
			this.btnToggleProperties.Hint = "Show/hide property grid";
			this.btnToggleProperties.Id = 0;
			this.btnToggleProperties.ImageIndex = 0;
			this.btnToggleProperties.Name = "btnToggleProperties";
			this.btnToggleProperties.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnToggleProperties_DownChanged);
			// 
			// btnShowComments
			// 
			this.btnShowComments.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.btnShowComments.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnShowComments.Caption = "Show Comments";
			this.btnShowComments.Down = true;
			this.btnShowComments.Hint = "Show Comments";
			this.btnShowComments.Id = 2;
			this.btnShowComments.ImageIndex = 2;
			this.btnShowComments.Name = "btnShowComments";
			this.btnShowComments.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowComments_DownChanged);
			// 
			// btnShowXmlDocComments
			// 
			this.btnShowXmlDocComments.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.btnShowXmlDocComments.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnShowXmlDocComments.Caption = "Show XML Doc Comments";
			this.btnShowXmlDocComments.Down = true;
			this.btnShowXmlDocComments.Hint = "Show XML Doc Comments";
			this.btnShowXmlDocComments.Id = 3;
			this.btnShowXmlDocComments.ImageIndex = 3;
			this.btnShowXmlDocComments.Name = "btnShowXmlDocComments";
			this.btnShowXmlDocComments.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowXmlDocComments_DownChanged);
			// 
			// btnShowAttributes
			// 
			this.btnShowAttributes.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.btnShowAttributes.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnShowAttributes.Caption = "Show Attributes";
			this.btnShowAttributes.Down = true;
			this.btnShowAttributes.Hint = "Show Attributes";
			this.btnShowAttributes.Id = 4;
			this.btnShowAttributes.ImageIndex = 1;
			this.btnShowAttributes.Name = "btnShowAttributes";
			this.btnShowAttributes.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowAttributes_DownChanged);
			// 
			// btnShowDetailNodes
			// 
			this.btnShowDetailNodes.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.btnShowDetailNodes.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnShowDetailNodes.Caption = "Show detail nodes";
			this.btnShowDetailNodes.Down = true;
			this.btnShowDetailNodes.Hint = "Show detail nodes";
			this.btnShowDetailNodes.Id = 7;
			this.btnShowDetailNodes.ImageIndex = 6;
			this.btnShowDetailNodes.Name = "btnShowDetailNodes";
			this.btnShowDetailNodes.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnShowDetailNodes_DownChanged);
			// 
			// btnSelectCodeOnClick
			// 
			this.btnSelectCodeOnClick.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.btnSelectCodeOnClick.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnSelectCodeOnClick.Caption = "Select code on click";
			this.btnSelectCodeOnClick.Down = true;
			this.btnSelectCodeOnClick.Hint = "Select code on click";
			this.btnSelectCodeOnClick.Id = 6;
			this.btnSelectCodeOnClick.ImageIndex = 4;
			this.btnSelectCodeOnClick.Name = "btnSelectCodeOnClick";
			this.btnSelectCodeOnClick.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnSelectCodeOnClick_DownChanged);
			// 
			// btnTrackCaret
			// 
			this.btnTrackCaret.Border = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
			this.btnTrackCaret.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
			this.btnTrackCaret.Caption = "Track Caret";
			this.btnTrackCaret.Down = true;
			this.btnTrackCaret.Hint = "Track Caret";
			this.btnTrackCaret.Id = 5;
			this.btnTrackCaret.ImageIndex = 5;
			this.btnTrackCaret.Name = "btnTrackCaret";
			this.btnTrackCaret.DownChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnTrackCaret_DownChanged);
			// 
			// btnValidateParseTree
			// 
			this.btnValidateParseTree.Caption = "Validate Parse Tree";
			this.btnValidateParseTree.Id = 9;
			this.btnValidateParseTree.ImageIndex = 7;
			this.btnValidateParseTree.Name = "btnValidateParseTree";
			this.btnValidateParseTree.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnValidateParseTree_ItemClick);
			// 
			// ilImages
			// 
			this.ilImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImages.ImageStream")));
			this.ilImages.TransparentColor = System.Drawing.Color.Lime;
			this.ilImages.Images.SetKeyName(0, "");
			this.ilImages.Images.SetKeyName(1, "");
			this.ilImages.Images.SetKeyName(2, "");
			this.ilImages.Images.SetKeyName(3, "");
			this.ilImages.Images.SetKeyName(4, "");
			this.ilImages.Images.SetKeyName(5, "");
			this.ilImages.Images.SetKeyName(6, "");
			this.ilImages.Images.SetKeyName(7, "");
			// 
			// ExpressionLabWindow
			// 
			this.Controls.Add(this.pnlPropertyGrid);
			this.Controls.Add(this.spSplit);
			this.Controls.Add(this.pnlTreeView);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Image = ((System.Drawing.Bitmap)(resources.GetObject("$this.Image")));
			this.ImageBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(254)), ((System.Byte)(0)));
			this.Name = "ExpressionLabWindow";
			this.Size = new System.Drawing.Size(552, 312);
			this.Load += new System.EventHandler(this.ExpLabWindow_Load);
			this.WindowHide += new System.EventHandler(this.ExpressionLabWindow_WindowHide);
			this.WindowShow += new System.EventHandler(this.ExpressionLabWindow_WindowShow);
			((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
			this.pnlTreeView.ResumeLayout(false);
			this.pnlTreeView.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sourceTree1)).EndInit();
			this.pnlPropertyGrid.ResumeLayout(false);
			this.pnlBigDetails.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.barTools)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Returns the window that the tool-window service gives for this plug-in's GUID.
		/// </summary>
		public static EnvDTE.Window ShowWindow()
		{
			return DevExpress.SolriNex.Core.SolriNex.ToolWindows.Show(typeof(ExpressionLabWindow).GUID);
		}
		/// <summary>
		/// Starts false and is set only after WindowShow has loaded the tree, so parse and
		/// activation events leave the tree alone while the window is hidden.
		/// </summary>
		bool _Enabled;

		/// <summary>
		/// Rebuilds only the re-parsed parent's subtree rather than the whole file.
		/// </summary>
		public void ReloadPortion(AfterParseEventArgs ea)
		{
			sourceTree1.ReloadElement(ea.Parent, false);

			// If the grid shows a language element and ea.Parent's Parents check against it fails,
			// the grid switches to ea.Parent.
			if (pgProp.SelectedObject is LanguageElement)
				if (!ea.Parent.Parents((LanguageElement)pgProp.SelectedObject))
					pgProp.SelectedObject = ea.Parent;
		}
		/// <summary>
		/// Layout is suspended so that the visibility and dock changes are applied in a single pass
		/// when ResumeLayout runs in the finally block.
		/// </summary>
		private void ShowPropertyGrid()
		{
			this.SuspendLayout();
			try
			{
				spSplit.Visible = true;
				pnlPropertyGrid.Visible = true;
				spSplit.Left = pnlTreeView.Left;
				// Docking the tree Left again lets the grid panel, docked Fill, take the remaining
				// width.
				pnlTreeView.Dock = DockStyle.Left;
			}
			finally
			{
				this.ResumeLayout(true);
			}
		}
		private void HidePropertyGrid()
		{
			this.SuspendLayout();
			try
			{
				pnlPropertyGrid.Visible = false;
				spSplit.Visible = false;
				// With the grid and splitter hidden, the tree is docked Fill so it takes the whole
				// window.
				pnlTreeView.Dock = DockStyle.Fill;
			}
			finally
			{
				this.ResumeLayout(true);
			}
		}
		private void ExpLabWindow_Load(object sender, System.EventArgs e)
		{
            // The font is applied before colors are set and elements are loaded, so the first load
            // already uses the editor font.
            SetFontFromEditor();
			sourceTree1.InitializeColors();
			sourceTree1.LoadElementsForActiveDocument(false);
		}

        /// <summary>
        /// Copies the editor's font. Any exception is logged and swallowed, and the tree then keeps
        /// its previous font.
        /// </summary>
        private void SetFontFromEditor()
        {
            try
            {
                var font = new Font(DevExpress.SolriNex.Core.SolriNex.VSSettings.Font, DevExpress.SolriNex.Core.SolriNex.VSSettings.Font.Style);
                sourceTree1.Font = font;
                sourceTree1.Appearance.Row.Font = font;
            }
            catch (Exception ex)
            {
                DevExpress.SolriNex.Diagnostics.General.Log.SendException(ex);
            }
        }

		private void events_AfterParse(AfterParseEventArgs ea)
		{
			if (!_Enabled)
				return;

			// A full parse replaces the whole tree with the parse result, while any other parse
			// type goes through ReloadPortion.
			if (ea.ParseType == ParseType.Full)
				sourceTree1.LoadElement(ea.ParseResult, false);
			else
				ReloadPortion(ea);
		}

		private void tlExp_FocusedNodeChanged(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventArgs e)
		{
		}

		private void events_TextDocumentActivated(TextDocumentEventArgs e)
		{
			if (!_Enabled)
				return;

			sourceTree1.LoadElement(e.TextDocument.FileNode, false);
		}

		/// <summary>
		/// The button starts Down, so the grid is visible at start, and each toggle shows or hides
		/// it.
		/// </summary>
		private void btnToggleProperties_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			if (btnToggleProperties.Down)
				ShowPropertyGrid();
			else
				HidePropertyGrid();
		}

		private void tlExp_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
		}

		/// <summary>
		/// Each check-button handler copies the button's Down state into one tree option. All
		/// buttons start Down, which matches the initial tree settings.
		/// </summary>
		private void btnShowComments_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			sourceTree1.ShowComments = btnShowComments.Down;
		}

		private void btnShowXmlDocComments_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			sourceTree1.ShowXmlDocComments = btnShowXmlDocComments.Down;
		}

		private void btnShowAttributes_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			sourceTree1.ShowAttributes = btnShowAttributes.Down;
		}

		private void btnShowDetailNodes_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			sourceTree1.ShowDetailNodes = btnShowDetailNodes.Down;
		}

		private void btnSelectCodeOnClick_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			sourceTree1.SelectCodeOnFocus = btnSelectCodeOnClick.Down;
		}

		private void btnTrackCaret_DownChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			sourceTree1.TrackActiveNode = btnTrackCaret.Down;
		}

        public void sourceTree1_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // With no focused node, the labels, memory value and grid are all cleared, and the
            // panel shrinks to the name label.
            if (e.Node == null)
            {
                lblSelectedName.Text = "";
                lblDetailDescription.Text = "";
                lblMemoryValue.Text = "-";
                // The height is the label's bottom plus its top margin: 4 + 23 = 27, plus 4 gives
                // 31. That hides the description label, which starts at 32.
                pnlBigDetails.Height = lblSelectedName.Bottom + lblSelectedName.Top;
                pgProp.SelectedObject = null;
            }
            else
            {
                LanguageElement element = e.Node.Tag as LanguageElement;
                // A node whose Tag is not a LanguageElement leaves the labels and grid showing the
                // previous selection.
                if (element == null)
                    return;

                // get node description
                String strDescription = "";
                LanguageElement Parent;
                // A detail node gets its description from its parent, looked up by the node's
                // index.
                if (element.IsDetailNode)
                {
                    Parent = element.Parent;
                    if (Parent != null)
                        strDescription = Parent.GetDetailNodeDescription(element.Index);
                }

                String strElementType = element.ElementType.ToString();
                lblSelectedName.Text = strElementType;

                // The description is shown only when it adds something beyond the type name. In
                // that case the panel grows to 32 + 23 + 4 = 59. Otherwise any old description
                // text stays but is cut off by the smaller height.
                if (strDescription != "" && strDescription != strElementType)
                {
                    lblDetailDescription.Text = strDescription;
                    pnlBigDetails.Height = lblDetailDescription.Bottom + lblSelectedName.Top;
                }
                else
                {
                    pnlBigDetails.Height = lblSelectedName.Bottom + lblSelectedName.Top;
                }

                // Memory is computed only when the checkbox is ticked, because the value is worked
                // out on every focus change. Unticked, the label is blank, while "-" means no node
                // is focused.
                lblMemoryValue.Text = "";
                if (cbMemoryEnabled.Checked)
                {
                    lblMemoryValue.Text = element.GetTotalMemory().ToString("N");
                }

                pgProp.SelectedObject = element;
            }
        }

        /// <summary>
        /// Each child's Parent must equal the given parent before its own subtree is checked. A
        /// null list counts as a failure. The walk stops at the first failure.
        /// </summary>
        private bool ValidateParseTreeStructure(LanguageElement parent, NodeList nodes)
        {
            if (nodes == null)
                return false;

            int count = nodes.Count;
            for (int i = 0; i < count; i++)
            {
                var child = nodes[i] as LanguageElement;
                // Object.Equals also matches the case where both sides are null.
                if (!Object.Equals(child.Parent, parent))
                {
                    if (child.Parent == null || parent == null)
                    {
                        Log.SendError("Parent of the element is not valid");
                    }
                    else
                    {
                        Log.SendError("Parent {0} is not valid for element: {1} should be {2}", child.Parent.ToString(), child.Parent.Range.ToString(), child.ToString(), child.Range.ToString(), parent.ToString(), parent.Range.ToString());
                    }
                    return false;
                }

                if (!ValidateParseTreeStructure(child))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks, in order, that the next sibling does not start before this element ends (for
        /// example, an end of 40 against a sibling start of 35 fails), that the parent contains the
        /// element, and then its detail nodes and child nodes. A null element fails.
        /// </summary>
        private bool ValidateParseTreeStructure(LanguageElement element)
        {
            if (element == null)
                return false;

            var next = element.NextSibling;
            if (next != null && next.Range.Start < element.Range.End)
            {
                Log.SendError(String.Format("Next sibling: {0}{1} starts before element: {2}{3}", next.ToString(), next.Range.ToString(), element.ToString(), element.Range.ToString()));
                return false;
            }

            var parent = element.Parent;
            if (parent != null)
            {
                if (!parent.Contains(element))
                {
                    Log.SendError(String.Format("Child element: {0}{1} fall outside of the parent: {2}{3} range", element.ToString(), element.Range.ToString(), parent.ToString(), parent.Range.ToString()));
                    return false;
                }
            }
            
            if (!ValidateParseTreeStructure(element, element.DetailNodes))
                return false;

            if (!ValidateParseTreeStructure(element, element.Nodes))
                return false;
            
            return true;
        }



		/// <summary>
		/// A font change reapplies the font and reinitializes colors, but it does not reload the
		/// tree.
		/// </summary>
		private void events_EditorFontChanged(System.EventArgs e)
		{
            SetFontFromEditor();
			sourceTree1.InitializeColors();
		}

		private void ExpressionLabWindow_WindowHide( object sender, System.EventArgs e )
		{
			// Clearing the flag stops the tree from reloading while the window is hidden, so
			// WindowShow must reload it.
			_Enabled = false;
		}

		private void ExpressionLabWindow_WindowShow(object sender, System.EventArgs e )
		{
			// Loading happens before the flag is set, so any events missed while hidden are
			// covered by this reload.
			sourceTree1.LoadElementsForActiveDocument(false);
			_Enabled = true;
		}

        private void btnValidateParseTree_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            // If there is no active file node, validation returns false and the error message is
            // shown.
            if (!ValidateParseTreeStructure(SolriNex.Source.ActiveFileNode))
            {
                MessageBox.Show("Parse tree structure for active file is not valid! See MessagesLog for details.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show("Parse tree structure is valid.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

	}
}
