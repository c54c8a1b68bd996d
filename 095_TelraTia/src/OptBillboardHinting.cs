/*
 * Lets the user edit how the large on-screen feedback message looks and behaves: its colors,
 * opacity, display time, maximum size, rotation angle, font and an on/off flag. PreparePage loads
 * each value from the page's storage, falling back to the current live hint settings, and
 * CommitChanges writes the editor values back to storage. The Test button first snapshots the live
 * settings once, then copies the editor values into them and shows a sample message. CancelChanges
 * puts that snapshot back, while a commit discards it so the tested values stay. The font list is
 * filled on the first dropdown after each prepare.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Win32;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using System.Windows.Forms;

namespace TelraTia
{
    [UserLevel(UserLevel.NewUser)]
    public class OptBillboardHinting : OptionsPage
    {
        public OptBillboardHinting()
        {
			InitializeComponent();
			// The designer leaves the angle editor with a custom format type, so replacing the
			// format string here makes values show with a degree sign, e.g. -10 shows as "-10°".
			edtRotationAngle.Properties.DisplayFormat.FormatString = "0°";
        }

        protected override void Initialize()
        {
            base.Initialize();
        }
        #region Registry Metadata

        public static string GetCategory()
        {
            return "Hinting";
        }
        public static string GetPageName()
        {
            return "Billboard Messages";
        }
        public static UserLevel GetLevel()
        {
            return SolriNex.Options.GetLevel(typeof(OptBillboardHinting));
        }
        public static DecoupledStorage Storage
        {
            get
            {
                // Storage is looked up by this page's category and page name, so renaming either
                // string changes where the settings are read from and written to.
                return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        public override string Category
        {
            get { return GetCategory(); }
        }
        public override string PageName
        {
            get { return GetPageName(); }
        }

        #endregion

		#region Component Designer generated code

		/// <summary>
		/// The spin editors' MinValue and MaxValue set the ranges the user can enter: opacity 0 to
		/// 100 in steps of 5, duration 50 to 10000 in steps of 200, width and height 100 to 100000,
		/// and angle -45 to 45. The page's Prepare, Commit, Cancel and RestoreDefaults handlers are
		/// attached near the end, so they only run after this method has completed.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.fdbkSampleMessage = new DevExpress.SolriNex.Core.BigFeedback(this.components);
			this.clrFillColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.clrBorderColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.lblFillColor = new System.Windows.Forms.Label();
			this.lblBorderColor = new System.Windows.Forms.Label();
			this.lblOpacity = new System.Windows.Forms.Label();
			this.edtOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.btnSample = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.edtDuration = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblDuration = new System.Windows.Forms.Label();
			this.lblMilliseconds = new System.Windows.Forms.Label();
			this.edtMaxWidth = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblMaxWidth = new System.Windows.Forms.Label();
			this.edtMaxHeight = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblMaxHeight = new System.Windows.Forms.Label();
			this.lblPixels = new System.Windows.Forms.Label();
			this.edtRotationAngle = new DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit();
			this.lblAngle = new System.Windows.Forms.Label();
			this.lblFont = new System.Windows.Forms.Label();
			this.chkBold = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkItalic = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbFontName = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFillColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrBorderColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtDuration.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtMaxWidth.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtMaxHeight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtRotationAngle.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBold.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkItalic.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbFontName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(8, 3);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(75, 18);
			this.chkEnabled.TabIndex = 0;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// fdbkSampleMessage
			// 
			this.fdbkSampleMessage.Text = "Sample\r\nMessage";
			// 
			// clrFillColor
			// 
			this.clrFillColor.Color = System.Drawing.SystemColors.Control;
			this.clrFillColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrFillColor.DropDownOnMouseHover = false;
			this.clrFillColor.EditValue = "colorSwatch1";
			this.clrFillColor.InternalCloseOnLostFocus = true;
			this.clrFillColor.InternalCloseOnOuterMouseClick = true;
			this.clrFillColor.Location = new System.Drawing.Point(124, 39);
			this.clrFillColor.Name = "clrFillColor";
			this.clrFillColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrFillColor.Properties.PopupSizeable = false;
			this.clrFillColor.Properties.ShowPopupCloseButton = false;
			this.clrFillColor.ShowColorName = false;
			this.clrFillColor.Size = new System.Drawing.Size(152, 20);
			this.clrFillColor.TabIndex = 2;
			this.clrFillColor.ToolTip = null;
			// 
			// clrBorderColor
			// 
			this.clrBorderColor.Color = System.Drawing.SystemColors.Control;
			this.clrBorderColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrBorderColor.DropDownOnMouseHover = false;
			this.clrBorderColor.EditValue = "colorSwatch2";
			this.clrBorderColor.InternalCloseOnLostFocus = true;
			this.clrBorderColor.InternalCloseOnOuterMouseClick = true;
			this.clrBorderColor.Location = new System.Drawing.Point(124, 76);
			this.clrBorderColor.Name = "clrBorderColor";
			this.clrBorderColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrBorderColor.Properties.PopupSizeable = false;
			this.clrBorderColor.Properties.ShowPopupCloseButton = false;
			this.clrBorderColor.ShowColorName = false;
			this.clrBorderColor.Size = new System.Drawing.Size(152, 20);
			this.clrBorderColor.TabIndex = 4;
			this.clrBorderColor.ToolTip = null;
			// 
			// lblFillColor
			// 
			this.lblFillColor.AutoSize = true;
			this.lblFillColor.Location = new System.Drawing.Point(26, 40);
			this.lblFillColor.Name = "lblFillColor";
			this.lblFillColor.Size = new System.Drawing.Size(52, 16);
			this.lblFillColor.TabIndex = 1;
			this.lblFillColor.Text = "Fill Color:";
			// 
			// lblBorderColor
			// 
			this.lblBorderColor.AutoSize = true;
			this.lblBorderColor.Location = new System.Drawing.Point(26, 77);
			this.lblBorderColor.Name = "lblBorderColor";
			this.lblBorderColor.Size = new System.Drawing.Size(71, 16);
			this.lblBorderColor.TabIndex = 3;
			this.lblBorderColor.Text = "Border Color:";
			// 
			// lblOpacity
			// 
			this.lblOpacity.AutoSize = true;
			this.lblOpacity.Location = new System.Drawing.Point(26, 117);
			this.lblOpacity.Name = "lblOpacity";
			this.lblOpacity.Size = new System.Drawing.Size(46, 16);
			this.lblOpacity.TabIndex = 5;
			this.lblOpacity.Text = "Opacity:";
			// 
			// edtOpacity
			// 
			this.edtOpacity.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.edtOpacity.Location = new System.Drawing.Point(124, 113);
			this.edtOpacity.Name = "edtOpacity";
			this.edtOpacity.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtOpacity.Properties.DisplayFormat.FormatString = "0\\%";
			this.edtOpacity.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Custom;
			this.edtOpacity.Properties.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.edtOpacity.Properties.Mask.EditMask = "P0";
			this.edtOpacity.Properties.MaxValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.edtOpacity.Size = new System.Drawing.Size(75, 20);
			this.edtOpacity.TabIndex = 6;
			// 
			// btnSample
			// 
			this.btnSample.Location = new System.Drawing.Point(27, 364);
			this.btnSample.Name = "btnSample";
			this.btnSample.TabIndex = 23;
			this.btnSample.Text = "Test";
			this.btnSample.Click += new System.EventHandler(this.btnSample_Click);
			// 
			// edtDuration
			// 
			this.edtDuration.EditValue = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.edtDuration.Location = new System.Drawing.Point(124, 149);
			this.edtDuration.Name = "edtDuration";
			this.edtDuration.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtDuration.Properties.DisplayFormat.FormatString = "N0";
			this.edtDuration.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.edtDuration.Properties.Increment = new decimal(new int[] {
            200,
            0,
            0,
            0});
			this.edtDuration.Properties.Mask.EditMask = "n0";
			this.edtDuration.Properties.MaxValue = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.edtDuration.Properties.MinValue = new decimal(new int[] {
            50,
            0,
            0,
            0});
			this.edtDuration.Size = new System.Drawing.Size(75, 20);
			this.edtDuration.TabIndex = 9;
			// 
			// lblDuration
			// 
			this.lblDuration.AutoSize = true;
			this.lblDuration.Location = new System.Drawing.Point(26, 152);
			this.lblDuration.Name = "lblDuration";
			this.lblDuration.Size = new System.Drawing.Size(50, 16);
			this.lblDuration.TabIndex = 8;
			this.lblDuration.Text = "Duration:";
			// 
			// lblMilliseconds
			// 
			this.lblMilliseconds.AutoSize = true;
			this.lblMilliseconds.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblMilliseconds.Location = new System.Drawing.Point(208, 152);
			this.lblMilliseconds.Name = "lblMilliseconds";
			this.lblMilliseconds.Size = new System.Drawing.Size(74, 16);
			this.lblMilliseconds.TabIndex = 10;
			this.lblMilliseconds.Text = "(milliseconds)";
			// 
			// edtMaxWidth
			// 
			this.edtMaxWidth.EditValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.edtMaxWidth.Location = new System.Drawing.Point(124, 185);
			this.edtMaxWidth.Name = "edtMaxWidth";
			this.edtMaxWidth.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtMaxWidth.Properties.DisplayFormat.FormatString = "n0";
			this.edtMaxWidth.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.edtMaxWidth.Properties.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.edtMaxWidth.Properties.Mask.EditMask = "n0";
			this.edtMaxWidth.Properties.MaxValue = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.edtMaxWidth.Properties.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.edtMaxWidth.Size = new System.Drawing.Size(75, 20);
			this.edtMaxWidth.TabIndex = 12;
			// 
			// lblMaxWidth
			// 
			this.lblMaxWidth.AutoSize = true;
			this.lblMaxWidth.Location = new System.Drawing.Point(27, 189);
			this.lblMaxWidth.Name = "lblMaxWidth";
			this.lblMaxWidth.Size = new System.Drawing.Size(61, 16);
			this.lblMaxWidth.TabIndex = 11;
			this.lblMaxWidth.Text = "Max Width:";
			// 
			// edtMaxHeight
			// 
			this.edtMaxHeight.EditValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.edtMaxHeight.Location = new System.Drawing.Point(124, 221);
			this.edtMaxHeight.Name = "edtMaxHeight";
			this.edtMaxHeight.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtMaxHeight.Properties.DisplayFormat.FormatString = "n0";
			this.edtMaxHeight.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
			this.edtMaxHeight.Properties.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.edtMaxHeight.Properties.Mask.EditMask = "n0";
			this.edtMaxHeight.Properties.MaxValue = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.edtMaxHeight.Properties.MinValue = new decimal(new int[] {
            100,
            0,
            0,
            0});
			this.edtMaxHeight.Size = new System.Drawing.Size(75, 20);
			this.edtMaxHeight.TabIndex = 15;
			// 
			// lblMaxHeight
			// 
			this.lblMaxHeight.AutoSize = true;
			this.lblMaxHeight.Location = new System.Drawing.Point(27, 225);
			this.lblMaxHeight.Name = "lblMaxHeight";
			this.lblMaxHeight.Size = new System.Drawing.Size(65, 16);
			this.lblMaxHeight.TabIndex = 14;
			this.lblMaxHeight.Text = "Max Height:";
			// 
			// lblPixels
			// 
			this.lblPixels.AutoSize = true;
			this.lblPixels.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.lblPixels.Location = new System.Drawing.Point(208, 205);
			this.lblPixels.Name = "lblPixels";
			this.lblPixels.Size = new System.Drawing.Size(41, 16);
			this.lblPixels.TabIndex = 13;
			this.lblPixels.Text = "(pixels)";
			// 
			// edtRotationAngle
			// 
			this.edtRotationAngle.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
			this.edtRotationAngle.Location = new System.Drawing.Point(124, 256);
			this.edtRotationAngle.Name = "edtRotationAngle";
			this.edtRotationAngle.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton()});
			this.edtRotationAngle.Properties.DisplayFormat.FormatString = "n0";
			this.edtRotationAngle.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Custom;
			this.edtRotationAngle.Properties.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.edtRotationAngle.Properties.Mask.EditMask = "n0";
			this.edtRotationAngle.Properties.MaxValue = new decimal(new int[] {
            45,
            0,
            0,
            0});
			this.edtRotationAngle.Properties.MinValue = new decimal(new int[] {
            45,
            0,
            0,
            -2147483648});
			this.edtRotationAngle.Size = new System.Drawing.Size(75, 20);
			this.edtRotationAngle.TabIndex = 17;
			// 
			// lblAngle
			// 
			this.lblAngle.AutoSize = true;
			this.lblAngle.Location = new System.Drawing.Point(27, 260);
			this.lblAngle.Name = "lblAngle";
			this.lblAngle.Size = new System.Drawing.Size(36, 16);
			this.lblAngle.TabIndex = 16;
			this.lblAngle.Text = "Angle:";
			// 
			// lblFont
			// 
			this.lblFont.AutoSize = true;
			this.lblFont.Location = new System.Drawing.Point(27, 295);
			this.lblFont.Name = "lblFont";
			this.lblFont.Size = new System.Drawing.Size(30, 16);
			this.lblFont.TabIndex = 19;
			this.lblFont.Text = "Font:";
			// 
			// chkBold
			// 
			this.chkBold.Location = new System.Drawing.Point(124, 317);
			this.chkBold.Name = "chkBold";
			this.chkBold.Properties.Caption = "Bold";
			this.chkBold.Size = new System.Drawing.Size(58, 18);
			this.chkBold.TabIndex = 21;
			// 
			// chkItalic
			// 
			this.chkItalic.Location = new System.Drawing.Point(124, 339);
			this.chkItalic.Name = "chkItalic";
			this.chkItalic.Properties.Caption = "Italic";
			this.chkItalic.Size = new System.Drawing.Size(58, 18);
			this.chkItalic.TabIndex = 22;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label1.Location = new System.Drawing.Point(208, 114);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(49, 16);
			this.label1.TabIndex = 7;
			this.label1.Text = "(percent)";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label2.Location = new System.Drawing.Point(208, 257);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(53, 16);
			this.label2.TabIndex = 18;
			this.label2.Text = "(degrees)";
			// 
			// cmbFontName
			// 
			this.cmbFontName.EditValue = "Impact";
			this.cmbFontName.Location = new System.Drawing.Point(124, 291);
			this.cmbFontName.Name = "cmbFontName";
			this.cmbFontName.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbFontName.Properties.DropDownRows = 24;
			this.cmbFontName.Size = new System.Drawing.Size(237, 20);
			this.cmbFontName.TabIndex = 24;
			this.cmbFontName.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cmbFontName_QueryPopUp);
			// 
			// OptBillboardHinting
			// 
			this.Controls.Add(this.cmbFontName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.chkItalic);
			this.Controls.Add(this.chkBold);
			this.Controls.Add(this.lblFont);
			this.Controls.Add(this.edtRotationAngle);
			this.Controls.Add(this.lblAngle);
			this.Controls.Add(this.lblPixels);
			this.Controls.Add(this.edtMaxWidth);
			this.Controls.Add(this.lblMaxWidth);
			this.Controls.Add(this.edtMaxHeight);
			this.Controls.Add(this.lblMaxHeight);
			this.Controls.Add(this.lblMilliseconds);
			this.Controls.Add(this.edtDuration);
			this.Controls.Add(this.lblDuration);
			this.Controls.Add(this.btnSample);
			this.Controls.Add(this.edtOpacity);
			this.Controls.Add(this.lblOpacity);
			this.Controls.Add(this.clrBorderColor);
			this.Controls.Add(this.clrFillColor);
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.lblBorderColor);
			this.Controls.Add(this.lblFillColor);
			this.Name = "OptBillboardHinting";
			this.CancelChanges += new DevExpress.SolriNex.Core.OptionsPage.CancelChangesEventHandler(this.OptBillboardHinting_CancelChanges);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptBillboardHinting_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptBillboardHinting_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptBillboardHinting_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrFillColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrBorderColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtDuration.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtMaxWidth.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtMaxHeight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtRotationAngle.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBold.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkItalic.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbFontName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The feedback component is created with the components container, so disposing the
		/// container here releases it along with the page.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Fields
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
		private System.Windows.Forms.Label lblFillColor;
		private System.Windows.Forms.Label lblBorderColor;
		private System.Windows.Forms.Label lblOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSample;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtDuration;
		private System.Windows.Forms.Label lblDuration;
        private System.Windows.Forms.Label lblMilliseconds;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtMaxWidth;
		private System.Windows.Forms.Label lblMaxWidth;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtMaxHeight;
		private System.Windows.Forms.Label lblMaxHeight;
		private DevExpress.SolriNex.UserControls.ColorSwatch clrFillColor;
		private DevExpress.SolriNex.UserControls.ColorSwatch clrBorderColor;
        private DevExpress.SolriNex.Core.BigFeedback fdbkSampleMessage;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtOpacity;
		private System.Windows.Forms.Label lblPixels;
		private System.Windows.Forms.Label lblAngle;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkBold;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkItalic;
		private System.ComponentModel.IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edtRotationAngle;
		private System.Windows.Forms.Label lblFont;
		/// <summary>
		/// Set by every PreparePage and cleared by the first dropdown, so the installed fonts are
		/// enumerated at most once per prepare.
		/// </summary>
		private bool _NeedToLoadFonts;

        /// <summary>
        /// True while the live hint settings hold values from Test that neither a commit nor a
        /// cancel has dealt with yet. The snapshot fields below are only meaningful while it is
        /// true.
        /// </summary>
        private bool _NeedToRestoreSettingsOnCancel = false;
        private Color _SaveFillColor;
        private Color _SaveBorderColor;
        private int _SaveDuration;
        private int _SaveMaxWidth;
        private int _SaveMaxHeight;
        /// <summary>
        /// Held as a double because the live opacity setting is a double, while the editor and
        /// storage use whole numbers.
        /// </summary>
        private double _SaveOpacity;
        private int _SaveRotationAngle;
        private string _SaveFontName;
        private FontStyle _SaveFontStyle;

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbFontName;
		private bool _SaveEnabled;

        #region Event Handlers
		private void OptBillboardHinting_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			_NeedToLoadFonts = true;
			// Each read passes the current live setting as the default, so a value that is missing
			// from storage shows what is in effect now.
			clrFillColor.Color = ea.Storage.ReadColor(REG.Settings, REG.Fill, SolriNex.Hints.Settings.FeedbackFillColor);
			clrBorderColor.Color = ea.Storage.ReadColor(REG.Settings, REG.Border, SolriNex.Hints.Settings.FeedbackBorderColor);
			edtDuration.Value = ea.Storage.ReadInt32(REG.Settings, REG.Duration, SolriNex.Hints.Settings.FeedbackDisplayTime);
			edtMaxWidth.Value = ea.Storage.ReadInt32(REG.Settings, REG.MaxWidth, SolriNex.Hints.Settings.FeedbackMaxWidth);
			edtMaxHeight.Value = ea.Storage.ReadInt32(REG.Settings, REG.MaxHeight, SolriNex.Hints.Settings.FeedbackMaxHeight);
			// The live opacity is truncated to an int for the default, e.g. 40.7 becomes 40.
			edtOpacity.Value = ea.Storage.ReadInt32(REG.Settings, REG.Opacity, (int)SolriNex.Hints.Settings.FeedbackOpacity);
			edtRotationAngle.Value = ea.Storage.ReadInt32(REG.Settings, REG.Angle, SolriNex.Hints.Settings.FeedbackRotationAngle);
			cmbFontName.Text = ea.Storage.ReadString(REG.Settings, REG.FontName, SolriNex.Hints.Settings.FeedbackFontName);
			// The stored style flags give the defaults for the two checkboxes: a style of
			// Bold|Italic yields true for both, and Regular yields false for both.
			bool isBold = (SolriNex.Hints.Settings.FeedbackFontStyle & FontStyle.Bold) == FontStyle.Bold;
			chkBold.Checked = ea.Storage.ReadBoolean(REG.Settings, REG.Bold, isBold);
			bool isItalic = (SolriNex.Hints.Settings.FeedbackFontStyle & FontStyle.Italic) == FontStyle.Italic;
			chkItalic.Checked = ea.Storage.ReadBoolean(REG.Settings, REG.Italic, isItalic);

			chkEnabled.Checked = ea.Storage.ReadBoolean(REG.Settings, REG.Enabled, SolriNex.Hints.Settings.BigFeedbackEnabled);

			// Called explicitly because setting Checked to the value it already has does not raise
			// CheckedChanged, which would leave the controls' enabled state stale.
			EnableControls(chkEnabled.Checked);
		}

		/// <summary>
		/// chkEnabled is deliberately left out so the user can always switch the other controls
		/// back on.
		/// </summary>
		public void EnableControls(bool shouldEnable)
		{
			lblOpacity.Enabled = shouldEnable;
			lblDuration.Enabled = shouldEnable;
			lblMaxWidth.Enabled = shouldEnable;
			lblFillColor.Enabled = shouldEnable;
			lblMaxHeight.Enabled = shouldEnable;
			lblBorderColor.Enabled = shouldEnable;
			lblMilliseconds.Enabled = shouldEnable;
			lblPixels.Enabled = shouldEnable;
			lblFont.Enabled = shouldEnable;
			lblAngle.Enabled = shouldEnable;

			clrFillColor.Enabled = shouldEnable;
			clrBorderColor.Enabled = shouldEnable;
			edtDuration.Enabled = shouldEnable;
			edtMaxWidth.Enabled = shouldEnable;
			edtMaxHeight.Enabled = shouldEnable;
			edtOpacity.Enabled = shouldEnable;
			edtRotationAngle.Enabled = shouldEnable;
			chkBold.Enabled = shouldEnable;
			chkItalic.Enabled = shouldEnable;
			cmbFontName.Enabled = shouldEnable;
			btnSample.Enabled = shouldEnable;
		}

		private void chkEnabled_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls(chkEnabled.Checked);
		}

		private void cmbFontName_QueryPopUp(object sender, CancelEventArgs e)
		{
			// Clearing first keeps a second prepare from adding every family twice.
			if (_NeedToLoadFonts)
			{
				_NeedToLoadFonts = false;
				cmbFontName.Properties.Items.BeginUpdate();
				try
				{
					cmbFontName.Properties.Items.Clear();
					foreach (FontFamily family in FontFamily.Families)
						cmbFontName.Properties.Items.Add(family.Name);
				}
				finally
				{
					// EndUpdate sits in finally so that an exception during enumeration does not
					// leave the item list stuck in update mode.
					cmbFontName.Properties.Items.EndUpdate();
				}
			}
		}
		
		private void OptBillboardHinting_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
		{
			ea.Storage.WriteColor(REG.Settings, REG.Fill, clrFillColor.Color);
			ea.Storage.WriteColor(REG.Settings, REG.Border, clrBorderColor.Color);			
			ea.Storage.WriteInt32(REG.Settings, REG.Duration, (int)edtDuration.Value);			
			ea.Storage.WriteInt32(REG.Settings, REG.MaxWidth, (int)edtMaxWidth.Value);			
			ea.Storage.WriteInt32(REG.Settings, REG.MaxHeight, (int)edtMaxHeight.Value);			
			ea.Storage.WriteInt32(REG.Settings, REG.Opacity, (int)edtOpacity.Value);    
			ea.Storage.WriteInt32(REG.Settings, REG.Angle, (int)edtRotationAngle.Value);
			ea.Storage.WriteString(REG.Settings, REG.FontName, cmbFontName.Text);
			ea.Storage.WriteBoolean(REG.Settings, REG.Bold, chkBold.Checked);			
			ea.Storage.WriteBoolean(REG.Settings, REG.Italic, chkItalic.Checked);
			ea.Storage.WriteBoolean(REG.Settings, REG.Enabled, chkEnabled.Checked);
			// After a commit the values from Test are kept, so a later cancel must not roll the
			// live settings back to the snapshot.
			_NeedToRestoreSettingsOnCancel = false;
		}

        #endregion

        /// <summary>
        /// The snapshot is taken only when none is pending, so repeated Test clicks keep the values
        /// that were live before the first one. For example, with a live green fill, testing red
        /// and then blue still restores green.
        /// </summary>
        private void BackupCurrentSettings()
        {
            if (!_NeedToRestoreSettingsOnCancel)
            {
                _NeedToRestoreSettingsOnCancel = true;
                _SaveFillColor = SolriNex.Hints.Settings.FeedbackFillColor;
                _SaveBorderColor = SolriNex.Hints.Settings.FeedbackBorderColor;
                _SaveDuration = SolriNex.Hints.Settings.FeedbackDisplayTime;
                _SaveMaxWidth = SolriNex.Hints.Settings.FeedbackMaxWidth;
                _SaveMaxHeight = SolriNex.Hints.Settings.FeedbackMaxHeight;
                _SaveOpacity = SolriNex.Hints.Settings.FeedbackOpacity;
                _SaveRotationAngle = SolriNex.Hints.Settings.FeedbackRotationAngle;
                _SaveFontName = SolriNex.Hints.Settings.FeedbackFontName;
                _SaveFontStyle = SolriNex.Hints.Settings.FeedbackFontStyle;
                _SaveEnabled = SolriNex.Hints.Settings.BigFeedbackEnabled;
            }
        }

        private void btnSample_Click(object sender, System.EventArgs e)
        {
            // The backup must come before the assignments below, or it would capture the test
            // values instead of the originals.
            BackupCurrentSettings();
            // First, apply settings from UI
			SolriNex.Hints.Settings.FeedbackFillColor = clrFillColor.Color;
			SolriNex.Hints.Settings.FeedbackBorderColor = clrBorderColor.Color;            
			SolriNex.Hints.Settings.FeedbackDisplayTime = (int)edtDuration.Value;            
			SolriNex.Hints.Settings.FeedbackMaxWidth = (int)edtMaxWidth.Value;            
			SolriNex.Hints.Settings.FeedbackMaxHeight = (int)edtMaxHeight.Value;            
			// The int value from the editor widens to the double setting, e.g. 40 becomes 40.0.
			SolriNex.Hints.Settings.FeedbackOpacity = (int)edtOpacity.Value;    
			SolriNex.Hints.Settings.FeedbackRotationAngle = (int)edtRotationAngle.Value;
			SolriNex.Hints.Settings.FeedbackFontName = cmbFontName.Text;
			FontStyle style;
			// The two checkboxes map to four styles: both checked gives Bold|Italic, only Bold
			// gives Bold, only Italic gives Italic, and neither gives Regular.
			if (chkBold.Checked)
				if (chkItalic.Checked)
					style = FontStyle.Bold | FontStyle.Italic;
				else
					style = FontStyle.Bold;
			else
				if (chkItalic.Checked)
					style = FontStyle.Italic;
				else
					style = FontStyle.Regular;

			SolriNex.Hints.Settings.FeedbackFontStyle = style;

            // Show sample billboard message:
            HWND desktop = NativeMethods.GetDesktopWindow();
            // The sample appears over the desktop window, so it does not depend on which editor
            // window is open.
            fdbkSampleMessage.Show(desktop);
        }

        private void RestoreOriginalSettings()
        {
            // Returning early when no snapshot is pending makes a second cancel, or a cancel after
            // a commit, leave the live settings alone.
            if (!_NeedToRestoreSettingsOnCancel)
                return;
            SolriNex.Hints.Settings.FeedbackFillColor = _SaveFillColor;
            SolriNex.Hints.Settings.FeedbackBorderColor = _SaveBorderColor;
            SolriNex.Hints.Settings.FeedbackDisplayTime = _SaveDuration;
            SolriNex.Hints.Settings.FeedbackMaxWidth = _SaveMaxWidth;
            SolriNex.Hints.Settings.FeedbackMaxHeight = _SaveMaxHeight;
            SolriNex.Hints.Settings.FeedbackOpacity = _SaveOpacity;
            SolriNex.Hints.Settings.FeedbackRotationAngle = _SaveRotationAngle;
            SolriNex.Hints.Settings.FeedbackFontName = _SaveFontName;
            SolriNex.Hints.Settings.FeedbackFontStyle = _SaveFontStyle;
            SolriNex.Hints.Settings.BigFeedbackEnabled = _SaveEnabled;
            // Clearing the flag lets the next Test click take a fresh snapshot.
            _NeedToRestoreSettingsOnCancel = false;
        }

        private void OptBillboardHinting_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            // Only the live settings need undoing here, because storage is written only by
            // CommitChanges.
            RestoreOriginalSettings();
        }

		private void OptBillboardHinting_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Only the editors change, and nothing reaches storage until the page is committed.
			// All the values lie inside the editor ranges, e.g. a 3800 ms duration and a -10
			// degree angle.
			clrFillColor.Color = Color.FromArgb(182, 252, 182);
			clrBorderColor.Color = Color.FromArgb(0, 100, 0);
			edtDuration.Value = (decimal)3800;
			edtMaxWidth.Value = (decimal)600;
			edtMaxHeight.Value = (decimal)400;
			edtOpacity.Value = (decimal)40;
			edtRotationAngle.Value = (decimal)-10;
			cmbFontName.Text = "Impact";
			chkBold.Checked = false;
			chkItalic.Checked = false;
			// If the box was unchecked, this raises CheckedChanged, which re-enables the other
			// controls.
			chkEnabled.Checked = true;
		}

    }
}
