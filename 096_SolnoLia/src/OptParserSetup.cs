/*
 * Implements the "Parsing" options page in the "Core" category, moving a ParserSettings object
 * between its storage and the page's controls. When the page is prepared, settings are loaded from
 * storage and pushed into the controls. On commit, the controls are read back into the settings
 * and then stored. Restore defaults resets the settings and refreshes the controls. All three
 * handlers share one lazily created ParserSettings instance. The Automatic radio choice has no
 * ParsingMode value of its own, so it is translated to and from a separate AutomaticParsingMode
 * flag.
 */
namespace SolnoLia
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using DevExpress.SolriNex.Core;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using DevExpress.SolriNex.StructuralParser;

    [UserLevel(UserLevel.Expert)]
    public class OptParserSetup : OptionsPage
    {
        /// <summary>
        /// Radio value for the Automatic item. The other items use 0 to 2, which UpdateParsingMode
        /// casts straight to ParsingMode, so this value must stay outside that range.
        /// </summary>
        const int INT_AUTO_PARSING_MODE = 3;

        private System.ComponentModel.Container components = null;
        private CheckEdit chkFullParseOnSave;
        private System.Windows.Forms.Label lblPainting;
        private System.Windows.Forms.Label lblParsing;
        private RadioGroup rgpParsingMode;
        private CheckEdit chkPaintingEnabled;
        private System.Windows.Forms.Label lblTextInsertions;
        private System.Windows.Forms.Label lblParseRegions;
        private System.Windows.Forms.Label lblNodesToBeReplaced;
        private DevExpress.SolriNex.UserControls.ColorSwatch clrTextInsertions;
        private DevExpress.SolriNex.UserControls.ColorSwatch clrParseRegions;
        private DevExpress.SolriNex.UserControls.ColorSwatch clrNodesToBeReplaced;
        private CheckEdit chkParseOnDemand;
        private SpinEdit spnChangeIdle;
        private System.Windows.Forms.Label lblChageIdle;
        private System.Windows.Forms.Label lblChageIdleDesc;
        private SpinEdit spnLineChangeCommitIdle;
        private System.Windows.Forms.Label lblLineChangeCommitIdle;
        private System.Windows.Forms.Label lblLineChangeCommitDesc;
        private System.Windows.Forms.Label lblParsingModeTreshold;
        private SpinEdit spnParsingModeThreshold;
        private System.Windows.Forms.Label lblTreshold;
        private CheckEdit chkLogMessages;
        private CheckedListBox clbDisabledLanguages;
        private System.Windows.Forms.Label label1;

        /// <summary>
        /// Backing field for the Settings property, which creates it on first access.
        /// </summary>
        private ParserSettings _Settings;

        public OptParserSetup()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory() { return "Core"; }
        public static string GetPageName() { return "Parsing"; }
        public static UserLevel GetLevel() { return SolriNex.Options.GetLevel(typeof(OptParserSetup)); }
        /// <summary>
        /// Looks up storage by this page's category and name, here "Core" and "Parsing".
        /// </summary>
        public static DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }
        public override String Category { get { return GetCategory(); } }
        public override String PageName { get { return GetPageName(); } }

        /// <summary>
        /// Builds the layout and wires PreparePage, RestoreDefaults and CommitChanges to this
        /// page's handlers. The painting, colour, log-messages and parse-on-demand controls start
        /// hidden, yet UpdateControls and UpdateSettings still read and write them.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptParserSetup));
            this.lblParsing = new System.Windows.Forms.Label();
            this.chkFullParseOnSave = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblPainting = new System.Windows.Forms.Label();
            this.rgpParsingMode = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
            this.chkPaintingEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.lblTextInsertions = new System.Windows.Forms.Label();
            this.clrTextInsertions = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.clrParseRegions = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.lblParseRegions = new System.Windows.Forms.Label();
            this.clrNodesToBeReplaced = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.lblNodesToBeReplaced = new System.Windows.Forms.Label();
            this.chkParseOnDemand = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.spnChangeIdle = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblChageIdle = new System.Windows.Forms.Label();
            this.lblChageIdleDesc = new System.Windows.Forms.Label();
            this.spnLineChangeCommitIdle = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblLineChangeCommitIdle = new System.Windows.Forms.Label();
            this.lblLineChangeCommitDesc = new System.Windows.Forms.Label();
            this.lblParsingModeTreshold = new System.Windows.Forms.Label();
            this.spnParsingModeThreshold = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
            this.lblTreshold = new System.Windows.Forms.Label();
            this.chkLogMessages = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.clbDisabledLanguages = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.chkFullParseOnSave.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgpParsingMode.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPaintingEnabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrTextInsertions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrParseRegions.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrNodesToBeReplaced.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParseOnDemand.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnChangeIdle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnLineChangeCommitIdle.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnParsingModeThreshold.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogMessages.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // lblParsing
            // 
            this.lblParsing.AutoSize = true;
            this.lblParsing.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblParsing.Location = new System.Drawing.Point(8, 5);
            this.lblParsing.Name = "lblParsing";
            this.lblParsing.Size = new System.Drawing.Size(49, 13);
            this.lblParsing.TabIndex = 0;
            this.lblParsing.Text = "Parsing";
            // 
            // chkFullParseOnSave
            // 
            this.chkFullParseOnSave.EditValue = true;
            this.chkFullParseOnSave.Location = new System.Drawing.Point(208, 41);
            this.chkFullParseOnSave.Name = "chkFullParseOnSave";
            this.chkFullParseOnSave.Properties.Caption = "&Perform a full parse on save.";
            this.chkFullParseOnSave.Size = new System.Drawing.Size(265, 18);
            this.chkFullParseOnSave.TabIndex = 5;
            // 
            // lblPainting
            // 
            this.lblPainting.AutoSize = true;
            this.lblPainting.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPainting.Location = new System.Drawing.Point(7, 456);
            this.lblPainting.Name = "lblPainting";
            this.lblPainting.Size = new System.Drawing.Size(53, 13);
            this.lblPainting.TabIndex = 16;
            this.lblPainting.Text = "Painting";
            this.lblPainting.Visible = false;
            // 
            // rgpParsingMode
            // 
            this.rgpParsingMode.EditValue = 0;
            this.rgpParsingMode.Location = new System.Drawing.Point(16, 29);
            this.rgpParsingMode.Name = "rgpParsingMode";
            this.rgpParsingMode.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.rgpParsingMode.Properties.Appearance.Options.UseBackColor = true;
            this.rgpParsingMode.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.rgpParsingMode.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(INT_AUTO_PARSING_MODE, "&Automatic"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(0, "&Incremental"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(1, "&Full"),
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem(2, "&None")});
            this.rgpParsingMode.Size = new System.Drawing.Size(186, 84);
            this.rgpParsingMode.TabIndex = 1;
            // 
            // chkPaintingEnabled
            // 
            this.chkPaintingEnabled.Location = new System.Drawing.Point(25, 480);
            this.chkPaintingEnabled.Name = "chkPaintingEnabled";
            this.chkPaintingEnabled.Properties.Caption = "&Enabled";
            this.chkPaintingEnabled.Size = new System.Drawing.Size(106, 18);
            this.chkPaintingEnabled.TabIndex = 17;
            this.chkPaintingEnabled.Visible = false;
            // 
            // lblTextInsertions
            // 
            this.lblTextInsertions.AutoSize = true;
            this.lblTextInsertions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblTextInsertions.Location = new System.Drawing.Point(27, 512);
            this.lblTextInsertions.Name = "lblTextInsertions";
            this.lblTextInsertions.Size = new System.Drawing.Size(79, 13);
            this.lblTextInsertions.TabIndex = 18;
            this.lblTextInsertions.Text = "&Text Insertions:";
            this.lblTextInsertions.Visible = false;
            // 
            // clrTextInsertions
            // 
            this.clrTextInsertions.Color = System.Drawing.Color.Red;
            this.clrTextInsertions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrTextInsertions.DropDownOnMouseHover = false;
            this.clrTextInsertions.EditValue = "";
            this.clrTextInsertions.InternalCloseOnLostFocus = true;
            this.clrTextInsertions.InternalCloseOnOuterMouseClick = true;
            this.clrTextInsertions.Location = new System.Drawing.Point(167, 508);
            this.clrTextInsertions.Name = "clrTextInsertions";
            this.clrTextInsertions.Properties.PopupSizeable = false;
            this.clrTextInsertions.Properties.ShowPopupCloseButton = false;
            this.clrTextInsertions.ShowColorName = false;
            this.clrTextInsertions.Size = new System.Drawing.Size(152, 20);
            this.clrTextInsertions.TabIndex = 19;
            this.clrTextInsertions.ToolTip = null;
            this.clrTextInsertions.Visible = false;
            // 
            // clrParseRegions
            // 
            this.clrParseRegions.Color = System.Drawing.Color.Blue;
            this.clrParseRegions.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrParseRegions.DropDownOnMouseHover = false;
            this.clrParseRegions.EditValue = "";
            this.clrParseRegions.InternalCloseOnLostFocus = true;
            this.clrParseRegions.InternalCloseOnOuterMouseClick = true;
            this.clrParseRegions.Location = new System.Drawing.Point(167, 536);
            this.clrParseRegions.Name = "clrParseRegions";
            this.clrParseRegions.Properties.PopupSizeable = false;
            this.clrParseRegions.Properties.ShowPopupCloseButton = false;
            this.clrParseRegions.ShowColorName = false;
            this.clrParseRegions.Size = new System.Drawing.Size(152, 20);
            this.clrParseRegions.TabIndex = 21;
            this.clrParseRegions.ToolTip = null;
            this.clrParseRegions.Visible = false;
            // 
            // lblParseRegions
            // 
            this.lblParseRegions.AutoSize = true;
            this.lblParseRegions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblParseRegions.Location = new System.Drawing.Point(27, 540);
            this.lblParseRegions.Name = "lblParseRegions";
            this.lblParseRegions.Size = new System.Drawing.Size(79, 13);
            this.lblParseRegions.TabIndex = 20;
            this.lblParseRegions.Text = "Parse &Regions:";
            this.lblParseRegions.Visible = false;
            // 
            // clrNodesToBeReplaced
            // 
            this.clrNodesToBeReplaced.Color = System.Drawing.Color.Green;
            this.clrNodesToBeReplaced.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrNodesToBeReplaced.DropDownOnMouseHover = false;
            this.clrNodesToBeReplaced.EditValue = "";
            this.clrNodesToBeReplaced.InternalCloseOnLostFocus = true;
            this.clrNodesToBeReplaced.InternalCloseOnOuterMouseClick = true;
            this.clrNodesToBeReplaced.Location = new System.Drawing.Point(167, 564);
            this.clrNodesToBeReplaced.Name = "clrNodesToBeReplaced";
            this.clrNodesToBeReplaced.Properties.PopupSizeable = false;
            this.clrNodesToBeReplaced.Properties.ShowPopupCloseButton = false;
            this.clrNodesToBeReplaced.ShowColorName = false;
            this.clrNodesToBeReplaced.Size = new System.Drawing.Size(152, 20);
            this.clrNodesToBeReplaced.TabIndex = 23;
            this.clrNodesToBeReplaced.ToolTip = null;
            this.clrNodesToBeReplaced.Visible = false;
            // 
            // lblNodesToBeReplaced
            // 
            this.lblNodesToBeReplaced.AutoSize = true;
            this.lblNodesToBeReplaced.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblNodesToBeReplaced.Location = new System.Drawing.Point(27, 568);
            this.lblNodesToBeReplaced.Name = "lblNodesToBeReplaced";
            this.lblNodesToBeReplaced.Size = new System.Drawing.Size(117, 13);
            this.lblNodesToBeReplaced.TabIndex = 22;
            this.lblNodesToBeReplaced.Text = "N&odes to be Replaced:";
            this.lblNodesToBeReplaced.Visible = false;
            // 
            // chkParseOnDemand
            // 
            this.chkParseOnDemand.EditValue = true;
            this.chkParseOnDemand.Location = new System.Drawing.Point(208, 89);
            this.chkParseOnDemand.Name = "chkParseOnDemand";
            this.chkParseOnDemand.Properties.Caption = "P&arse code blocks on demand.";
            this.chkParseOnDemand.Size = new System.Drawing.Size(265, 18);
            this.chkParseOnDemand.TabIndex = 6;
            this.chkParseOnDemand.Visible = false;
            // 
            // spnChangeIdle
            // 
            this.spnChangeIdle.EditValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.spnChangeIdle.Location = new System.Drawing.Point(304, 313);
            this.spnChangeIdle.Name = "spnChangeIdle";
            this.spnChangeIdle.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnChangeIdle.Properties.DisplayFormat.FormatString = "n0";
            this.spnChangeIdle.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.spnChangeIdle.Properties.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.spnChangeIdle.Properties.IsFloatValue = false;
            this.spnChangeIdle.Properties.Mask.EditMask = "n0";
            this.spnChangeIdle.Size = new System.Drawing.Size(75, 20);
            this.spnChangeIdle.TabIndex = 15;
            // 
            // lblChageIdle
            // 
            this.lblChageIdle.AutoSize = true;
            this.lblChageIdle.Location = new System.Drawing.Point(24, 313);
            this.lblChageIdle.Name = "lblChageIdle";
            this.lblChageIdle.Size = new System.Drawing.Size(145, 13);
            this.lblChageIdle.TabIndex = 14;
            this.lblChageIdle.Text = "The idle time after a &change :";
            this.lblChageIdle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblChageIdleDesc
            // 
            this.lblChageIdleDesc.Location = new System.Drawing.Point(16, 277);
            this.lblChageIdleDesc.Name = "lblChageIdleDesc";
            this.lblChageIdleDesc.Size = new System.Drawing.Size(508, 32);
            this.lblChageIdleDesc.TabIndex = 13;
            this.lblChageIdleDesc.Text = "Specify the amount of idle time (in milliseconds) that should pass before parsing" +
    " uncommited line changes:";
            // 
            // spnLineChangeCommitIdle
            // 
            this.spnLineChangeCommitIdle.EditValue = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.spnLineChangeCommitIdle.Location = new System.Drawing.Point(304, 245);
            this.spnLineChangeCommitIdle.Name = "spnLineChangeCommitIdle";
            this.spnLineChangeCommitIdle.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnLineChangeCommitIdle.Properties.DisplayFormat.FormatString = "n0";
            this.spnLineChangeCommitIdle.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.spnLineChangeCommitIdle.Properties.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.spnLineChangeCommitIdle.Properties.IsFloatValue = false;
            this.spnLineChangeCommitIdle.Properties.Mask.EditMask = "n0";
            this.spnLineChangeCommitIdle.Size = new System.Drawing.Size(75, 20);
            this.spnLineChangeCommitIdle.TabIndex = 12;
            // 
            // lblLineChangeCommitIdle
            // 
            this.lblLineChangeCommitIdle.AutoSize = true;
            this.lblLineChangeCommitIdle.Location = new System.Drawing.Point(24, 245);
            this.lblLineChangeCommitIdle.Name = "lblLineChangeCommitIdle";
            this.lblLineChangeCommitIdle.Size = new System.Drawing.Size(146, 13);
            this.lblLineChangeCommitIdle.TabIndex = 11;
            this.lblLineChangeCommitIdle.Text = "&Line change commit idle time:";
            this.lblLineChangeCommitIdle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLineChangeCommitDesc
            // 
            this.lblLineChangeCommitDesc.Location = new System.Drawing.Point(16, 209);
            this.lblLineChangeCommitDesc.Name = "lblLineChangeCommitDesc";
            this.lblLineChangeCommitDesc.Size = new System.Drawing.Size(508, 32);
            this.lblLineChangeCommitDesc.TabIndex = 10;
            this.lblLineChangeCommitDesc.Text = "Specify the amount of idle time (in milliseconds) that should pass before parsing" +
    " after line changes were commited:";
            // 
            // lblParsingModeTreshold
            // 
            this.lblParsingModeTreshold.Location = new System.Drawing.Point(16, 125);
            this.lblParsingModeTreshold.Name = "lblParsingModeTreshold";
            this.lblParsingModeTreshold.Size = new System.Drawing.Size(508, 44);
            this.lblParsingModeTreshold.TabIndex = 7;
            this.lblParsingModeTreshold.Text = resources.GetString("lblParsingModeTreshold.Text");
            // 
            // spnParsingModeThreshold
            // 
            this.spnParsingModeThreshold.EditValue = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.spnParsingModeThreshold.Location = new System.Drawing.Point(304, 177);
            this.spnParsingModeThreshold.Name = "spnParsingModeThreshold";
            this.spnParsingModeThreshold.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.spnParsingModeThreshold.Properties.DisplayFormat.FormatString = "n0";
            this.spnParsingModeThreshold.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.spnParsingModeThreshold.Properties.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.spnParsingModeThreshold.Properties.IsFloatValue = false;
            this.spnParsingModeThreshold.Properties.Mask.EditMask = "n0";
            this.spnParsingModeThreshold.Size = new System.Drawing.Size(75, 20);
            this.spnParsingModeThreshold.TabIndex = 9;
            // 
            // lblTreshold
            // 
            this.lblTreshold.AutoSize = true;
            this.lblTreshold.Location = new System.Drawing.Point(24, 177);
            this.lblTreshold.Name = "lblTreshold";
            this.lblTreshold.Size = new System.Drawing.Size(120, 13);
            this.lblTreshold.TabIndex = 8;
            this.lblTreshold.Text = "Parsing &mode threshold:";
            this.lblTreshold.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkLogMessages
            // 
            this.chkLogMessages.Location = new System.Drawing.Point(208, 65);
            this.chkLogMessages.Name = "chkLogMessages";
            this.chkLogMessages.Properties.Caption = "Log parsing messages.";
            this.chkLogMessages.Size = new System.Drawing.Size(265, 18);
            this.chkLogMessages.TabIndex = 4;
            this.chkLogMessages.Visible = false;
            // 
            // clbDisabledLanguages
            // 
            this.clbDisabledLanguages.FormattingEnabled = true;
            this.clbDisabledLanguages.Location = new System.Drawing.Point(19, 375);
            this.clbDisabledLanguages.Name = "clbDisabledLanguages";
            this.clbDisabledLanguages.Size = new System.Drawing.Size(183, 94);
            this.clbDisabledLanguages.TabIndex = 24;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(8, 343);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(176, 13);
            this.label1.TabIndex = 25;
            this.label1.Text = "Disabled language extensions";
            // 
            // OptParserSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.clbDisabledLanguages);
            this.Controls.Add(this.chkLogMessages);
            this.Controls.Add(this.spnParsingModeThreshold);
            this.Controls.Add(this.lblTreshold);
            this.Controls.Add(this.lblParsingModeTreshold);
            this.Controls.Add(this.spnChangeIdle);
            this.Controls.Add(this.lblChageIdle);
            this.Controls.Add(this.lblChageIdleDesc);
            this.Controls.Add(this.spnLineChangeCommitIdle);
            this.Controls.Add(this.lblLineChangeCommitIdle);
            this.Controls.Add(this.lblLineChangeCommitDesc);
            this.Controls.Add(this.chkParseOnDemand);
            this.Controls.Add(this.clrNodesToBeReplaced);
            this.Controls.Add(this.lblNodesToBeReplaced);
            this.Controls.Add(this.clrParseRegions);
            this.Controls.Add(this.lblParseRegions);
            this.Controls.Add(this.clrTextInsertions);
            this.Controls.Add(this.lblTextInsertions);
            this.Controls.Add(this.chkPaintingEnabled);
            this.Controls.Add(this.rgpParsingMode);
            this.Controls.Add(this.lblPainting);
            this.Controls.Add(this.chkFullParseOnSave);
            this.Controls.Add(this.lblParsing);
            this.Name = "OptParserSetup";
            this.Size = new System.Drawing.Size(530, 587);
            this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptParserSetup_PreparePage);
            this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptParserSetup_RestoreDefaults);
            this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptParserSetup_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.chkFullParseOnSave.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rgpParsingMode.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkPaintingEnabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrTextInsertions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrParseRegions.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.clrNodesToBeReplaced.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkParseOnDemand.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnChangeIdle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnLineChangeCommitIdle.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spnParsingModeThreshold.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkLogMessages.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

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

        #region CommitChanges

        /// <summary>
        /// Controls must be copied into the settings before storing; reversing the two calls would
        /// store the previously loaded values.
        /// </summary>
        void OptParserSetup_CommitChanges(object sender, OptionsPageStorageEventArgs e)
        {
            UpdateSettings();
            Settings.Store(e.Storage);
        }

        #endregion

        #region PreparePage

        /// <summary>
        /// Loads first so UpdateControls shows the stored values rather than defaults.
        /// </summary>
        void OptParserSetup_PreparePage(object sender, OptionsPageStorageEventArgs e)
        {
            Settings.Load(e.Storage);
            UpdateControls();
        }

        #endregion

        #region RestoreDefaults

        /// <summary>
        /// Only the in-memory settings are reset; nothing reaches storage until a commit.
        /// </summary>
        void OptParserSetup_RestoreDefaults(object sender, OptionsPageEventArgs e)
        {
            Settings.ResetToDefaults();
            UpdateControls();
        }

        #endregion

        #region Support

        #region UpdateControls

        /// <summary>
        /// The language list must be rebuilt before SetDisabledLanguages, which finds items by
        /// their position in the current list. The parsing mode is set from the enum and then
        /// overwritten when the automatic flag is set. For example, AutomaticParsingMode true with
        /// ParsingMode None selects radio value 3.
        /// </summary>
        void UpdateControls()
        {
            LoadAllKnownLanguages();
            SetDisabledLanguages(Settings.DisabledLanguages);
            rgpParsingMode.EditValue = (int)Settings.ParsingMode;
            if (Settings.AutomaticParsingMode)
                rgpParsingMode.EditValue = INT_AUTO_PARSING_MODE;
            chkFullParseOnSave.Checked = Settings.FullParseOnSave;
            chkParseOnDemand.Checked = Settings.ParseCodeBlocksOnDemand;
            spnLineChangeCommitIdle.Value = Settings.LineChangeCommitIdleTime;
            spnChangeIdle.Value = Settings.ChangeIdleTime;
            spnParsingModeThreshold.Value = Settings.ParsingModeThreshold;
            chkPaintingEnabled.Checked = Settings.PaintingEnabled;
            clrTextInsertions.Color = Settings.TextInsertionsColor;
            clrParseRegions.Color = Settings.ParseRegionsColor;
            clrNodesToBeReplaced.Color = Settings.NodesToBeReplacedColor;
            chkLogMessages.Checked = Settings.LogMessages;
        }

        /// <summary>
        /// Returns early on null or empty input, leaving every language unchecked because the list
        /// was just rebuilt. Names that are not among the known languages are skipped.
        /// </summary>
        private void SetDisabledLanguages(List<string> disabledLanguages)
        {
            if (disabledLanguages == null || disabledLanguages.Count == 0)
                return;
            foreach (string language in disabledLanguages)
            {
                int index = clbDisabledLanguages.Items.IndexOf(language);
                if (index != -1)
                    clbDisabledLanguages.SetItemChecked(index, true);
            }
        }

        void LoadAllKnownLanguages()
        {
            // Clearing first keeps repeated prepares or resets from duplicating entries and drops
            // earlier check marks.
            clbDisabledLanguages.Items.Clear();

            ArrayList languageList = SolriNex.Language.AllKnownLanguages; 
            foreach (string language in languageList)
                clbDisabledLanguages.Items.Add(language);
        }
        #endregion
        #region UpdateSettings

        void UpdateSettings()
        {
            UpdateParsingMode();
            UpdateDisabledLanguages();
            Settings.FullParseOnSave = chkFullParseOnSave.Checked;
            // Decimal spin values are cast to int, dropping any fraction; the spins are set to
            // whole numbers.
            Settings.LineChangeCommitIdleTime = (int)spnLineChangeCommitIdle.Value;
            Settings.ChangeIdleTime = (int)spnChangeIdle.Value;
            Settings.ParsingModeThreshold = (int)spnParsingModeThreshold.Value;
            Settings.PaintingEnabled = chkPaintingEnabled.Checked;
            Settings.TextInsertionsColor = clrTextInsertions.Color;
            Settings.ParseRegionsColor = clrParseRegions.Color;
            Settings.NodesToBeReplacedColor = clrNodesToBeReplaced.Color;
            Settings.LogMessages = chkLogMessages.Checked;
        }

        /// <summary>
        /// Affects the live language registry as well as the settings. Every language is first
        /// re-enabled, then each checked one is disabled, so unchecking a language turns it back on
        /// at commit.
        /// </summary>
        private void UpdateDisabledLanguages()
        {
            Settings.DisabledLanguages.Clear();
            SolriNex.Language.EnableAllLanguages();
            for(int i = 0; i < clbDisabledLanguages.CheckedItems.Count; i++)
            {
                string language = clbDisabledLanguages.CheckedItems[i].ToString();
                Settings.DisabledLanguages.Add(language);
                SolriNex.Language.DisableLanguage(language);
            }
        }

        void UpdateParsingMode()
        {
            // The radio items carry int values, so EditValue unboxes directly to int.
            int parserMode = (int)rgpParsingMode.EditValue;
            if (parserMode == INT_AUTO_PARSING_MODE)
            {
                // Automatic mode stores ParsingMode.None alongside the flag, and UpdateControls
                // selects the radio item from the flag, not the mode.
                Settings.AutomaticParsingMode = true;
                Settings.ParsingMode = ParsingMode.None;
            }
            else
            {
                Settings.AutomaticParsingMode = false;
                Settings.ParsingMode = (ParsingMode)parserMode;
            }
        }
        #endregion

        #region Settings

        /// <summary>
        /// Created on first use so every handler works on the same instance.
        /// </summary>
        private ParserSettings Settings
        {
            get
            {
                if (_Settings == null)
                    _Settings = new ParserSettings();
                return _Settings;
            }
        }

        #endregion
        
        #endregion
    }
}
