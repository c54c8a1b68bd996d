/*
 * Options page that edits how code metrics are shown in the editor. PreparePage copies stored
 * settings into the controls and into two hashtables keyed by metric name, one for opacity and one
 * for color. The owner-drawn metric list, the color swatch and the opacity trackbar then edit the
 * entry of the selected metric, and the sample label previews it. CommitChanges writes the tables
 * and controls back, and RestoreDefaults resets both. _UpdatingColors silences the swatch,
 * trackbar and selection handlers while code sets those controls, so defaults are not written over
 * by the selected metric.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CR_ShowMetrics {
	public class OptShowMetrics : OptionsPage {
		#region Storage Constants
		private const string STR_Preferences = "Preferences";
		private const string STR_Enabled = "Enabled";
		private const string STR_Opacity = "Opacity";
		private const string STR_Color = "Color";
		private const string STR_Metric = "Metric";
		#endregion
		private const int INT_TextOffset = 2;
		private const string STR_Sample = "sample";
		private const string STR_ClickableMetrics = "ClickableMetrics";
		private const string STR_OnRight = "OnRight";
		private string _MetricToShow;
		/// <summary>
		/// Pixel width of the sample column at the right of each list item; stays 0 until the first
		/// DrawItem measures it.
		/// </summary>
		private int _SampleWidth;
		private Hashtable _Opacity = new Hashtable();
		private Hashtable _Color = new Hashtable();
		/// <summary>
		/// Set only during RestoreDefaults, so that control changes made there are not copied into
		/// the tables.
		/// </summary>
		private bool _UpdatingColors = false;
		//
		// Constructor
		//
		public OptShowMetrics() {
			InitializeComponent();
		}
		#region Initialize

		protected override void Initialize() {
			base.Initialize();
		}
		#endregion
		#region Public Interfaces
		public static string GetCategory() {
			return "Editor\\Painting";
		}
		public static string GetPageName() {
			return "Show Metrics";
		}
		public static DecoupledStorage Storage {
			// Storage is looked up by the same category and page name the page reports, so the
			// static accessor and the page share one store.
			get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		public static void Show() {
			SolriNex.Command.Execute("Options", FullPath);
		}
		public static string FullPath {
			// Joins category and page name with a backslash, the path that Show passes to the
			// "Options" command.
			get { return GetCategory() + "\\" + GetPageName(); }
		}
		public override string Category {
			get { return GetCategory(); }
		}
		public override string PageName {
			get { return GetPageName(); }
		}
		#endregion
		#region Designer Generated Code
		private DevExpress.SolriNex.UserControls.ColorSwatch clrTextColor;
		private System.Windows.Forms.Label lblOpaque;
		private System.Windows.Forms.Label lblTransparent;
		private System.Windows.Forms.Label lblOpacity;
		private System.Windows.Forms.Panel pnlPreview;
		private System.Windows.Forms.Label lblSampleText;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkOpacity;
		private System.Windows.Forms.Label lblColor;
		private System.Windows.Forms.Label lblShow;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstMetrics;
		private System.Windows.Forms.ImageList imgCheck;
		private System.Windows.Forms.ContextMenu ctxMenu;
		private System.Windows.Forms.MenuItem itemUseColorForAll;
		private System.Windows.Forms.Label lblPositionMetric;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnLeft;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnRight;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkClickableMetrics;
		private System.ComponentModel.IContainer components;

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptShowMetrics));
			this.clrTextColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.lblOpaque = new System.Windows.Forms.Label();
			this.lblTransparent = new System.Windows.Forms.Label();
			this.trkOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.ctxMenu = new System.Windows.Forms.ContextMenu();
			this.itemUseColorForAll = new System.Windows.Forms.MenuItem();
			this.lblOpacity = new System.Windows.Forms.Label();
			this.lblColor = new System.Windows.Forms.Label();
			this.pnlPreview = new System.Windows.Forms.Panel();
			this.lblSampleText = new System.Windows.Forms.Label();
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblShow = new System.Windows.Forms.Label();
			this.lstMetrics = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
			this.imgCheck = new System.Windows.Forms.ImageList(this.components);
			this.lblPositionMetric = new System.Windows.Forms.Label();
			this.rbnLeft = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnRight = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkClickableMetrics = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.clrTextColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkOpacity.Properties)).BeginInit();
			this.pnlPreview.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.lstMetrics)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnLeft.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnRight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkClickableMetrics.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// clrTextColor
			// 
			this.clrTextColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.clrTextColor.Color = System.Drawing.Color.FromArgb(((System.Byte)(124)), ((System.Byte)(160)), ((System.Byte)(218)));
			this.clrTextColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrTextColor.DropDownOnMouseHover = false;
			this.clrTextColor.InternalCloseOnLostFocus = true;
			this.clrTextColor.InternalCloseOnOuterMouseClick = true;
			this.clrTextColor.Location = new System.Drawing.Point(336, 117);
			this.clrTextColor.Name = "clrTextColor";
			this.clrTextColor.Properties.PopupSizeable = false;
			this.clrTextColor.Properties.ShowPopupCloseButton = false;
			this.clrTextColor.ShowColorName = false;
			this.clrTextColor.Size = new System.Drawing.Size(163, 20);
			this.clrTextColor.TabIndex = 7;
			this.clrTextColor.ToolTip = null;
			this.clrTextColor.ColorChange += new System.EventHandler(this.clrTextColor_ColorChange);
			// 
			// lblOpaque
			// 
			this.lblOpaque.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblOpaque.AutoSize = true;
			this.lblOpaque.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblOpaque.Location = new System.Drawing.Point(462, 202);
			this.lblOpaque.Name = "lblOpaque";
			this.lblOpaque.Size = new System.Drawing.Size(42, 16);
			this.lblOpaque.TabIndex = 11;
			this.lblOpaque.Text = "opaque";
			// 
			// lblTransparent
			// 
			this.lblTransparent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblTransparent.AutoSize = true;
			this.lblTransparent.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.lblTransparent.Location = new System.Drawing.Point(330, 202);
			this.lblTransparent.Name = "lblTransparent";
			this.lblTransparent.Size = new System.Drawing.Size(61, 16);
			this.lblTransparent.TabIndex = 10;
			this.lblTransparent.Text = "transparent";
			// 
			// trkOpacity
			// 
			this.trkOpacity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.trkOpacity.EditValue = 10;
			this.trkOpacity.Location = new System.Drawing.Point(326, 151);
			this.trkOpacity.Name = "trkOpacity";
			this.trkOpacity.Properties.AllowFocused = false;
			this.trkOpacity.Properties.Maximum = 255;
			this.trkOpacity.Properties.Minimum = 5;
			this.trkOpacity.Properties.TickFrequency = 50;
			this.trkOpacity.Size = new System.Drawing.Size(181, 45);
			this.trkOpacity.TabIndex = 9;
			this.trkOpacity.Value = 10;
			this.trkOpacity.ValueChanged += new System.EventHandler(this.trkOpacity_ValueChanged);
			// 
			// ctxMenu
			// 
			this.ctxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.itemUseColorForAll});
			// 
			// itemUseColorForAll
			// 
			this.itemUseColorForAll.Index = 0;
			this.itemUseColorForAll.Text = "Use selected color for all metrics";
			this.itemUseColorForAll.Click += new System.EventHandler(this.itemUseColorForAll_Click);
			// 
			// lblOpacity
			// 
			this.lblOpacity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblOpacity.AutoSize = true;
			this.lblOpacity.Location = new System.Drawing.Point(246, 152);
			this.lblOpacity.Name = "lblOpacity";
			this.lblOpacity.Size = new System.Drawing.Size(46, 16);
			this.lblOpacity.TabIndex = 8;
			this.lblOpacity.Text = "Opacity:";
			// 
			// lblColor
			// 
			this.lblColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lblColor.AutoSize = true;
			this.lblColor.Location = new System.Drawing.Point(246, 115);
			this.lblColor.Name = "lblColor";
			this.lblColor.Size = new System.Drawing.Size(34, 16);
			this.lblColor.TabIndex = 6;
			this.lblColor.Text = "Color:";
			// 
			// pnlPreview
			// 
			this.pnlPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlPreview.BackColor = System.Drawing.Color.DarkGray;
			this.pnlPreview.Controls.Add(this.lblSampleText);
			this.pnlPreview.Location = new System.Drawing.Point(332, 243);
			this.pnlPreview.Name = "pnlPreview";
			this.pnlPreview.Size = new System.Drawing.Size(178, 43);
			this.pnlPreview.TabIndex = 7;
			// 
			// lblSampleText
			// 
			this.lblSampleText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblSampleText.BackColor = System.Drawing.Color.LightGray;
			this.lblSampleText.ContextMenu = this.ctxMenu;
			this.lblSampleText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSampleText.Location = new System.Drawing.Point(1, 1);
			this.lblSampleText.Name = "lblSampleText";
			this.lblSampleText.Size = new System.Drawing.Size(176, 41);
			this.lblSampleText.TabIndex = 0;
			this.lblSampleText.Text = "Sample";
			this.lblSampleText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(8, 8);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(75, 18);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// lblShow
			// 
			this.lblShow.AutoSize = true;
			this.lblShow.Location = new System.Drawing.Point(8, 95);
			this.lblShow.Name = "lblShow";
			this.lblShow.Size = new System.Drawing.Size(247, 16);
			this.lblShow.TabIndex = 4;
			this.lblShow.Text = "Available Metrics (check entry to show in editor):";
			// 
			// lstMetrics
			// 
			this.lstMetrics.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lstMetrics.ContextMenu = this.ctxMenu;
			this.lstMetrics.ItemHeight = 16;
			this.lstMetrics.Location = new System.Drawing.Point(8, 114);
			this.lstMetrics.Name = "lstMetrics";
			this.lstMetrics.Size = new System.Drawing.Size(228, 324);
			this.lstMetrics.TabIndex = 5;
			this.lstMetrics.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstMetrics_MouseDown);
			this.lstMetrics.SelectedIndexChanged += new System.EventHandler(this.lstMetrics_SelectedIndexChanged);
			this.lstMetrics.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lstMetrics_DrawItem);
			this.lstMetrics.Resize += new System.EventHandler(this.lstMetrics_Resize);
			// 
			// imgCheck
			// 
			this.imgCheck.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imgCheck.ImageSize = new System.Drawing.Size(14, 14);
			this.imgCheck.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgCheck.ImageStream")));
			this.imgCheck.TransparentColor = System.Drawing.Color.Lime;
			// 
			// lblPositionMetric
			// 
			this.lblPositionMetric.Location = new System.Drawing.Point(7, 40);
			this.lblPositionMetric.Name = "lblPositionMetric";
			this.lblPositionMetric.TabIndex = 1;
			this.lblPositionMetric.Text = "Position Metric:";
			// 
			// rbnLeft
			// 
			this.rbnLeft.EditValue = true;
			this.rbnLeft.Location = new System.Drawing.Point(19, 58);
			this.rbnLeft.Name = "rbnLeft";
			this.rbnLeft.Properties.Caption = "Left of member declaration (space permitting)";
			this.rbnLeft.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Bs3State | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UseInactiveModeState)));
			this.rbnLeft.Properties.RadioGroupIndex = 0;
			this.rbnLeft.Size = new System.Drawing.Size(319, 18);
			this.rbnLeft.TabIndex = 2;
			// 
			// rbnRight
			// 
			this.rbnRight.Location = new System.Drawing.Point(320, 58);
			this.rbnRight.Name = "rbnRight";
			this.rbnRight.Properties.Caption = "Right of member declaration";
			this.rbnRight.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Bs3State | DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.UseInactiveModeState)));
			this.rbnRight.Properties.RadioGroupIndex = 0;
			this.rbnRight.Size = new System.Drawing.Size(198, 18);
			this.rbnRight.TabIndex = 3;
			this.rbnRight.TabStop = false;
			// 
			// chkClickableMetrics
			// 
			this.chkClickableMetrics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.chkClickableMetrics.Location = new System.Drawing.Point(9, 450);
			this.chkClickableMetrics.Name = "chkClickableMetrics";
			this.chkClickableMetrics.Properties.Caption = "Let me change metrics in the editor (click metrics to show context menu)";
			this.chkClickableMetrics.Size = new System.Drawing.Size(438, 18);
			this.chkClickableMetrics.TabIndex = 12;
			// 
			// OptShowMetrics
			// 
			this.ContextMenu = this.ctxMenu;
			this.Controls.Add(this.chkClickableMetrics);
			this.Controls.Add(this.rbnRight);
			this.Controls.Add(this.rbnLeft);
			this.Controls.Add(this.lblPositionMetric);
			this.Controls.Add(this.lstMetrics);
			this.Controls.Add(this.lblShow);
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.pnlPreview);
			this.Controls.Add(this.lblColor);
			this.Controls.Add(this.lblOpaque);
			this.Controls.Add(this.lblTransparent);
			this.Controls.Add(this.trkOpacity);
			this.Controls.Add(this.lblOpacity);
			this.Controls.Add(this.clrTextColor);
			this.Name = "OptShowMetrics";
			this.Title = "Show Metrics";
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptShowMetrics_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptShowMetrics_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptShowMetrics_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.clrTextColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkOpacity.Properties)).EndInit();
			this.pnlPreview.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.lstMetrics)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnLeft.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnRight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkClickableMetrics.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					// components owns imgCheck, so disposing it releases the image list.
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Drawing
		private void DrawSampleText(ListBoxDrawItemEventArgs e, ICodeMetricProvider metric, Rectangle sampleRect) {
			// Fills with the editor background color so the sample looks as it would over code.
			Brush brush = new SolidBrush(SolriNex.VSSettings.BackgroundColor);
			e.Graphics.FillRectangle(brush, sampleRect);
			brush.Dispose();
			Brush textBrush = new SolidBrush(GetAlphaColor(metric));
			e.Graphics.DrawString(STR_Sample, Settings.Font, textBrush, sampleRect);
			textBrush.Dispose();
		}
		#endregion
		private void EnableControls() {
			EnableControls(chkEnabled.Checked);
		}
		private void EnableControls(bool shouldEnable) {
			lblOpaque.Enabled = shouldEnable;
			lblTransparent.Enabled = shouldEnable;
			lblOpacity.Enabled = shouldEnable;
			lblColor.Enabled = shouldEnable;
			pnlPreview.Enabled = shouldEnable;
			lblSampleText.Enabled = shouldEnable;
			trkOpacity.Enabled = shouldEnable;
			lblShow.Enabled = shouldEnable;
			lstMetrics.Enabled = shouldEnable;
			lblPositionMetric.Enabled = shouldEnable;
			rbnLeft.Enabled = shouldEnable;
			rbnRight.Enabled = shouldEnable;
			chkClickableMetrics.Enabled = shouldEnable;
		}
		private Color GetAlphaColor(ICodeMetricProvider metric) {
			return GetAlphaColor(metric.Name);
		}
		/// <summary>
		/// Color.FromArgb needs an alpha from 0 to 255; the trackbar keeps values between 5 and
		/// 255.
		/// </summary>
		private Color GetAlphaColor(string metricName) {
			return Color.FromArgb(GetOpacity(metricName), GetColor(metricName));
		}
		private Color GetColor(ICodeMetricProvider metric) {
			return GetColor(metric.Name);
		}
		private Color GetColor(string metricName) {
			// Unknown names fall back to the default, so CommitChanges can ask for any provider,
			// including ones never loaded into the table.
			if (_Color.ContainsKey(metricName))
				return (Color)_Color[metricName];
			return Settings.DefaultColor;
		}
		private int GetItemIndex(MouseEventArgs e) {
			// Linear hit test over item rectangles; returns -1 when the point is below the last
			// item or the list is empty.
			int result = -1;
			for (int i = 0; i < lstMetrics.Items.Count; i++) {
				if (lstMetrics.GetItemRectangle(i).Contains(e.X, e.Y)) {
					result = i;
					break;
				}
			}
			return result;
		}
		private Rectangle GetItemRect(string metricName) {
			for (int i = 0; i < lstMetrics.Items.Count; i++) {
				ICodeMetricProvider metric = lstMetrics.Items[i] as ICodeMetricProvider;
				if (metric != null) {
					if (metric.Name == metricName)
						return lstMetrics.GetItemRectangle(i);
				}
			}
			// Callers pass this to GetSampleRect, which turns it into a zero-height strip at the
			// top of the list.
			return Rectangle.Empty;
		}
		private ICodeMetricProvider GetMetric(int index) {
			if (index >= 0 && index < lstMetrics.Items.Count)
				return lstMetrics.Items[index] as ICodeMetricProvider;
			return null;
		}
		private int GetOpacity(ICodeMetricProvider metric) {
			return GetOpacity(metric.Name);
		}
		private int GetOpacity(string metricName) {
			if (_Opacity.ContainsKey(metricName))
				return (int)_Opacity[metricName];
			return Settings.DefaultOpacity;
		}
		private Rectangle GetSampleRect(Rectangle itemRect) {
			// Before the first draw the width is unknown, so the whole item is used.
			if (_SampleWidth == 0)
				return itemRect;
			// Right-aligned strip: with a client width of 228 and a sample width of 40, the strip
			// starts at x = 188.
			return new Rectangle(lstMetrics.ClientRectangle.Width - _SampleWidth, itemRect.Top, _SampleWidth, itemRect.Height);
		}
		private ICodeMetricProvider GetSelectedMetric() {
			return GetMetric(lstMetrics.SelectedIndex);
		}
		#region Property LineColor
		private Color LineColor {
			get { return Color.FromArgb(185, 222, 241); }
		}
		#endregion
		#region Property MetricToShow
		private string MetricToShow {
			get { return _MetricToShow; }
			set {
				_MetricToShow = value;
				// Selects the first item whose ProviderName equals the value; if none matches, the
				// selection is left as it was.
				for (int i = 0; i < lstMetrics.Items.Count; i++) {
					CodeMetricProvider cmp = lstMetrics.Items[i] as CodeMetricProvider;
					if (cmp != null && cmp.ProviderName == value) {
						lstMetrics.SelectedIndex = i;
						break;
					}
				}
				// Runs even when no item matched, loading the swatch and trackbar with that name's
				// color and opacity or the defaults.
				RefreshColorControls(value);
			}
		}
		#endregion
		private bool HasState(ListBoxDrawItemEventArgs e, DrawItemState state) {
			// True only when every bit of state is set in e.State.
			return (state & e.State) == state;
		}
		private void InvalidateSample(string metricName) {
			Rectangle r = GetItemRect(metricName);
			lstMetrics.Invalidate(GetSampleRect(r));
		}
		private void RefreshColorControls(string metricName) {
			clrTextColor.Color = GetColor(metricName);
			trkOpacity.Value = GetOpacity(metricName);
		}
		private void SetColor(ICodeMetricProvider metric, Color color) {
			SetColor(metric.Name, color);
		}
		private void SetColor(string metricName, Color color) {
			// Replaces or adds, because Hashtable.Add throws on a key that is already present,
			// which matters when PreparePage runs again.
			if (_Color.ContainsKey(metricName))
				_Color[metricName] = color;
			else _Color.Add(metricName, color);
		}
		private void SetOpacity(ICodeMetricProvider metric, int opacity) {
			SetOpacity(metric.Name, opacity);
		}
		private void SetOpacity(string metricName, int opacity) {
			if (_Opacity.ContainsKey(metricName))
				_Opacity[metricName] = opacity;
			else _Opacity.Add(metricName, opacity);
		}
		private void UpdateColorPreview() {
			// Built from the control values, not the tables, so the preview also follows edits
			// made when no metric is selected.
			lblSampleText.ForeColor = Color.FromArgb(trkOpacity.Value, clrTextColor.Color);
		}
		#region Events
		private void chkEnabled_CheckedChanged(object sender, EventArgs e) {
			EnableControls();
		}
		private void clrTextColor_ColorChange(object sender, EventArgs e) {
			if (_UpdatingColors)
				return;
			ICodeMetricProvider cmp = GetSelectedMetric();
			// With nothing selected the swatch still changes the preview but no metric's color is
			// stored.
			if (cmp != null)
				_Color[cmp.Name] = clrTextColor.Color;
			UpdateColorPreview();
			if (cmp != null)
				InvalidateSample(cmp.Name);
		}
		private void itemUseColorForAll_Click(object sender, System.EventArgs e) {
			ICodeMetricProvider current = GetSelectedMetric();
			if (current == null)
				return;
			// Color and opacity are copied together. The swatch and trackbar already show the
			// current metric, so only the list needs repainting.
			Color color = GetColor(current);
			int opacity = GetOpacity(current);
			for (int i = 0; i < lstMetrics.Items.Count; i++) {
				ICodeMetricProvider cmp = GetMetric(i);
				if (cmp != null && cmp != current) {
					_Opacity[cmp.Name] = opacity;
					_Color[cmp.Name] = color;
				}
			}
			lstMetrics.Invalidate();
		}
		private void lstMetrics_DrawItem(object sender, ListBoxDrawItemEventArgs e) {
			ICodeMetricProvider metric = GetMetric(e.Index);
			if (metric == null)
				return;
			// Each item is painted in three columns: the check image (14 px), the display name,
			// then the sample.
			e.Handled = true;
			Rectangle r = e.Bounds;
			Size imgSize = imgCheck.ImageSize;
			r.X += imgSize.Width;
			if (_SampleWidth == 0) {
				SizeF textSize = e.Graphics.MeasureString(STR_Sample, Settings.Font, 999999);
				// Measured width plus 2 plus the 2-pixel offset, so a measured 36.7 gives 36 + 4 =
				// 40.
				_SampleWidth = (int)textSize.Width + 2 + INT_TextOffset;
			}
			Rectangle sampleRect = GetSampleRect(r);
			// Name column width: with a client width of 228, a sample width of 40 and a 14-pixel
			// image, this is 228 - 40 - 14 = 174.
			r.Width = lstMetrics.ClientRectangle.Width - sampleRect.Width - imgSize.Width;
			Rectangle imgRect = new Rectangle(e.Bounds.Location, imgSize);
			Brush textBrush = new SolidBrush(e.Appearance.ForeColor);
			Brush backBrush = new SolidBrush(e.Appearance.BackColor);
			e.Graphics.FillRectangle(backBrush, r);
			backBrush.Dispose();
			e.Graphics.FillRectangle(Brushes.White, imgRect);
			// The check image marks only the metric being shown, not the selected item.
			if (metric.Name == MetricToShow)
				e.Graphics.DrawImage(imgCheck.Images[0], e.Bounds.Location);
			Pen p = new Pen(LineColor);
			e.Graphics.DrawLine(p, r.Location, new Point(r.X, r.Bottom));
			// Vertical separators at the left edge of the name column and of the sample column.
			e.Graphics.DrawLine(p, sampleRect.Location, new Point(sampleRect.X, sampleRect.Bottom));
			p.Dispose();
			sampleRect.X += INT_TextOffset;
			DrawSampleText(e, metric, sampleRect);
			// Text is inset 2 pixels on each side, so the 174-pixel column gives a 170-pixel text
			// area.
			r.X += INT_TextOffset;
			r.Width -= 2 * INT_TextOffset;
			e.Graphics.DrawString(metric.DisplayName, e.Appearance.GetFont(), textBrush, r);
			textBrush.Dispose();
			if (HasState(e, DrawItemState.Focus))
				ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds);
		}
		private void lstMetrics_MouseDown(object sender, MouseEventArgs e) {
			// Only clicks inside the check image column change the shown metric; clicks elsewhere
			// just select, as usual.
			if (e.X > imgCheck.ImageSize.Width)
				return;
			int index = GetItemIndex(e);
			if (index == -1)
				return;
			ICodeMetricProvider metric = GetMetric(index);
			if (metric == null)
				return;
			// Clicking the metric already shown does nothing, so the list is not repainted for no
			// change.
			if (MetricToShow == metric.Name)
				return;
			// The setter also selects the clicked item, which fires SelectedIndexChanged and
			// reloads the swatch and trackbar.
			MetricToShow = metric.Name;
			lstMetrics.Invalidate();
		}
		private void lstMetrics_Resize(object sender, System.EventArgs e) {
			// Sample rectangles depend on the client width, so the whole list is repainted on
			// resize.
			lstMetrics.Invalidate();
		}
		private void lstMetrics_SelectedIndexChanged(object sender, EventArgs e) {
			if (_UpdatingColors)
				return;
			ICodeMetricProvider metric = GetMetric(lstMetrics.SelectedIndex);
			if (metric == null)
				return;
			RefreshColorControls(metric.Name);
		}
		private void OptShowMetrics_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			chkEnabled.Checked = ea.Storage.ReadBoolean(STR_Preferences, STR_Enabled, Settings.DefaultEnable);
			chkClickableMetrics.Checked = ea.Storage.ReadBoolean(STR_Preferences, STR_ClickableMetrics, Settings.DefaultClickableMetrics);
			// Both radio buttons share group 0, and the left button is set as the complement so
			// that exactly one is checked.
			rbnRight.Checked = ea.Storage.ReadBoolean(STR_Preferences, STR_OnRight, Settings.DefaultOnRight);
			rbnLeft.Checked = !rbnRight.Checked;
			lblSampleText.BackColor = SolriNex.VSSettings.BackgroundColor;
			// Cleared first so repeated calls do not list a provider twice.
			lstMetrics.Items.Clear();
			foreach (ICodeMetricProvider cmp in SolriNex.Source.GetAllCodeMetricProviders()) {
				if (cmp != null) {
					lstMetrics.Items.Add(cmp);
					// Keys are "Opacity." or "Color." followed by the provider name, the same keys
					// CommitChanges writes.
					SetOpacity(cmp.Name, ea.Storage.ReadInt32(STR_Preferences, STR_Opacity + "." + cmp.Name, Settings.DefaultOpacity));
					SetColor(cmp.Name, ea.Storage.ReadColor(STR_Preferences, STR_Color + "." + cmp.Name, Settings.DefaultColor));
				}
			}
			// Assigned after the list is filled so the setter can find and select the matching
			// item.
			MetricToShow = ea.Storage.ReadString(STR_Preferences, STR_Metric, Settings.DefaultMetric);
			EnableControls();
		}
		private void OptShowMetrics_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			ea.Storage.WriteBoolean(STR_Preferences, STR_Enabled, chkEnabled.Checked);
			ea.Storage.WriteBoolean(STR_Preferences, STR_ClickableMetrics, chkClickableMetrics.Checked);
			ea.Storage.WriteBoolean(STR_Preferences, STR_OnRight, rbnRight.Checked);
			// Iterates the providers again rather than the list items; names missing from the
			// tables are written with defaults.
			foreach (ICodeMetricProvider cmp in SolriNex.Source.GetAllCodeMetricProviders()) {
				if (cmp != null) {
					ea.Storage.WriteInt32(STR_Preferences, STR_Opacity + "." + cmp.Name, GetOpacity(cmp));
					ea.Storage.WriteColor(STR_Preferences, STR_Color + "." + cmp.Name, GetColor(cmp));
				}
			}
			ea.Storage.WriteString(STR_Preferences, STR_Metric, MetricToShow);
		}
		private void OptShowMetrics_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			chkEnabled.Checked = Settings.DefaultEnable;
			chkClickableMetrics.Checked = Settings.DefaultClickableMetrics;
			rbnRight.Checked = Settings.DefaultOnRight;
			rbnLeft.Checked = !rbnRight.Checked;
			foreach (ICodeMetricProvider cmp in SolriNex.Source.GetAllCodeMetricProviders()) {
				if (cmp != null) {
					_Opacity[cmp.Name] = Settings.DefaultOpacity;
					_Color[cmp.Name] = Settings.DefaultColor;
				}
			}
			// MetricToShow changes the selection and the swatch and trackbar below are set
			// directly. Without the flag, their handlers would write into the tables of whatever
			// metric is selected.
			_UpdatingColors = true;
			try {
				MetricToShow = Settings.DefaultMetric;
				clrTextColor.Color = Settings.DefaultColor;
				trkOpacity.Value = Settings.DefaultOpacity;
			} finally {
				_UpdatingColors = false;
			}
			EnableControls();
			lstMetrics.Invalidate();
		}
		private void trkOpacity_ValueChanged(object sender, EventArgs e) {
			if (_UpdatingColors)
				return;
			ICodeMetricProvider cmp = GetSelectedMetric();
			if (cmp != null)
				_Opacity[cmp.Name] = trkOpacity.Value;
			UpdateColorPreview();
			if (cmp != null)
				InvalidateSample(cmp.Name);
		}
		#endregion

	}
}
