/*
 * Shows code metrics in a tool window: a tree of containers and types with a type-metric value,
 * and a list of the focused node's methods and accessors with a member-metric value and a bar.
 * LoadFromDocument builds the tree through FindComplexElements and focuses the caret's type.
 * AfterFocusNode then collects that type's members via CheckMember and fills the list in
 * LoadListBoxCore, and DrawItem paints each row. Check buttons toggle excluded element types,
 * Filtering spinners limit entries through InBounds, host events act only while _Enabled is set,
 * and _IsLoadingMetrics and _IsLoadListBox block nested reloads.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.SolriNex.UserControls;

namespace Refactor_ComplexityMetrics
{
	/// <summary>
	/// The GUID identifies this tool window to the ShowWindow and HideWindow calls below.
	/// </summary>
	[System.Runtime.InteropServices.Guid("68F184C9-78E5-4752-B815-44EBECFD847F"), DevExpress.SolriNex.Core.Title("Metrics")]
	public class ComplexityMetricsWindow : Refactor_ComplexityMetrics.ComplexityMetricsWindowBase
	{
		#region Designer Code
		/// <summary>
		/// Event source whose parse, caret, document activation and extension handlers are wired in
		/// InitializeComponent; each handler first checks _Enabled.
		/// </summary>
		protected DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
		protected System.Windows.Forms.Panel pnlToolbar;
		protected System.Windows.Forms.RadioButton rbnSortByComplexity;
		protected System.Windows.Forms.RadioButton rbnSortByName;
		protected System.Windows.Forms.RadioButton rbnSortByLineNumber;
		private System.ComponentModel.IContainer components;
		protected System.Windows.Forms.Label label1;
		protected System.Windows.Forms.Label label2;
		/// <summary>
		/// Flashes a circle around the caret after a member is double-clicked in the list.
		/// </summary>
		protected DevExpress.SolriNex.PlugInCore.LocatorBeacon beacon;

		protected CheckButton chkShowProperties;
		protected System.Windows.Forms.Label lblFilterMembers;
		protected CheckButton chkShowMethods;
		protected CheckButton chkShowEvents;
		protected System.Windows.Forms.Label lblFilterTypes;
		protected CheckButton chkShowClasses;
		protected CheckButton chkShowStructs;
		/// <summary>
		/// Shared icons for the sort radio buttons and the filter check buttons, picked by
		/// ImageIndex.
		/// </summary>
		protected System.Windows.Forms.ImageList filterImages;
		protected System.Windows.Forms.Label label3;
		protected System.Windows.Forms.Label label4;
		protected System.Windows.Forms.ToolTip ListHints2;
		/// <summary>
		/// Lower limit for member metric values; used by InBounds only while ChMemberBounds is
		/// checked.
		/// </summary>
		protected System.Windows.Forms.NumericUpDown BottomMembersBound;
		/// <summary>
		/// Upper limit for member metric values; the ValueChanged handlers keep it above
		/// BottomMembersBound unless both are zero.
		/// </summary>
		protected System.Windows.Forms.NumericUpDown TopMembersBound;
		protected System.Windows.Forms.CheckBox ChMemberBounds;
		/// <summary>
		/// Left-hand tree; each node's Tag holds its LanguageElement, which later drives member
		/// loading.
		/// </summary>
		protected SourceTreeMetricList TreeList;
		protected System.Windows.Forms.Splitter splTop;
		/// <summary>
		/// Image 0 is the arrow drawn beside the list row of the member that holds the caret.
		/// </summary>
		protected System.Windows.Forms.ImageList ArrowImages;
		protected CheckButton chkShowModules;
		protected System.Windows.Forms.CheckBox ChTypeBounds;
		protected DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn MetricValue;
		/// <summary>
		/// Header edit that opens the member settings popup and paints a summary of them in its
		/// Paint handler.
		/// </summary>
		protected PopupMetricEdit PopupMembersEdit;
		protected DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl _PopupControlMembersEdit;
		protected DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl _PopupControlTypesEdit;
		protected PopupMetricEdit _PopupTypesEdit;
		protected System.Windows.Forms.Label label7;
		protected System.Windows.Forms.NumericUpDown BottomTypesBound;
		protected System.Windows.Forms.Label label5;
		protected System.Windows.Forms.NumericUpDown TopTypesBound;
		protected System.Windows.Forms.Label label6;
		protected System.Windows.Forms.Panel pnlLeft;
		/// <summary>
		/// Member list; its items are LanguageElements, sorted and painted by owner drawing.
		/// </summary>
		protected DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstComplexMembers;

		private System.Windows.Forms.Panel pnlBottomPanel;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit btnBottomPanelMoreLess;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnRefresh;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAutoRefresh;
		protected DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbMemberMetric;
		protected DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbTypesMetric;
		protected System.Windows.Forms.Panel panel2;
		protected System.Windows.Forms.ToolTip ListHints1;

		protected DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit _TopPanelMoreLess;
		/// <summary>
		/// Set when a text document is activated, so the next qualifying caret move rebuilds the
		/// tree; SetFocusedNode also reads it to force the root node's member load.
		/// </summary>
		private bool _OnActivated;
		
		#endregion
		public ComplexityMetricsWindow()
		{
			// InitializeComponent must run first, because the calls after it configure the
			// controls it creates.
			InitializeComponent();
			InitializeFilterElements();
			InitializeTreeList();
			InitializePopupMemberEdit();
		}
		private void InitializePopupMemberEdit()
		{
		}
		/// <summary>
		/// Turns on column headers, which the designer code switches off, and locks the first
		/// column against sorting, editing and moving.
		/// </summary>
		private void InitializeTreeList()
		{
			this.TreeList.OptionsView.ShowColumns = true;
			TreeListColumn col = this.TreeList.Columns[0];
			// The null check skips the column setup when the collection yields no column at index
			// 0.
			if(col != null)
			{
				col.Caption  = "Code Tree";
				col.OptionsColumn.AllowSort  = false;
				col.OptionsColumn.AllowEdit  = false;
				col.OptionsColumn.AllowMove  = false;
				col.OptionsColumn.AllowMoveToCustomizationForm  = false;
				col.OptionsColumn.ReadOnly  = true;
			}
		}
		/// <summary>
		/// Records on each check button the element types it hides; ChangeFilterList later copies
		/// exactly these into a filter list.
		/// </summary>
		private
			void InitializeFilterElements()
		{
			this.chkShowMethods.AddNoSupportedElementType(LanguageElementType.Method);
			this.chkShowMethods.DisplayName = "Methods";
				
			// Properties register three types, so unchecking this button hides the property and
			// both of its accessor kinds at once.
			this.chkShowProperties.AddNoSupportedElementType(LanguageElementType.Property);
			this.chkShowProperties.DisplayName = "Properties";
			this.chkShowProperties.AddNoSupportedElementType(LanguageElementType.PropertyAccessorGet);
			this.chkShowProperties.AddNoSupportedElementType(LanguageElementType.PropertyAccessorSet);
			
			this.chkShowEvents.DisplayName = "Events";
			this.chkShowEvents.AddNoSupportedElementType(LanguageElementType.Event);
			
			this.chkShowClasses.AddNoSupportedElementType(LanguageElementType.Class);
			this.chkShowClasses.DisplayName = "Classes";			

			this.chkShowStructs.AddNoSupportedElementType(LanguageElementType.Struct);
			this.chkShowStructs.DisplayName = "Structs";
			
			this.chkShowModules.AddNoSupportedElementType(LanguageElementType.Module);
			this.chkShowModules.DisplayName = "Modules";
		}
		#region IPlugIn Members

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#endregion
		/// <summary>
		/// The host looks up the window by the GUID declared on this class.
		/// </summary>
		public static EnvDTE.Window ShowWindow()
		{
			return SolriNex.ToolWindows.Show(typeof(ComplexityMetricsWindow).GUID);
		}

		public static EnvDTE.Window HideWindow()
		{
			return SolriNex.ToolWindows.Hide(typeof(ComplexityMetricsWindow).GUID);
		}

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComplexityMetricsWindow));
			this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
			this.pnlToolbar = new System.Windows.Forms.Panel();
			this.PopupMembersEdit = new Refactor_ComplexityMetrics.PopupMetricEdit();
			this._PopupControlMembersEdit = new DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl();
			this.cmbMemberMetric = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.lblFilterMembers = new System.Windows.Forms.Label();
			this.rbnSortByComplexity = new System.Windows.Forms.RadioButton();
			this.filterImages = new System.Windows.Forms.ImageList(this.components);
			this.ChMemberBounds = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rbnSortByName = new System.Windows.Forms.RadioButton();
			this.BottomMembersBound = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.rbnSortByLineNumber = new System.Windows.Forms.RadioButton();
			this.TopMembersBound = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.chkShowProperties = new CheckButton();
			this.chkShowMethods = new CheckButton();
			this.chkShowEvents = new CheckButton();
			this.lstComplexMembers = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
			this._PopupControlTypesEdit = new DevExpress.ZenmeRix.Controls.XtraEditors.PopupContainerControl();
			this.cmbTypesMetric = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.label7 = new System.Windows.Forms.Label();
			this.BottomTypesBound = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.TopTypesBound = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.ChTypeBounds = new System.Windows.Forms.CheckBox();
			this.chkShowStructs = new CheckButton();
			this.chkShowModules = new CheckButton();
			this.chkShowClasses = new CheckButton();
			this.lblFilterTypes = new System.Windows.Forms.Label();
			this._PopupTypesEdit = new Refactor_ComplexityMetrics.PopupMetricEdit();
			this.ListHints2 = new System.Windows.Forms.ToolTip(this.components);
			this.beacon = new DevExpress.SolriNex.PlugInCore.LocatorBeacon(this.components);
			this.TreeList = new Refactor_ComplexityMetrics.SourceTreeMetricList();
			this.MetricValue = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.splTop = new System.Windows.Forms.Splitter();
			this.ArrowImages = new System.Windows.Forms.ImageList(this.components);
			this.pnlLeft = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this._TopPanelMoreLess = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
			this.pnlBottomPanel = new System.Windows.Forms.Panel();
			this.chkAutoRefresh = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.btnRefresh = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnBottomPanelMoreLess = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
			this.ListHints1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
			this.pnlToolbar.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.PopupMembersEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._PopupControlMembersEdit)).BeginInit();
			this._PopupControlMembersEdit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbMemberMetric.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomMembersBound)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TopMembersBound)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lstComplexMembers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._PopupControlTypesEdit)).BeginInit();
			this._PopupControlTypesEdit.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbTypesMetric.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomTypesBound)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TopTypesBound)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._PopupTypesEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.beacon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.TreeList)).BeginInit();
			this.pnlLeft.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._TopPanelMoreLess.Properties)).BeginInit();
			this.pnlBottomPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkAutoRefresh.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.btnBottomPanelMoreLess.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// events
			// 
			this.events.DocumentExtensionChanged += new DevExpress.SolriNex.Core.DocumentExtensionChangedHandler(this.events_DocumentExtensionChanged);
			this.events.DocumentActivated += new DevExpress.SolriNex.Core.DocumentEventHandler(this.events_DocumentActivated);
			this.events.TextDocumentActivated += new DevExpress.SolriNex.Core.TextDocumentEventHandler(this.events_TextDocumentActivated);
			this.events.AfterParse += new DevExpress.SolriNex.Core.AfterParseEventHandler(this.events_AfterParse);
			this.events.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(this.events_CaretMoved);
			// 
			// pnlToolbar
			// 
			this.pnlToolbar.Controls.Add(this._PopupControlMembersEdit);
			this.pnlToolbar.Controls.Add(this.lstComplexMembers);
			this.pnlToolbar.Controls.Add(this.PopupMembersEdit);
			this.pnlToolbar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlToolbar.Location = new System.Drawing.Point(310, 12);
			this.pnlToolbar.Name = "pnlToolbar";
			this.pnlToolbar.Size = new System.Drawing.Size(342, 560);
			this.pnlToolbar.TabIndex = 4;
			// 
			// PopupMembersEdit
			// 
			this.PopupMembersEdit.Dock = System.Windows.Forms.DockStyle.Top;
			this.PopupMembersEdit.Location = new System.Drawing.Point(0, 0);
			this.PopupMembersEdit.Name = "PopupMembersEdit";
			this.PopupMembersEdit.Properties.AutoHeight = false;
			this.PopupMembersEdit.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.PopupMembersEdit.Properties.CloseOnOuterMouseClick = false;
			this.PopupMembersEdit.Properties.PopupControl = this._PopupControlMembersEdit;
			this.PopupMembersEdit.Properties.PopupSizeable = false;
			this.PopupMembersEdit.Properties.ShowPopupCloseButton = false;
			this.PopupMembersEdit.Size = new System.Drawing.Size(342, 52);
			this.PopupMembersEdit.TabIndex = 9;
			this.PopupMembersEdit.Paint += new System.Windows.Forms.PaintEventHandler(this._PopupMembersEdit_Paint);
			// 
			// _PopupControlMembersEdit
			// 
			this._PopupControlMembersEdit.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this._PopupControlMembersEdit.Appearance.Options.UseBackColor = true;
			this._PopupControlMembersEdit.Controls.Add(this.cmbMemberMetric);
			this._PopupControlMembersEdit.Controls.Add(this.lblFilterMembers);
			this._PopupControlMembersEdit.Controls.Add(this.rbnSortByComplexity);
			this._PopupControlMembersEdit.Controls.Add(this.ChMemberBounds);
			this._PopupControlMembersEdit.Controls.Add(this.label2);
			this._PopupControlMembersEdit.Controls.Add(this.rbnSortByName);
			this._PopupControlMembersEdit.Controls.Add(this.BottomMembersBound);
			this._PopupControlMembersEdit.Controls.Add(this.label4);
			this._PopupControlMembersEdit.Controls.Add(this.rbnSortByLineNumber);
			this._PopupControlMembersEdit.Controls.Add(this.TopMembersBound);
			this._PopupControlMembersEdit.Controls.Add(this.label1);
			this._PopupControlMembersEdit.Controls.Add(this.label3);
			this._PopupControlMembersEdit.Controls.Add(this.chkShowProperties);
			this._PopupControlMembersEdit.Controls.Add(this.chkShowMethods);
			this._PopupControlMembersEdit.Controls.Add(this.chkShowEvents);
			this._PopupControlMembersEdit.Location = new System.Drawing.Point(29, 199);
			this._PopupControlMembersEdit.Name = "_PopupControlMembersEdit";
			this._PopupControlMembersEdit.Size = new System.Drawing.Size(432, 135);
			this._PopupControlMembersEdit.TabIndex = 8;
			// 
			// cmbMemberMetric
			// 
			this.cmbMemberMetric.Location = new System.Drawing.Point(67, 15);
			this.cmbMemberMetric.Name = "cmbMemberMetric";
			this.cmbMemberMetric.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbMemberMetric.Size = new System.Drawing.Size(152, 20);
			this.cmbMemberMetric.TabIndex = 18;
			this.cmbMemberMetric.SelectedIndexChanged += new System.EventHandler(this.cmbMetric_SelectedIndexChanged);
			// 
			// lblFilterMembers
			// 
			this.lblFilterMembers.AutoSize = true;
			this.lblFilterMembers.Location = new System.Drawing.Point(234, 49);
			this.lblFilterMembers.Name = "lblFilterMembers";
			this.lblFilterMembers.Size = new System.Drawing.Size(78, 13);
			this.lblFilterMembers.TabIndex = 0;
			this.lblFilterMembers.Text = "Members Filter:";
			this.lblFilterMembers.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rbnSortByComplexity
			// 
			this.rbnSortByComplexity.Appearance = System.Windows.Forms.Appearance.Button;
			this.rbnSortByComplexity.Checked = true;
			this.rbnSortByComplexity.ImageIndex = 0;
			this.rbnSortByComplexity.ImageList = this.filterImages;
			this.rbnSortByComplexity.Location = new System.Drawing.Point(328, 12);
			this.rbnSortByComplexity.Name = "rbnSortByComplexity";
			this.rbnSortByComplexity.Size = new System.Drawing.Size(29, 24);
			this.rbnSortByComplexity.TabIndex = 1;
			this.rbnSortByComplexity.TabStop = true;
			this.ListHints2.SetToolTip(this.rbnSortByComplexity, "Complexity");
			this.rbnSortByComplexity.CheckedChanged += new System.EventHandler(this.SortOptionChanged);
			// 
			// filterImages
			// 
			this.filterImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("filterImages.ImageStream")));
			this.filterImages.TransparentColor = System.Drawing.Color.Lime;
			this.filterImages.Images.SetKeyName(0, "");
			this.filterImages.Images.SetKeyName(1, "");
			this.filterImages.Images.SetKeyName(2, "");
			this.filterImages.Images.SetKeyName(3, "");
			this.filterImages.Images.SetKeyName(4, "");
			this.filterImages.Images.SetKeyName(5, "");
			this.filterImages.Images.SetKeyName(6, "");
			this.filterImages.Images.SetKeyName(7, "");
			this.filterImages.Images.SetKeyName(8, "");
			this.filterImages.Images.SetKeyName(9, "");
			this.filterImages.Images.SetKeyName(10, "");
			this.filterImages.Images.SetKeyName(11, "");
			this.filterImages.Images.SetKeyName(12, "");
			// 
			// ChMemberBounds
			// 
			this.ChMemberBounds.AutoSize = true;
			this.ChMemberBounds.Location = new System.Drawing.Point(16, 103);
			this.ChMemberBounds.Name = "ChMemberBounds";
			this.ChMemberBounds.Size = new System.Drawing.Size(62, 17);
			this.ChMemberBounds.TabIndex = 17;
			this.ChMemberBounds.Text = "Filtering";
			this.ListHints2.SetToolTip(this.ChMemberBounds, "Apply filter");
			this.ChMemberBounds.CheckedChanged += new System.EventHandler(this.chBounds_CheckedChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(13, 17);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(39, 13);
			this.label2.TabIndex = 4;
			this.label2.Text = "Metric:";
			// 
			// rbnSortByName
			// 
			this.rbnSortByName.Appearance = System.Windows.Forms.Appearance.Button;
			this.rbnSortByName.ImageIndex = 1;
			this.rbnSortByName.ImageList = this.filterImages;
			this.rbnSortByName.Location = new System.Drawing.Point(357, 12);
			this.rbnSortByName.Name = "rbnSortByName";
			this.rbnSortByName.Size = new System.Drawing.Size(29, 24);
			this.rbnSortByName.TabIndex = 2;
			this.ListHints2.SetToolTip(this.rbnSortByName, "Name");
			this.rbnSortByName.CheckedChanged += new System.EventHandler(this.SortOptionChanged);
			// 
			// BottomMembersBound
			// 
			this.BottomMembersBound.Enabled = false;
			this.BottomMembersBound.Location = new System.Drawing.Point(79, 71);
			this.BottomMembersBound.Maximum = new decimal(new int[] {
																		100000,
																		0,
																		0,
																		0});
			this.BottomMembersBound.Name = "BottomMembersBound";
			this.BottomMembersBound.Size = new System.Drawing.Size(140, 20);
			this.BottomMembersBound.TabIndex = 16;
			this.BottomMembersBound.ValueChanged += new System.EventHandler(this.BottomMemberBound_ValueChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(13, 75);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(57, 13);
			this.label4.TabIndex = 14;
			this.label4.Text = "Min Value:";
			// 
			// rbnSortByLineNumber
			// 
			this.rbnSortByLineNumber.Appearance = System.Windows.Forms.Appearance.Button;
			this.rbnSortByLineNumber.ImageIndex = 2;
			this.rbnSortByLineNumber.ImageList = this.filterImages;
			this.rbnSortByLineNumber.Location = new System.Drawing.Point(386, 12);
			this.rbnSortByLineNumber.Name = "rbnSortByLineNumber";
			this.rbnSortByLineNumber.Size = new System.Drawing.Size(29, 24);
			this.rbnSortByLineNumber.TabIndex = 3;
			this.ListHints2.SetToolTip(this.rbnSortByLineNumber, "Line number");
			this.rbnSortByLineNumber.CheckedChanged += new System.EventHandler(this.SortOptionChanged);
			// 
			// TopMembersBound
			// 
			this.TopMembersBound.Enabled = false;
			this.TopMembersBound.Location = new System.Drawing.Point(79, 45);
			this.TopMembersBound.Maximum = new decimal(new int[] {
																	 100000,
																	 0,
																	 0,
																	 0});
			this.TopMembersBound.Name = "TopMembersBound";
			this.TopMembersBound.Size = new System.Drawing.Size(140, 20);
			this.TopMembersBound.TabIndex = 15;
			this.TopMembersBound.ValueChanged += new System.EventHandler(this.TopMemberBound_ValueChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(234, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Sort members by:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(13, 47);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(60, 13);
			this.label3.TabIndex = 13;
			this.label3.Text = "Max Value:";
			// 
			// chkShowProperties
			// 
			this.chkShowProperties.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkShowProperties.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkShowProperties.Checked = true;
			this.chkShowProperties.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowProperties.DisplayName = "";
			this.chkShowProperties.ImageIndex = 4;
			this.chkShowProperties.ImageList = this.filterImages;
			this.chkShowProperties.Location = new System.Drawing.Point(359, 42);
			this.chkShowProperties.Name = "chkShowProperties";
			this.chkShowProperties.Size = new System.Drawing.Size(32, 30);
			this.chkShowProperties.TabIndex = 2;
			this.ListHints2.SetToolTip(this.chkShowProperties, "Properties");
			this.chkShowProperties.CheckedChanged += new System.EventHandler(this.CheckMemberFilterButtonChanged);
			// 
			// chkShowMethods
			// 
			this.chkShowMethods.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkShowMethods.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkShowMethods.Checked = true;
			this.chkShowMethods.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowMethods.DisplayName = "";
			this.chkShowMethods.ImageIndex = 7;
			this.chkShowMethods.ImageList = this.filterImages;
			this.chkShowMethods.Location = new System.Drawing.Point(328, 42);
			this.chkShowMethods.Name = "chkShowMethods";
			this.chkShowMethods.Size = new System.Drawing.Size(32, 30);
			this.chkShowMethods.TabIndex = 1;
			this.ListHints2.SetToolTip(this.chkShowMethods, "Methods");
			this.chkShowMethods.CheckedChanged += new System.EventHandler(this.CheckMemberFilterButtonChanged);
			// 
			// chkShowEvents
			// 
			this.chkShowEvents.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkShowEvents.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkShowEvents.Checked = true;
			this.chkShowEvents.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowEvents.DisplayName = "";
			this.chkShowEvents.ImageIndex = 3;
			this.chkShowEvents.ImageList = this.filterImages;
			this.chkShowEvents.Location = new System.Drawing.Point(390, 42);
			this.chkShowEvents.Name = "chkShowEvents";
			this.chkShowEvents.Size = new System.Drawing.Size(32, 30);
			this.chkShowEvents.TabIndex = 3;
			this.ListHints2.SetToolTip(this.chkShowEvents, "Events");
			this.chkShowEvents.CheckedChanged += new System.EventHandler(this.CheckMemberFilterButtonChanged);
			// 
			// lstComplexMembers
			// 
			this.lstComplexMembers.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstComplexMembers.ItemHeight = 14;
			this.lstComplexMembers.Location = new System.Drawing.Point(0, 52);
			this.lstComplexMembers.Name = "lstComplexMembers";
			this.lstComplexMembers.Size = new System.Drawing.Size(342, 508);
			this.lstComplexMembers.TabIndex = 10;
			this.lstComplexMembers.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lstComplMembers_DrawItem);
			this.lstComplexMembers.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstComplexMembers_MouseDoubleClick);
			this.lstComplexMembers.Resize += new System.EventHandler(this.lstComplMembers_Resize);
			this.lstComplexMembers.SelectedIndexChanged += new System.EventHandler(this.lstComplMembers_SelectedIndexChanged);
			// 
			// _PopupControlTypesEdit
			// 
			this._PopupControlTypesEdit.Controls.Add(this.cmbTypesMetric);
			this._PopupControlTypesEdit.Controls.Add(this.label7);
			this._PopupControlTypesEdit.Controls.Add(this.BottomTypesBound);
			this._PopupControlTypesEdit.Controls.Add(this.label5);
			this._PopupControlTypesEdit.Controls.Add(this.TopTypesBound);
			this._PopupControlTypesEdit.Controls.Add(this.label6);
			this._PopupControlTypesEdit.Controls.Add(this.ChTypeBounds);
			this._PopupControlTypesEdit.Controls.Add(this.chkShowStructs);
			this._PopupControlTypesEdit.Controls.Add(this.chkShowModules);
			this._PopupControlTypesEdit.Controls.Add(this.chkShowClasses);
			this._PopupControlTypesEdit.Controls.Add(this.lblFilterTypes);
			this._PopupControlTypesEdit.Location = new System.Drawing.Point(0, 199);
			this._PopupControlTypesEdit.Name = "_PopupControlTypesEdit";
			this._PopupControlTypesEdit.Size = new System.Drawing.Size(379, 135);
			this._PopupControlTypesEdit.TabIndex = 11;
			// 
			// cmbTypesMetric
			// 
			this.cmbTypesMetric.Location = new System.Drawing.Point(54, 15);
			this.cmbTypesMetric.Name = "cmbTypesMetric";
			this.cmbTypesMetric.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbTypesMetric.Size = new System.Drawing.Size(150, 20);
			this.cmbTypesMetric.TabIndex = 26;
			this.cmbTypesMetric.SelectedIndexChanged += new System.EventHandler(this.cmbTypesMetric_SelectedIndexChanged);
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(9, 18);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(39, 13);
			this.label7.TabIndex = 24;
			this.label7.Text = "Metric:";
			// 
			// BottomTypesBound
			// 
			this.BottomTypesBound.Enabled = false;
			this.BottomTypesBound.Location = new System.Drawing.Point(75, 76);
			this.BottomTypesBound.Maximum = new decimal(new int[] {
																	  100000,
																	  0,
																	  0,
																	  0});
			this.BottomTypesBound.Name = "BottomTypesBound";
			this.BottomTypesBound.Size = new System.Drawing.Size(129, 20);
			this.BottomTypesBound.TabIndex = 23;
			this.BottomTypesBound.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.BottomTypesBound.ValueChanged += new System.EventHandler(this.BottomTypesBound_ValueChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(9, 78);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(57, 13);
			this.label5.TabIndex = 21;
			this.label5.Text = "Min Value:";
			// 
			// TopTypesBound
			// 
			this.TopTypesBound.Enabled = false;
			this.TopTypesBound.Location = new System.Drawing.Point(75, 47);
			this.TopTypesBound.Maximum = new decimal(new int[] {
																   100000,
																   0,
																   0,
																   0});
			this.TopTypesBound.Name = "TopTypesBound";
			this.TopTypesBound.Size = new System.Drawing.Size(129, 20);
			this.TopTypesBound.TabIndex = 22;
			this.TopTypesBound.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.TopTypesBound.ValueChanged += new System.EventHandler(this.TopTypesBound_ValueChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(9, 49);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(60, 13);
			this.label6.TabIndex = 20;
			this.label6.Text = "Max Value:";
			// 
			// ChTypeBounds
			// 
			this.ChTypeBounds.AutoSize = true;
			this.ChTypeBounds.Location = new System.Drawing.Point(12, 103);
			this.ChTypeBounds.Name = "ChTypeBounds";
			this.ChTypeBounds.Size = new System.Drawing.Size(62, 17);
			this.ChTypeBounds.TabIndex = 19;
			this.ChTypeBounds.Text = "Filtering";
			this.ListHints1.SetToolTip(this.ChTypeBounds, "Apply filter");
			this.ChTypeBounds.UseVisualStyleBackColor = true;
			this.ChTypeBounds.CheckedChanged += new System.EventHandler(this.ChTypeBounds_CheckedChanged);
			// 
			// chkShowStructs
			// 
			this.chkShowStructs.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkShowStructs.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkShowStructs.Checked = true;
			this.chkShowStructs.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowStructs.DisplayName = "";
			this.chkShowStructs.ImageIndex = 12;
			this.chkShowStructs.ImageList = this.filterImages;
			this.chkShowStructs.Location = new System.Drawing.Point(308, 9);
			this.chkShowStructs.Name = "chkShowStructs";
			this.chkShowStructs.Size = new System.Drawing.Size(32, 30);
			this.chkShowStructs.TabIndex = 9;
			this.ListHints1.SetToolTip(this.chkShowStructs, "Structs");
			this.chkShowStructs.CheckedChanged += new System.EventHandler(this.CheckButtonChanged);
			// 
			// chkShowModules
			// 
			this.chkShowModules.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkShowModules.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkShowModules.Checked = true;
			this.chkShowModules.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowModules.DisplayName = "";
			this.chkShowModules.ImageIndex = 8;
			this.chkShowModules.ImageList = this.filterImages;
			this.chkShowModules.Location = new System.Drawing.Point(339, 9);
			this.chkShowModules.Name = "chkShowModules";
			this.chkShowModules.Size = new System.Drawing.Size(32, 30);
			this.chkShowModules.TabIndex = 18;
			this.ListHints1.SetToolTip(this.chkShowModules, "Modules (VB only)");
			this.chkShowModules.CheckedChanged += new System.EventHandler(this.CheckButtonChanged);
			// 
			// chkShowClasses
			// 
			this.chkShowClasses.Appearance = System.Windows.Forms.Appearance.Button;
			this.chkShowClasses.CheckAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.chkShowClasses.Checked = true;
			this.chkShowClasses.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowClasses.DisplayName = "";
			this.chkShowClasses.ImageIndex = 8;
			this.chkShowClasses.ImageList = this.filterImages;
			this.chkShowClasses.Location = new System.Drawing.Point(277, 9);
			this.chkShowClasses.Name = "chkShowClasses";
			this.chkShowClasses.Size = new System.Drawing.Size(32, 30);
			this.chkShowClasses.TabIndex = 7;
			this.ListHints1.SetToolTip(this.chkShowClasses, "Classes");
			this.chkShowClasses.CheckedChanged += new System.EventHandler(this.CheckButtonChanged);
			// 
			// lblFilterTypes
			// 
			this.lblFilterTypes.AutoSize = true;
			this.lblFilterTypes.Location = new System.Drawing.Point(210, 18);
			this.lblFilterTypes.Name = "lblFilterTypes";
			this.lblFilterTypes.Size = new System.Drawing.Size(59, 13);
			this.lblFilterTypes.TabIndex = 6;
			this.lblFilterTypes.Text = "Type Filter:";
			this.lblFilterTypes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _PopupTypesEdit
			// 
			this._PopupTypesEdit.Dock = System.Windows.Forms.DockStyle.Top;
			this._PopupTypesEdit.Location = new System.Drawing.Point(0, 0);
			this._PopupTypesEdit.Name = "_PopupTypesEdit";
			this._PopupTypesEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this._PopupTypesEdit.Properties.Appearance.Options.UseFont = true;
			this._PopupTypesEdit.Properties.AutoHeight = false;
			this._PopupTypesEdit.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this._PopupTypesEdit.Properties.CloseOnOuterMouseClick = false;
			this._PopupTypesEdit.Properties.PopupControl = this._PopupControlTypesEdit;
			this._PopupTypesEdit.Properties.PopupSizeable = false;
			this._PopupTypesEdit.Properties.ShowPopupCloseButton = false;
			this._PopupTypesEdit.Size = new System.Drawing.Size(303, 52);
			this._PopupTypesEdit.TabIndex = 10;
			this._PopupTypesEdit.Paint += new System.Windows.Forms.PaintEventHandler(this._PopupTypesEdit_Paint);
			// 
			// beacon
			// 
			this.beacon.Color = System.Drawing.Color.FromArgb(((System.Byte)(153)), ((System.Byte)(92)), ((System.Byte)(203)));
			// 
			// TreeList
			// 
			this.TreeList.AttributeBackgroundColor = System.Drawing.SystemColors.Window;
			this.TreeList.AttributeTextColor = System.Drawing.SystemColors.WindowText;
			this.TreeList.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
																													this.MetricValue});
			this.TreeList.CommentBackgroundColor = System.Drawing.SystemColors.Window;
			this.TreeList.CommentTextColor = System.Drawing.SystemColors.WindowText;
			this.TreeList.DetailBackgroundColor = System.Drawing.SystemColors.Window;
			this.TreeList.DetailTextColor = System.Drawing.Color.Blue;
			this.TreeList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TreeList.Location = new System.Drawing.Point(0, 52);
			this.TreeList.Name = "TreeList";
			this.TreeList.OptionsBehavior.AllowExpandOnDblClick = false;
			this.TreeList.OptionsBehavior.AutoNodeHeight = false;
			this.TreeList.OptionsBehavior.AutoPopulateColumns = false;
			this.TreeList.OptionsBehavior.Editable = false;
			this.TreeList.OptionsBehavior.ImmediateEditor = false;
			this.TreeList.OptionsBehavior.ShowToolTips = false;
			this.TreeList.OptionsView.ShowColumns = false;
			this.TreeList.OptionsView.ShowHorzLines = false;
			this.TreeList.OptionsView.ShowIndicator = false;
			this.TreeList.OptionsView.ShowVertLines = false;
			this.TreeList.SelectCodeOnFocus = false;
			this.TreeList.ShowAttributes = true;
			this.TreeList.ShowComments = true;
			this.TreeList.ShowDetailNodes = true;
			this.TreeList.ShowXmlDocComments = true;
			this.TreeList.Size = new System.Drawing.Size(303, 508);
			this.TreeList.TabIndex = 3;
			this.TreeList.TrackActiveNode = false;
			this.TreeList.XmlDocCommentBackgroundColor = System.Drawing.SystemColors.Window;
			this.TreeList.XmlDocCommentTextColor = System.Drawing.SystemColors.WindowText;
			this.TreeList.AfterFocusNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.TreeList_AfterFocusNode);
			// 
			// MetricValue
			// 
			this.MetricValue.Caption = "Value";
			this.MetricValue.FieldName = "MetricValue";
			this.MetricValue.MinWidth = 40;
			this.MetricValue.Name = "MetricValue";
			this.MetricValue.OptionsColumn.AllowEdit = false;
			this.MetricValue.OptionsColumn.AllowMove = false;
			this.MetricValue.OptionsColumn.AllowMoveToCustomizationForm = false;
			this.MetricValue.OptionsColumn.AllowSort = false;
			this.MetricValue.OptionsColumn.ReadOnly = true;
			this.MetricValue.Visible = true;
			this.MetricValue.VisibleIndex = 1;
			this.MetricValue.Width = 234;
			// 
			// splTop
			// 
			this.splTop.Location = new System.Drawing.Point(303, 12);
			this.splTop.Name = "splTop";
			this.splTop.Size = new System.Drawing.Size(7, 560);
			this.splTop.TabIndex = 2;
			this.splTop.TabStop = false;
			this.splTop.DoubleClick += new System.EventHandler(this.splitter1_DoubleClick);
			// 
			// ArrowImages
			// 
			this.ArrowImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ArrowImages.ImageStream")));
			this.ArrowImages.TransparentColor = System.Drawing.Color.Transparent;
			this.ArrowImages.Images.SetKeyName(0, "arrow.gif");
			// 
			// pnlLeft
			// 
			this.pnlLeft.Controls.Add(this._PopupControlTypesEdit);
			this.pnlLeft.Controls.Add(this.TreeList);
			this.pnlLeft.Controls.Add(this._PopupTypesEdit);
			this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.pnlLeft.Location = new System.Drawing.Point(0, 12);
			this.pnlLeft.Name = "pnlLeft";
			this.pnlLeft.Size = new System.Drawing.Size(303, 560);
			this.pnlLeft.TabIndex = 5;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this._TopPanelMoreLess);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(652, 12);
			this.panel2.TabIndex = 6;
			// 
			// _TopPanelMoreLess
			// 
			this._TopPanelMoreLess.Dock = System.Windows.Forms.DockStyle.Fill;
			this._TopPanelMoreLess.Location = new System.Drawing.Point(0, 0);
			this._TopPanelMoreLess.Name = "_TopPanelMoreLess";
			this._TopPanelMoreLess.Properties.AutoHeight = false;
			this._TopPanelMoreLess.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																	new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Up)});
			this._TopPanelMoreLess.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this._TopPanelMoreLess.Size = new System.Drawing.Size(652, 12);
			this._TopPanelMoreLess.TabIndex = 0;
			this._TopPanelMoreLess.MouseClick += new System.Windows.Forms.MouseEventHandler(this.buttonEdit1_MouseClick);
			// 
			// pnlBottomPanel
			// 
			this.pnlBottomPanel.BackColor = System.Drawing.SystemColors.Control;
			this.pnlBottomPanel.Controls.Add(this.chkAutoRefresh);
			this.pnlBottomPanel.Controls.Add(this.btnRefresh);
			this.pnlBottomPanel.Controls.Add(this.btnBottomPanelMoreLess);
			this.pnlBottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlBottomPanel.Enabled = false;
			this.pnlBottomPanel.Location = new System.Drawing.Point(0, 572);
			this.pnlBottomPanel.Name = "pnlBottomPanel";
			this.pnlBottomPanel.Size = new System.Drawing.Size(652, 45);
			this.pnlBottomPanel.TabIndex = 7;
			this.pnlBottomPanel.Visible = false;
			// 
			// chkAutoRefresh
			// 
			this.chkAutoRefresh.Location = new System.Drawing.Point(155, 20);
			this.chkAutoRefresh.Name = "chkAutoRefresh";
			this.chkAutoRefresh.Properties.Caption = "Auto refresh";
			this.chkAutoRefresh.Size = new System.Drawing.Size(81, 18);
			this.chkAutoRefresh.TabIndex = 2;
			this.chkAutoRefresh.CheckedChanged += new System.EventHandler(this.checkEdit1_CheckedChanged);
			// 
			// btnRefresh
			// 
			this.btnRefresh.Location = new System.Drawing.Point(20, 14);
			this.btnRefresh.Name = "btnRefresh";
			this.btnRefresh.Size = new System.Drawing.Size(96, 28);
			this.btnRefresh.TabIndex = 1;
			this.btnRefresh.Text = "Refresh";
			this.btnRefresh.Click += new System.EventHandler(this.simpleButton1_Click);
			// 
			// btnBottomPanelMoreLess
			// 
			this.btnBottomPanelMoreLess.Dock = System.Windows.Forms.DockStyle.Top;
			this.btnBottomPanelMoreLess.Location = new System.Drawing.Point(0, 0);
			this.btnBottomPanelMoreLess.Name = "btnBottomPanelMoreLess";
			this.btnBottomPanelMoreLess.Properties.AutoHeight = false;
			this.btnBottomPanelMoreLess.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																		  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Down)});
			this.btnBottomPanelMoreLess.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.btnBottomPanelMoreLess.Size = new System.Drawing.Size(652, 12);
			this.btnBottomPanelMoreLess.TabIndex = 0;
			this.btnBottomPanelMoreLess.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnBottomPanelMoreLess_MouseClick);
			// 
			// ComplexityMetricsWindow
			// 
			this.Controls.Add(this.pnlToolbar);
			this.Controls.Add(this.splTop);
			this.Controls.Add(this.pnlLeft);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.pnlBottomPanel);
			this.Image = ((System.Drawing.Bitmap)(resources.GetObject("$this.Image")));
			this.ImageBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(254)), ((System.Byte)(0)));
			this.Name = "ComplexityMetricsWindow";
			this.Size = new System.Drawing.Size(652, 617);
			this.Load += new System.EventHandler(this.ComplexityMetricsWindow_Load);
			this.WindowHide += new System.EventHandler(this.ComplexityMetricsWindow_WindowHide);
			this.WindowShow += new System.EventHandler(this.ComplexityMetricsWindow_WindowShow);
			((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
			this.pnlToolbar.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.PopupMembersEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._PopupControlMembersEdit)).EndInit();
			this._PopupControlMembersEdit.ResumeLayout(false);
			this._PopupControlMembersEdit.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbMemberMetric.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomMembersBound)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TopMembersBound)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lstComplexMembers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._PopupControlTypesEdit)).EndInit();
			this._PopupControlTypesEdit.ResumeLayout(false);
			this._PopupControlTypesEdit.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cmbTypesMetric.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomTypesBound)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TopTypesBound)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._PopupTypesEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.beacon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.TreeList)).EndInit();
			this.pnlLeft.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._TopPanelMoreLess.Properties)).EndInit();
			this.pnlBottomPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkAutoRefresh.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.btnBottomPanelMoreLess.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// The components container owns the events source, both image lists, both tooltips and the
		/// beacon, so disposing it releases them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// With member filtering off every member passes; otherwise the member metric value must
		/// fall within the member bounds.
		/// </summary>
		private bool 
			MemberInBounds(LanguageElement element)
		{
			if(this.ChMemberBounds.Checked  && !InBounds(element, false) )
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// A method is added only if ElementIsSmall rejects it and it passes the member bounds.
		/// </summary>
		private
			void CheckCodeBlock(Method method)
		{
			if(this.ElementIsSmall(method))
			{
				return;
			}
			if(!MemberInBounds(method))
			{
				return;
			}
			AddMember(method);
		}
		/// <summary>
		/// The smallness test runs on the whole property, but the bounds test and adding run per
		/// accessor, so one property can yield two list entries.
		/// </summary>
		private
			void CheckProperty(Property property)
		{
			if(ElementIsSmall(property))
			{
				return;
			}
			LanguageElement element = property.Getter;
			if(!ElementIsSmall(element))
			{
				if(MemberInBounds(element))
				{
					AddMember(element);
				}
			}
			element = property.Setter;
			if(!ElementIsSmall(element))
			{
				if(MemberInBounds(element))
				{
					AddMember(element);
				}
			}
		}
		/// <summary>
		/// Adder, remover and raiser are judged separately, so one event can yield up to three list
		/// entries.
		/// </summary>
		private
			void CheckEvent(Event aEvent)
		{
			if(ElementIsSmall(aEvent))
			{
				return;
			}
			LanguageElement element = aEvent.Adder;
			if(!ElementIsSmall(element))
			{
				if(MemberInBounds(element))
				{
					AddMember(element);
				}
			}
			element = aEvent.Remover;
			if(!ElementIsSmall(element))
			{
				if(MemberInBounds(element))
				{
					AddMember(element);
				}
			}
			element = aEvent.Raise;
			if(!ElementIsSmall(element))
			{
				if(MemberInBounds(element))
				{
					AddMember(element);
				}
			}
		}
		/// <summary>
		/// Returns whether an element's metric value lies inside the Min/Max range of the type or
		/// member spinners, chosen by isType.
		/// </summary>
		private 
			bool InBounds(LanguageElement element, bool isType)
		{
			if(element == null)
			{
				return false;
			}
			// Without a selected metric for the requested kind, nothing passes.
			if(isType && _TypeMetric == null)
			{
				return false;
			}
			if(!isType && _Metric == null)
			{
				return false;
			}
			int topNumeric = 0;
			int bottomNumeric = 0;			
			if(isType)
			{
				topNumeric = (int)this.TopTypesBound.Value;
				bottomNumeric = (int)this.BottomTypesBound.Value;
			}
			else
			{
				topNumeric = (int)this.TopMembersBound.Value;
				bottomNumeric = (int)this.BottomMembersBound.Value;
			}
			if(topNumeric < 0 || bottomNumeric < 0)
			{
				return false;
			}
			// Both bounds at zero means no range is set, so every element passes without its
			// metric being computed.
			if(topNumeric == 0 && bottomNumeric == 0)
			{
				return true;
			}
			int complexity = 0;
			if(isType)
			{
				complexity = this.GetTypeMetricValue(element);
			}
			else
			{
				complexity = this.GetMemberMetricValue(element);
			}

			// Example: Min 5, Max 20: a value of 12 passes, 25 fails, and any value below zero or
			// above 10000 always fails.
			int maxComplexity = 10000;
			if(complexity < 0 || complexity > maxComplexity || complexity < bottomNumeric || complexity > topNumeric)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// The root node gets no metric value and skips the type bounds check, so it is shown
		/// whatever the filter settings.
		/// </summary>
		private 
			TreeListNode SetRootTreeNode(LanguageElement element)
		{
			if(element == null
				|| this.TreeList == null)
			{
				return null;
			}
			TreeListNode node = GetTreeNode(element, null, false);
			AddToTypesList(element, node);
			return node;
		}
		/// <summary>
		/// Appends a row of name and metric text under parentNode, or at top level when parentNode
		/// is null; non-metric rows get an empty value cell.
		/// </summary>
		private TreeListNode GetTreeNode(LanguageElement element, TreeListNode parentNode, bool isMetricElement)
		{
			if(element == null)
			{
				return null;
			}
			string complexity = string.Empty; 
			string name = element.ToString();
			if(name == null) name = string.Empty;
			if(isMetricElement)
			{
				int value = GetTypeMetricValue(element);
				complexity = value.ToString();
			}
			TreeListNode node = this.TreeList.AppendNode(new object[] {name , complexity}, parentNode);		
			// Tag keeps the element so focus, reload and caret lookups can map the node back to
			// source.
			node.Tag = element;
			node.StateImageIndex = element.GetImageIndex();

			return node;
		}
		/// <summary>
		/// Returns null for a null parent, so once a node is filtered out by the type bounds,
		/// FindComplexElements adds none of its descendants.
		/// </summary>
		private 
			TreeListNode AddTreeNode(LanguageElement element, TreeListNode parentNode, bool isMetricElement)
		{
			if(element == null
				|| parentNode == null)
			{
				return null;
			}
			if(isMetricElement 
				&& this.ChTypeBounds.Checked
				&& !InBounds(element,true))
			{
				return null;
			}
			return GetTreeNode(element, parentNode, isMetricElement);
		}
		private 
			TreeListNode AddTreeNode(LanguageElement element, TreeListNode parentNode)
		{
			return AddTreeNode(element, parentNode, true);
		}
		/// <summary>
		/// Elements whose type is in _MemberFilterList are dropped; among the rest only methods,
		/// properties and events are examined, and all other kinds are ignored.
		/// </summary>
		private 
			void CheckMember(LanguageElement element)
		{
			if(element == null)
			{
				return;
			}
			LanguageElementType type = element.ElementType;
			if(_MemberFilterList.Contains(type))
			{
				return;
			}
			switch(type)
			{
				case LanguageElementType.Method :
					CheckCodeBlock( (Method)element);	
					break;
				case LanguageElementType.Property :
					CheckProperty( (Property)element);	
					break;
				case LanguageElementType.Event :
					CheckEvent( (Event)element);	
					break;
			}
		}
		/// <summary>
		/// Builds the tree.
		/// </summary>
		private
			void BuidTree(LanguageElement parentElement,
											TreeListNode rootNode)
		{
			// With no element or root node, the tree keeps only what SetRootTreeNode added.
			if(parentElement == null 
				|| rootNode == null)
			{
				return;
			}		
			FindComplexElements(parentElement, rootNode);
		}
		/// <summary>
		/// Walks the element tree depth-first and adds container nodes only; members are not added
		/// here because they appear in the list box.
		/// </summary>
		private
			void FindComplexElements(LanguageElement parentNode,
															TreeListNode parentTreeNode)
		{
			if(parentNode == null)
			{
				return;
			}
			TreeListNode node = null;
			LanguageElementType type;
			foreach(LanguageElement element in parentNode.Nodes)
			{				
				type = element.ElementType;
				// Skipping a filtered type also skips its whole subtree, since the recursion below
				// is never reached.
				if(_FilterList.Count > 0 
					&& _FilterList.Contains(type))
				{
					continue;
				}
				switch(element.ElementType)
				{
				case LanguageElementType.Namespace :
				case LanguageElementType.Class :
				case LanguageElementType.SourceFile	:
				case LanguageElementType.Struct :
				case LanguageElementType.Module	:
				case LanguageElementType.Interface :
					node = AddTreeNode(element,parentTreeNode);
					AddToTypesList(element,node);
					FindComplexElements(element,node);	
					break;
				// Enums are shown without a metric value and are not registered in the types list,
				// so they cannot become the active type on load.
				case LanguageElementType.Enum :
					node = AddTreeNode(element, parentTreeNode, false);
					FindComplexElements(element, node);
					break;
				case LanguageElementType.Root :
				case LanguageElementType.SolutionElement :
				case LanguageElementType.ProjectElement :					
					node = AddTreeNode(element,parentTreeNode);
					AddToTypesList(element,node);
					FindComplexElements(element,node);
					break;
				}
			}
		}
		private
			void ClearTreeList()
		{
			// Resetting the last-selected node and the type map first keeps later lookups from
			// returning nodes of the old tree.
			this._LastSelectedTreeNode = null;
			this._TypesInTreeList.Clear();
			if(this.TreeList.Nodes == null
				|| this.TreeList.Nodes.Count == 0)
			{
				return;
			}    
			this.TreeList.Nodes.Clear();  
		}
		private
			void LoadListBoxCore()
		{
			// Reentry guard, because list updates can trigger handlers that call back into this
			// method.
			if(_IsLoadListBox)
			{
				return;
			}
			_IsLoadListBox = true;
			Sort();
			this._LargestTextWidth = 0;
			this._SizeTextWidth = 0;
			this.lstComplexMembers.Items.Clear();
			this.lstComplexMembers.BeginUpdate();
			this._MembersInListBox.Clear();
			// The item matching the member under the caret is scrolled into view at the end; if
			// none matches, index stays 0.
			LanguageElement currentMember = GetActiveMember();
			int index = 0;
			try
			{
				using(Graphics gr = lstComplexMembers.CreateGraphics())
				{
					int textlength;
					foreach(LanguageElement element in _Members)
					{ 
						// Measures each full name to find the widest text, which fixes where
						// DrawItem puts the value column and the bar.
						SizeF size = gr.MeasureString(GetFullElementName(element), lstComplexMembers.Font,lstComplexMembers.Width);
						textlength = (int)Math.Ceiling(size.Width);
						if(textlength > _LargestTextWidth)
						{
							_LargestTextWidth = textlength;
						}
						lstComplexMembers.Items.Add(element);
						if(element == currentMember)
						{
							index = this.lstComplexMembers.Items.IndexOf(element);
						}
					}
					// The value column is wide enough for five digits, measured in the list font.
					_SizeTextWidth = (int)Math.Ceiling(gr.MeasureString("00000",lstComplexMembers.Font,lstComplexMembers.Width).Width);
				}
				// Example: widest name 120 px and value width 35 px gives 155 px plus the image
				// width and the three border constants.
				_LargestTextWidth += 
					INT_ImageWidth 
					+ INT_TextRightBorder
					+ _SizeTextWidth 
					+ INT_SizeTextLeftBorder
					+ INT_SizeTextRightBorder;
					// plus width of complexityImage and two border
			}
			finally
			{
				// The finally block re-enables painting even if measuring fails.
				lstComplexMembers.MakeItemVisible(index);
				lstComplexMembers.EndUpdate();
				lstComplexMembers.Refresh();
			}
			_IsLoadListBox = false;
		}
		/// <summary>
		/// If the type whose members were listed before a rebuild is still in the tree, refocuses
		/// its new node and returns true so the caller skips a second list load.
		/// </summary>
		private
			bool IsSetActiveTreeNodeOnLoadDocument()
		{
			if(_ActiveType == null)
			{
				return false;
			}
			if(!_TypesInTreeList.Contains(_ActiveType))
			{
				return false;
			}
			TreeListNode node = _TypesInTreeList[_ActiveType] as TreeListNode;
			if(node == null)
			{
				return false;
			}
			// Cleared before focusing so RefreshSelectNodeMembers does not treat the node as
			// already loaded and skip collecting its members.
			_ActiveType = null;
			this.SetFocusedNode(node);
			return true;
		}
		private 
			void SetFocusedNode(TreeListNode node)
		{
			if(node == null)
			{
				return;
			}
			TreeListNode focusedNode = this.TreeList.FocusedNode;
			TreeListNode rootNode = this.TreeList.Nodes.FirstNode;
			// Right after activation the root may already be focused; assigning the same node
			// again would not reach AfterFocusNode, so the handler is called directly.
			if(_OnActivated 
				&& node == rootNode
				&& focusedNode == rootNode)
			{
				this.AfterFocusNode(node);
				return;
			}
			this.TreeList.FocusedNode = node;
		}
		/// <summary>
		/// Rebuild used after filter and bound changes; unlike LoadFromDocument it keeps
		/// _ActiveType so the previously shown type is refocused.
		/// </summary>
		private void 
			LoadFromDocumentForCheckedClick(TextDocument textDocument)
		{
			if(_IsLoadingMetrics)
			{
				return;
			}
			_IsLoadingMetrics = true;
			try
			{
				ClearMembers();
				if(textDocument != null)
				{				
					LanguageElement rootElement = GetRootElement(textDocument);	
					if(rootElement != null)
					{					
						ClearTreeList();
						TreeListNode rootNode = SetRootTreeNode(rootElement);						
						BuidTree(rootElement, rootNode);
						if(!IsSetActiveTreeNodeOnLoadDocument())
						{
							LoadListBoxCore();
						}
					}
				}
				else 
				{
					// With no active text document the list is refilled from the cleared member
					// set.
					LoadListBoxCore();
				}
			}
			finally
			{
				_IsLoadingMetrics = false;
			}
		}
		/// <summary>
		/// Uses the document's file node when IsAfterParse holds, otherwise that file's solution,
		/// so the tree spans either one file or the whole solution.
		/// </summary>
		private LanguageElement GetRootElement(TextDocument textDocument)
		{
			if(textDocument == null)
			{
				return null;
			}
			LanguageElement rootElement = textDocument.FileNode;
			if(IsAfterParse)
			{
				return rootElement;
			}
			if(rootElement != null)
			{
				rootElement = rootElement.Solution;
			}
			return rootElement;
		}
		/// <summary>
		/// Full rebuild that forgets the previous type and focuses the one under the caret instead.
		/// </summary>
		private void 
			LoadFromDocument(TextDocument textDocument)
		{
			if(_IsLoadingMetrics)
			{
				return;
			}
			_IsLoadingMetrics = true;
			try
			{
				ClearMembers();
				if(textDocument != null)
				{				
					LanguageElement rootElement = GetRootElement(textDocument);		
					if(rootElement != null)
					{					
						ClearTreeList();
						TreeListNode rootNode = SetRootTreeNode(rootElement);						
						BuidTree(rootElement, rootNode);     
						_ActiveType = null;
						SetActiveTypeOnLoadDocument(rootElement);
					}
				}
				else 
				{
					LoadListBoxCore();
				}
			}
			finally
			{
				_IsLoadingMetrics = false;
			}
		}
		#region SortOption
		/// <summary>
		/// Maps the checked radio button to _SortOption; line number is the fallback when neither
		/// of the other two is checked.
		/// </summary>
		private void SortOptionChanged(object sender, System.EventArgs e)
		{
			if(this.rbnSortByComplexity.Checked)
			{
				_SortOption = SortOption.ByComplexity;
			}
			else if(this.rbnSortByName.Checked)
			{
				_SortOption = SortOption.ByName;
			}
			else 
			{
				_SortOption = SortOption.ByLineNumber;
			}
			RefreshData();
		}
		#endregion
		/// <summary>
		/// Re-sorts and refills the list without re-measuring text widths or the active member,
		/// reusing the layout from the last LoadListBoxCore.
		/// </summary>
		private void RefreshData()
		{
			// Setting the flag makes any LoadListBoxCore call during the refill return at once.
			this._IsLoadListBox = true;
			this.lstComplexMembers.Items.Clear();
			Sort();
			this.lstComplexMembers.BeginUpdate();
			try
			{
				foreach(LanguageElement element in _Members)
				{				
					this.lstComplexMembers.Items.Add(element);
				}
			}
			finally
			{	
				this.lstComplexMembers.EndUpdate();
			}
			this._IsLoadListBox = false;
		}
		private void events_AfterParse(AfterParseEventArgs ea)
		{
			// Runs only while the window is shown and IsAfterParse holds, so the tree covers just
			// the parsed file.
			if(!_Enabled || !IsAfterParse)
			{
				return;
			}
			RefreshTreeList();  
			this.TreeList.ExpandAll();
		}
		/// <summary>
		/// Builds the text painted on the member header: metric name, then the filter text and
		/// bounds text, each on its own line only when not empty.
		/// </summary>
		private
			string SetMemberEditText()
		{
			string text = this.GetMeticText(_Metric);
			string memberFilter =
				GetCheckButtonText(chkShowMethods, string.Empty);
			memberFilter = 
				GetCheckButtonText(chkShowProperties, memberFilter);
			memberFilter =
				GetCheckButtonText(chkShowEvents, memberFilter);
			string bounds = 
				GetBoundsText(ChMemberBounds, BottomMembersBound, TopMembersBound);
			if(memberFilter != null && memberFilter != string.Empty)
			{
				text = text + "\r\n" + memberFilter;
			}
			if(bounds != null && bounds != string.Empty)
			{
				text = text + "\r\n" + bounds ;
			}
			return text;
		}
		private 
			string SetTypeEditText()
		{
			string text = this.GetMeticText(_TypeMetric);
			string filter = 
				GetCheckButtonText(chkShowClasses, string.Empty);
			filter = 
				GetCheckButtonText(chkShowStructs, filter);
			filter = 
				GetCheckButtonText(chkShowModules, filter);
			string bounds = 
				GetBoundsText(ChTypeBounds, BottomTypesBound, TopTypesBound);
			if(filter != null && filter != string.Empty)
			{
				text = text + "\r\n" + filter;
			}
			if(bounds != null && bounds != string.Empty)
			{
				text = text + "\r\n" + bounds;
			}
			return text;
		}

		private void cmbMetric_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(cmbMemberMetric.SelectedIndex < 0)
			{
				return;
			}
			// The combo index matches _MemberMetrics because LoadCodeMetrics adds each metric to
			// both in the same order.
			_Metric = _MemberMetrics[this.cmbMemberMetric.SelectedIndex]
				as ICodeMetricProvider;
			if(_Metric == null)
			{
				return;
			}
			_MaxComplexity = _Metric.WarningValue;
			// A warning value of zero is raised to 1, so _MaxComplexity is never zero.
			if(_MaxComplexity == 0)
			{
				_MaxComplexity = 1;
			}
			// During LoadCodeMetrics the tree is not rebuilt; the Load handler does that
			// afterwards.
			if(_OnLoad)
			{
				return;
			}
			RefreshTreeList(); 
		}
		private void cmbTypesMetric_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(cmbTypesMetric.SelectedIndex < 0)
			{
				return;
			}
			_TypeMetric = _TypeMetrics[this.cmbTypesMetric.SelectedIndex] as ICodeMetricProvider;
			if(_TypeMetric == null)
			{
				return;
			}
			if(_OnLoad)
			{
				return;
			}
			RefreshTreeList(); 
		}

		/// <summary>
		/// Sorts providers by goal: Default goes in both lists, Members or Types in one. Example: A
		/// (Members), B (Default), C (Types) gives member combo A, B and type combo B, C.
		/// </summary>
		private void LoadCodeMetrics()
		{
			ICodeMetricProvider[] metrics = SolriNex.Source.GetAllCodeMetricProviders();
			if(metrics == null)
			{
				return;
			}
			int count = metrics.Length;
			for(int i = 0; i < count; i++)
			{
				ICodeMetricProvider metric = metrics[i];
				string key = metric.Name;
				int complexity = metric.WarningValue; 
				AddBound(key, complexity);
				if(metric.MetricGoal == MetricGoal.Default
					|| metric.MetricGoal == MetricGoal.Members)
				{
					_MemberMetrics.Add(metric);
					this.cmbMemberMetric.Properties.Items.Add(metric.DisplayName);
				}
				if(metric.MetricGoal == MetricGoal.Default
					|| metric.MetricGoal == MetricGoal.Types)
				{
					_TypeMetrics.Add(metric);
					this.cmbTypesMetric.Properties.Items.Add(metric.DisplayName);
				}
			}
			// _OnLoad stops the SelectedIndexChanged handlers from rebuilding the tree while the
			// defaults are set.
			_OnLoad = true;
			this.cmbMemberMetric.SelectedIndex = 0;
			this.cmbTypesMetric.SelectedIndex = 0;
			_OnLoad = false;
		}

		private void ComplexityMetricsWindow_Load(object sender, System.EventArgs e)
		{
			// Metrics must be selected before RefreshTreeList, because InBounds and the metric
			// columns read them.
			SetLanguageProperties();
			LoadCodeMetrics();
			RefreshTreeList();
		}

		private void lstComplexMembers_Resize(object sender, System.EventArgs e)
		{
			this.lstComplexMembers.Invalidate();
		}
		/// <summary>
		/// A type filter change rebuilds the tree but keeps the current type selected.
		/// </summary>
		private void ChangeFilterList(CheckButton checkButton)
		{
			ChangeFilterList(checkButton, this._FilterList);
			RefreshTreeListWithoutParse();
		}
		/// <summary>
		/// Recomputes the member list for the last selected tree node; does nothing if no node has
		/// been selected since the tree was last cleared.
		/// </summary>
		private void ReloadMembersInLastTreeNode()
		{
			TreeListNode lastNode = _LastSelectedTreeNode;	
			if(lastNode == null)
			{
				return;
			}
			LanguageElement type = lastNode.Tag as LanguageElement;
			SetMembers(type);
			LoadListBoxCore();
		}
		private void ChangeMemberFilterList(CheckButton checkButton)
		{
			ChangeFilterList(checkButton, _MemberFilterList);
			ReloadMembersInLastTreeNode();
		}
		/// <summary>
		/// Toggles membership rather than reading Checked: each listed type is added if absent and
		/// removed if present, so the button and the list must start in step.
		/// </summary>
		private void ChangeFilterList(CheckButton checkButton, ArrayList filterList)
		{
			if(checkButton == null)
			{
				return;
			}	
			ArrayList types = checkButton.NoSupportedElementTypes;
			if(types == null)
			{
				return;
			}
			foreach(LanguageElementType type in types)
			{
				if(!filterList.Contains(type))
				{
					filterList.Add(type);
				}
				else 
				{
					filterList.Remove(type);
				}
			}
		}
		#region Checked property changed
		private void CheckButtonChanged(object sender, System.EventArgs e)
		{
			ChangeFilterList(sender as CheckButton);
		}
		private void CheckMemberFilterButtonChanged(object sender, System.EventArgs e)
		{
			ChangeMemberFilterList(sender as CheckButton);
		}
		/// <summary>
		/// Reloads members first, then enables or disables the member spinners to match the check
		/// box.
		/// </summary>
		private void chBounds_CheckedChanged(object sender, System.EventArgs e)
		{
			ReloadMembersInLastTreeNode();
			SetMembersBoundsEnabled();
		}
		private void SetMembersBoundsEnabled()
		{
			SetNumericUpDownEnabled(ChMemberBounds, TopMembersBound, BottomMembersBound);
		}
		/// <summary>
		/// An empty type map means the tree was just cleared, so nothing is loaded.
		/// </summary>
		private void RefreshSelectNodeMembers(TreeListNode node)
		{
			if(node == null
				|| _TypesInTreeList.Count == 0)
			{
				return;			
			}
			node.Selected = true;
			LanguageElement element = node.Tag as LanguageElement;
			// Re-focusing the type already in _ActiveType keeps its current member set, though the
			// caller still redraws the list.
			if(element == null || _ActiveType == element)
			{
				return;
			}
			SetMembers(element);
			_ActiveType = element;
		}
		/// <summary>
		/// Only direct children are checked, so members of nested types are listed under their own
		/// type node.
		/// </summary>
		private 
			void SetMembers(LanguageElement type)
		{
			if(type == null)
			{
				return;
			}
			int count = type.NodeCount;
			this.ClearMembers();			
			for(int i = 0; i < count; i++)
			{
				LanguageElement element = type.Nodes[i] as LanguageElement;				
				if(element != null)
				{
					this.CheckMember(element);
				}
			}
		}
		private 
			void SetActiveTypeOnLoadDocument(LanguageElement rootElement)
		{
			LanguageElement activeElement = GetActiveElement();                                                  
			TreeListNode node = GetTreeNodeByType(activeElement);
			// When the caret's type has no tree node, the member list is emptied under the load
			// guard.
			if(node == null)
			{
				_IsLoadListBox = true;
				this.lstComplexMembers.Items.Clear();
				this.lstComplexMembers.Refresh();
				_IsLoadListBox = false;
				return;
			}
			SetFocusedNode(node);
		}
		private 
			void SetActiveTypeAfterCaretMoved()
		{
			LanguageElement activeElement = GetActiveElement();                                                  
			TreeListNode node = GetTreeNodeByType(activeElement);
			if(node == null)
			{
				return;
			}
			SetFocusedNode(node);
		}
		private 
			void SetActiveMemberAfterCaretMoved()
		{
			LanguageElement activeMember = GetActiveMember();
			SetActiveMemberAfterCaretMovedCore(activeMember, true);
		}
		/// <summary>
		/// _MembersInListBox maps each drawn member to its row position; the arrow is erased at the
		/// previous member's row and drawn at the new one. needSelection controls whether the list
		/// scrolls to the member.
		/// </summary>
		private
			void SetActiveMemberAfterCaretMovedCore(LanguageElement activeMember, bool needSelection)
		{
			// An empty map means no rows have been painted yet, so there is nowhere to draw.
			if(_MembersInListBox == null
				|| _MembersInListBox.Count == 0)
			{
				return;
			}
			if(_LastActiveMember != null
				&& _LastActiveMember != activeMember
				&& _MembersInListBox.Contains(_LastActiveMember))
			{
				Point point = (Point)_MembersInListBox[_LastActiveMember];
				HideSelectPointer(point);
				_LastActiveMember = null;
			}
			if(activeMember == null || _LastActiveMember == activeMember)
			{
				return;
			}
			if(needSelection && this.lstComplexMembers.Items.Contains(activeMember))
			{
				int index = this.lstComplexMembers.Items.IndexOf(activeMember);		
				if(index >= 0)
				{
					SetActiveMemberSelectIndex(index);
				}
			}
			if(activeMember != null
				&& _MembersInListBox.Contains(activeMember))
			{
				Point point = (Point)_MembersInListBox[activeMember];
				DrawSelectMemberPointer(point);
			}
			_LastActiveMember = activeMember;
		}
		private
			void SetActiveMemberSelectIndex(int index)
		{
			this.lstComplexMembers.MakeItemVisible(index);
		}
		#endregion

		private void events_CaretMoved(CaretMovedEventArgs ea)
		{  
			// Clearing _OnActivated here stops a stale activation from forcing a rebuild later.
			if(!_Enabled || !IsAfterParse)
			{
				_OnActivated = false;
				return;
			}
			// The first caret move after a document is activated rebuilds the tree; later moves
			// only resync the focused type and the arrow.
			if(_OnActivated)
			{
				RefreshTreeList();        				
				_OnActivated = false;
				this.TreeList.ExpandAll();
			}
			SetActiveTypeAfterCaretMoved();
			SetActiveMemberAfterCaretMoved();
		}
		#region DrawItem
		/// <summary>
		/// Erases the arrow by filling its 9 by 9 area with the list background, using the same
		/// offset as the draw methods.
		/// </summary>
		private void HideSelectPointer(Point point)
		{
			using(Graphics gr = lstComplexMembers.CreateGraphics())
			{
				int deltaX = 10;
				int deltaY = 5;
				int xx = point.X + deltaX;
				int yy = point.Y + deltaY;
				Brush myBackBrush = new SolidBrush(this.lstComplexMembers.BackColor);
				gr.FillRectangle(myBackBrush,xx,yy,9,9);
			}
		}
		private void DrawSelectMemberPointer(Point point)
		{
			using(Graphics gr = lstComplexMembers.CreateGraphics())
			{
				int deltaX = 10;
				int deltaY = 5;
				int xx = point.X + deltaX;
				int yy = point.Y + deltaY;				
				this.ArrowImages.Draw(gr, xx, yy, 0);
			}
		}
		/// <summary>
		/// Variant that draws on the Graphics passed in, used from DrawItem during painting.
		/// </summary>
		private void DrawSelectMemberPointer(Point point,Graphics gr)
		{
			if(gr == null)
			{
				return;
			}
			int deltaX = 10;
			int deltaY = 5;
			int xx = point.X + deltaX;
			int yy = point.Y + deltaY;				
			this.ArrowImages.Draw(gr, xx, yy, 0);
		}
		#endregion
		#region ZenmeRixEvents
		private void SetLanguageProperties()
		{
			// The module filter button is enabled only for Basic, the language that has modules.
			if(SolriNex.Language.IsBasic)
			{
				this.chkShowModules.Enabled = true;
			}
			else 
			{
				this.chkShowModules.Enabled = false;
			}
		}
		#endregion
		#region ZenmeRixEvents
		private void events_DocumentExtensionChanged(DocumentExtensionChangedEventArgs ea)
		{
			if(!_Enabled)
			{
				return;
			}
			SetLanguageProperties();
		}
		#endregion
		#region Bounds NumericUpDown
		/// <summary>
		/// Keeps Max above Min. Example: Min 10 and Max lowered to 10: Max is set to 11, which
		/// raises this event again, now valid, and the tree is rebuilt.
		/// </summary>
		private void TopTypesBound_ValueChanged(object sender, System.EventArgs e)
		{
			if(!IsStartUpTypesValues() && !CanChangeTypesBoundsValue())
			{
				// Once Min is at its maximum, Max cannot be raised above it and is left unchanged.
				if(this.BottomTypesBound.Value != this.BottomTypesBound.Maximum)
				{
					this.TopTypesBound.Value = this.BottomTypesBound.Value + 1;
				}
				return;
			}	
			this.RefreshTreeListWithoutParse();
		}
		/// <summary>
		/// Example: Max 20 and Min raised to 20: Min is set to 19, and the repeated event then
		/// rebuilds the tree.
		/// </summary>
		private void BottomTypesBound_ValueChanged(object sender, System.EventArgs e)
		{
			if(!IsStartUpTypesValues() && !CanChangeTypesBoundsValue())
			{
				if(this.TopTypesBound.Value != 0)
				{
					this.BottomTypesBound.Value = this.TopTypesBound.Value - 1;
				}
				return;
			}
			this.RefreshTreeListWithoutParse();
		}

		/// <summary>
		/// Same correction as the type bounds, but a valid change reloads only the member list.
		/// </summary>
		private void TopMemberBound_ValueChanged(object sender, System.EventArgs e)
		{
			if(!IsStartUpMemberValues() && !CanChangeMembersBoundsValue())
			{
				if(this.BottomMembersBound.Value != this.BottomMembersBound.Maximum)
				{
					this.TopMembersBound.Value = this.BottomMembersBound.Value + 1;
				}
				return;
			}			
			this.ReloadMembersInLastTreeNode();			
		}

		private void BottomMemberBound_ValueChanged(object sender, System.EventArgs e)
		{
			if(!IsStartUpMemberValues() && !CanChangeMembersBoundsValue())
			{
				if(this.TopMembersBound.Value != 0)
				{
					this.BottomMembersBound.Value = this.TopMembersBound.Value - 1;
				}
				return;
			}
			this.ReloadMembersInLastTreeNode();			
		}

		private bool IsStartUpMemberValues()
		{
			return IsStartUpValues(TopMembersBound, BottomMembersBound);
		}
		private bool IsStartUpTypesValues()
		{
			return IsStartUpValues(TopTypesBound, BottomTypesBound);
		}
		/// <summary>
		/// Both spinners at zero is the starting state, where InBounds treats the range as unset,
		/// so the ordering check is skipped.
		/// </summary>
		private bool IsStartUpValues(NumericUpDown top, NumericUpDown bottom)
		{
			return top.Value == 0 && bottom.Value == 0 ;
		}
		private bool CanChangeTypesBoundsValue()
		{
			return CanChangeBoundsValue(TopTypesBound, BottomTypesBound);
		}
		private bool CanChangeMembersBoundsValue()
		{
			return CanChangeBoundsValue(TopMembersBound, BottomMembersBound);
		}
		/// <summary>
		/// Valid only when Min is strictly below Max; equal values fail.
		/// </summary>
		private bool CanChangeBoundsValue(NumericUpDown topNumeric, NumericUpDown bottomNumeric)
		{
			int topValue = (int)topNumeric.Value;
			int bottomValue = (int)bottomNumeric.Value;
			if(bottomValue < topValue )
			{
				return true;
			}
			return false;
		}
		#endregion
		#region ChMetricBounds

		private void ChTypeBounds_CheckedChanged(object sender, System.EventArgs e)
		{			
			this.RefreshTreeListWithoutParse();
			this.TreeList.ExpandAll();
			SetTypesBoundsEnabled();
		}
		private void SetTypesBoundsEnabled()
		{
			SetNumericUpDownEnabled(ChTypeBounds, TopTypesBound, BottomTypesBound);
		}
		private void SetNumericUpDownEnabled(CheckBox checkBox,
												NumericUpDown topNumeric,
												NumericUpDown bottomUpDown)
		{
			if(checkBox.Checked)
			{
				topNumeric.Enabled = true;
				bottomUpDown.Enabled = true;	
				return;
			}
			topNumeric.Enabled = false;
			bottomUpDown.Enabled = false;		
		}
		#endregion
		private void TreeList_AfterFocusNode(object sender, NodeEventArgs e)
		{
			TreeListNode treeNode = e.Node;
			this.AfterFocusNode(treeNode);
		}
		/// <summary>
		/// Focusing the node that was already handled does nothing; otherwise it collects that
		/// node's members and reloads the list.
		/// </summary>
		private void AfterFocusNode(TreeListNode treeNode)
		{
			if(treeNode == null)
			{
				return;
			}
			if(treeNode == _LastSelectedTreeNode)
			{
				return;
			}
			HideLastSelectNode(treeNode);			
			RefreshSelectNodeMembers(treeNode);
			LoadListBoxCore();
		}
		/// <summary>
		/// _Enabled gates the ZenmeRix event handlers, so a hidden window does no work on parse,
		/// caret or extension events.
		/// </summary>
		private void ComplexityMetricsWindow_WindowShow(object sender, System.EventArgs e)
		{
			this._Enabled = true;
		}

		private void ComplexityMetricsWindow_WindowHide(object sender, System.EventArgs e)
		{
			this._Enabled = false;
		}
		#region MemberList
		/// <summary>
		/// Owner-draws a member row: arrow if active, icon, name, suffix, value and a complexity
		/// bar, and records the row position for later arrow updates.
		/// </summary>
		private void lstComplMembers_DrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			if(e.Index < 0 
				|| e.Index >= this.lstComplexMembers.Items.Count)
			{
				return;
			}
			LanguageElement element = (LanguageElement)this.lstComplexMembers.Items[e.Index];
			if(element == null)
			{
				return;
			}
			LanguageElementType type = element.ElementType;
			// Rows of filtered types return before e.Handled is set and are not custom drawn.
			if(_MemberFilterList.Count > 0 
				&& _MemberFilterList.Contains(type))
			{
				return;
			}		
			e.Graphics.SmoothingMode = SmoothingMode.None;
			Brush backBrush = SystemBrushes.Window;
			Brush textBrush = System.Drawing.SystemBrushes.WindowText;
			Brush sizeTextBrush = Brushes.Blue;
			int deltaX = 20;
			int x = e.Bounds.X;
			// Example: row X 0, width 300 and _LargestTextWidth 200 give xx 320 and a bar 120 wide
			// starting at 220; a narrower row gets at least INT_MinComplexityBarWidth.
			int xx = e.Bounds.Width + deltaX;
			int imageStart = x + deltaX;
			int y = e.Bounds.Y;
			e.Handled = true;
			LanguageElement currentMember = GetActiveMember();
			Point pointer = new Point(x, y);
			if(currentMember == element)
			{
				DrawSelectMemberPointer(pointer, e.Graphics);
				_LastActiveMember = currentMember;
			}
			if(element != null)
			{
				_MembersInListBox[element] = pointer;
			}
			int complexity = GetMemberMetricValue(element);
			int barWidth = xx - _LargestTextWidth;
			if(barWidth < INT_MinComplexityBarWidth)
			{
				barWidth = INT_MinComplexityBarWidth;
			}
			Rectangle textRect = new Rectangle(imageStart,
				y,
				xx - barWidth,
				e.Bounds.Height);
			e.Graphics.FillRectangle(backBrush, textRect);
			LanguageElement tempElement = element;
			// Accessors take their parent's icon, so a getter shows the property image.
			if(tempElement.ElementType == LanguageElementType.PropertyAccessorGet 
				|| tempElement.ElementType == LanguageElementType.PropertyAccessorSet
				|| tempElement.ElementType == LanguageElementType.EventAdd
				|| tempElement.ElementType == LanguageElementType.EventRemove
				|| tempElement.ElementType == LanguageElementType.EventRaise)
			{
				if(tempElement.Parent != null)
				{
					tempElement = tempElement.Parent;
				}
			}
			tempElement.DrawImage(e.Graphics, imageStart + 2, y);
			string elementOnlyName =  GetElementName(element);
			e.Graphics.DrawString(
						elementOnlyName, //text
						lstComplexMembers.Font, //font
						textBrush, //brush
						imageStart + INT_ImageWidth, //x
						y //y
				); 
			string sufixString = GetElementSuffix(element);
			if(sufixString != string.Empty)
			{
				int elementWidth = (int)Math.Ceiling(e.Graphics.MeasureString(elementOnlyName, lstComplexMembers.Font
					,lstComplexMembers.Width).Width);
				e.Graphics.DrawString(
						sufixString ,		//text
						lstComplexMembers.Font,	//font
						sizeTextBrush,				//brush
						imageStart + INT_ImageWidth + elementWidth,//x
						y									//y
					);
			}
			// The value is drawn just left of the bar, inside the column reserved by
			// LoadListBoxCore.
			int sizeTextstart = _LargestTextWidth + deltaX - INT_SizeTextRightBorder  - _SizeTextWidth;
			e.Graphics.DrawString(
						complexity.ToString(),		//text
						lstComplexMembers.Font,	//font
						textBrush,				//brush
						sizeTextstart,    //x
						y									//y
				);
			int barStart = imageStart + xx - barWidth;
			Rectangle bounds = new Rectangle(
				barStart,
				y,
				barWidth,
				e.Bounds.Height);
			PaintComplexity(complexity, e.Graphics, bounds);
		}

		#endregion
		private void lstComplMembers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Bar widths depend on row width, so every row is repainted after a resize.
		/// </summary>
		private void lstComplMembers_Resize(object sender, System.EventArgs e)
		{
			this.lstComplexMembers.Invalidate();
		}

		/// <summary>
		/// Moves the caret to the double-clicked member, scrolls it into view, flashes the beacon
		/// there and moves the list arrow without scrolling the list.
		/// </summary>
		private void lstComplexMembers_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(this.lstComplexMembers == null || this.lstComplexMembers.Items == null)
			{
				return;
			}
			Point mousePoint = e.Location;
			int index = lstComplexMembers.IndexFromPoint(mousePoint);
			if(index < 0 || this.lstComplexMembers.Items.Count < index)
			{
				return;
			}
			LanguageElement element = 
				this.lstComplexMembers.Items[index] as LanguageElement;
			if(element == null)
			{
				return;
			}
			// The first child is used when it has a view; otherwise the member itself is the
			// target.
			LanguageElement targetElement = element.FirstChild;
			if(targetElement == null || targetElement.View == null)
			{
				targetElement = element;
			}
			SourcePoint start = targetElement.Range.Start;
			SourcePoint end = targetElement.Range.End;
			if(targetElement.View == null)
			{
				return;
			}
			targetElement.View.EnsureSpanIsVisible(start.Line, start.Offset,end.Line, end.Offset);
			targetElement.View.SetCaretPos(start.Line, start.Offset);
			TextView activeTextView = SolriNex.TextViews.Active;
			if(activeTextView == null)
			{
				return;
			}
			Point caretPoint = activeTextView.GetPoint(start);
			// The beacon square is centered on the caret's screen point with side
			// INT_LocatorDiameter.
			Rectangle rect = new Rectangle(caretPoint.X - INT_LocatorRadius,caretPoint.Y - INT_LocatorRadius,INT_LocatorDiameter,INT_LocatorDiameter); 
			// A running beacon is stopped first, so a quick second double-click starts a fresh
			// flash.
			if (beacon.IsActive)
			{
				beacon.Stop();
			}
			beacon.Start(SolriNex.TextViews.Active.Handle,rect);
			if(element == null)
			{
				return;
			}
			SetActiveMemberAfterCaretMovedCore(element, false);
		}
		#region PaintPopupEdit
		/// <summary>
		/// Paints the settings summary at a fixed 10,10 offset inside the header.
		/// </summary>
		private void _PopupTypesEdit_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			string text = SetTypeEditText();
			e.Graphics.SmoothingMode = SmoothingMode.None;
			Brush foreBrush = System.Drawing.SystemBrushes.WindowText;		
			e.Graphics.DrawString(text, _PopupTypesEdit.Font, foreBrush,10,10);
		}
		private void _PopupMembersEdit_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			string text = SetMemberEditText();
			e.Graphics.SmoothingMode = SmoothingMode.None;
			Brush foreBrush = System.Drawing.SystemBrushes.WindowText;		
			e.Graphics.DrawString(text, _PopupTypesEdit.Font, foreBrush,10,10);
		}
		#endregion
		#region Active document
		private void events_DocumentActivated(DocumentEventArgs ea)
		{  
		}
		#endregion
		#region MoreLess
		private void buttonEdit1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			MoreLessClick();
		}
		/// <summary>
		/// Shows or hides both header edits together, based on the member edit; the arrow points Up
		/// when they are shown and Down when they are hidden.
		/// </summary>
		private
			void MoreLessClick()
		{
			bool moreLeafStalks = PopupMembersEdit.Visible;
			if(moreLeafStalks)
			{	
				this._PopupTypesEdit.Hide();
				this.PopupMembersEdit.Hide();
				this._TopPanelMoreLess.Properties.Buttons[0].Kind = ButtonPredefines.Down;
			}
			else 
			{
				this._PopupTypesEdit.Show();
				this.PopupMembersEdit.Show();
				this._TopPanelMoreLess.Properties.Buttons[0].Kind = ButtonPredefines.Up;
			}
		}
		#endregion

		/// <summary>
		/// When IsUserInvoke allows it, runs a full rebuild, then resyncs the focused type and the
		/// arrow with the caret.
		/// </summary>
		private void simpleButton1_Click(object sender, System.EventArgs e)
		{
			if(!IsUserInvoke)
			{
				return;
			}
			RefreshTreeList();        				
			this.TreeList.ExpandAll();
			SetActiveTypeAfterCaretMoved();
			SetActiveMemberAfterCaretMoved();
		}
		private 
			void RefreshTreeList()
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;  
			LoadFromDocument(document);
		}
		/// <summary>
		/// Rebuilds without resetting the active type, for filter and bound changes.
		/// </summary>
		private
			void RefreshTreeListWithoutParse()
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;  
			LoadFromDocumentForCheckedClick(document);
		}
		/// <summary>
		/// Collapses the bottom panel to the height of its toggle button or restores it to the 45
		/// px set in the designer.
		/// </summary>
		private
			void BottomPanelMoreLessClick()
		{
			bool visible = btnRefresh.Visible;
			if(visible)
			{	
				this.btnRefresh.Hide();
				EditorButton ebutton = this.btnBottomPanelMoreLess.Properties.Buttons[0];
				ebutton.Kind = ButtonPredefines.Up;
				this.pnlBottomPanel.Height = this.btnBottomPanelMoreLess.Height;		
			}
			else 
			{
				this.btnRefresh.Show();
				this.btnBottomPanelMoreLess.Properties.Buttons[0].Kind = ButtonPredefines.Down;
				this.pnlBottomPanel.Height = 45;
			}
		}

		private void btnBottomPanelMoreLess_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			BottomPanelMoreLessClick();
		}

		/// <summary>
		/// Auto refresh switches CalculateOption to refresh on caret moves and disables the manual
		/// Refresh button; unchecking restores refresh after parse.
		/// </summary>
		private void checkEdit1_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.chkAutoRefresh.Checked)
			{
				this.btnRefresh.Enabled = false;
				CalculateOption = CalculateOption.ParseAndRefreshAfterCaretMoved;
			}
			else 
			{
				this.btnRefresh.Enabled = true;
				CalculateOption = CalculateOption.ParseAndRefreshAfterParse;
			}
		}

		/// <summary>
		/// Double-clicking the splitter hides or shows the whole tree panel.
		/// </summary>
		private void splitter1_DoubleClick(object sender, System.EventArgs e)
		{
			this.pnlLeft.Visible = !this.pnlLeft.Visible;
		}

		private void events_TextDocumentActivated(TextDocumentEventArgs ea)
		{
			// Only flags the activation; events_CaretMoved does the rebuild on the next caret
			// move.
			_OnActivated = true;			
		}
	}
}
