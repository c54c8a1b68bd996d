/*
 * An options page that edits structural highlighting settings: a global line color, opacity,
 * enabled flag and connection-line style, plus per-element overrides held in a
 * StructuralElementSettingCollection. PreparePage reads storage into the collection and the
 * controls, CommitChanges writes them back, CancelChanges records only the selected list index,
 * and RestoreDefaults resets everything to built-in values. The owner-drawn list shows each
 * element's name followed by a sample line. Editing the override controls writes into every
 * selected element, while selecting an element copies its values into the controls; the shared
 * _UpdatingInternally flag keeps these two directions from triggering each other.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;

namespace CR_StructuralHighlighting {
	public class OptStructuralHighlighting : OptionsPage {
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel pnlPreview;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox lstStructuralElements;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseCustomColor;
		private System.Windows.Forms.Label label3;
		private DevExpress.SolriNex.UserControls.ColorSwatch clrDefaultLineColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkDefaultOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl trkCustomOpacity;
		private DevExpress.SolriNex.UserControls.ColorSwatch clrCustomLineColor;
		private System.Windows.Forms.Label lblCustomOverrides;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkUseCustomOpacity;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEnabled;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkDoNotShowLinesConnectingThisElement;
		// Required designer variable.
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// While UpdateControlsFromElement sets the override controls, their change events reach
		/// UpdateSelectedElements, which returns at once because of this flag, so showing one
		/// element's values never overwrites the other selected elements.
		/// </summary>
		private bool _UpdatingInternally = false;
		/// <summary>
		/// Working copy edited by the page; ReloadElementList puts these same objects into the
		/// list, so changing a selected list item changes what Save writes.
		/// </summary>
		private	StructuralElementSettingCollection _StructuralElementSettingCollection = new StructuralElementSettingCollection();
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnUseHorizontalAndVerticalLines;
		private System.Windows.Forms.Label label8;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnUseSingleVerticalLine;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnDrawWithDiagonalLines;

		public OptStructuralHighlighting() {
			// This call is required by the Windows.Forms Designer
			InitializeComponent();
		}

		protected override void Initialize() {
			base.Initialize();
		}
		#region Registration Helpers
		public static string GetCategory() {
			// Yields Editor\Painting, which together with the page name locates this page's
			// storage.
			return @"Editor" + '\\' + "Painting";
		}

		public static string GetPageName() {
			return @"Structural Highlighting";
		}

		/// <summary>
		/// Lets other code read this page's settings through the same category and page name
		/// without creating the page.
		/// </summary>
		public static DecoupledStorage Storage { get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); } }

		public override string Category {
			get { return GetCategory(); }
		}

		public override string PageName {
			get { return GetPageName(); }
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// The default color and default opacity only repaint the list, while each override control
		/// raises UpdateSelectedElements; the Enabled box and the three radio-style boxes (one
		/// radio group) have no handlers and are read only on commit.
		/// </summary>
		private void InitializeComponent() {
			this.clrDefaultLineColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.trkDefaultOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pnlPreview = new System.Windows.Forms.Panel();
			this.lstStructuralElements = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.trkCustomOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.TrackBarControl();
			this.clrCustomLineColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.chkUseCustomColor = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkUseCustomOpacity = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label3 = new System.Windows.Forms.Label();
			this.lblCustomOverrides = new System.Windows.Forms.Label();
			this.chkEnabled = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.chkDoNotShowLinesConnectingThisElement = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.rbnUseHorizontalAndVerticalLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.label8 = new System.Windows.Forms.Label();
			this.rbnUseSingleVerticalLine = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.rbnDrawWithDiagonalLines = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.clrDefaultLineColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trkDefaultOpacity.Properties)).BeginInit();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trkCustomOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomLineColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCustomColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCustomOpacity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDoNotShowLinesConnectingThisElement.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseHorizontalAndVerticalLines.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseSingleVerticalLine.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnDrawWithDiagonalLines.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// clrDefaultLineColor
			// 
			this.clrDefaultLineColor.Color = System.Drawing.SystemColors.Control;
			this.clrDefaultLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrDefaultLineColor.DropDownOnMouseHover = false;
			this.clrDefaultLineColor.EditValue = "colorSwatch1";
			this.clrDefaultLineColor.InternalCloseOnLostFocus = true;
			this.clrDefaultLineColor.InternalCloseOnOuterMouseClick = true;
			this.clrDefaultLineColor.Location = new System.Drawing.Point(359, 32);
			this.clrDefaultLineColor.Name = "clrDefaultLineColor";
			this.clrDefaultLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
			new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrDefaultLineColor.Properties.PopupSizeable = false;
			this.clrDefaultLineColor.Properties.ShowPopupCloseButton = false;
			this.clrDefaultLineColor.ShowColorName = false;
			this.clrDefaultLineColor.Size = new System.Drawing.Size(152, 20);
			this.clrDefaultLineColor.TabIndex = 8;
			this.clrDefaultLineColor.ToolTip = null;
			this.clrDefaultLineColor.ColorChange += new System.EventHandler(this.clrDefaultLineColor_ColorChange);
			// 
			// trkDefaultOpacity
			// 
			this.trkDefaultOpacity.EditValue = 10;
			this.trkDefaultOpacity.Location = new System.Drawing.Point(341, 59);
			this.trkDefaultOpacity.Name = "trkDefaultOpacity";
			this.trkDefaultOpacity.Properties.AllowFocused = false;
			this.trkDefaultOpacity.Properties.Maximum = 255;
			this.trkDefaultOpacity.Properties.Minimum = 5;
			this.trkDefaultOpacity.Properties.TickFrequency = 50;
			this.trkDefaultOpacity.Size = new System.Drawing.Size(181, 45);
			this.trkDefaultOpacity.TabIndex = 10;
			this.trkDefaultOpacity.Value = 10;
			this.trkDefaultOpacity.ValueChanged += new System.EventHandler(this.trkOpacity_Scroll);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel1.Controls.Add(this.pnlPreview);
			this.panel1.Location = new System.Drawing.Point(318, 359);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(152, 119);
			this.panel1.TabIndex = 18;
			this.panel1.Visible = false;
			// 
			// pnlPreview
			// 
			this.pnlPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlPreview.BackColor = System.Drawing.SystemColors.Control;
			this.pnlPreview.Location = new System.Drawing.Point(1, 1);
			this.pnlPreview.Name = "pnlPreview";
			this.pnlPreview.Size = new System.Drawing.Size(150, 117);
			this.pnlPreview.TabIndex = 0;
			// 
			// lstStructuralElements
			// 
			this.lstStructuralElements.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)));
			this.lstStructuralElements.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lstStructuralElements.IntegralHeight = false;
			this.lstStructuralElements.ItemHeight = 16;
			this.lstStructuralElements.Location = new System.Drawing.Point(4, 152);
			this.lstStructuralElements.Name = "lstStructuralElements";
			this.lstStructuralElements.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lstStructuralElements.Size = new System.Drawing.Size(193, 323);
			this.lstStructuralElements.TabIndex = 6;
			this.lstStructuralElements.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lstStructuralElements_DrawItem);
			this.lstStructuralElements.SelectedIndexChanged += new System.EventHandler(this.lstStructuralElements_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(234, 33);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 20);
			this.label1.TabIndex = 7;
			this.label1.Text = "Default color:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(234, 67);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 20);
			this.label2.TabIndex = 9;
			this.label2.Text = "Default opacity:";
			// 
			// trkCustomOpacity
			// 
			this.trkCustomOpacity.EditValue = 10;
			this.trkCustomOpacity.Location = new System.Drawing.Point(341, 242);
			this.trkCustomOpacity.Name = "trkCustomOpacity";
			this.trkCustomOpacity.Properties.AllowFocused = false;
			this.trkCustomOpacity.Properties.Maximum = 255;
			this.trkCustomOpacity.Properties.Minimum = 5;
			this.trkCustomOpacity.Properties.TickFrequency = 50;
			this.trkCustomOpacity.Size = new System.Drawing.Size(181, 45);
			this.trkCustomOpacity.TabIndex = 18;
			this.trkCustomOpacity.Value = 10;
			this.trkCustomOpacity.ValueChanged += new System.EventHandler(this.UpdateSelectedElements);
			// 
			// clrCustomLineColor
			// 
			this.clrCustomLineColor.Color = System.Drawing.SystemColors.Control;
			this.clrCustomLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.clrCustomLineColor.DropDownOnMouseHover = false;
			this.clrCustomLineColor.EditValue = "colorSwatch2";
			this.clrCustomLineColor.InternalCloseOnLostFocus = true;
			this.clrCustomLineColor.InternalCloseOnOuterMouseClick = true;
			this.clrCustomLineColor.Location = new System.Drawing.Point(359, 215);
			this.clrCustomLineColor.Name = "clrCustomLineColor";
			this.clrCustomLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
			new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.clrCustomLineColor.Properties.PopupSizeable = false;
			this.clrCustomLineColor.Properties.ShowPopupCloseButton = false;
			this.clrCustomLineColor.ShowColorName = false;
			this.clrCustomLineColor.Size = new System.Drawing.Size(152, 20);
			this.clrCustomLineColor.TabIndex = 16;
			this.clrCustomLineColor.ToolTip = null;
			this.clrCustomLineColor.ColorChange += new System.EventHandler(this.UpdateSelectedElements);
			// 
			// chkUseCustomColor
			// 
			this.chkUseCustomColor.Location = new System.Drawing.Point(218, 214);
			this.chkUseCustomColor.Name = "chkUseCustomColor";
			this.chkUseCustomColor.Properties.Caption = "Custom color:";
			this.chkUseCustomColor.Size = new System.Drawing.Size(131, 18);
			this.chkUseCustomColor.TabIndex = 15;
			this.chkUseCustomColor.CheckedChanged += new System.EventHandler(this.chkUseCustomColor_CheckedChanged);
			this.chkUseCustomColor.CheckStateChanged += new System.EventHandler(this.UpdateSelectedElements);
			// 
			// chkUseCustomOpacity
			// 
			this.chkUseCustomOpacity.Location = new System.Drawing.Point(218, 248);
			this.chkUseCustomOpacity.Name = "chkUseCustomOpacity";
			this.chkUseCustomOpacity.Properties.Caption = "Custom opacity:";
			this.chkUseCustomOpacity.Size = new System.Drawing.Size(145, 18);
			this.chkUseCustomOpacity.TabIndex = 17;
			this.chkUseCustomOpacity.CheckedChanged += new System.EventHandler(this.chkUseCustomOpacity_CheckedChanged);
			this.chkUseCustomOpacity.CheckStateChanged += new System.EventHandler(this.UpdateSelectedElements);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(3, 133);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(176, 20);
			this.label3.TabIndex = 5;
			this.label3.Text = "Elements:";
			// 
			// lblCustomOverrides
			// 
			this.lblCustomOverrides.AutoSize = true;
			this.lblCustomOverrides.Location = new System.Drawing.Point(218, 144);
			this.lblCustomOverrides.Name = "lblCustomOverrides";
			this.lblCustomOverrides.Size = new System.Drawing.Size(137, 16);
			this.lblCustomOverrides.TabIndex = 13;
			this.lblCustomOverrides.Text = "Custom Setting Overrides:";
			// 
			// chkEnabled
			// 
			this.chkEnabled.Location = new System.Drawing.Point(3, 2);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Properties.Caption = "Enabled";
			this.chkEnabled.Size = new System.Drawing.Size(172, 18);
			this.chkEnabled.TabIndex = 0;
			// 
			// chkDoNotShowLinesConnectingThisElement
			// 
			this.chkDoNotShowLinesConnectingThisElement.Location = new System.Drawing.Point(218, 176);
			this.chkDoNotShowLinesConnectingThisElement.Name = "chkDoNotShowLinesConnectingThisElement";
			this.chkDoNotShowLinesConnectingThisElement.Properties.Caption = "Suppress connecting lines for this element.";
			this.chkDoNotShowLinesConnectingThisElement.Size = new System.Drawing.Size(337, 18);
			this.chkDoNotShowLinesConnectingThisElement.TabIndex = 14;
			this.chkDoNotShowLinesConnectingThisElement.CheckedChanged += new System.EventHandler(this.chkDoNotShowLinesConnectingThisElement_CheckedChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label4.Location = new System.Drawing.Point(337, 108);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(61, 16);
			this.label4.TabIndex = 11;
			this.label4.Text = "transparent";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label5.Location = new System.Drawing.Point(468, 108);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(42, 16);
			this.label5.TabIndex = 12;
			this.label5.Text = "opaque";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label6.Location = new System.Drawing.Point(468, 292);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(42, 16);
			this.label6.TabIndex = 20;
			this.label6.Text = "opaque";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label7.Location = new System.Drawing.Point(337, 292);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(61, 16);
			this.label7.TabIndex = 19;
			this.label7.Text = "transparent";
			// 
			// rbnUseHorizontalAndVerticalLines
			// 
			this.rbnUseHorizontalAndVerticalLines.Location = new System.Drawing.Point(16, 54);
			this.rbnUseHorizontalAndVerticalLines.Name = "rbnUseHorizontalAndVerticalLines";
			this.rbnUseHorizontalAndVerticalLines.Properties.Caption = "Horizontal and vertical lines";
			this.rbnUseHorizontalAndVerticalLines.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnUseHorizontalAndVerticalLines.Properties.RadioGroupIndex = 0;
			this.rbnUseHorizontalAndVerticalLines.Size = new System.Drawing.Size(216, 18);
			this.rbnUseHorizontalAndVerticalLines.TabIndex = 2;
			this.rbnUseHorizontalAndVerticalLines.TabStop = false;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(3, 33);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(205, 23);
			this.label8.TabIndex = 1;
			this.label8.Text = "Show connections with:";
			// 
			// rbnUseSingleVerticalLine
			// 
			this.rbnUseSingleVerticalLine.Location = new System.Drawing.Point(16, 78);
			this.rbnUseSingleVerticalLine.Name = "rbnUseSingleVerticalLine";
			this.rbnUseSingleVerticalLine.Properties.Caption = "A single vertical line";
			this.rbnUseSingleVerticalLine.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnUseSingleVerticalLine.Properties.RadioGroupIndex = 0;
			this.rbnUseSingleVerticalLine.Size = new System.Drawing.Size(205, 18);
			this.rbnUseSingleVerticalLine.TabIndex = 3;
			this.rbnUseSingleVerticalLine.TabStop = false;
			// 
			// rbnDrawWithDiagonalLines
			// 
			this.rbnDrawWithDiagonalLines.Location = new System.Drawing.Point(16, 102);
			this.rbnDrawWithDiagonalLines.Name = "rbnDrawWithDiagonalLines";
			this.rbnDrawWithDiagonalLines.Properties.Caption = "Diagonal lines";
			this.rbnDrawWithDiagonalLines.Properties.CheckStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles.Radio;
			this.rbnDrawWithDiagonalLines.Properties.RadioGroupIndex = 0;
			this.rbnDrawWithDiagonalLines.Size = new System.Drawing.Size(205, 18);
			this.rbnDrawWithDiagonalLines.TabIndex = 4;
			this.rbnDrawWithDiagonalLines.TabStop = false;
			// 
			// OptStructuralHighlighting
			// 
			this.Controls.Add(this.rbnDrawWithDiagonalLines);
			this.Controls.Add(this.rbnUseSingleVerticalLine);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.rbnUseHorizontalAndVerticalLines);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.chkDoNotShowLinesConnectingThisElement);
			this.Controls.Add(this.lblCustomOverrides);
			this.Controls.Add(this.trkCustomOpacity);
			this.Controls.Add(this.clrCustomLineColor);
			this.Controls.Add(this.lstStructuralElements);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.trkDefaultOpacity);
			this.Controls.Add(this.clrDefaultLineColor);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.chkUseCustomOpacity);
			this.Controls.Add(this.chkUseCustomColor);
			this.Controls.Add(this.chkEnabled);
			this.Controls.Add(this.label3);
			this.Name = "OptStructuralHighlighting";
			this.CancelChanges += new DevExpress.SolriNex.Core.OptionsPage.CancelChangesEventHandler(this.OptStructuralHighlighting_CancelChanges);
			this.RestoreDefaults += new DevExpress.SolriNex.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptStructuralHighlighting_RestoreDefaults);
			this.PreparePage += new DevExpress.SolriNex.Core.OptionsPage.PreparePageEventHandler(this.OptStructuralHighlighting_PreparePage);
			this.CommitChanges += new DevExpress.SolriNex.Core.OptionsPage.CommitChangesEventHandler(this.OptStructuralHighlighting_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(this.clrDefaultLineColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trkDefaultOpacity.Properties)).EndInit();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trkCustomOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.clrCustomLineColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCustomColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkUseCustomOpacity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEnabled.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkDoNotShowLinesConnectingThisElement.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseHorizontalAndVerticalLines.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnUseSingleVerticalLine.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rbnDrawWithDiagonalLines.Properties)).EndInit();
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
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void trkOpacity_Scroll(object sender, System.EventArgs e) {
			lstStructuralElements.Invalidate();
		}

		/// <summary>
		/// A name whose element has ShouldPaint off is dimmed by blending the text color into the
		/// background. For a selected row, the area right of the name is refilled with the editor
		/// background, so the sample line is seen against that color.
		/// </summary>
		private void lstStructuralElements_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
			e.DrawBackground();
			StructuralElementSetting structuralElementSetting = (StructuralElementSetting)lstStructuralElements.Items[e.Index];
			Color foreColor = e.ForeColor;
			if(!structuralElementSetting.ShouldPaint) {
				foreColor = SolriNex.Color.Blend(foreColor, e.BackColor);
			}
			SizeF sizeF = e.Graphics.MeasureString(structuralElementSetting.Name, e.Font);
			// Two extra pixels separate the name from the line; e.g. a 40.6 px name gives 42.
			int nameWidth = (int)sizeF.Width + 2;
			if((e.State & DrawItemState.Selected) != 0) {
				using(Brush selectionBrush = new SolidBrush(SolriNex.VSSettings.BackgroundColor)) {
					e.Graphics.FillRectangle(selectionBrush, new Rectangle(e.Bounds.X + nameWidth, e.Bounds.Y - 1, e.Bounds.Width - nameWidth, e.Bounds.Height + 1));
				}
			}
			using(Brush brush = new SolidBrush(foreColor))
				e.Graphics.DrawString(structuralElementSetting.Name, e.Font, brush, e.Bounds);
			if(structuralElementSetting.ShouldPaint) {
				// Uses the page's current, uncommitted default color and opacity, so the preview
				// follows slider and swatch edits before they are saved.
				using(Pen pen = structuralElementSetting.CreatePen(clrDefaultLineColor.Color, trkDefaultOpacity.Value)) {
					// Vertical centre of the row, e.g. top 32 and height 16 give 40.
					int y = e.Bounds.Top + e.Bounds.Height / 2;
					Point topPoint = new Point(e.Bounds.Left + nameWidth, y);
					Point bottomPoint = new Point(e.Bounds.Left + e.Bounds.Width - 2, y);
					e.Graphics.DrawLine(pen, topPoint, bottomPoint);
				}
			}
			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Clearing the list drops its selection, so callers reselect an index afterwards.
		/// </summary>
		void ReloadElementList() {
			lstStructuralElements.Items.Clear();
			foreach (StructuralElementSetting structuralElementSetting in _StructuralElementSettingCollection) {
				lstStructuralElements.Items.Add(structuralElementSetting);
			}
		}

		private void OptStructuralHighlighting_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
			lstStructuralElements.BackColor = SolriNex.VSSettings.BackgroundColor;
			lstStructuralElements.ForeColor = SolriNex.VSSettings.PlainText.ForegroundColor;
			_StructuralElementSettingCollection.Load("StructuralHighlighting", ea.Storage);
			ReloadElementList();
			// Only applied at the end, and only if it is inside the reloaded list; a stored -1
			// (nothing selected at commit) leaves no selection.
			int lastIndex = ea.Storage.ReadInt32("Session", "LastIndex", 0);
			clrDefaultLineColor.Color = ea.Storage.ReadColor("Globals", "DefaultColor", Color.Blue);
			trkDefaultOpacity.Value = ea.Storage.ReadInt32("Globals", "DefaultOpacity", 75);
			chkEnabled.Checked = ea.Storage.ReadBoolean("Globals", "Enabled", true);
			// Diagonal lines take precedence over a single vertical line; when both flags are
			// false, horizontal and vertical lines are chosen. The UseHorizontalAndVerticalLine
			// key written on commit is not read here.
			if(ea.Storage.ReadBoolean("Globals", "AllowDiagonalLines", false))
				rbnDrawWithDiagonalLines.Checked = true;
			else if(ea.Storage.ReadBoolean("Globals", "UseSingleVerticalLine", false))
				rbnUseSingleVerticalLine.Checked = true;
			else
				rbnUseHorizontalAndVerticalLines.Checked = true;
			if(lastIndex >= 0 && lastIndex < lstStructuralElements.Items.Count)
				lstStructuralElements.SelectedIndex = lastIndex;
		}

		private void OptStructuralHighlighting_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
			_StructuralElementSettingCollection.Save("StructuralHighlighting", ea.Storage);
			// Stores -1 when nothing is selected.
			ea.Storage.WriteInt32("Session", "LastIndex", lstStructuralElements.SelectedIndex);
			ea.Storage.WriteColor("Globals", "DefaultColor", clrDefaultLineColor.Color);
			ea.Storage.WriteInt32("Globals", "DefaultOpacity", trkDefaultOpacity.Value);
			ea.Storage.WriteBoolean("Globals", "Enabled", chkEnabled.Checked);
			ea.Storage.WriteBoolean("Globals", "AllowDiagonalLines", rbnDrawWithDiagonalLines.Checked);
			ea.Storage.WriteBoolean("Globals", "UseSingleVerticalLine", rbnUseSingleVerticalLine.Checked);
			ea.Storage.WriteBoolean("Globals", "UseHorizontalAndVerticalLine", rbnUseHorizontalAndVerticalLines.Checked);
		}

		private void OptStructuralHighlighting_CancelChanges(object sender, OptionsPageStorageEventArgs ea) {
			// Even on cancel the selection is remembered so the page reopens on the same element.
			ea.Storage.WriteInt32("Session", "LastIndex", lstStructuralElements.SelectedIndex);
		}

		private void OptStructuralHighlighting_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
			// Captured before the reload, because clearing the list discards the selection.
			int lastIndex = lstStructuralElements.SelectedIndex;
			_StructuralElementSettingCollection.InitializeWithDefaults();
			ReloadElementList();
			clrDefaultLineColor.Color = Color.Blue;
			trkDefaultOpacity.Value = 75;
			chkEnabled.Checked = true;
			rbnUseHorizontalAndVerticalLines.Checked = true;
			// Clamps to the new last item, e.g. index 12 with 10 defaults becomes 9; an empty list
			// leaves nothing selected.
			if(lastIndex >= lstStructuralElements.Items.Count)
				lastIndex = lstStructuralElements.Items.Count - 1;
			if(lastIndex >= 0)
				lstStructuralElements.SelectedIndex = lastIndex;
		}

		private void clrDefaultLineColor_ColorChange(object sender, System.EventArgs e) {
			lstStructuralElements.Invalidate();
		}

		/// <summary>
		/// Color and opacity are copied only while their override is on, so switching an override
		/// off keeps the element's earlier custom value.
		/// </summary>
		private void UpdateElementFromControls(StructuralElementSetting setting) {
			setting.UseCustomColor = chkUseCustomColor.Checked;
			setting.UseCustomOpacity = chkUseCustomOpacity.Checked;
			setting.ShouldPaint = !chkDoNotShowLinesConnectingThisElement.Checked;
			if(setting.UseCustomColor)
				setting.Color = clrCustomLineColor.Color;
			if(setting.UseCustomOpacity)
				setting.Opacity = trkCustomOpacity.Value;
		}

		private void UpdateControlsFromElement(StructuralElementSetting setting) {
			// Setting Checked here still raises CheckedChanged, so EnableCustomControls runs and
			// the enabled state follows the loaded element.
			if(_UpdatingInternally) return;
			_UpdatingInternally = true;
			try {
				chkUseCustomColor.Checked = setting.UseCustomColor;
				chkUseCustomOpacity.Checked = setting.UseCustomOpacity;
				chkDoNotShowLinesConnectingThisElement.Checked = !setting.ShouldPaint;
				clrCustomLineColor.Color = setting.Color;
				trkCustomOpacity.Value = setting.Opacity;
			}
			finally {
				_UpdatingInternally = false;
			}
		}

		/// <summary>
		/// Applies the controls to every selected item, so one edit changes all items in a
		/// multi-selection; the repaint afterwards refreshes their sample lines.
		/// </summary>
		private void UpdateSelectedElements() {
			if(_UpdatingInternally) return;
			_UpdatingInternally = true;
			try {
				foreach (StructuralElementSetting structuralElementSetting in lstStructuralElements.SelectedItems)
					UpdateElementFromControls(structuralElementSetting);
			}
			finally {
				_UpdatingInternally = false;
			}
			lstStructuralElements.Invalidate();
		}

		private void UpdateSelectedElements(object sender, System.EventArgs e) {
			UpdateSelectedElements();
		}

		/// <summary>
		/// Suppressing lines disables every override, and each value control is enabled only while
		/// its own override box is checked.
		/// </summary>
		private void EnableCustomControls() {
			bool enable = !chkDoNotShowLinesConnectingThisElement.Checked;
			chkUseCustomColor.Enabled = enable;
			chkUseCustomOpacity.Enabled = enable;
			clrCustomLineColor.Enabled = enable && chkUseCustomColor.Checked;
			trkCustomOpacity.Enabled = enable && chkUseCustomOpacity.Checked;
		}

		private void chkDoNotShowLinesConnectingThisElement_CheckedChanged(object sender, System.EventArgs e) {
			EnableCustomControls();
			UpdateSelectedElements();
		}

		private void lstStructuralElements_SelectedIndexChanged(object sender, System.EventArgs e) {
			// With several items selected this is the first of them; with none it is null and the
			// controls keep their values.
			object selectedItem = lstStructuralElements.SelectedItem;
			if(selectedItem is StructuralElementSetting) {
				StructuralElementSetting setting = (StructuralElementSetting)selectedItem;
				UpdateControlsFromElement (setting);
			}
		}

		private void chkUseCustomColor_CheckedChanged(object sender, System.EventArgs e) {
			EnableCustomControls();
		}

		private void chkUseCustomOpacity_CheckedChanged(object sender, System.EventArgs e) {
			EnableCustomControls();
		}
	}
}
