/*
 * A settings control that edits the line color, fill color and fill opacity of the shared target
 * picker appearance, and draws a live sample in a label docked at the bottom. A lazily created
 * TargetPickerAppearance is the model. LoadOptions fills it from storage and pushes it into the
 * controls. SaveOptions pulls the control values back, applies them to the static
 * TargetPicker.Appearance and persists them. Every swatch color change and every track bar move
 * runs UpdatePreview, which updates the model and repaints the label. The label's Paint handler
 * pulls the values again and draws the frame and the sample through TargetPicker.Paint.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;


namespace Refactor_Engine
{
	public class TargetPickerAppearanceSettings : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TrackBar trbFillOpacity;
		private System.Windows.Forms.Label lblFillOpacity;
		private System.ComponentModel.Container components = null;
		private DevExpress.SolriNex.UserControls.ColorSwatch cswFillColor;
		private System.Windows.Forms.Label lblLineColor;
		private System.Windows.Forms.Label lblFillColor;
		private System.Windows.Forms.Label lblPreview;
		private DevExpress.SolriNex.UserControls.ColorSwatch cswLineColor;
		
		/// <summary>
		/// The model behind the controls, created on first access through PickerAppearance.
		/// </summary>
		private TargetPickerAppearance _PickerAppearance;
		/// <summary>
		/// True only while UpdateControls writes the model into the controls. Change handlers then
		/// still refresh the preview but do not copy values back.
		/// </summary>
		private bool _UpdatingControls;

		public TargetPickerAppearanceSettings()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.trbFillOpacity = new System.Windows.Forms.TrackBar();
            this.lblFillOpacity = new System.Windows.Forms.Label();
            this.cswFillColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.lblLineColor = new System.Windows.Forms.Label();
            this.lblFillColor = new System.Windows.Forms.Label();
            this.lblPreview = new System.Windows.Forms.Label();
            this.cswLineColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
            ((System.ComponentModel.ISupportInitialize)(this.trbFillOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswFillColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswLineColor.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label15.Location = new System.Drawing.Point(184, 80);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(42, 16);
            this.label15.TabIndex = 0;
            this.label15.Text = "opaque";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.label14.Location = new System.Drawing.Point(80, 80);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(61, 16);
            this.label14.TabIndex = 0;
            this.label14.Text = "transparent";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // trbFillOpacity
            // 
            this.trbFillOpacity.LargeChange = 25;
            this.trbFillOpacity.Location = new System.Drawing.Point(72, 48);
            this.trbFillOpacity.Maximum = 255;
            this.trbFillOpacity.Name = "trbFillOpacity";
            this.trbFillOpacity.Size = new System.Drawing.Size(156, 45);
            this.trbFillOpacity.SmallChange = 25;
            this.trbFillOpacity.TabIndex = 12;
            this.trbFillOpacity.TickFrequency = 15;
            this.trbFillOpacity.ValueChanged += new System.EventHandler(this.UpdatePreview);
            // 
            // lblFillOpacity
            // 
            this.lblFillOpacity.AutoSize = true;
            this.lblFillOpacity.Location = new System.Drawing.Point(0, 51);
            this.lblFillOpacity.Name = "lblFillOpacity";
            this.lblFillOpacity.Size = new System.Drawing.Size(63, 16);
            this.lblFillOpacity.TabIndex = 0;
            this.lblFillOpacity.Text = "Fill Opacity:";
            this.lblFillOpacity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cswFillColor
            // 
            this.cswFillColor.Color = System.Drawing.Color.LightCoral;
            this.cswFillColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cswFillColor.DropDownOnMouseHover = false;
            this.cswFillColor.EditValue = "";
            this.cswFillColor.InternalCloseOnLostFocus = true;
            this.cswFillColor.InternalCloseOnOuterMouseClick = true;
            this.cswFillColor.Location = new System.Drawing.Point(80, 24);
            this.cswFillColor.Name = "cswFillColor";
            this.cswFillColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                                                                                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cswFillColor.Properties.PopupSizeable = false;
            this.cswFillColor.Properties.ShowPopupCloseButton = false;
            this.cswFillColor.ShowColorName = false;
            this.cswFillColor.Size = new System.Drawing.Size(148, 19);
            this.cswFillColor.TabIndex = 11;
            this.cswFillColor.ToolTip = null;
            this.cswFillColor.ColorChange += new System.EventHandler(this.UpdatePreview);
            // 
            // lblLineColor
            // 
            this.lblLineColor.AutoSize = true;
            this.lblLineColor.Location = new System.Drawing.Point(0, 3);
            this.lblLineColor.Name = "lblLineColor";
            this.lblLineColor.Size = new System.Drawing.Size(59, 16);
            this.lblLineColor.TabIndex = 0;
            this.lblLineColor.Text = "Line Color:";
            // 
            // lblFillColor
            // 
            this.lblFillColor.AutoSize = true;
            this.lblFillColor.Location = new System.Drawing.Point(0, 27);
            this.lblFillColor.Name = "lblFillColor";
            this.lblFillColor.Size = new System.Drawing.Size(52, 16);
            this.lblFillColor.TabIndex = 0;
            this.lblFillColor.Text = "Fill Color:";
            // 
            // lblPreview
            // 
            this.lblPreview.BackColor = System.Drawing.Color.White;
            this.lblPreview.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblPreview.Location = new System.Drawing.Point(0, 108);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(232, 32);
            this.lblPreview.TabIndex = 41;
            this.lblPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPreview_Paint);
            // 
            // cswLineColor
            // 
            this.cswLineColor.Color = System.Drawing.Color.Red;
            this.cswLineColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cswLineColor.DropDownOnMouseHover = false;
            this.cswLineColor.EditValue = "";
            this.cswLineColor.InternalCloseOnLostFocus = true;
            this.cswLineColor.InternalCloseOnOuterMouseClick = true;
            this.cswLineColor.Location = new System.Drawing.Point(80, 0);
            this.cswLineColor.Name = "cswLineColor";
            this.cswLineColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                                                                                new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cswLineColor.Properties.PopupSizeable = false;
            this.cswLineColor.Properties.ShowPopupCloseButton = false;
            this.cswLineColor.ShowColorName = false;
            this.cswLineColor.Size = new System.Drawing.Size(148, 19);
            this.cswLineColor.TabIndex = 10;
            this.cswLineColor.ToolTip = null;
            this.cswLineColor.ColorChange += new System.EventHandler(this.UpdatePreview);
            // 
            // TargetPickerAppearanceSettings
            // 
            this.Controls.Add(this.lblPreview);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.trbFillOpacity);
            this.Controls.Add(this.lblFillOpacity);
            this.Controls.Add(this.cswFillColor);
            this.Controls.Add(this.cswLineColor);
            this.Controls.Add(this.lblLineColor);
            this.Controls.Add(this.lblFillColor);
            this.Name = "TargetPickerAppearanceSettings";
            this.Size = new System.Drawing.Size(232, 140);
            this.Load += new System.EventHandler(this.UpdatePreview);
            ((System.ComponentModel.ISupportInitialize)(this.trbFillOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswFillColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswLineColor.Properties)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        private void UpdateControls()
        {
            // The setters below fire ColorChange and ValueChanged, which run UpdatePreview. The
            // guard keeps those handlers from overwriting the model mid-copy.
            _UpdatingControls = true;
            LineColor = PickerAppearance.LineColor;
            FillColor = PickerAppearance.FillColor;
            // Stored opacity must lie between 0 and 255, the track bar's range, or TrackBar throws
            // ArgumentOutOfRangeException.
            FillOpacity = PickerAppearance.FillOpacity;
            _UpdatingControls = false;
        }

        private void UpdateTargetPicker()
        {
            UpdateTargetPicker(PickerAppearance);
        }

        private void UpdatePickerAppearance()
        {
            // Skipped while UpdateControls is filling the controls.
            if (_UpdatingControls) return;
            PickerAppearance.LineColor = LineColor;
            PickerAppearance.FillColor = FillColor;
            PickerAppearance.FillOpacity = FillOpacity;
        }

        private static void UpdateTargetPicker(TargetPickerAppearance appearance)
        {
			// The instance property never yields null, but the static caller passes its own
			// instance.
			if (appearance != null)
				TargetPicker.Appearance = appearance;
        }

        public void LoadOptions(DecoupledStorage storage)
        {
            // The model is read before the controls are filled from it.
            PickerAppearance.LoadFrom(storage);
            UpdateControls();
        }

        public void SaveOptions(DecoupledStorage storage)
        {
            // Pull, apply, then persist, so the saved values match what the picker now shows.
            UpdatePickerAppearance();
            UpdateTargetPicker();
            PickerAppearance.SaveTo(storage);
        }

        public void ResetColors()
        {
            // Resets the model, mirrors it into the controls, then draws the preview directly from
            // the reset model.
            PickerAppearance.ResetToDefaults();
            UpdateControls();
            ShowPreview();
        }

        public void ShowPreview()
        {
            // The Graphics from CreateGraphics is disposed by the using block once drawing ends.
            using (Graphics g = lblPreview.CreateGraphics())
            {
                ShowPreview(g);
            }
        }

        public void ShowPreview(Graphics g)
        {
            // At the designer size of 232 by 32, the frame is 0,0,231,31 and covers the label's
            // outer pixels. The inner area 2,2,228,28 spans 2 to 229 across, leaving a one-pixel
            // gap inside the frame on each side.
            Rectangle r = new Rectangle(0, 0, lblPreview.Size.Width - 1, lblPreview.Size.Height - 1);
			Pen pen = new Pen(SystemColors.ControlDark);
            g.DrawRectangle(pen, r);
            Rectangle inner = new Rectangle(2, 2, lblPreview.Size.Width - 4, lblPreview.Size.Height - 4);
            TargetPicker.Paint(g, inner, PickerAppearance);
        }

        /// <summary>
        /// Builds a fresh appearance from storage and applies it without a control instance. A null
        /// storage leaves the current appearance unchanged.
        /// </summary>
        public static void SetupPickerOptions(DecoupledStorage storage)
        {
            if (storage == null) return;
            TargetPickerAppearance appearance = new TargetPickerAppearance();
            appearance.LoadFrom(storage);
            UpdateTargetPicker(appearance);
        }

        public Color LineColor
        {
            get { return cswLineColor.Color; }
            set { cswLineColor.Color = value; }
        }

        public Color FillColor
        {
            get { return cswFillColor.Color; }
            set { cswFillColor.Color = value; }
        }

        public int FillOpacity
        {
            get { return trbFillOpacity.Value; }
            set { trbFillOpacity.Value = value; }
        }

        /// <summary>
        /// Creates the model on first use, so load, save, reset and painting never see null.
        /// </summary>
        private TargetPickerAppearance PickerAppearance
        {
            get
            {
                if (_PickerAppearance == null)
                {
                    _PickerAppearance = new TargetPickerAppearance();
                }

                return _PickerAppearance;
            }
        }

		/// <summary>
		/// Shared by track bar ValueChanged, both swatches' ColorChange, and Load. Refresh repaints
		/// the label at once, which runs lblPreview_Paint.
		/// </summary>
		private void UpdatePreview(object sender, System.EventArgs e)
		{
			UpdatePickerAppearance();
			lblPreview.Refresh();  // Refresh sample
		}
		
		private void lblPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Pulls the control values again so that any repaint, not only one caused by an edit,
			// shows the current settings.
			UpdatePickerAppearance();
			ShowPreview(e.Graphics);
		}
	}
}
