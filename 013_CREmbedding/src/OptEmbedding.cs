/*
 * Provides an options page for editing the list of embeddings for one language at a time. The menu
 * builder on the left selects an embedding, and each detail control's change handler writes
 * straight into that selected Embedding object. A nesting counter, read through IsUpdating, makes
 * those handlers return while the page fills controls itself, so loading an embedding never writes
 * back into it. PreparePage and LanguageChange load the collection for a language into the menu
 * builder. LanguageChange and CommitChanges save the collection to DecoupledStorage under a
 * language ID.
 */
using DevExpress.SolriNex.Core.BubbleHints;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Core;
using AdjustSelection = DevExpress.SolriNex.Core.PostEmbeddingSelectionAdjustment;

namespace CR_Embedding
{
	/// <summary>
	/// OptionsPage to the SolriNex "Options Explorer" to
	/// accept user configurations for Embedding
	/// </summary>
	public class OptEmbedding : OptionsPage
	{
		/// <summary>
		/// Source of the current selection; SelectedEmbedding and every change handler read from
		/// it.
		/// </summary>
		private CtlMenuBuilder bldMenu;
		private DevExpress.SolriNex.Core.BubbleHints.BubbleHintController BubbleHints;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Splitter Splitter;
		private CtlEmbeddingEditor edtEmbedding;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIndentSelection;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cbxCursorPosition;
		private System.Windows.Forms.Label lblCursorPosition;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cbxSelectionAdjustment;
		private System.Windows.Forms.Label lblSelectionAdjustment;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtCaption;
		private System.Windows.Forms.Label lblCaption;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtName;
		private System.Windows.Forms.Label lblName;
		/// <summary>
		/// Embedding list for the current language, shared by the menu builder and the save
		/// handlers.
		/// </summary>
		private DevExpress.SolriNex.Core.EmbeddingCollection _Collection;
		private System.Windows.Forms.Label lblPlaceLeftText;
		private System.Windows.Forms.Label lblPlaceRightText;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnLeftColumn;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit spnRightColumn;
		private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgpPlaceLeftText;
		private DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup rgpPlaceRightText;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkModifyEmptyLines;
		private System.Windows.Forms.Panel pnlDetail;
		private EmbeddingPicture rbnStartEnd;
		private EmbeddingPicture rbnLeftRight;
		private EmbeddingPicture rbnTopBottom;
		private EmbeddingPicture rbnAllSides;
		private System.Windows.Forms.Label lblStyle;
		private System.Windows.Forms.ToolTip toolTip1;
		private EmbeddingPicture rnbLeftRightWithStartEnd;
		/// <summary>
		/// Nesting depth of BeginUpdate/EndUpdate; any value above zero suppresses the control
		/// change handlers.
		/// </summary>
		private int _UpdateCount;

		/// <summary>
		/// Adds the page to the supplied container before its controls are built.
		/// </summary>
		public OptEmbedding(System.ComponentModel.IContainer aContainer)
		{
      aContainer.Add(this);

      InitializeComponent();
		}

		public OptEmbedding()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Fills both combo boxes in the order Enum.GetNames returns the names. The handlers and
		/// AssignEmbeddingToControls convert between SelectedIndex and the enum with a plain cast,
		/// so list positions must match the enum values.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize ();
			string[] sa = System.Enum.GetNames (typeof(AdjustSelection));
			string[] cp = System.Enum.GetNames (typeof(EmbeddingCaretPosition));

			cbxSelectionAdjustment.Properties.Items.AddRange (sa);
		cbxCursorPosition.Properties.Items.AddRange (cp);

		}

		/// <summary>
		/// Static, so the Storage property can find the page's storage location without an
		/// instance.
		/// </summary>
		public static string GetCategory()
		{
			return "Editor\\Selections";
		}

		public static string GetPageName()
		{
			return "Embedding";
		}

