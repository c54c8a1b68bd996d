/*
 * Provides an options page that edits the right margin line settings and shows a live preview of
 * them. When the page is prepared, settings are loaded from the supplied storage and pushed into
 * the controls. On commit, control values are read back into the same lazily created settings
 * object and saved. Control change events repaint the preview label, and its paint handler copies
 * the controls into the settings before painting, so the preview follows the current controls. A
 * flag set while the controls are being filled stops that copy from overwriting the settings
 * midway.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_RightMarginLine {
    public class OptRightMarginLine : OptionsPage {
        private CheckEdit chkEnabled;
        private DevExpress.SolriNex.UserControls.ColorSwatch cswLineColor;
        private Label lblLineColor;
        private Label lblMarginLineColumn;
        private SpinEdit seMarginColumn;
        private Label lblOpacity;
        private Label lblPreview;
        private Label lblLinePreview;
        private TrackBarControl trkLineOpacity;
        private CheckEdit rbDash;
        private CheckEdit rbDashDot;
        private CheckEdit rbDot;
        private Label lblDashStyle;
        private Panel pnlDashStyle;
        private CheckEdit rbnSolid;
        private Label lblOpaque;
        private Label lblTransparent;
        private Label lblLineWidth;
        private SpinEdit seLineWidth;
        private MarginLineSettings _Settings;
        /// <summary>
        /// True while UpdateControls writes settings into the controls; UpdateSettings returns
        /// early while it is set.
        /// </summary>
        private bool _UpdatingInternally;
        public OptRightMarginLine() {
            InitializeComponent();
        }
        protected override void Initialize() {
            base.Initialize();
        }
        public static string GetCategory() {
            return "Editor\\Painting";
        }
        public static string GetPageName() {
            return "Right Margin Line";
        }
        /// <summary>
        /// Each access asks the options service for the storage keyed by the same category and page
        /// name this page reports.
        /// </summary>
        public static DecoupledStorage Storage {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }
        public override string Category {
            get { return GetCategory(); }
        }
        public override string PageName {
            get { return GetPageName(); }
        }
        /// <summary>
        /// Lays out and wires the controls; the four radio-style check edits share RadioGroupIndex
        /// 0, so checking one clears the others, and the column spinner is given no change handler
        /// here.
        /// </summary>
        private void InitializeComponent() {
            this.chkEnabled = new CheckEdit();
            this.cswLineColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.lblLineColor = new System.Windows.Forms.Label();
            this.lblMarginLineColumn = new System.Windows.Forms.Label();
            this.seMarginColumn = new SpinEdit();
            this.lblOpacity = new System.Windows.Forms.Label();
            this.lblPreview = new System.Windows.Forms.Label();
            this.lblLinePreview = new System.Windows.Forms.Label();
            this.lblOpaque = new System.Windows.Forms.Label();
            this.lblTransparent = new System.Windows.Forms.Label();
            this.trkLineOpacity = new TrackBarControl();
            this.rbDash = new CheckEdit();
            this.rbDashDot = new CheckEdit();
            this.rbDot = new CheckEdit();
            this.lblDashStyle = new System.Windows.Forms.Label();
            this.pnlDashStyle = new System.Windows.Forms.Panel();
            this.rbnSolid = new CheckEdit();
            this.lblLineWidth = new System.Windows.Forms.Label();
            this.seLineWidth = new SpinEdit();
            this.chkEnabled.Properties.BeginInit();
            this.cswLineColor.Properties.BeginInit();
            this.seMarginColumn.Properties.BeginInit();
            this.trkLineOpacity.Properties.BeginInit();
            this.rbDash.Properties.BeginInit();
            this.rbDashDot.Properties.BeginInit();
            this.rbDot.Properties.BeginInit();
            this.pnlDashStyle.SuspendLayout();
            this.rbnSolid.Properties.BeginInit();
            this.seLineWidth.Properties.BeginInit();
            ((System.ComponentModel.ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            this.chkEnabled.Location = new System.Drawing.Point(8, 8);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Properties.Caption = "&Enabled";
            this.chkEnabled.Size = new System.Drawing.Size(248, 18);
            this.chkEnabled.TabIndex = 0;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            this.cswLineColor.Color = System.Drawing.SystemColors.Control;
            this.cswLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cswLineColor.DropDownOnMouseHover = false;
            this.cswLineColor.EditValue = "colorSwatch1";
            this.cswLineColor.InternalCloseOnLostFocus = true;
            this.cswLineColor.InternalCloseOnOuterMouseClick = true;
            this.cswLineColor.Location = new System.Drawing.Point(108, 76);
            this.cswLineColor.Name = "cswLineColor";
            this.cswLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cswLineColor.Properties.PopupSizeable = false;
            this.cswLineColor.Properties.ShowPopupCloseButton = false;
            this.cswLineColor.ShowColorName = false;
            this.cswLineColor.Size = new System.Drawing.Size(152, 20);
            this.cswLineColor.TabIndex = 4;
            this.cswLineColor.ToolTip = null;
            this.cswLineColor.ColorChange += new System.EventHandler(this.ehControlsChanged);
            this.lblLineColor.AutoSize = true;
            this.lblLineColor.Location = new System.Drawing.Point(16, 80);
            this.lblLineColor.Name = "lblLineColor";
            this.lblLineColor.Size = new System.Drawing.Size(56, 16);
            this.lblLineColor.TabIndex = 3;
            this.lblLineColor.Text = "Line color:";
            this.lblMarginLineColumn.AutoSize = true;
            this.lblMarginLineColumn.Location = new System.Drawing.Point(16, 48);
            this.lblMarginLineColumn.Name = "lblMarginLineColumn";
            this.lblMarginLineColumn.Size = new System.Drawing.Size(46, 16);
            this.lblMarginLineColumn.TabIndex = 1;
            this.lblMarginLineColumn.Text = "Column:";
            this.seMarginColumn.EditValue = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.seMarginColumn.Location = new System.Drawing.Point(108, 44);
            this.seMarginColumn.Name = "seMarginColumn";
            this.seMarginColumn.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.seMarginColumn.Properties.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.seMarginColumn.Properties.IsFloatValue = false;
            this.seMarginColumn.Properties.Mask.EditMask = "n0";
            this.seMarginColumn.Properties.MaxValue = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.seMarginColumn.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seMarginColumn.Size = new System.Drawing.Size(48, 20);
            this.seMarginColumn.TabIndex = 2;
            this.lblOpacity.AutoSize = true;
            this.lblOpacity.Location = new System.Drawing.Point(16, 109);
            this.lblOpacity.Name = "lblOpacity";
            this.lblOpacity.Size = new System.Drawing.Size(68, 16);
            this.lblOpacity.TabIndex = 5;
            this.lblOpacity.Text = "Line opacity:";
            this.lblPreview.AutoSize = true;
            this.lblPreview.Location = new System.Drawing.Point(16, 352);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(48, 16);
            this.lblPreview.TabIndex = 13;
            this.lblPreview.Text = "Preview:";
            this.lblLinePreview.BackColor = System.Drawing.SystemColors.Window;
            this.lblLinePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblLinePreview.ForeColor = System.Drawing.SystemColors.Window;
            this.lblLinePreview.Location = new System.Drawing.Point(108, 348);
            this.lblLinePreview.Name = "lblLinePreview";
            this.lblLinePreview.Size = new System.Drawing.Size(164, 120);
            this.lblLinePreview.TabIndex = 14;
            this.lblLinePreview.Paint += new System.Windows.Forms.PaintEventHandler(this.lblLinePreview_Paint);
            this.lblOpaque.AutoSize = true;
            this.lblOpaque.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblOpaque.Location = new System.Drawing.Point(240, 160);
            this.lblOpaque.Name = "lblOpaque";
            this.lblOpaque.Size = new System.Drawing.Size(42, 16);
            this.lblOpaque.TabIndex = 8;
            this.lblOpaque.Text = "opaque";
            this.lblTransparent.AutoSize = true;
            this.lblTransparent.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.lblTransparent.Location = new System.Drawing.Point(108, 160);
            this.lblTransparent.Name = "lblTransparent";
            this.lblTransparent.Size = new System.Drawing.Size(61, 16);
            this.lblTransparent.TabIndex = 7;
            this.lblTransparent.Text = "transparent";
            this.trkLineOpacity.EditValue = 10;
            this.trkLineOpacity.Location = new System.Drawing.Point(104, 108);
            this.trkLineOpacity.Name = "trkLineOpacity";
            this.trkLineOpacity.Properties.AllowFocused = false;
            this.trkLineOpacity.Properties.Maximum = 255;
            this.trkLineOpacity.Properties.Minimum = 5;
            this.trkLineOpacity.Properties.TickFrequency = 50;
            this.trkLineOpacity.Size = new System.Drawing.Size(181, 45);
            this.trkLineOpacity.TabIndex = 6;
            this.trkLineOpacity.Value = 10;
            this.trkLineOpacity.ValueChanged += new System.EventHandler(this.ehControlsChanged);
            this.rbDash.Location = new System.Drawing.Point(12, 36);
            this.rbDash.Name = "rbDash";
            this.rbDash.Properties.Caption = "Dash";
            this.rbDash.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbDash.Properties.RadioGroupIndex = 0;
            this.rbDash.Size = new System.Drawing.Size(152, 18);
            this.rbDash.TabIndex = 1;
            this.rbDash.TabStop = false;
            this.rbDash.CheckedChanged += new System.EventHandler(this.ehControlsChanged);
            this.rbDashDot.Location = new System.Drawing.Point(12, 64);
            this.rbDashDot.Name = "rbDashDot";
            this.rbDashDot.Properties.Caption = "Dash dot";
            this.rbDashDot.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbDashDot.Properties.RadioGroupIndex = 0;
            this.rbDashDot.Size = new System.Drawing.Size(152, 18);
            this.rbDashDot.TabIndex = 2;
            this.rbDashDot.TabStop = false;
            this.rbDashDot.CheckedChanged += new System.EventHandler(this.ehControlsChanged);
            this.rbDot.Location = new System.Drawing.Point(12, 92);
            this.rbDot.Name = "rbDot";
            this.rbDot.Properties.Caption = "Dot";
            this.rbDot.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbDot.Properties.RadioGroupIndex = 0;
            this.rbDot.Size = new System.Drawing.Size(96, 18);
            this.rbDot.TabIndex = 3;
            this.rbDot.TabStop = false;
            this.rbDot.CheckedChanged += new System.EventHandler(this.ehControlsChanged);
            this.lblDashStyle.AutoSize = true;
            this.lblDashStyle.Location = new System.Drawing.Point(16, 192);
            this.lblDashStyle.Name = "lblDashStyle";
            this.lblDashStyle.Size = new System.Drawing.Size(55, 16);
            this.lblDashStyle.TabIndex = 9;
            this.lblDashStyle.Text = "Line style:";
            this.pnlDashStyle.Controls.Add(this.rbnSolid);
            this.pnlDashStyle.Controls.Add(this.rbDashDot);
            this.pnlDashStyle.Controls.Add(this.rbDot);
            this.pnlDashStyle.Controls.Add(this.rbDash);
            this.pnlDashStyle.Location = new System.Drawing.Point(100, 184);
            this.pnlDashStyle.Name = "pnlDashStyle";
            this.pnlDashStyle.Size = new System.Drawing.Size(184, 120);
            this.pnlDashStyle.TabIndex = 10;
            this.rbnSolid.EditValue = true;
            this.rbnSolid.Location = new System.Drawing.Point(12, 8);
            this.rbnSolid.Name = "rbnSolid";
            this.rbnSolid.Properties.Caption = "Solid";
            this.rbnSolid.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
            this.rbnSolid.Properties.RadioGroupIndex = 0;
            this.rbnSolid.Size = new System.Drawing.Size(152, 18);
            this.rbnSolid.TabIndex = 0;
            this.rbnSolid.CheckedChanged += new System.EventHandler(this.ehControlsChanged);
            this.lblLineWidth.AutoSize = true;
            this.lblLineWidth.Location = new System.Drawing.Point(16, 319);
            this.lblLineWidth.Name = "lblLineWidth";
            this.lblLineWidth.Size = new System.Drawing.Size(58, 16);
            this.lblLineWidth.TabIndex = 11;
            this.lblLineWidth.Text = "Line width:";
            this.seLineWidth.EditValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seLineWidth.Location = new System.Drawing.Point(108, 316);
            this.seLineWidth.Name = "seLineWidth";
            this.seLineWidth.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
            this.seLineWidth.Properties.IsFloatValue = false;
            this.seLineWidth.Properties.Mask.EditMask = "n0";
            this.seLineWidth.Properties.MaxValue = new decimal(new int[] {
            64,
            0,
            0,
            0});
            this.seLineWidth.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.seLineWidth.Size = new System.Drawing.Size(48, 20);
            this.seLineWidth.TabIndex = 12;
            this.seLineWidth.EditValueChanged += new System.EventHandler(this.ehControlsChanged);
            this.Controls.Add(this.seLineWidth);
            this.Controls.Add(this.lblLineWidth);
            this.Controls.Add(this.pnlDashStyle);
            this.Controls.Add(this.lblDashStyle);
            this.Controls.Add(this.lblOpaque);
            this.Controls.Add(this.lblTransparent);
            this.Controls.Add(this.trkLineOpacity);
            this.Controls.Add(this.lblLinePreview);
            this.Controls.Add(this.lblPreview);
            this.Controls.Add(this.lblOpacity);
            this.Controls.Add(this.seMarginColumn);
            this.Controls.Add(this.lblMarginLineColumn);
            this.Controls.Add(this.lblLineColor);
            this.Controls.Add(this.cswLineColor);
            this.Controls.Add(this.chkEnabled);
            this.Name = "OptRightMarginLine";
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptRightMarginLine_RestoreDefaults);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptRightMarginLine_PreparePage);
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptRightMarginLine_CommitChanges);
            this.chkEnabled.Properties.EndInit();
            this.cswLineColor.Properties.EndInit();
            this.seMarginColumn.Properties.EndInit();
            this.trkLineOpacity.Properties.EndInit();
            this.rbDash.Properties.EndInit();
            this.rbDashDot.Properties.EndInit();
            this.rbDot.Properties.EndInit();
            this.pnlDashStyle.ResumeLayout(false);
            this.rbnSolid.Properties.EndInit();
            this.seLineWidth.Properties.EndInit();
            ((System.ComponentModel.ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
        }
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Created on first use, so it exists even before any settings are loaded.
        /// </summary>
        private MarginLineSettings Settings {
            get {
                if(_Settings == null)
                    _Settings = new MarginLineSettings();
                return _Settings;
            }
        }
        /// <summary>
        /// Tests Dash, then DashDot, then Dot; if none of these is checked the style is Solid.
        /// </summary>
        private DashStyle GetDashStyle() {
            if(this.rbDash.Checked) return DashStyle.Dash;
            if(this.rbDashDot.Checked) return DashStyle.DashDot;
            if(this.rbDot.Checked) return DashStyle.Dot;
            return DashStyle.Solid;
        }
        /// <summary>
        /// Any style other than Dash, DashDot or Dot, such as DashDotDot, selects the Solid button.
        /// </summary>
        private void SetDashStyle(DashStyle style) {
            if(style == DashStyle.Dash) this.rbDash.Checked = true;
            else if(style == DashStyle.DashDot) this.rbDashDot.Checked = true;
            else if(style == DashStyle.Dot) this.rbDot.Checked = true;
            else this.rbnSolid.Checked = true;
        }
        /// <summary>
        /// Convert.ToInt32 rounds a fractional decimal to the nearest even integer, so 2.5 gives 2
        /// and 3.5 gives 4.
        /// </summary>
        private int GetInt32FromDecimal(object value) {
            return Convert.ToInt32(value);
        }
        /// <summary>
        /// Copies every control value into Settings; runs from the preview paint handler and before
        /// saving.
        /// </summary>
        public void UpdateSettings() {
            if(_UpdatingInternally)
                return;
            Settings.Enabled = chkEnabled.Checked;
            Settings.MarginColumn = GetInt32FromDecimal(seMarginColumn.EditValue);
            Settings.LineWidth = GetInt32FromDecimal(seLineWidth.EditValue);
            Settings.LineColor = cswLineColor.Color;
            Settings.Opacity = trkLineOpacity.Value;
            Settings.DashStyle = GetDashStyle();
            EnableControls(Settings.Enabled);
        }
        public void UpdateControls() {
            // Setting control values fires change events that refresh the preview, whose paint
            // handler would call UpdateSettings and overwrite settings not yet copied into the
            // controls; the flag blocks that.
            _UpdatingInternally = true;
            try {
                this.seMarginColumn.EditValue = Settings.MarginColumn;
                this.seLineWidth.EditValue = Settings.LineWidth;
                this.cswLineColor.Color = Settings.LineColor;
                this.trkLineOpacity.Value = Settings.Opacity;
                SetDashStyle(Settings.DashStyle);
                EnableControls(Settings.Enabled);
                this.chkEnabled.Checked = Settings.Enabled;
            } finally {
                _UpdatingInternally = false;
            }
            EnableControls(Settings.Enabled);
        }
        private void OptRightMarginLine_PreparePage(Object sender, OptionsPageStorageEventArgs ea) {
            // The using block disposes the storage passed in the event args once loading ends.
            using(DecoupledStorage storage = ea.Storage) {
                Settings.Load(storage);
            }
            UpdateControls();
            // Matches the preview background to the editor background color.
            this.lblLinePreview.BackColor = SolriNex.VSSettings.BackgroundColor;
        }
        private void OptRightMarginLine_CommitChanges(Object sender, OptionsPageStorageEventArgs ea) {
            // Reads the controls first so that edits not yet picked up by a repaint are saved too.
            UpdateSettings();
            using(DecoupledStorage storage = ea.Storage) {
                Settings.Save(storage);
            }
        }
        private void OptRightMarginLine_RestoreDefaults(Object sender, OptionsPageEventArgs ea) {
            Settings.ResetToDefaults();
            // Pushes the defaults into the controls so the page shows them at once.
            UpdateControls();
        }
        private void lblLinePreview_Paint(object sender, PaintEventArgs e) {
            UpdateSettings();
            using(MarginLinePainter painter = new MarginLinePainter(Settings)) {
                e.Graphics.SmoothingMode = SmoothingMode.None;
                // With the label's 164 by 120 size, the line runs from (82, 10) to (82, 110).
                int middleX = this.lblLinePreview.Width / 2;
                int padding = 10;
                Point pntTop = new Point(middleX, padding);
                Point pntBottom = new Point(middleX, this.lblLinePreview.Height - padding);
                painter.Paint(e.Graphics, pntTop, pntBottom);
            }
        }
        /// <summary>
        /// Refresh repaints the preview right away, which runs its paint handler and so also
        /// updates Settings.
        /// </summary>
        private void ehControlsChanged(object sender, System.EventArgs e) {
            this.lblLinePreview.Refresh();
        }
        private void EnableControls(bool shouldEnabled) {
            cswLineColor.Enabled = shouldEnabled;
            lblLineColor.Enabled = shouldEnabled;
            lblMarginLineColumn.Enabled = shouldEnabled;
            seMarginColumn.Enabled = shouldEnabled;
            lblOpacity.Enabled = shouldEnabled;
            lblPreview.Enabled = shouldEnabled;
            lblLinePreview.Enabled = shouldEnabled;
            trkLineOpacity.Enabled = shouldEnabled;
            rbDash.Enabled = shouldEnabled;
            rbDashDot.Enabled = shouldEnabled;
            rbDot.Enabled = shouldEnabled;
            this.lblDashStyle.Enabled = shouldEnabled;
            this.pnlDashStyle.Enabled = shouldEnabled;
            this.rbnSolid.Enabled = shouldEnabled;
            this.lblOpaque.Enabled = shouldEnabled;
            this.lblTransparent.Enabled = shouldEnabled;
            lblLineWidth.Enabled = shouldEnabled;
            seLineWidth.Enabled = shouldEnabled;
        }
        /// <summary>
        /// Only toggles the other controls; Settings.Enabled changes on the next UpdateSettings
        /// call.
        /// </summary>
        private void chkEnabled_CheckedChanged(object sender, EventArgs e) {
            EnableControls(chkEnabled.Checked);
        }
    }
}
