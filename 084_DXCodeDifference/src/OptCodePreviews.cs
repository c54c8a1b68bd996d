/*
 * An options page that chooses how emphasized code is drawn in code previews: either with
 * highlight colors (background, text and border) or by lowering the contrast of the surrounding
 * code, plus a shadow switch. PreparePage snapshots the live CodeEmphasisSettings, loads stored
 * values into the controls under the _LoadingSettings guard, and then redraws a fixed C# sample.
 * Most control changes go through UpdatePreview, which copies the whole control state into
 * CodeEmphasisSettings before drawing. Because of that, the live settings change before anything
 * is committed. CommitChanges writes the control state to storage, and CancelChanges puts the
 * snapshot back.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;

namespace DX_CodeDifference
{
    public class OptCodePreviews : OptionsPage
    {
        private DevExpress.SolriNex.UserControls.CodeView codeView1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblSample;
        private DevExpress.SolriNex.UserControls.ColorSwatch clrBackground;
        private System.Windows.Forms.RadioButton rbnHighlight;
        private System.Windows.Forms.RadioButton rbnAdjustContrast;
        private System.Windows.Forms.RadioButton rbnUseDefaultBackground;
        private System.Windows.Forms.RadioButton rbnCustomBackgroundColor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private DevExpress.SolriNex.UserControls.ColorSwatch clrText;
        private DevExpress.SolriNex.UserControls.ColorSwatch clrBorder;
        private System.Windows.Forms.RadioButton rbnCustomTextColor;
        private System.Windows.Forms.RadioButton rbnUseDefaultText;
        private System.Windows.Forms.TrackBar trkContrast;
        private System.Windows.Forms.CheckBox chkDrawBorder;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel pnlBackground;
        private System.Windows.Forms.Panel pnlText;
        private System.Windows.Forms.Panel pnlBorder;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.TrackBar trkLineContrast;
        private System.Windows.Forms.Label lblBorder;
        private System.Windows.Forms.Label lblCode;

        /// <summary>
        /// Set while PreparePage and RestoreDefaults assign control values, so the Click, Scroll
        /// and ColorChange handlers return early instead of pushing half-loaded state into
        /// CodeEmphasisSettings.
        /// </summary>
        private bool _LoadingSettings;

        /// <summary>
        /// The Save fields hold the CodeEmphasisSettings values captured when the page is prepared;
        /// CancelChanges writes them back, because previewing has already changed the live
        /// settings.
        /// </summary>
        private Color SaveBackgroundHighlightColor;
        private Color SaveBorderHighlightColor;
        private Color SaveForegroundHighlightColor;
        private EmphasisStyle SaveStyle;
        private byte SaveEvenLowerContrastBlendPercent;
        private System.Windows.Forms.CheckBox chkDrawShadows;
        private byte SaveLowContrastBlendPercent;
        private bool SaveDrawShadows;

        public OptCodePreviews()
        {
            InitializeComponent();
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        public static string GetCategory()
        {
            return "Editor\\Painting";
        }

        public static string GetPageName()
        {
            return "Code Previews";
        }

        /// <summary>
        /// Looks up this page's storage with the same category and page name the page reports, so
        /// reads and writes go to the same place.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get
            {
                return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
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
        /// Runs the Options command with FullPath, so the dialog opens on this page.
        /// </summary>
        public static void Show()
        {
            SolriNex.Command.Execute("Options", FullPath);
        }

        /// <summary>
        /// Joins the category and the page name with a backslash, giving "Editor\Painting\Code
        /// Previews".
        /// </summary>
        public static string FullPath
        {
            get
            {
                return GetCategory() + "\\" + GetPageName();
            }
        }

        /// <summary>
        /// Designer layout and event wiring. All three color swatches share HighlightColorChanged,
        /// both trackbars share trkContrast_Scroll, and the radio buttons report through Click, not
        /// CheckedChanged.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptCodePreviews));
            this.clrBackground = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.codeView1 = new DevExpress.SolriNex.UserControls.CodeView();
            this.label1 = new System.Windows.Forms.Label();
            this.rbnHighlight = new System.Windows.Forms.RadioButton();
            this.rbnAdjustContrast = new System.Windows.Forms.RadioButton();
            this.lblSample = new System.Windows.Forms.Label();
            this.rbnUseDefaultBackground = new System.Windows.Forms.RadioButton();
            this.pnlBackground = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.rbnCustomBackgroundColor = new System.Windows.Forms.RadioButton();
            this.pnlText = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.clrText = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.rbnCustomTextColor = new System.Windows.Forms.RadioButton();
            this.rbnUseDefaultText = new System.Windows.Forms.RadioButton();
            this.pnlBorder = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.chkDrawBorder = new System.Windows.Forms.CheckBox();
            this.clrBorder = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.trkContrast = new System.Windows.Forms.TrackBar();
            this.trkLineContrast = new System.Windows.Forms.TrackBar();
            this.lblBorder = new System.Windows.Forms.Label();
            this.lblCode = new System.Windows.Forms.Label();
            this.chkDrawShadows = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.clrBackground.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.codeView1)).BeginInit();
            this.pnlBackground.SuspendLayout();
            this.pnlText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.clrText.Properties)).BeginInit();
            this.pnlBorder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.clrBorder.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkLineContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // clrBackground
            // 
            this.clrBackground.Color = System.Drawing.SystemColors.Control;
            this.clrBackground.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrBackground.DropDownOnMouseHover = false;
            this.clrBackground.InternalCloseOnLostFocus = true;
            this.clrBackground.InternalCloseOnOuterMouseClick = true;
            this.clrBackground.Location = new System.Drawing.Point(184, 47);
            this.clrBackground.Name = "clrBackground";
            this.clrBackground.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrBackground.Properties.PopupSizeable = false;
            this.clrBackground.Properties.ShowPopupCloseButton = false;
            this.clrBackground.ShowColorName = false;
            this.clrBackground.Size = new System.Drawing.Size(194, 22);
            this.clrBackground.TabIndex = 3;
            this.clrBackground.ToolTip = null;
            this.clrBackground.ColorChange += new System.EventHandler(this.HighlightColorChanged);
            // 
            // codeView1
            // 
            this.codeView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.codeView1.BorderColor = System.Drawing.Color.Empty;
            this.codeView1.EmphasisRange = ((DevExpress.SolriNex.StructuralParser.SourceRange)(resources.GetObject("codeView1.EmphasisRange")));
            this.codeView1.LanguageID = "CSharp";
            this.codeView1.LeftPixel = 0;
            this.codeView1.Location = new System.Drawing.Point(16, 343);
            this.codeView1.Name = "codeView1";
            this.codeView1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.codeView1.Size = new System.Drawing.Size(499, 122);
            this.codeView1.TabIndex = 11;
            this.codeView1.TextChangeEffect = DevExpress.SolriNex.UserControls.TextChangeEffect.Off;
            this.codeView1.TopLine = 0;
            this.codeView1.TransitionTime = 900;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 35);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Emphasis:";
            // 
            // rbnHighlight
            // 
            this.rbnHighlight.Location = new System.Drawing.Point(16, 112);
            this.rbnHighlight.Name = "rbnHighlight";
            this.rbnHighlight.Size = new System.Drawing.Size(127, 24);
            this.rbnHighlight.TabIndex = 6;
            this.rbnHighlight.Text = "Highlight";
            this.rbnHighlight.Click += new System.EventHandler(this.EmphasisChanged);
            // 
            // rbnAdjustContrast
            // 
            this.rbnAdjustContrast.Location = new System.Drawing.Point(16, 51);
            this.rbnAdjustContrast.Name = "rbnAdjustContrast";
            this.rbnAdjustContrast.Size = new System.Drawing.Size(167, 24);
            this.rbnAdjustContrast.TabIndex = 1;
            this.rbnAdjustContrast.Text = "Adjust contrast";
            this.rbnAdjustContrast.Click += new System.EventHandler(this.EmphasisChanged);
            // 
            // lblSample
            // 
            this.lblSample.AutoSize = true;
            this.lblSample.Location = new System.Drawing.Point(6, 327);
            this.lblSample.Name = "lblSample";
            this.lblSample.Size = new System.Drawing.Size(45, 13);
            this.lblSample.TabIndex = 10;
            this.lblSample.Text = "Sample:";
            // 
            // rbnUseDefaultBackground
            // 
            this.rbnUseDefaultBackground.Location = new System.Drawing.Point(15, 21);
            this.rbnUseDefaultBackground.Name = "rbnUseDefaultBackground";
            this.rbnUseDefaultBackground.Size = new System.Drawing.Size(278, 24);
            this.rbnUseDefaultBackground.TabIndex = 1;
            this.rbnUseDefaultBackground.Text = "Use default background color";
            this.rbnUseDefaultBackground.Click += new System.EventHandler(this.BackgroundColorChanged);
            // 
            // pnlBackground
            // 
            this.pnlBackground.Controls.Add(this.label2);
            this.pnlBackground.Controls.Add(this.clrBackground);
            this.pnlBackground.Controls.Add(this.rbnCustomBackgroundColor);
            this.pnlBackground.Controls.Add(this.rbnUseDefaultBackground);
            this.pnlBackground.Location = new System.Drawing.Point(34, 142);
            this.pnlBackground.Name = "pnlBackground";
            this.pnlBackground.Size = new System.Drawing.Size(420, 71);
            this.pnlBackground.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Background:";
            // 
            // rbnCustomBackgroundColor
            // 
            this.rbnCustomBackgroundColor.Location = new System.Drawing.Point(15, 45);
            this.rbnCustomBackgroundColor.Name = "rbnCustomBackgroundColor";
            this.rbnCustomBackgroundColor.Size = new System.Drawing.Size(156, 24);
            this.rbnCustomBackgroundColor.TabIndex = 2;
            this.rbnCustomBackgroundColor.Text = "Use custom color:";
            this.rbnCustomBackgroundColor.Click += new System.EventHandler(this.BackgroundColorChanged);
            // 
            // pnlText
            // 
            this.pnlText.Controls.Add(this.label3);
            this.pnlText.Controls.Add(this.clrText);
            this.pnlText.Controls.Add(this.rbnCustomTextColor);
            this.pnlText.Controls.Add(this.rbnUseDefaultText);
            this.pnlText.Location = new System.Drawing.Point(34, 219);
            this.pnlText.Name = "pnlText";
            this.pnlText.Size = new System.Drawing.Size(420, 71);
            this.pnlText.TabIndex = 8;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 5);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(31, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Text:";
            // 
            // clrText
            // 
            this.clrText.Color = System.Drawing.SystemColors.Control;
            this.clrText.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrText.DropDownOnMouseHover = false;
            this.clrText.InternalCloseOnLostFocus = true;
            this.clrText.InternalCloseOnOuterMouseClick = true;
            this.clrText.Location = new System.Drawing.Point(184, 47);
            this.clrText.Name = "clrText";
            this.clrText.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrText.Properties.PopupSizeable = false;
            this.clrText.Properties.ShowPopupCloseButton = false;
            this.clrText.ShowColorName = false;
            this.clrText.Size = new System.Drawing.Size(194, 22);
            this.clrText.TabIndex = 3;
            this.clrText.ToolTip = null;
            this.clrText.ColorChange += new System.EventHandler(this.HighlightColorChanged);
            // 
            // rbnCustomTextColor
            // 
            this.rbnCustomTextColor.Location = new System.Drawing.Point(15, 45);
            this.rbnCustomTextColor.Name = "rbnCustomTextColor";
            this.rbnCustomTextColor.Size = new System.Drawing.Size(156, 24);
            this.rbnCustomTextColor.TabIndex = 2;
            this.rbnCustomTextColor.Text = "Use custom color:";
            this.rbnCustomTextColor.Click += new System.EventHandler(this.TextColorChanged);
            // 
            // rbnUseDefaultText
            // 
            this.rbnUseDefaultText.Location = new System.Drawing.Point(15, 21);
            this.rbnUseDefaultText.Name = "rbnUseDefaultText";
            this.rbnUseDefaultText.Size = new System.Drawing.Size(253, 24);
            this.rbnUseDefaultText.TabIndex = 1;
            this.rbnUseDefaultText.Text = "Use default text color";
            this.rbnUseDefaultText.Click += new System.EventHandler(this.TextColorChanged);
            // 
            // pnlBorder
            // 
            this.pnlBorder.Controls.Add(this.label4);
            this.pnlBorder.Controls.Add(this.chkDrawBorder);
            this.pnlBorder.Controls.Add(this.clrBorder);
            this.pnlBorder.Location = new System.Drawing.Point(34, 296);
            this.pnlBorder.Name = "pnlBorder";
            this.pnlBorder.Size = new System.Drawing.Size(420, 28);
            this.pnlBorder.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(105, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(70, 23);
            this.label4.TabIndex = 1;
            this.label4.Text = "Color:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // chkDrawBorder
            // 
            this.chkDrawBorder.Location = new System.Drawing.Point(7, 2);
            this.chkDrawBorder.Name = "chkDrawBorder";
            this.chkDrawBorder.Size = new System.Drawing.Size(104, 24);
            this.chkDrawBorder.TabIndex = 0;
            this.chkDrawBorder.Text = "Draw Border";
            this.chkDrawBorder.Click += new System.EventHandler(this.DrawBorderChanged);
            // 
            // clrBorder
            // 
            this.clrBorder.Color = System.Drawing.SystemColors.Control;
            this.clrBorder.Cursor = System.Windows.Forms.Cursors.Hand;
            this.clrBorder.DropDownOnMouseHover = false;
            this.clrBorder.InternalCloseOnLostFocus = true;
            this.clrBorder.InternalCloseOnOuterMouseClick = true;
            this.clrBorder.Location = new System.Drawing.Point(184, 4);
            this.clrBorder.Name = "clrBorder";
            this.clrBorder.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.clrBorder.Properties.PopupSizeable = false;
            this.clrBorder.Properties.ShowPopupCloseButton = false;
            this.clrBorder.ShowColorName = false;
            this.clrBorder.Size = new System.Drawing.Size(194, 22);
            this.clrBorder.TabIndex = 2;
            this.clrBorder.ToolTip = null;
            this.clrBorder.ColorChange += new System.EventHandler(this.HighlightColorChanged);
            // 
            // trkContrast
            // 
            this.trkContrast.Location = new System.Drawing.Point(74, 73);
            this.trkContrast.Maximum = 100;
            this.trkContrast.Name = "trkContrast";
            this.trkContrast.Size = new System.Drawing.Size(153, 42);
            this.trkContrast.TabIndex = 3;
            this.trkContrast.TickFrequency = 5;
            this.trkContrast.Scroll += new System.EventHandler(this.trkContrast_Scroll);
            // 
            // trkLineContrast
            // 
            this.trkLineContrast.Location = new System.Drawing.Point(300, 73);
            this.trkLineContrast.Maximum = 100;
            this.trkLineContrast.Name = "trkLineContrast";
            this.trkLineContrast.Size = new System.Drawing.Size(153, 42);
            this.trkLineContrast.TabIndex = 5;
            this.trkLineContrast.TickFrequency = 5;
            this.trkLineContrast.Scroll += new System.EventHandler(this.trkContrast_Scroll);
            // 
            // lblBorder
            // 
            this.lblBorder.AutoSize = true;
            this.lblBorder.Location = new System.Drawing.Point(248, 82);
            this.lblBorder.Name = "lblBorder";
            this.lblBorder.Size = new System.Drawing.Size(41, 13);
            this.lblBorder.TabIndex = 4;
            this.lblBorder.Text = "Border:";
            // 
            // lblCode
            // 
            this.lblCode.AutoSize = true;
            this.lblCode.Location = new System.Drawing.Point(33, 82);
            this.lblCode.Name = "lblCode";
            this.lblCode.Size = new System.Drawing.Size(35, 13);
            this.lblCode.TabIndex = 2;
            this.lblCode.Text = "Code:";
            // 
            // chkDrawShadows
            // 
            this.chkDrawShadows.AutoSize = true;
            this.chkDrawShadows.Location = new System.Drawing.Point(9, 15);
            this.chkDrawShadows.Name = "chkDrawShadows";
            this.chkDrawShadows.Size = new System.Drawing.Size(96, 17);
            this.chkDrawShadows.TabIndex = 3;
            this.chkDrawShadows.Text = "Draw shadows";
            this.chkDrawShadows.UseVisualStyleBackColor = true;
            this.chkDrawShadows.CheckedChanged += new System.EventHandler(this.chkDrawShadows_CheckedChanged);
            // 
            // OptCodePreviews
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbnHighlight);
            this.Controls.Add(this.chkDrawShadows);
            this.Controls.Add(this.lblCode);
            this.Controls.Add(this.lblBorder);
            this.Controls.Add(this.trkLineContrast);
            this.Controls.Add(this.trkContrast);
            this.Controls.Add(this.pnlBorder);
            this.Controls.Add(this.pnlText);
            this.Controls.Add(this.pnlBackground);
            this.Controls.Add(this.lblSample);
            this.Controls.Add(this.rbnAdjustContrast);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.codeView1);
            this.Name = "OptCodePreviews";
            this.CancelChanges += new OptionsPage.CancelChangesEventHandler(this.OptCodePreviews_CancelChanges);
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptCodePreviews_PreparePage);
            this.RestoreDefaults += new OptionsPage.RestoreDefaultsEventHandler(this.OptCodePreviews_RestoreDefaults);
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptCodePreviews_CommitChanges);
            ((System.ComponentModel.ISupportInitialize)(this.clrBackground.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.codeView1)).EndInit();
            this.pnlBackground.ResumeLayout(false);
            this.pnlBackground.PerformLayout();
            this.pnlText.ResumeLayout(false);
            this.pnlText.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.clrText.Properties)).EndInit();
            this.pnlBorder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.clrBorder.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkContrast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trkLineContrast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps the controls onto CodeEmphasisSettings, using Color.Empty to mean "use the default
        /// color" for text and background and "no border" for the border. A swatch's color is
        /// copied only when its custom option or the border box is selected.
        /// </summary>
        private void TransferSettingsToCore()
        {
            if (rbnHighlight.Checked)
            {
                CodeEmphasisSettings.Style = EmphasisStyle.Highlight;
            }
            else
            {
                CodeEmphasisSettings.Style = EmphasisStyle.AdjustContrast;
            }
            if (rbnUseDefaultText.Checked)
            {
                CodeEmphasisSettings.ForegroundHighlightColor = Color.Empty;
            }
            else
            {
                CodeEmphasisSettings.ForegroundHighlightColor = clrText.Color;
            }
            if (rbnUseDefaultBackground.Checked)
            {
                CodeEmphasisSettings.BackgroundHighlightColor = Color.Empty;
            }
            else
            {
                CodeEmphasisSettings.BackgroundHighlightColor = clrBackground.Color;
            }
            if (chkDrawBorder.Checked)
            {
                CodeEmphasisSettings.BorderHighlightColor = clrBorder.Color;
            }
            else
            {
                CodeEmphasisSettings.BorderHighlightColor = Color.Empty;
            }
            // Both trackbars have Maximum 100 and a default minimum of 0, so the byte casts cannot
            // overflow.
            CodeEmphasisSettings.LowContrastBlendPercent = (byte)trkContrast.Value;
            CodeEmphasisSettings.EvenLowerContrastBlendPercent = (byte)trkLineContrast.Value;

            CodeEmphasisSettings.DrawShadows = this.chkDrawShadows.Checked;
        }

        private void DisableSampleControls()
        {
            lblSample.Visible = false;
            codeView1.Visible = false;
        }

        /// <summary>
        /// Transfers settings first, so the sample is drawn with the current choices. If the C#
        /// language settings are missing, the sample label and view are hidden instead.
        /// </summary>
        public void UpdatePreview()
        {
            TransferSettingsToCore();
            string LanguageId = "CSharp";
            if (SolriNex.VSSettings.GetLanguageSettings(LanguageId) == null)
            {
                DisableSampleControls();
                return;
            }
            try
            {
                string Text = @"		private void EnableControls()
		{
			bool highlightChecked = rbnHighlight.Checked;
			pnlBackground.Enabled = highlightChecked;
			pnlText.Enabled = highlightChecked;
			pnlBorder.Enabled = highlightChecked;
			trkContrast.Enabled = rbnAdjustContrast.Checked;
		}
";
                DevExpress.SolriNex.StructuralParser.SourceRange EmphasisRange = new DevExpress.SolriNex.StructuralParser.SourceRange(3, 28, 3, 48);
                // SourcePoint.Empty is passed as the starting point, and the emphasis range
                // decides which part is shown emphasized.
                codeView1.ShowCode(DevExpress.SolriNex.StructuralParser.SourcePoint.Empty, Text, LanguageId, EmphasisRange);
            }
            catch
            {
                // Any failure while rendering hides the sample rather than letting the exception
                // escape the options page.
                DisableSampleControls();
            }
        }

        /// <summary>
        /// Highlight panels are usable only in Highlight style; the two contrast trackbars and
        /// their labels are usable only in AdjustContrast style.
        /// </summary>
        private void EnableControls()
        {
            bool HighlightChecked = rbnHighlight.Checked;
            pnlBackground.Enabled = HighlightChecked;
            pnlText.Enabled = HighlightChecked;
            pnlBorder.Enabled = HighlightChecked;
            bool AdjustContrastChecked = rbnAdjustContrast.Checked;
            trkContrast.Enabled = AdjustContrastChecked;
            trkLineContrast.Enabled = AdjustContrastChecked;
            lblBorder.Enabled = AdjustContrastChecked;
            lblCode.Enabled = AdjustContrastChecked;
        }

        /// <summary>
        /// Snapshot taken before the page changes anything, so that a cancel can undo the preview
        /// edits.
        /// </summary>
        private void SaveCodeEmphasisSettings()
        {
            SaveBackgroundHighlightColor = CodeEmphasisSettings.BackgroundHighlightColor;
            SaveBorderHighlightColor = CodeEmphasisSettings.BorderHighlightColor;
            SaveForegroundHighlightColor = CodeEmphasisSettings.ForegroundHighlightColor;
            SaveStyle = CodeEmphasisSettings.Style;
            SaveEvenLowerContrastBlendPercent = CodeEmphasisSettings.EvenLowerContrastBlendPercent;
            SaveLowContrastBlendPercent = CodeEmphasisSettings.LowContrastBlendPercent;
            SaveDrawShadows = CodeEmphasisSettings.DrawShadows;
        }

        private void RestoreCodeEmphasisSettings()
        {
            CodeEmphasisSettings.BackgroundHighlightColor = SaveBackgroundHighlightColor;
            CodeEmphasisSettings.BorderHighlightColor = SaveBorderHighlightColor;
            CodeEmphasisSettings.ForegroundHighlightColor = SaveForegroundHighlightColor;
            CodeEmphasisSettings.Style = SaveStyle;
            CodeEmphasisSettings.EvenLowerContrastBlendPercent = SaveEvenLowerContrastBlendPercent;
            CodeEmphasisSettings.LowContrastBlendPercent = SaveLowContrastBlendPercent;
            CodeEmphasisSettings.DrawShadows = SaveDrawShadows;
        }

        /// <summary>
        /// Loads the page while the guard is up, so the assignments below do not each trigger a
        /// preview.
        /// </summary>
        private void OptCodePreviews_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            _LoadingSettings = true;
            try
            {
                SaveCodeEmphasisSettings();
                DecoupledStorage Storage = ea.Storage;
                // The two styles are stored as separate flags. Both radio buttons sit directly on
                // the page, so checking one unchecks the other, and if both flags are true
                // AdjustContrast wins.
                rbnHighlight.Checked = Storage.ReadBoolean("Emphasis", "Highlight", CodeEmphasisSettings.DefaultEmphasisStyle == EmphasisStyle.Highlight);
                rbnAdjustContrast.Checked = Storage.ReadBoolean("Emphasis", "AdjustContrast", CodeEmphasisSettings.DefaultEmphasisStyle == EmphasisStyle.AdjustContrast);
                // If neither flag comes back true, Highlight is used so that one style is always
                // selected.
                if (!rbnAdjustContrast.Checked && !rbnHighlight.Checked)
                    rbnHighlight.Checked = true;

                // Stored values have to fall in the trackbars' 0 to 100 range.
                trkContrast.Value = Storage.ReadInt32("Contrast", "LowValue", CodeEmphasisSettings.DefaultLowContrastBlendPercent);
                trkLineContrast.Value = Storage.ReadInt32("Contrast", "EvenLowerValue", CodeEmphasisSettings.DefaultEvenLowerContrastBlendPercent);
                clrBackground.Color = Storage.ReadColor("Highlighting", "Background", CodeEmphasisSettings.DefaultBackgroundHighlightColor);
                // With no stored flag, "use default" is chosen exactly when the default background
                // highlight color is Color.Empty. The same rule is used for the text color, and in
                // inverted form for the border.
                rbnUseDefaultBackground.Checked = Storage.ReadBoolean("Highlighting", "UseDefaultBackground", CodeEmphasisSettings.DefaultBackgroundHighlightColor == Color.Empty);
                rbnCustomBackgroundColor.Checked = !rbnUseDefaultBackground.Checked;
                clrText.Color = Storage.ReadColor("Highlighting", "Text", CodeEmphasisSettings.DefaultForegroundHighlightColor);
                rbnUseDefaultText.Checked = Storage.ReadBoolean("Highlighting", "UseDefaultText", CodeEmphasisSettings.DefaultForegroundHighlightColor == Color.Empty);
                rbnCustomTextColor.Checked = !rbnUseDefaultText.Checked;
                clrBorder.Color = Storage.ReadColor("Highlighting", "Border", CodeEmphasisSettings.DefaultBorderHighlightColor);
                chkDrawBorder.Checked = Storage.ReadBoolean("Highlighting", "DrawBorder", CodeEmphasisSettings.DefaultBorderHighlightColor != Color.Empty);

                // Shadows default to on when nothing is stored; RestoreDefaults also turns them
                // on.
                this.chkDrawShadows.Checked = Storage.ReadBoolean("Hint", "DrawShadows", true);

                // Called while the guard is still set, so the loaded values reach
                // CodeEmphasisSettings through UpdatePreview and the sample matches the page.
                EnableControls();
                UpdatePreview();
            }
            finally
            {
                _LoadingSettings = false;
            }
        }

        /// <summary>
        /// Style switch: refreshes which controls are enabled, then redraws.
        /// </summary>
        private void EmphasisChanged(object sender, EventArgs e)
        {
            if (_LoadingSettings)
                return;
            EnableControls();
            UpdatePreview();
        }

        /// <summary>
        /// The background swatch is editable only while the custom option is selected.
        /// </summary>
        private void BackgroundColorChanged(object sender, EventArgs e)
        {
            if (_LoadingSettings)
                return;
            clrBackground.Enabled = rbnCustomBackgroundColor.Checked;
            UpdatePreview();
        }

        private void TextColorChanged(object sender, EventArgs e)
        {
            if (_LoadingSettings)
                return;
            clrText.Enabled = rbnCustomTextColor.Checked;
            UpdatePreview();
        }

        /// <summary>
        /// Turning the border on enables its swatch and gives it focus, so a color can be picked
        /// next.
        /// </summary>
        private void DrawBorderChanged(object sender, EventArgs e)
        {
            if (_LoadingSettings)
                return;
            clrBorder.Enabled = chkDrawBorder.Checked;
            if (clrBorder.Enabled)
                clrBorder.Focus();
            UpdatePreview();
        }

        /// <summary>
        /// Shared by both trackbars, so both values are written whichever one moved; UpdatePreview
        /// then writes them again along with the rest.
        /// </summary>
        void trkContrast_Scroll(object sender, System.EventArgs e)
        {
            if (_LoadingSettings)
                return;
            CodeEmphasisSettings.LowContrastBlendPercent = (byte)trkContrast.Value;
            CodeEmphasisSettings.EvenLowerContrastBlendPercent = (byte)trkLineContrast.Value;
            UpdatePreview();
        }

        /// <summary>
        /// Saves the raw control state. Swatch colors are written even when a default option is
        /// chosen or the border is off, so a custom color survives switching back later.
        /// </summary>
        private void OptCodePreviews_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            ea.Storage.WriteBoolean("Emphasis", "Highlight", rbnHighlight.Checked);
            ea.Storage.WriteBoolean("Emphasis", "AdjustContrast", rbnAdjustContrast.Checked);
            ea.Storage.WriteInt32("Contrast", "LowValue", trkContrast.Value);
            ea.Storage.WriteInt32("Contrast", "EvenLowerValue", trkLineContrast.Value);
            ea.Storage.WriteColor("Highlighting", "Background", clrBackground.Color);
            ea.Storage.WriteColor("Highlighting", "Text", clrText.Color);
            ea.Storage.WriteColor("Highlighting", "Border", clrBorder.Color);
            ea.Storage.WriteBoolean("Highlighting", "UseDefaultBackground", rbnUseDefaultBackground.Checked);
            ea.Storage.WriteBoolean("Highlighting", "UseDefaultText", rbnUseDefaultText.Checked);
            ea.Storage.WriteBoolean("Highlighting", "DrawBorder", chkDrawBorder.Checked);

            ea.Storage.WriteBoolean("Hint", "DrawShadows", this.chkDrawShadows.Checked);
        }

        /// <summary>
        /// Resets only the controls, not storage. The new values reach CodeEmphasisSettings through
        /// UpdatePreview, which runs after the guard is cleared.
        /// </summary>
        private void OptCodePreviews_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            _LoadingSettings = true;
            try
            {
                rbnHighlight.Checked = CodeEmphasisSettings.DefaultEmphasisStyle == EmphasisStyle.Highlight;
                // The two styles are complementary, so whatever the default style is not,
                // AdjustContrast mirrors it.
                rbnAdjustContrast.Checked = !rbnHighlight.Checked;
                trkContrast.Value = CodeEmphasisSettings.DefaultLowContrastBlendPercent;
                trkLineContrast.Value = CodeEmphasisSettings.DefaultEvenLowerContrastBlendPercent;
                clrBackground.Color = CodeEmphasisSettings.DefaultBackgroundHighlightColor;
                rbnUseDefaultBackground.Checked = CodeEmphasisSettings.DefaultBackgroundHighlightColor == Color.Empty;
                rbnCustomBackgroundColor.Checked = !rbnUseDefaultBackground.Checked;
                clrText.Color = CodeEmphasisSettings.DefaultForegroundHighlightColor;
                rbnUseDefaultText.Checked = CodeEmphasisSettings.DefaultForegroundHighlightColor == Color.Empty;
                rbnCustomTextColor.Checked = !rbnUseDefaultText.Checked;
                clrBorder.Color = CodeEmphasisSettings.DefaultBorderHighlightColor;
                chkDrawBorder.Checked = CodeEmphasisSettings.DefaultBorderHighlightColor != Color.Empty;

                this.chkDrawShadows.Checked = true;
            }
            finally
            {
                _LoadingSettings = false;
            }
            UpdatePreview();
        }

        /// <summary>
        /// Undoes every live change made while previewing by restoring the snapshot from
        /// PreparePage.
        /// </summary>
        private void OptCodePreviews_CancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            RestoreCodeEmphasisSettings();
        }

        /// <summary>
        /// Shared by the background, text and border swatches; any color edit just redraws.
        /// </summary>
        private void HighlightColorChanged(object sender, EventArgs e)
        {
            if (_LoadingSettings)
                return;
            UpdatePreview();
        }

        /// <summary>
        /// This handler does not consult _LoadingSettings, so it also runs during loading. It
        /// copies all control values into CodeEmphasisSettings but does not redraw the sample.
        /// </summary>
        private void chkDrawShadows_CheckedChanged(object sender, EventArgs e)
        {
            this.TransferSettingsToCore();
        }
    }
}
