/*
 * Options page for flow break evaluation. PreparePage loads stored preferences into trackbars, two
 * radio-style check edits, a color swatch and an Enabled check box, and CommitChanges writes them
 * back. Most edits call NeedToRefreshPreview, which starts a 750 ms timer; its tick runs
 * DoRefreshPreview, which sends an AnimatedArrow across pnlPreview using the current speed,
 * opacities and color. The icon panel is repainted directly and shows the icon dimmed by its
 * trackbar. Commit and cancel both stop the timer and the arrow first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Win32;

namespace CR_FlowBreak
{
	[UserLevel(UserLevel.NewUser)]
	public class OptFlowBreak : OptionsPage
	{
		public OptFlowBreak()
		{
			InitializeComponent();
		}
		protected override void Initialize()
		{
			base.Initialize();
		}
		public static string GetCategory() { return "Editor\\Painting"; }
		public static string GetPageName() { return "Flow Break Evaluation"; }
		/// <summary>
		/// Static, so the same category and page-name pair that identifies this page can be used
		/// without an instance.
		/// </summary>
		public static DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }
		#region Components"
		private System.Windows.Forms.Label lblArrowSpeed;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkArrowSpeed;
		private System.Windows.Forms.Label lblPixelsPerSecond;
		private System.Windows.Forms.Label lblSlow;
		private System.Windows.Forms.Label lblFast;
		private System.Windows.Forms.Label lblBorderOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkBorderOpacity;
		private System.Windows.Forms.Label lblFillOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkFillOpacity;
		private System.Windows.Forms.Label lblColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnMatchFlowBreakIconColors;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnCustomColor;
		private DevExpress.SolriNex.UserControls.ColorSwatch clrCustomArrowColor;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label lblOpaqueBorder;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label lblOpaqueFill;
		private System.Windows.Forms.Label lblArrowPreview;
		private DevExpress.SolriNex.UserControls.PreviewPanel pnlPreview;
		private DevExpress.SolriNex.PlugInCore.AnimatedArrow arrow;
		private System.Windows.Forms.Timer tmrRefreshDelay;
		private System.Windows.Forms.Label lblOpaqueIcon;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label lblPreview;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkFlowBreakIconOpacity;
		private System.Windows.Forms.Label lblIconOpacity;
		private DevExpress.SolriNex.UserControls.PreviewPanel pnlFlowBreakIconPreview;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;

		/// <summary>
		/// Owns the arrow and the refresh timer, which are created with it, so disposing it in
		/// Dispose releases both.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblArrowSpeed = new System.Windows.Forms.Label();
			this.trkArrowSpeed = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.lblPixelsPerSecond = new System.Windows.Forms.Label();
			this.lblSlow = new System.Windows.Forms.Label();
			this.lblFast = new System.Windows.Forms.Label();
			this.lblBorderOpacity = new System.Windows.Forms.Label();
			this.lblFillOpacity = new System.Windows.Forms.Label();
			this.lblColor = new System.Windows.Forms.Label();
			this.rbnMatchFlowBreakIconColors = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnCustomColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.clrCustomArrowColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.trkBorderOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.trkFillOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.lblArrowPreview = new System.Windows.Forms.Label();
			this.lblOpaqueBorder = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.lblOpaqueFill = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.pnlPreview = new DevExpress.SolriNex.UserControls.PreviewPanel();
			this.arrow = new DevExpress.SolriNex.PlugInCore.AnimatedArrow(this.components);
			this.tmrRefreshDelay = new System.Windows.Forms.Timer(this.components);
			this.lblOpaqueIcon = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.lblPreview = new System.Windows.Forms.Label();
			this.trkFlowBreakIconOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.lblIconOpacity = new System.Windows.Forms.Label();
			this.pnlFlowBreakIconPreview = new DevExpress.SolriNex.UserControls.PreviewPanel();
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.trkArrowSpeed.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnMatchFlowBreakIconColors.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnCustomColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomArrowColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBorderOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkFillOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.arrow)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkFlowBreakIconOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblArrowSpeed
			// 
			this.lblArrowSpeed.Location = new System.Drawing.Point(14, 116);
			this.lblArrowSpeed.Name = "lblArrowSpeed";
			this.lblArrowSpeed.TabIndex = 7;
			this.lblArrowSpeed.Text = "Arrow speed:";
			// 
			// trkArrowSpeed
			// 
			this.trkArrowSpeed.EditValue = 200;
			this.trkArrowSpeed.Location = new System.Drawing.Point(102, 108);
			this.trkArrowSpeed.Name = "trkArrowSpeed";
			this.trkArrowSpeed.Properties.AllowFocused = false;
			this.trkArrowSpeed.Properties.Maximum = 800;
			this.trkArrowSpeed.Properties.Minimum = 50;
			this.trkArrowSpeed.Properties.TickFrequency = 50;
			this.trkArrowSpeed.Size = new System.Drawing.Size(297, 45);
			this.trkArrowSpeed.TabIndex = 8;
			this.trkArrowSpeed.Value = 200;
			this.trkArrowSpeed.ValueChanged += new System.EventHandler(this.trkArrowSpeed_ValueChanged);
			// 
			// lblPixelsPerSecond
			// 
			this.lblPixelsPerSecond.ForeColor = System.Drawing.SystemColors.ControlText;
			this.lblPixelsPerSecond.Location = new System.Drawing.Point(408, 116);
			this.lblPixelsPerSecond.Name = "lblPixelsPerSecond";
			this.lblPixelsPerSecond.Size = new System.Drawing.Size(154, 23);
			this.lblPixelsPerSecond.TabIndex = 9;
			this.lblPixelsPerSecond.Text = "200 pixels/second";
			// 
			// lblSlow
			// 
			this.lblSlow.Location = new System.Drawing.Point(102, 148);
			this.lblSlow.Name = "lblSlow";
			this.lblSlow.Size = new System.Drawing.Size(72, 23);
			this.lblSlow.TabIndex = 10;
			this.lblSlow.Text = "slow";
			// 
			// lblFast
			// 
			this.lblFast.Location = new System.Drawing.Point(328, 148);
			this.lblFast.Name = "lblFast";
			this.lblFast.Size = new System.Drawing.Size(71, 23);
			this.lblFast.TabIndex = 11;
			this.lblFast.Text = "fast";
			this.lblFast.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblBorderOpacity
			// 
			this.lblBorderOpacity.Location = new System.Drawing.Point(14, 180);
			this.lblBorderOpacity.Name = "lblBorderOpacity";
			this.lblBorderOpacity.TabIndex = 12;
			this.lblBorderOpacity.Text = "Border Opacity:";
			// 
			// lblFillOpacity
			// 
			this.lblFillOpacity.Location = new System.Drawing.Point(14, 244);
			this.lblFillOpacity.Name = "lblFillOpacity";
			this.lblFillOpacity.TabIndex = 16;
			this.lblFillOpacity.Text = "Fill Opacity:";
			// 
			// lblColor
			// 
			this.lblColor.Location = new System.Drawing.Point(14, 292);
			this.lblColor.Name = "lblColor";
			this.lblColor.TabIndex = 20;
			this.lblColor.Text = "Color:";
			// 
			// rbnMatchFlowBreakIconColors
			// 
			this.rbnMatchFlowBreakIconColors.EditValue = true;
			this.rbnMatchFlowBreakIconColors.Location = new System.Drawing.Point(32, 316);
			this.rbnMatchFlowBreakIconColors.Name = "rbnMatchFlowBreakIconColors";
			this.rbnMatchFlowBreakIconColors.Properties.Caption = "Match flow break icon colors";
			this.rbnMatchFlowBreakIconColors.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnMatchFlowBreakIconColors.Properties.RadioGroupIndex = 0;
			this.rbnMatchFlowBreakIconColors.Size = new System.Drawing.Size(191, 18);
			this.rbnMatchFlowBreakIconColors.TabIndex = 21;
			this.rbnMatchFlowBreakIconColors.Click += new System.EventHandler(this.rbnMatchFlowBreakIconColors_Click);
			// 
			// rbnCustomColor
			// 
			this.rbnCustomColor.Location = new System.Drawing.Point(32, 340);
			this.rbnCustomColor.Name = "rbnCustomColor";
			this.rbnCustomColor.Properties.Caption = "Custom color:";
			this.rbnCustomColor.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnCustomColor.Properties.RadioGroupIndex = 0;
			this.rbnCustomColor.Size = new System.Drawing.Size(121, 18);
			this.rbnCustomColor.TabIndex = 22;
			this.rbnCustomColor.TabStop = false;
			this.rbnCustomColor.Click += new System.EventHandler(this.rbnMatchFlowBreakIconColors_Click);
			// 
			// clrCustomArrowColor
			// 
			this.clrCustomArrowColor.Color = System.Drawing.SystemColors.Control;
			this.clrCustomArrowColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrCustomArrowColor.DropDownOnMouseHover = false;
			this.clrCustomArrowColor.EditValue = "colorSwatch1";
			this.clrCustomArrowColor.InternalCloseOnLostFocus = true;
			this.clrCustomArrowColor.InternalCloseOnOuterMouseClick = true;
			this.clrCustomArrowColor.Location = new System.Drawing.Point(156, 340);
			this.clrCustomArrowColor.Name = "clrCustomArrowColor";
			this.clrCustomArrowColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrCustomArrowColor.Properties.PopupSizeable = false;
			this.clrCustomArrowColor.Properties.ShowPopupCloseButton = false;
			this.clrCustomArrowColor.ShowColorName = false;
			this.clrCustomArrowColor.Size = new System.Drawing.Size(152, 20);
			this.clrCustomArrowColor.TabIndex = 23;
			this.clrCustomArrowColor.ToolTip = null;
			this.clrCustomArrowColor.ColorChange += new System.EventHandler(this.RefreshPreview);
			// 
			// trkBorderOpacity
			// 
			this.trkBorderOpacity.EditValue = 128;
			this.trkBorderOpacity.Location = new System.Drawing.Point(102, 172);
			this.trkBorderOpacity.Name = "trkBorderOpacity";
			this.trkBorderOpacity.Properties.AllowFocused = false;
			this.trkBorderOpacity.Properties.Maximum = 255;
			this.trkBorderOpacity.Properties.TickFrequency = 32;
			this.trkBorderOpacity.Size = new System.Drawing.Size(297, 45);
			this.trkBorderOpacity.TabIndex = 13;
			this.trkBorderOpacity.Value = 128;
			this.trkBorderOpacity.ValueChanged += new System.EventHandler(this.RefreshPreview);
			// 
			// trkFillOpacity
			// 
			this.trkFillOpacity.EditValue = 70;
			this.trkFillOpacity.Location = new System.Drawing.Point(102, 236);
			this.trkFillOpacity.Name = "trkFillOpacity";
			this.trkFillOpacity.Properties.AllowFocused = false;
			this.trkFillOpacity.Properties.Maximum = 255;
			this.trkFillOpacity.Properties.TickFrequency = 32;
			this.trkFillOpacity.Size = new System.Drawing.Size(297, 45);
			this.trkFillOpacity.TabIndex = 17;
			this.trkFillOpacity.Value = 70;
			this.trkFillOpacity.ValueChanged += new System.EventHandler(this.RefreshPreview);
			// 
			// lblArrowPreview
			// 
			this.lblArrowPreview.Location = new System.Drawing.Point(14, 368);
			this.lblArrowPreview.Name = "lblArrowPreview";
			this.lblArrowPreview.Size = new System.Drawing.Size(174, 23);
			this.lblArrowPreview.TabIndex = 24;
			this.lblArrowPreview.Text = "Preview:";
			this.lblArrowPreview.Click += new System.EventHandler(this.RefreshPreview);
			// 
			// lblOpaqueBorder
			// 
			this.lblOpaqueBorder.Location = new System.Drawing.Point(320, 208);
			this.lblOpaqueBorder.Name = "lblOpaqueBorder";
			this.lblOpaqueBorder.Size = new System.Drawing.Size(79, 23);
			this.lblOpaqueBorder.TabIndex = 15;
			this.lblOpaqueBorder.Text = "opaque";
			this.lblOpaqueBorder.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label9
			// 
			this.label9.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label9.Location = new System.Drawing.Point(102, 208);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(84, 23);
			this.label9.TabIndex = 14;
			this.label9.Text = "transparent";
			// 
			// lblOpaqueFill
			// 
			this.lblOpaqueFill.Location = new System.Drawing.Point(320, 272);
			this.lblOpaqueFill.Name = "lblOpaqueFill";
			this.lblOpaqueFill.Size = new System.Drawing.Size(79, 23);
			this.lblOpaqueFill.TabIndex = 19;
			this.lblOpaqueFill.Text = "opaque";
			this.lblOpaqueFill.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label11
			// 
			this.label11.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label11.Location = new System.Drawing.Point(102, 272);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(84, 23);
			this.label11.TabIndex = 18;
			this.label11.Text = "transparent";
			// 
			// pnlPreview
			// 
			this.pnlPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlPreview.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.pnlPreview.Location = new System.Drawing.Point(18, 384);
			this.pnlPreview.Name = "pnlPreview";
			this.pnlPreview.Size = new System.Drawing.Size(499, 89);
			this.pnlPreview.TabIndex = 25;
			this.pnlPreview.Click += new System.EventHandler(this.RefreshPreview);
			this.pnlPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlPreview_Paint);
			// 
			// arrow
			// 
			this.arrow.BorderColor = System.Drawing.Color.Empty;
			this.arrow.BorderOpacity = 0;
			this.arrow.FillColor = System.Drawing.Color.Empty;
			this.arrow.FillOpacity = 0;
			this.arrow.PixelsPerSecond = 200D;
			this.arrow.StopAnimationOnOutOfBounds = false;
			this.arrow.Stopping += new DevExpress.SolriNex.PlugInCore.AnimationFrame.AnimationFrameEventHandler(this.arrow_Stopping);
			// 
			// tmrRefreshDelay
			// 
			this.tmrRefreshDelay.Interval = 750;
			this.tmrRefreshDelay.Tick += new System.EventHandler(this.tmrRefreshDelay_Tick);
			// 
			// lblOpaqueIcon
			// 
			this.lblOpaqueIcon.Location = new System.Drawing.Point(320, 80);
			this.lblOpaqueIcon.Name = "lblOpaqueIcon";
			this.lblOpaqueIcon.Size = new System.Drawing.Size(79, 23);
			this.lblOpaqueIcon.TabIndex = 6;
			this.lblOpaqueIcon.Text = "opaque";
			this.lblOpaqueIcon.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label13
			// 
			this.label13.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label13.Location = new System.Drawing.Point(102, 80);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(84, 23);
			this.label13.TabIndex = 5;
			this.label13.Text = "transparent";
			// 
			// lblPreview
			// 
			this.lblPreview.AutoSize = true;
			this.lblPreview.Location = new System.Drawing.Point(423, 28);
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Size = new System.Drawing.Size(45, 16);
			this.lblPreview.TabIndex = 3;
			this.lblPreview.Text = "Preview";
			// 
			// trkFlowBreakIconOpacity
			// 
			this.trkFlowBreakIconOpacity.EditValue = null;
			this.trkFlowBreakIconOpacity.Location = new System.Drawing.Point(102, 44);
			this.trkFlowBreakIconOpacity.Name = "trkFlowBreakIconOpacity";
			this.trkFlowBreakIconOpacity.Properties.AllowFocused = false;
			this.trkFlowBreakIconOpacity.Properties.Maximum = 255;
			this.trkFlowBreakIconOpacity.Properties.TickFrequency = 32;
			this.trkFlowBreakIconOpacity.Size = new System.Drawing.Size(297, 45);
			this.trkFlowBreakIconOpacity.TabIndex = 2;
			this.trkFlowBreakIconOpacity.ValueChanged += new System.EventHandler(this.trkFlowBreakIconOpacity_Scroll);
			// 
			// lblIconOpacity
			// 
			this.lblIconOpacity.AutoSize = true;
			this.lblIconOpacity.Location = new System.Drawing.Point(14, 52);
			this.lblIconOpacity.Name = "lblIconOpacity";
			this.lblIconOpacity.Size = new System.Drawing.Size(70, 16);
			this.lblIconOpacity.TabIndex = 1;
			this.lblIconOpacity.Text = "Icon Opacity:";
			// 
			// pnlFlowBreakIconPreview
			// 
			this.pnlFlowBreakIconPreview.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.pnlFlowBreakIconPreview.Location = new System.Drawing.Point(423, 44);
			this.pnlFlowBreakIconPreview.Name = "pnlFlowBreakIconPreview";
			this.pnlFlowBreakIconPreview.Size = new System.Drawing.Size(54, 40);
			this.pnlFlowBreakIconPreview.TabIndex = 4;
			this.pnlFlowBreakIconPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlFlowBreakIconPreview_Paint);
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(6, 5);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(75, 18);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// OptFlowBreak
			// 
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.pnlFlowBreakIconPreview);
			this.Controls.Add(this.lblOpaqueIcon);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.lblPreview);
			this.Controls.Add(this.trkFlowBreakIconOpacity);
			this.Controls.Add(this.lblIconOpacity);
			this.Controls.Add(this.pnlPreview);
			this.Controls.Add(this.clrCustomArrowColor);
			this.Controls.Add(this.lblOpaqueFill);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.lblOpaqueBorder);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.lblArrowPreview);
			this.Controls.Add(this.trkFillOpacity);
			this.Controls.Add(this.trkBorderOpacity);
			this.Controls.Add(this.rbnCustomColor);
			this.Controls.Add(this.rbnMatchFlowBreakIconColors);
			this.Controls.Add(this.lblColor);
			this.Controls.Add(this.lblFillOpacity);
			this.Controls.Add(this.lblBorderOpacity);
			this.Controls.Add(this.lblFast);
			this.Controls.Add(this.lblSlow);
			this.Controls.Add(this.lblPixelsPerSecond);
			this.Controls.Add(this.trkArrowSpeed);
			this.Controls.Add(this.lblArrowSpeed);
			this.Name = "OptFlowBreak";
			this.CancelChanges += new DevExpress.SolriNex.Core.OptionsPage.CancelChangesEventHandler(this.OptFlowBreak_CancelChanges);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptFlowBreak_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptFlowBreak_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptFlowBreak_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.trkArrowSpeed.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnMatchFlowBreakIconColors.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnCustomColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomArrowColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkBorderOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkFillOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.arrow)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkFlowBreakIconOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(aDisposing);
		}
		/// <summary>
		/// The swatch is editable only while the custom color radio is checked.
		/// </summary>
		private void EnableCustomColorSwatch()
		{
			clrCustomArrowColor.Enabled = rbnCustomColor.Checked;
		}

		bool _Loading;
		Rectangle _PreviewRect;

		private void OptFlowBreak_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			// Centers a 16x16 box in the icon panel; at the designer size of 54x40 this is (27-8,
			// 20-8) = (19, 12).
			_PreviewRect = new Rectangle((pnlFlowBreakIconPreview.Width / 2) - 8, (pnlFlowBreakIconPreview.Height / 2) - 8, 16, 16);
			// DoRefreshPreview returns early while this is set; the finally block clears it even
			// if a read throws.
			_Loading = true;
			try
			{
				pnlPreview.BackColor = SolriNex.VSSettings.BackgroundColor;
				pnlFlowBreakIconPreview.BackColor = pnlPreview.BackColor;
				trkArrowSpeed.Value = ea.Storage.ReadInt32("Preferences", "ArrowSpeed", 200);
				trkBorderOpacity.Value = ea.Storage.ReadInt32("Preferences", "BorderOpacity", 128);
				trkFillOpacity.Value = ea.Storage.ReadInt32("Preferences", "FillOpacity", 70);
				rbnMatchFlowBreakIconColors.Checked = ea.Storage.ReadBoolean("Preferences", "MatchIconColors", true);
				// Both check edits share RadioGroupIndex 0, and the second is set to the
				// complement explicitly.
				rbnCustomColor.Checked = !rbnMatchFlowBreakIconColors.Checked;
				clrCustomArrowColor.Color = ea.Storage.ReadColor("Preferences", "CustomColor", System.Drawing.SystemColors.WindowText);
				chkEnabled.Checked = ea.Storage.ReadBoolean("Preferences", "Enabled", true);
				// Storage holds 255 minus the trackbar value, so the stored default 165 shows as
				// 90 on the trackbar.
				trkFlowBreakIconOpacity.Value = 255 - ea.Storage.ReadInt32("Preferences", "FlowBreakIconOpacity", 165);
				EnableCustomColorSwatch();
				UpdatePixelsPerSecondLabel();
				EnableControls(chkEnabled.Checked);
			}
			finally
			{
				_Loading = false;
			}
		}

		/// <summary>
		/// Shared by both color radios, so either click updates the swatch state and schedules a
		/// preview.
		/// </summary>
		private void rbnMatchFlowBreakIconColors_Click(object sender, System.EventArgs e)
		{
			EnableCustomColorSwatch();
			NeedToRefreshPreview();
		}
		private void OptFlowBreak_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			// Stops any pending or running preview before values are persisted.
			ShutdownAnimation();
			ea.Storage.WriteInt32("Preferences", "ArrowSpeed", trkArrowSpeed.Value);
			ea.Storage.WriteInt32("Preferences", "BorderOpacity", trkBorderOpacity.Value);
			ea.Storage.WriteInt32("Preferences", "FillOpacity", trkFillOpacity.Value);
			ea.Storage.WriteBoolean("Preferences", "MatchIconColors", rbnMatchFlowBreakIconColors.Checked);
			ea.Storage.WriteColor("Preferences", "CustomColor", clrCustomArrowColor.Color);
			ea.Storage.WriteBoolean("Preferences", "Enabled", chkEnabled.Checked);
			// Inverted back: a trackbar value of 90 is stored as 165.
			ea.Storage.WriteInt32("Preferences", "FlowBreakIconOpacity", 255 - trkFlowBreakIconOpacity.Value);
		}
		/// <summary>
		/// EnableCustomColorSwatch runs after EnableControls here, so the swatch ends up following
		/// the radio choice.
		/// </summary>
		private void OptFlowBreak_RestoreDefaults(object sender, DevExpress.SolriNex.Core.OptionsPageEventArgs ea)
		{
			chkEnabled.Checked = true;
			trkArrowSpeed.Value = 200;
			trkBorderOpacity.Value = 128;
			trkFillOpacity.Value = 70;
			// 90 matches the stored default of 165 after inversion.
			trkFlowBreakIconOpacity.Value = 90;
			rbnMatchFlowBreakIconColors.Checked = true;
			clrCustomArrowColor.Color = System.Drawing.SystemColors.WindowText;
			EnableControls(chkEnabled.Checked);
			EnableCustomColorSwatch();
			UpdatePixelsPerSecondLabel();
		}

		private void DoRefreshPreview()
		{
			if (_Loading) return;
			// A running arrow is stopped before any new one starts, including when the page is
			// disabled.
			if (arrow.IsActive)
				arrow.Stop();
			if (!chkEnabled.Checked)
				return;
			arrow.PixelsPerSecond = (double)trkArrowSpeed.Value;
			arrow.BorderOpacity = trkBorderOpacity.Value;
			arrow.FillOpacity = trkFillOpacity.Value;
			Color BaseColor;
			// Matching icon colors uses a fixed base color; the fill is that color brightened by
			// 50 and the border darkened by 70.
			if (rbnMatchFlowBreakIconColors.Checked)
				BaseColor = Color.FromArgb(215, 115, 75);
			else
				BaseColor = clrCustomArrowColor.Color;
			arrow.FillColor = SolriNex.Color.AdjustBrightness(BaseColor, 50);
			arrow.BorderColor = SolriNex.Color.AdjustBrightness(BaseColor, -70);
			PointF startPointF;
			PointF stopPointF;
			// Seeded from the current millisecond. Next(10) returns 0–9, so values 6–9 (four in
			// ten) give a top-to-bottom path and the rest a left-to-right path, each at random
			// offsets.
			System.Random random = new Random(System.DateTime.Now.Millisecond);
			if (random.Next(10) > 5)
			{
				startPointF = new PointF(random.Next(pnlPreview.Width), 0);
				stopPointF = new PointF(random.Next(pnlPreview.Width), pnlPreview.Height);
			}
			else
			{
				startPointF = new PointF(0, random.Next(pnlPreview.Height));
				stopPointF = new PointF(pnlPreview.Width, random.Next(pnlPreview.Height));
			}
			// The arrow animates on the preview panel's own window handle.
			arrow.Start((HWND)pnlPreview.Handle, startPointF, stopPointF);
		}
		private void UpdatePixelsPerSecondLabel()
		{
			lblPixelsPerSecond.Text = string.Format("{0} pixels/second", trkArrowSpeed.Value);
		}
		private void trkArrowSpeed_ValueChanged(object sender, System.EventArgs e)
		{
			UpdatePixelsPerSecondLabel();
			NeedToRefreshPreview();
		}
		/// <summary>
		/// Invalidating makes pnlPreview_Paint refill the background over the last frame.
		/// </summary>
		private void arrow_Stopping(DevExpress.SolriNex.PlugInCore.AnimationFrame animationFrame)
		{
			pnlPreview.Invalidate();
		}
		private void RefreshPreview(object sender, System.EventArgs e)
		{
			NeedToRefreshPreview();
		}
		/// <summary>
		/// Does nothing while the page is disabled; otherwise the preview waits for the timer tick.
		/// </summary>
		private void NeedToRefreshPreview()
		{
			if (!chkEnabled.Checked) return;
			tmrRefreshDelay.Start();
		}
		private void tmrRefreshDelay_Tick(object sender, System.EventArgs e)
		{
			// Stopping first makes each start a single tick, and Enabled is checked again because
			// it may have been cleared during the delay.
			tmrRefreshDelay.Stop();
			if (!chkEnabled.Checked) return;
			DoRefreshPreview();
		}
		/// <summary>
		/// Used by commit and cancel so neither a pending tick nor an animating arrow outlives
		/// those events.
		/// </summary>
		private void ShutdownAnimation()
		{
			tmrRefreshDelay.Stop();
			arrow.Stop();
		}
		private void OptFlowBreak_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			ShutdownAnimation();
		}
		/// <summary>
		/// Fills the rectangle inset by one pixel at top and bottom and one at the right; for (19,
		/// 12, 16, 16) that is (19, 13, 15, 14).
		/// </summary>
		private void DrawOverlayTransparentRect(System.Drawing.Graphics graphics, System.Drawing.Color color, int opacity, System.Drawing.Rectangle rect)
		{
			using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(opacity, color)))
			{
				System.Drawing.Rectangle drawRect = new System.Drawing.Rectangle(rect.Left, rect.Top + 1, rect.Width - 1, rect.Height - 2);
				graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
				graphics.FillRectangle(brush, drawRect);
			}
		}
		/// <summary>
		/// Clears all but a one-pixel border, draws nothing more when disabled, then covers the
		/// icon with the background color at alpha 255 minus opacity. A trackbar value of 255
		/// leaves the icon fully visible, and 90 gives alpha 165, the same number CommitChanges
		/// stores.
		/// </summary>
		public void PaintImagePreview(System.Drawing.Graphics graphics, int imageIndex, int opacity)
		{
			using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(SolriNex.VSSettings.BackgroundColor))
			{
				graphics.FillRectangle(brush, 1, 1, pnlFlowBreakIconPreview.Width - 2, pnlFlowBreakIconPreview.Height - 2);
				if (!chkEnabled.Checked) return;
				SolriNex.Resources.DrawSourceModelImage(graphics, _PreviewRect.X, _PreviewRect.Y, imageIndex);
				DrawOverlayTransparentRect(graphics, SolriNex.VSSettings.BackgroundColor, 255 - opacity, _PreviewRect);
			}
		}
		private void pnlFlowBreakIconPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// The trackbar value is passed as the icon opacity.
			PaintImagePreview(e.Graphics, 81, trkFlowBreakIconOpacity.Value);
		}
		/// <summary>
		/// chkEnabled is not in this list, so the page can always be re-enabled.
		/// </summary>
		public void EnableControls(bool shouldEnable)
		{
			lblFast.Enabled = shouldEnable;
			lblSlow.Enabled = shouldEnable;
			lblColor.Enabled = shouldEnable;
			lblPreview.Enabled = shouldEnable;
			lblArrowSpeed.Enabled = shouldEnable;
			lblOpaqueFill.Enabled = shouldEnable;
			lblOpaqueIcon.Enabled = shouldEnable;
			lblFillOpacity.Enabled = shouldEnable;
			lblIconOpacity.Enabled = shouldEnable;
			lblOpaqueBorder.Enabled = shouldEnable;
			lblBorderOpacity.Enabled = shouldEnable;
			lblBorderOpacity.Enabled = shouldEnable;
			lblPixelsPerSecond.Enabled = shouldEnable;
			lblArrowPreview.Enabled = shouldEnable;
			trkArrowSpeed.Enabled = shouldEnable;
			trkFillOpacity.Enabled = shouldEnable;
			trkBorderOpacity.Enabled = shouldEnable;
			trkFlowBreakIconOpacity.Enabled = shouldEnable;
			rbnCustomColor.Enabled = shouldEnable;
			rbnMatchFlowBreakIconColors.Enabled = shouldEnable;
			clrCustomArrowColor.Enabled = shouldEnable;
		}

		private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableControls(chkEnabled.Checked);
			// Refresh repaints at once, showing or blanking the icon.
			pnlFlowBreakIconPreview.Refresh();
		}

		private void trkFlowBreakIconOpacity_Scroll(object sender, System.EventArgs e)
		{
			pnlFlowBreakIconPreview.Refresh();
		}

		/// <summary>
		/// BackColor comes from the editor background set in PreparePage.
		/// </summary>
		private void pnlPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Brush brush = new System.Drawing.SolidBrush(pnlPreview.BackColor);
			e.Graphics.FillRectangle(brush, pnlPreview.ClientRectangle);
			brush.Dispose();
		}
	}
}