		/// <summary>
		/// Each read opens a new storage object, which the caller disposes, as the save handlers do
		/// with using.
		/// </summary>
		public static DevExpress.SolriNex.Core.DecoupledStorage Storage
		{
			get
			{
				return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName());
			}
		}

		public override string Category 
{
	get 
	{
			return GetCategory();
	}
}

		public override string PageName 
{
	get 
	{
			return GetPageName();
	}
}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint1 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint2 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint3 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint22 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint4 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint23 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint24 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint25 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint26 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint5 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint6 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint7 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint8 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint9 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint10 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint11 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint12 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint13 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint14 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint15 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint16 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint17 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint18 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint19 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint20 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint21 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo biBubbleHint27 = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintInfo();
			this.bldMenu = new CR_Embedding.CtlMenuBuilder();
			this.BubbleHints = new DevExpress.SolriNex.Core.BubbleHints.BubbleHintController(this.components);
			this.Splitter = new System.Windows.Forms.Splitter();
			this.pnlDetail = new System.Windows.Forms.Panel();
			this.rnbLeftRightWithStartEnd = new CR_Embedding.EmbeddingPicture();
			this.lblStyle = new System.Windows.Forms.Label();
			this.rbnStartEnd = new CR_Embedding.EmbeddingPicture();
			this.rbnLeftRight = new CR_Embedding.EmbeddingPicture();
			this.rbnTopBottom = new CR_Embedding.EmbeddingPicture();
			this.rbnAllSides = new CR_Embedding.EmbeddingPicture();
			this.edtEmbedding = new CR_Embedding.CtlEmbeddingEditor();
			this.chkModifyEmptyLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.spnLeftColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.rgpPlaceLeftText = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
			this.lblPlaceLeftText = new System.Windows.Forms.Label();
			this.spnRightColumn = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.cbxSelectionAdjustment = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.cbxCursorPosition = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.chkIndentSelection = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblCursorPosition = new System.Windows.Forms.Label();
			this.lblSelectionAdjustment = new System.Windows.Forms.Label();
			this.txtCaption = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblCaption = new System.Windows.Forms.Label();
			this.txtName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblName = new System.Windows.Forms.Label();
			this.rgpPlaceRightText = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
			this.lblPlaceRightText = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.BubbleHints)).BeginInit();
			this.pnlDetail.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edtEmbedding)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkModifyEmptyLines.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spnLeftColumn.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rgpPlaceLeftText.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spnRightColumn.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbxSelectionAdjustment.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbxCursorPosition.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIndentSelection.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCaption.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rgpPlaceRightText.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// bldMenu
			// 
			biBubbleHint1.Caption = "Embedding Menu Builder";
			biBubbleHint1.Text = "Serves two purposes:\r\n\r\n1. Offers the ability to select embeddings and edit them" +
    ".\r\n2. Changing the order of items and adding separators adjusts the Embeddings" +
    " context menu.";
			this.BubbleHints.SetBubbleHint(this.bldMenu, biBubbleHint1);
			this.bldMenu.Dock = System.Windows.Forms.DockStyle.Left;
			this.bldMenu.Location = new System.Drawing.Point(0, 0);
			this.bldMenu.Name = "bldMenu";
			this.bldMenu.Size = new System.Drawing.Size(140, 480);
			this.bldMenu.TabIndex = 0;
			this.bldMenu.SelectedItemChanged += new EmbeddingChangedHandler(this.bldMenu_SelectedItemChanged);
			// 
			// Splitter
			// 
			this.BubbleHints.SetBubbleHint(this.Splitter, biBubbleHint2);
			this.Splitter.Location = new System.Drawing.Point(140, 0);
			this.Splitter.Name = "Splitter";
			this.Splitter.Size = new System.Drawing.Size(3, 480);
			this.Splitter.TabIndex = 2;
			this.Splitter.TabStop = false;
			// 
			// pnlDetail
			// 
			this.BubbleHints.SetBubbleHint(this.pnlDetail, biBubbleHint3);
			this.pnlDetail.Controls.Add(this.rnbLeftRightWithStartEnd);
			this.pnlDetail.Controls.Add(this.lblStyle);
			this.pnlDetail.Controls.Add(this.rbnStartEnd);
			this.pnlDetail.Controls.Add(this.rbnLeftRight);
			this.pnlDetail.Controls.Add(this.rbnTopBottom);
			this.pnlDetail.Controls.Add(this.rbnAllSides);
			this.pnlDetail.Controls.Add(this.edtEmbedding);
			this.pnlDetail.Controls.Add(this.chkModifyEmptyLines);
			this.pnlDetail.Controls.Add(this.spnLeftColumn);
			this.pnlDetail.Controls.Add(this.rgpPlaceLeftText);
			this.pnlDetail.Controls.Add(this.lblPlaceLeftText);
			this.pnlDetail.Controls.Add(this.spnRightColumn);
			this.pnlDetail.Controls.Add(this.cbxSelectionAdjustment);
			this.pnlDetail.Controls.Add(this.cbxCursorPosition);
			this.pnlDetail.Controls.Add(this.chkIndentSelection);
			this.pnlDetail.Controls.Add(this.lblCursorPosition);
			this.pnlDetail.Controls.Add(this.lblSelectionAdjustment);
			this.pnlDetail.Controls.Add(this.txtCaption);
			this.pnlDetail.Controls.Add(this.lblCaption);
			this.pnlDetail.Controls.Add(this.txtName);
			this.pnlDetail.Controls.Add(this.lblName);
			this.pnlDetail.Controls.Add(this.rgpPlaceRightText);
			this.pnlDetail.Controls.Add(this.lblPlaceRightText);
			this.pnlDetail.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlDetail.Location = new System.Drawing.Point(143, 0);
			this.pnlDetail.Name = "pnlDetail";
			this.pnlDetail.Size = new System.Drawing.Size(405, 480);
			this.pnlDetail.TabIndex = 1;
			// 
			// rnbLeftRightWithStartEnd
			// 
			this.BubbleHints.SetBubbleHint(this.rnbLeftRightWithStartEnd, biBubbleHint22);
			this.rnbLeftRightWithStartEnd.ButtonState = CR_Embedding.ButtonState.NotSelected;
			this.rnbLeftRightWithStartEnd.Checked = false;
			this.rnbLeftRightWithStartEnd.Index = 4;
			this.rnbLeftRightWithStartEnd.Location = new System.Drawing.Point(200, 68);
			this.rnbLeftRightWithStartEnd.Name = "rnbLeftRightWithStartEnd";
			this.rnbLeftRightWithStartEnd.Size = new System.Drawing.Size(31, 20);
			this.rnbLeftRightWithStartEnd.TabIndex = 8;
			this.toolTip1.SetToolTip(this.rnbLeftRightWithStartEnd, "Unique text inserted at the start and end of the selection, with repeating text a" +
        "dded to the left and right of each line in the middle of the selection.");
			this.rnbLeftRightWithStartEnd.Click += new System.EventHandler(this.rnbLeftRightWithStartEnd_Click);
			// 
			// lblStyle
			// 
			this.BubbleHints.SetBubbleHint(this.lblStyle, biBubbleHint4);
			this.lblStyle.AutoSize = true;
			this.lblStyle.Location = new System.Drawing.Point(2, 72);
			this.lblStyle.Name = "lblStyle";
			this.lblStyle.Size = new System.Drawing.Size(33, 16);
			this.lblStyle.TabIndex = 4;
			this.lblStyle.Text = "Style:";
			// 
			// rbnStartEnd
			// 
			this.BubbleHints.SetBubbleHint(this.rbnStartEnd, biBubbleHint23);
			this.rbnStartEnd.ButtonState = CR_Embedding.ButtonState.NotSelected;
			this.rbnStartEnd.Checked = false;
			this.rbnStartEnd.Index = 3;
			this.rbnStartEnd.Location = new System.Drawing.Point(244, 68);
			this.rbnStartEnd.Name = "rbnStartEnd";
			this.rbnStartEnd.Size = new System.Drawing.Size(31, 20);
			this.rbnStartEnd.TabIndex = 9;
			this.toolTip1.SetToolTip(this.rbnStartEnd, "Text inserted in front of and immediately after selection");
			this.rbnStartEnd.Click += new System.EventHandler(this.rbnStartEnd_Click);
			// 
			// rbnLeftRight
			// 
			this.BubbleHints.SetBubbleHint(this.rbnLeftRight, biBubbleHint24);
			this.rbnLeftRight.ButtonState = CR_Embedding.ButtonState.NotSelected;
			this.rbnLeftRight.Checked = false;
			this.rbnLeftRight.Index = 2;
			this.rbnLeftRight.Location = new System.Drawing.Point(156, 68);
			this.rbnLeftRight.Name = "rbnLeftRight";
			this.rbnLeftRight.Size = new System.Drawing.Size(31, 20);
			this.rbnLeftRight.TabIndex = 7;
			this.toolTip1.SetToolTip(this.rbnLeftRight, "Left/right (each line of selection gains a prefix and a suffix)");
			this.rbnLeftRight.Click += new System.EventHandler(this.rbnLeftRight_Click);
			// 
			// rbnTopBottom
			// 
			this.BubbleHints.SetBubbleHint(this.rbnTopBottom, biBubbleHint25);
			this.rbnTopBottom.ButtonState = CR_Embedding.ButtonState.Selected;
			this.rbnTopBottom.Checked = true;
			this.rbnTopBottom.Index = 1;
			this.rbnTopBottom.Location = new System.Drawing.Point(112, 68);
			this.rbnTopBottom.Name = "rbnTopBottom";
			this.rbnTopBottom.Size = new System.Drawing.Size(31, 20);
			this.rbnTopBottom.TabIndex = 6;
			this.toolTip1.SetToolTip(this.rbnTopBottom, "Top/bottom (lines inserted above and below selection)");
			this.rbnTopBottom.Click += new System.EventHandler(this.OptEmbedding_Click);
			// 
			// rbnAllSides
			// 
			this.BubbleHints.SetBubbleHint(this.rbnAllSides, biBubbleHint26);
			this.rbnAllSides.ButtonState = CR_Embedding.ButtonState.NotSelected;
			this.rbnAllSides.Checked = false;
			this.rbnAllSides.Index = 0;
			this.rbnAllSides.Location = new System.Drawing.Point(68, 68);
			this.rbnAllSides.Name = "rbnAllSides";
			this.rbnAllSides.Size = new System.Drawing.Size(31, 20);
			this.rbnAllSides.TabIndex = 5;
			this.toolTip1.SetToolTip(this.rbnAllSides, "Surround selection");
			this.rbnAllSides.Click += new System.EventHandler(this.rbnAllSides_Click);
			// 
			// edtEmbedding
			// 
			this.BubbleHints.SetBubbleHint(this.edtEmbedding, biBubbleHint5);
			this.edtEmbedding.Location = new System.Drawing.Point(0, 244);
			this.edtEmbedding.Name = "edtEmbedding";
			this.edtEmbedding.Size = new System.Drawing.Size(405, 236);
			this.edtEmbedding.Style = DevExpress.SolriNex.Core.EmbeddingStyle.TopBottom;
			this.edtEmbedding.TabIndex = 1;
			this.edtEmbedding.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			// 
			// chkModifyEmptyLines
			// 
			biBubbleHint6.Text = "If checked, the selection will be indented by one tab space.";
			this.BubbleHints.SetBubbleHint(this.chkModifyEmptyLines, biBubbleHint6);
			this.chkModifyEmptyLines.Location = new System.Drawing.Point(200, 220);
			this.chkModifyEmptyLines.Name = "chkModifyEmptyLines";
			this.chkModifyEmptyLines.Properties.Caption = "Modify empty lines";
			this.chkModifyEmptyLines.Size = new System.Drawing.Size(192, 18);
			this.chkModifyEmptyLines.TabIndex = 17;
			this.chkModifyEmptyLines.CheckedChanged += new System.EventHandler(this.chkModifyEmptyLines_CheckedChanged);
			// 
			// spnLeftColumn
			// 
			this.BubbleHints.SetBubbleHint(this.spnLeftColumn, biBubbleHint7);
			this.spnLeftColumn.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spnLeftColumn.Location = new System.Drawing.Point(138, 190);
			this.spnLeftColumn.Name = "spnLeftColumn";
			this.spnLeftColumn.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spnLeftColumn.Properties.Mask.EditMask = "n0";
			this.spnLeftColumn.Properties.MaxValue = new decimal(new int[] {
            4096,
            0,
            0,
            0});
			this.spnLeftColumn.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spnLeftColumn.Size = new System.Drawing.Size(56, 20);
			this.spnLeftColumn.TabIndex = 12;
			this.spnLeftColumn.EditValueChanged += new System.EventHandler(this.spnLeftColumn_EditValueChanged);
			// 
			// rgpPlaceLeftText
			// 
			this.BubbleHints.SetBubbleHint(this.rgpPlaceLeftText, biBubbleHint8);
			this.rgpPlaceLeftText.Location = new System.Drawing.Point(8, 120);
			this.rgpPlaceLeftText.Name = "rgpPlaceLeftText";
			this.rgpPlaceLeftText.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.rgpPlaceLeftText.Properties.Appearance.Options.UseBackColor = true;
			this.rgpPlaceLeftText.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(1, "Start of line"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(999999, "Start of code (skip whitespace)"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-2, "Align with first line"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-3, "Specified column")});
			this.rgpPlaceLeftText.Size = new System.Drawing.Size(192, 96);
			this.rgpPlaceLeftText.TabIndex = 11;
			this.rgpPlaceLeftText.SelectedIndexChanged += new System.EventHandler(this.rgpPlaceLeftText_SelectedIndexChanged);
			// 
			// lblPlaceLeftText
			// 
			this.BubbleHints.SetBubbleHint(this.lblPlaceLeftText, biBubbleHint9);
			this.lblPlaceLeftText.AutoSize = true;
			this.lblPlaceLeftText.Location = new System.Drawing.Point(7, 105);
			this.lblPlaceLeftText.Name = "lblPlaceLeftText";
			this.lblPlaceLeftText.Size = new System.Drawing.Size(83, 16);
			this.lblPlaceLeftText.TabIndex = 10;
			this.lblPlaceLeftText.Text = "Place Left Text:";
			// 
			// spnRightColumn
			// 
			this.BubbleHints.SetBubbleHint(this.spnRightColumn, biBubbleHint10);
			this.spnRightColumn.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spnRightColumn.Location = new System.Drawing.Point(340, 190);
			this.spnRightColumn.Name = "spnRightColumn";
			this.spnRightColumn.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.spnRightColumn.Properties.Mask.EditMask = "n0";
			this.spnRightColumn.Properties.MaxValue = new decimal(new int[] {
            4096,
            0,
            0,
            0});
			this.spnRightColumn.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.spnRightColumn.Size = new System.Drawing.Size(52, 20);
			this.spnRightColumn.TabIndex = 15;
			this.spnRightColumn.EditValueChanged += new System.EventHandler(this.spnRightColumn_EditValueChanged);
			// 
			// cbxSelectionAdjustment
			// 
			biBubbleHint11.Text = "Determines how the selection that is being embedded is treated. NOTE: This is ignored if a «Cursor» command is placed in the embedding.\r\n\r\n" +
    "Possible values:\r\n\r\nExtend: Extends the selection to include the text inserted by the embedding.\r\nClear: Removes the selection.\r\nLeave: Do not adjust the selection.";
			this.BubbleHints.SetBubbleHint(this.cbxSelectionAdjustment, biBubbleHint11);
			this.cbxSelectionAdjustment.EditValue = "";
			this.cbxSelectionAdjustment.Location = new System.Drawing.Point(132, 240);
			this.cbxSelectionAdjustment.Name = "cbxSelectionAdjustment";
			this.cbxSelectionAdjustment.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
			this.cbxSelectionAdjustment.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbxSelectionAdjustment.Size = new System.Drawing.Size(64, 22);
			this.cbxSelectionAdjustment.TabIndex = 21;
			this.cbxSelectionAdjustment.Visible = false;
			this.cbxSelectionAdjustment.SelectedIndexChanged += new System.EventHandler(this.cbxSelectionAdjustment_SelectedIndexChanged);
			// 
			// cbxCursorPosition
			// 
			biBubbleHint12.Text = "Sets where the cursor will be positioned after the embedding is execute. NOTE: This is ignored if a «Cursor» command is placed in the embedding.\r\n\r\n" +
    "Possible values:\r\n\r\nDefault: Leaves the cursor at the position it is at.\r\nStart: Places the cursor at the start of the embedding.\r\nEnd: Places the cursor at the end of the embedding.";
			this.BubbleHints.SetBubbleHint(this.cbxCursorPosition, biBubbleHint12);
			this.cbxCursorPosition.EditValue = "";
			this.cbxCursorPosition.Location = new System.Drawing.Point(292, 240);
			this.cbxCursorPosition.Name = "cbxCursorPosition";
			this.cbxCursorPosition.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
			this.cbxCursorPosition.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbxCursorPosition.Size = new System.Drawing.Size(64, 22);
			this.cbxCursorPosition.TabIndex = 0;
			this.cbxCursorPosition.Visible = false;
			this.cbxCursorPosition.SelectedIndexChanged += new System.EventHandler(this.cbxCursorPosition_SelectedIndexChanged);
			// 
			// chkIndentSelection
			// 
			biBubbleHint13.Text = "If checked, the selection will be indented by one tab space.";
			this.BubbleHints.SetBubbleHint(this.chkIndentSelection, biBubbleHint13);
			this.chkIndentSelection.Location = new System.Drawing.Point(8, 220);
			this.chkIndentSelection.Name = "chkIndentSelection";
			this.chkIndentSelection.Properties.Caption = "Indent selection";
			this.chkIndentSelection.Size = new System.Drawing.Size(176, 18);
			this.chkIndentSelection.TabIndex = 16;
			this.chkIndentSelection.CheckedChanged += new System.EventHandler(this.chkIndentSelection_CheckedChanged);
			// 
			// lblCursorPosition
			// 
			this.BubbleHints.SetBubbleHint(this.lblCursorPosition, biBubbleHint14);
			this.lblCursorPosition.AutoSize = true;
			this.lblCursorPosition.Location = new System.Drawing.Point(200, 244);
			this.lblCursorPosition.Name = "lblCursorPosition";
			this.lblCursorPosition.Size = new System.Drawing.Size(77, 16);
			this.lblCursorPosition.TabIndex = 22;
			this.lblCursorPosition.Text = "Caret position:";
			this.lblCursorPosition.Visible = false;
			// 
			// lblSelectionAdjustment
			// 
			this.BubbleHints.SetBubbleHint(this.lblSelectionAdjustment, biBubbleHint15);
			this.lblSelectionAdjustment.AutoSize = true;
			this.lblSelectionAdjustment.Location = new System.Drawing.Point(4, 244);
			this.lblSelectionAdjustment.Name = "lblSelectionAdjustment";
			this.lblSelectionAdjustment.Size = new System.Drawing.Size(113, 16);
			this.lblSelectionAdjustment.TabIndex = 20;
			this.lblSelectionAdjustment.Text = "Selection adjustment:";
			this.lblSelectionAdjustment.Visible = false;
			// 
			// txtCaption
			// 
			biBubbleHint16.Text = "The caption determines what the embedding is called in the Embeddings menu.";
			this.BubbleHints.SetBubbleHint(this.txtCaption, biBubbleHint16);
			this.txtCaption.Location = new System.Drawing.Point(68, 34);
			this.txtCaption.Name = "txtCaption";
			this.txtCaption.Size = new System.Drawing.Size(334, 20);
			this.txtCaption.TabIndex = 3;
			this.txtCaption.TextChanged += new System.EventHandler(this.txtCaption_TextChanged);
			this.txtCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			// 
			// lblCaption
			// 
			this.BubbleHints.SetBubbleHint(this.lblCaption, biBubbleHint17);
			this.lblCaption.AutoSize = true;
			this.lblCaption.Location = new System.Drawing.Point(2, 38);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(46, 16);
			this.lblCaption.TabIndex = 2;
			this.lblCaption.Text = "Caption:";
			// 
			// txtName
			// 
			biBubbleHint18.Text = "The name of the embedding is used to assign a shortcut to it. Use a name that doe" +
    "sn\'t conflict with any other embeddings for this language.";
			this.BubbleHints.SetBubbleHint(this.txtName, biBubbleHint18);
			this.txtName.Location = new System.Drawing.Point(68, 4);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(334, 20);
			this.txtName.TabIndex = 1;
			this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
			this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			// 
			// lblName
			// 
			this.BubbleHints.SetBubbleHint(this.lblName, biBubbleHint19);
			this.lblName.AutoSize = true;
			this.lblName.Location = new System.Drawing.Point(2, 8);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(38, 16);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name:";
			// 
			// rgpPlaceRightText
			// 
			this.BubbleHints.SetBubbleHint(this.rgpPlaceRightText, biBubbleHint20);
			this.rgpPlaceRightText.Location = new System.Drawing.Point(207, 120);
			this.rgpPlaceRightText.Name = "rgpPlaceRightText";
			this.rgpPlaceRightText.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.rgpPlaceRightText.Properties.Appearance.Options.UseBackColor = true;
			this.rgpPlaceRightText.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(0, "End of line"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-1, "End of code (skip whitespace)"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-2, "Align with longest line"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(-3, "Specified column")});
			this.rgpPlaceRightText.Size = new System.Drawing.Size(192, 96);
			this.rgpPlaceRightText.TabIndex = 14;
			this.rgpPlaceRightText.SelectedIndexChanged += new System.EventHandler(this.rgpPlaceRightText_SelectedIndexChanged);
			// 
			// lblPlaceRightText
			// 
			this.BubbleHints.SetBubbleHint(this.lblPlaceRightText, biBubbleHint21);
			this.lblPlaceRightText.AutoSize = true;
			this.lblPlaceRightText.Location = new System.Drawing.Point(200, 105);
			this.lblPlaceRightText.Name = "lblPlaceRightText";
			this.lblPlaceRightText.Size = new System.Drawing.Size(90, 16);
			this.lblPlaceRightText.TabIndex = 13;
			this.lblPlaceRightText.Text = "Place Right Text:";
			// 
			// OptEmbedding
			// 
			this.BubbleHints.SetBubbleHint(this, biBubbleHint27);
			this.Controls.Add(this.pnlDetail);
			this.Controls.Add(this.Splitter);
			this.Controls.Add(this.bldMenu);
			this.Name = "OptEmbedding";
			this.Size = new System.Drawing.Size(548, 480);
			this.Click += new System.EventHandler(this.OptEmbedding_Click);
			this.LanguageChange += new DevExpress.SolriNex.Core.OptionsPage.LanguageChangeEventHandler(this.OptEmbedding_LanguageChange);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptEmbedding_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptEmbedding_CommitChanges);
			this.CustomInitialization += new DevExpress.SolriNex.Core.OptionsPage.CustomInitializationEventHandler(this.OptEmbedding_CustomInitialization);
			((System.ComponentModel.ISupportInitialize)(this.BubbleHints)).EndInit();
			this.pnlDetail.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edtEmbedding)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkModifyEmptyLines.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spnLeftColumn.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rgpPlaceLeftText.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spnRightColumn.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbxSelectionAdjustment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbxCursorPosition.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIndentSelection.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtCaption.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rgpPlaceRightText.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		
		/// <summary>
		/// With no selection, controls are disabled and cleared; the handlers fired by clearing
		/// return because SelectedEmbedding is null. Otherwise the update guard is held while
		/// controls are filled, and the finally block restores the counter even if filling throws.
		/// </summary>
		private	void bldMenu_SelectedItemChanged(object sender, DevExpress.SolriNex.Core.Embedding oldEmbedding, DevExpress.SolriNex.Core.Embedding newEmbedding)
		{
			if (bldMenu.SelectedItem == null)
			{
				DisableControls();
				return;
			}

			BeginUpdate();
			try
			{
				ChangeControlState(newEmbedding);
				edtEmbedding.SetEmbedding(newEmbedding);

			}
			finally
			{
				EndUpdate();

			}
		}

		/// <summary>
		/// Writes the combo position, cast to the enum, into the selected embedding.
		/// </summary>
		private void cbxCursorPosition_SelectedIndexChanged(object sender, System.EventArgs ea)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			Embedding.CaretPosition = (PostEmbeddingCaretPosition) cbxCursorPosition.SelectedIndex;
		}

		private void cbxSelectionAdjustment_SelectedIndexChanged(object sender, System.EventArgs ea)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;
			Embedding.AdjustSelection = (PostEmbeddingSelectionAdjustment) cbxSelectionAdjustment.SelectedIndex;
		}

		private void chkIndentSelection_CheckedChanged(object aSender, System.EventArgs ea)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			Embedding.IndentSelection = chkIndentSelection.Checked;
		}
		
		/// <summary>
		/// Saves the whole collection under this page's current LanguageID.
		/// </summary>
		private void OptEmbedding_CommitChanges(object aSender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			using (DevExpress.SolriNex.Core.DecoupledStorage Storage = OptEmbedding.Storage)
			{
				Storage.LanguageID = this.LanguageID;
				_Collection.SaveToStorage(Storage);


			}
		}

		/// <summary>
		/// The old language's list must be saved under OldLanguageID before _Collection is
		/// replaced. Reversing the order would store the new language's list under the old ID.
		/// </summary>
		private void OptEmbedding_LanguageChange(object aSender, DevExpress.SolriNex.Core.LanguageChangedEventArgs ea)
		{
			using (DevExpress.SolriNex.Core.DecoupledStorage Storage = OptEmbedding.Storage)
			{
				Storage.LanguageID = ea.OldLanguageID;
				_Collection.SaveToStorage(Storage);
			}

			_Collection = Embeddings.GetList(ea.LanguageID);
			bldMenu.SetCollection(_Collection);
			edtEmbedding.LanguageChanged(ea.LanguageID);
		}

		/// <summary>
		/// Looks up InitStr in the collection and selects the match; a result of -1 leaves the
		/// selection unchanged.
		/// </summary>
		private void OptEmbedding_CustomInitialization(object sender, DevExpress.SolriNex.Core.CustomInitializationEventArgs ea)
		{
			if (ea == null || string.IsNullOrEmpty(ea.InitStr))
				return;

			int index = _Collection.IndexOf(ea.InitStr);
			if (index > -1)
				bldMenu.SelectedIndex = index;
		}

		/// <summary>
		/// Tells the editor the language, loads that language's list and hands it to the menu
		/// builder.
		/// </summary>
		private void OptEmbedding_PreparePage(object aSender, DevExpress.SolriNex.Core.OptionsPageStorageEventArgs ea)
		{
			edtEmbedding.LanguageChanged(LanguageID);
			_Collection = Embeddings.GetList(LanguageID);
			bldMenu.SetCollection(_Collection);
			edtEmbedding.SetFonts();
		}

		private void txtCaption_TextChanged(object aSender, System.EventArgs ea)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			Embedding.Caption = txtCaption.Text;
		}

		private void txtName_TextChanged(object aSender, System.EventArgs ea)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			Embedding.Name = txtName.Text;
		}

		/// <summary>
		/// Callers wrap this in BeginUpdate/EndUpdate. Otherwise every assignment below would fire
		/// a handler that writes the value back into the embedding.
		/// </summary>
		private void AssignEmbeddingToControls(DevExpress.SolriNex.Core.Embedding embedding)
		{
			txtName.Text = embedding.Name;
			txtCaption.Text = embedding.Caption;

			cbxSelectionAdjustment.SelectedIndex = (int)embedding.AdjustSelection;
			cbxCursorPosition.SelectedIndex = (int)embedding.CaretPosition;
			chkIndentSelection.Checked = embedding.IndentSelection;

			// Decodes LeftColumn: 0 or 1 means start of line, 999999 means start of code, -2 means
			// align with first line, and any other value is a specified column. For example, 12
			// selects index 3 and shows 12 in the spinner, while 999999 selects index 1 and resets
			// the spinner to 1.
			int leftColumn = embedding.LeftColumn;
			int leftCustom = 1;
			if (leftColumn == 1 || leftColumn == 0)
				rgpPlaceLeftText.SelectedIndex = 0;
			else if (leftColumn == 999999)
				rgpPlaceLeftText.SelectedIndex = 1;
			else if (leftColumn == -2)
				rgpPlaceLeftText.SelectedIndex = 2;
			else
			{
				rgpPlaceLeftText.SelectedIndex = 3;
				leftCustom = leftColumn;
			}
			spnLeftColumn.Value = leftCustom;

			// RightColumn uses its own codes: 0 means end of line, -1 means end of code, -2 means
			// align with longest line, and anything else is a specified column shown in the
			// spinner.
			int rightColumn = embedding.RightColumn;
			int rightCustom = 1;
			if (rightColumn == 0)
				rgpPlaceRightText.SelectedIndex = 0;
			else if (rightColumn == -1)
				rgpPlaceRightText.SelectedIndex = 1;
			else if (rightColumn == -2)
				rgpPlaceRightText.SelectedIndex = 2;
			else
			{
				rgpPlaceRightText.SelectedIndex = 3;
				rightCustom = rightColumn;
			}
			spnRightColumn.Value = rightCustom;

			chkModifyEmptyLines.Checked = embedding.ModifyEmptyLines;

			EmbeddingStyle embeddingStyle = embedding.Style;
			// Only the matching style picture is set to checked. A style not listed here leaves
			// the pictures as they were.
			switch (embeddingStyle)
			{
				case EmbeddingStyle.TopBottom:
					rbnTopBottom.Checked = true;
					break;
				case EmbeddingStyle.LeftRight:
					rbnLeftRight.Checked = true;
					break;
				case EmbeddingStyle.AllSides:
					rbnAllSides.Checked = true;
					break;
				case EmbeddingStyle.StartEnd:
					rbnStartEnd.Checked = true;
					break;
				case EmbeddingStyle.LeftRightWithStartEnd:
					rnbLeftRightWithStartEnd.Checked = true;
					break;
			}

			// Sets the editor directly rather than through the Style property, so nothing is
			// written back to the embedding.
			edtEmbedding.Style = embedding.Style;
		}

		public void DisableControls()
		{
			EnableMainControls(false);
			ZeroOutControls();
		}

		private void ChangeControlState()
		{
			ChangeControlState(bldMenu.SelectedItem);
		}

		/// <summary>
		/// The &amp;&amp; short-circuit keeps HasLeftRightSupport from being read on a null
		/// embedding. The left/right controls are enabled only when an embedding exists and
		/// supports left/right text.
		/// </summary>
		public void ChangeControlState(DevExpress.SolriNex.Core.Embedding embedding)
		{
			bool enabled = (embedding != null);
			EnableMainControls(enabled);
			EnableLeftRightControls(enabled && embedding.HasLeftRightSupport);

			if (enabled)
			{
				AssignEmbeddingToControls(embedding);
			}
			else
			{
				ZeroOutControls();
			}
		}

		/// <summary>
		/// Gives the editor a fresh blank Embedding so it does not keep showing the previously
		/// selected one.
		/// </summary>
		private void ZeroOutControls()
		{
			txtName.Text = string.Empty;
			txtCaption.Text = string.Empty;

			cbxSelectionAdjustment.SelectedIndex = -1;
			cbxCursorPosition.SelectedIndex = -1;
			chkIndentSelection.Checked = false;

			spnLeftColumn.Value = 0;
			spnRightColumn.Value = 0;

			DevExpress.SolriNex.Core.Embedding Embedding = new DevExpress.SolriNex.Core.Embedding();
			edtEmbedding.SetEmbedding(Embedding);
		}

		private void EnableMainControls(bool shouldEnable)
		{
			lblName.Enabled = shouldEnable;
			txtName.Enabled = shouldEnable;
			lblCaption.Enabled = shouldEnable;
			txtCaption.Enabled = shouldEnable;

			lblSelectionAdjustment.Enabled = shouldEnable;
			cbxSelectionAdjustment.Enabled = shouldEnable;

			lblCursorPosition.Enabled = shouldEnable;
			cbxCursorPosition.Enabled = shouldEnable;

			chkIndentSelection.Enabled = shouldEnable;

			edtEmbedding.Enabled = shouldEnable;

			lblStyle.Enabled = shouldEnable;
			rbnAllSides.Enabled = shouldEnable;
			rbnTopBottom.Enabled = shouldEnable;
			rbnLeftRight.Enabled = shouldEnable;
			rbnStartEnd.Enabled = shouldEnable;
			rnbLeftRightWithStartEnd.Enabled = shouldEnable;
		}

		private void EnableLeftRightControls(bool shouldEnable)
		{
			rgpPlaceLeftText.Enabled = shouldEnable;
			rgpPlaceRightText.Enabled = shouldEnable;
			chkModifyEmptyLines.Enabled = shouldEnable;
			lblPlaceLeftText.Enabled = shouldEnable;
			lblPlaceRightText.Enabled = shouldEnable;
			spnLeftColumn.Enabled = shouldEnable;
			spnRightColumn.Enabled = shouldEnable;
		}

		/// <summary>
		/// components owns BubbleHints and toolTip1, so disposing it releases both.
		/// </summary>
		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(aDisposing);
		}

		/// <summary>
		/// Null when nothing is selected; every change handler checks for that before writing.
		/// </summary>
		protected DevExpress.SolriNex.Core.Embedding SelectedEmbedding
		{ get { return bldMenu.SelectedItem; } }

		/// <summary>
		/// Must be paired with EndUpdate, usually through try/finally, because nested pairs only
		/// balance if each increment is undone.
		/// </summary>
		public void BeginUpdate()
		{
			_UpdateCount++;
		}

		public void EndUpdate()
		{
			_UpdateCount--;
		}

		/// <summary>
		/// After storing the value, the radio group is moved to "Specified column" inside the guard
		/// so its own handler does not run. For example, typing 8 stores LeftColumn 8 and selects
		/// index 3.
		/// </summary>
		private void spnLeftColumn_EditValueChanged(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			Embedding.LeftColumn = (int)spnLeftColumn.Value;

			BeginUpdate();

			try
			{
				rgpPlaceLeftText.SelectedIndex = 3;
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Stores the typed column as RightColumn and moves the right radio group to "Specified
		/// column" under the same guard.
		/// </summary>
		private void spnRightColumn_EditValueChanged(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			Embedding.RightColumn = (int)spnRightColumn.Value;

			BeginUpdate();

			try
			{
				rgpPlaceRightText.SelectedIndex = 3;
			}
			finally
			{
				EndUpdate();
			}
		}

		private void chkModifyEmptyLines_CheckedChanged(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			Embedding.ModifyEmptyLines = chkModifyEmptyLines.Checked;
		}

		/// <summary>
		/// Each style picture click routes through the Style property, which updates both the
		/// editor and the selected embedding.
		/// </summary>
		private void rbnAllSides_Click(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			Style = EmbeddingStyle.AllSides;
		}

		/// <summary>
		/// Also wired to the rbnTopBottom picture, so clicking it or the page itself selects
		/// TopBottom.
		/// </summary>
		private void OptEmbedding_Click(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			Style = EmbeddingStyle.TopBottom;
		}

		private void rbnLeftRight_Click(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			Style = EmbeddingStyle.LeftRight;
		}

		private void rbnStartEnd_Click(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			Style = EmbeddingStyle.StartEnd;
		}

		private void rnbLeftRightWithStartEnd_Click(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			Style = EmbeddingStyle.LeftRightWithStartEnd;
		}

		/// <summary>
		/// Index 3 stores the spinner value, because that item's value -3 only marks the choice.
		/// The other items store their own value; for example, "Start of line" stores 1 and "Start
		/// of code" stores 999999.
		/// </summary>
		private void rgpPlaceLeftText_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			if (rgpPlaceLeftText.SelectedIndex == 3)
				Embedding.LeftColumn = (int)spnLeftColumn.Value;
			else
				Embedding.LeftColumn = (int)rgpPlaceLeftText.EditValue;
		}

		/// <summary>
		/// Same rule for the right side; for example, "End of code" stores -1 and "Specified
		/// column" takes spnRightColumn.
		/// </summary>
		private void rgpPlaceRightText_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (IsUpdating)
				return;

			DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
			if (Embedding == null)
				return;

			if (rgpPlaceRightText.SelectedIndex == 3)
				Embedding.RightColumn = (int)spnRightColumn.Value;
			else
				Embedding.RightColumn = (int)rgpPlaceRightText.EditValue;
		}

		public bool BarVisible
		{
			get { return bldMenu.BarVisible; }
		}

		/// <summary>
		/// Reads from the editor. The setter ignores unchanged values, copies the editor's
		/// resulting style into the selected embedding, then rechecks HasLeftRightSupport to enable
		/// or disable the left/right controls.
		/// </summary>
		public EmbeddingStyle Style
		{
			get { return edtEmbedding.Style; }
			set
			{
				if (Style == value)
					return;

				edtEmbedding.Style = value;
				DevExpress.SolriNex.Core.Embedding Embedding = SelectedEmbedding;
				if (Embedding != null)
				{
					Embedding.Style = edtEmbedding.Style;
					EnableLeftRightControls(Embedding.HasLeftRightSupport);
				}
			}
		}

		/// <summary>
		/// True between an unmatched BeginUpdate and its EndUpdate; the change handlers return
		/// early while it holds.
		/// </summary>
		public bool IsUpdating
		{
			get { return _UpdateCount > 0; }
		}
	}
}
