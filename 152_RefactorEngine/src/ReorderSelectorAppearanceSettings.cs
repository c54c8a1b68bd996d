/*
 * A settings control that edits three values of a shared reorder selector appearance: a selector
 * color, a checked color and a fill opacity. A lazily created ReorderSelectorAppearance is the
 * model between the controls and storage. LoadOptions reads storage into the model and then pushes
 * the model into the controls. SaveOptions pulls the control values into the model, applies the
 * model to the static ReorderSelector.Appearance, and then writes it to storage. The static
 * SetupPickerOptions applies stored settings without creating the control.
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
	public class ReorderSelectorAppearanceSettings : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.TrackBar trbFillOpacity;
		private System.Windows.Forms.Label lblFillOpacity;
		private System.ComponentModel.Container components = null;
		private DevExpress.SolriNex.UserControls.ColorSwatch cswSelectorColor;
		private System.Windows.Forms.Label label1;
		private DevExpress.SolriNex.UserControls.ColorSwatch cswCheckedSelectorColor;
		private System.Windows.Forms.Label lblSelectorColor;
				
		/// <summary>
		/// The model behind the controls, created on first access through SelectorAppearance and
		/// shared by load, save and reset.
		/// </summary>
		private ReorderSelectorAppearance _SelectorAppearance;
		/// <summary>
		/// True only while UpdateControls copies the model into the controls, so that
		/// UpdateSelectorAppearance does not copy partly updated control values back.
		/// </summary>
		private bool _UpdatingControls;

		public ReorderSelectorAppearanceSettings()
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
            this.cswSelectorColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.lblSelectorColor = new System.Windows.Forms.Label();
            this.cswCheckedSelectorColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trbFillOpacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswSelectorColor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswCheckedSelectorColor.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label15.Location = new System.Drawing.Point(184, 108);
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
            this.label14.Location = new System.Drawing.Point(80, 108);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(61, 16);
            this.label14.TabIndex = 0;
            this.label14.Text = "transparent";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // trbFillOpacity
            // 
            this.trbFillOpacity.LargeChange = 25;
            this.trbFillOpacity.Location = new System.Drawing.Point(76, 68);
            this.trbFillOpacity.Maximum = 255;
            this.trbFillOpacity.Name = "trbFillOpacity";
            this.trbFillOpacity.Size = new System.Drawing.Size(156, 45);
            this.trbFillOpacity.SmallChange = 25;
            this.trbFillOpacity.TabIndex = 22;
            this.trbFillOpacity.TickFrequency = 15;
            // 
            // lblFillOpacity
            // 
            this.lblFillOpacity.AutoSize = true;
            this.lblFillOpacity.Location = new System.Drawing.Point(0, 72);
            this.lblFillOpacity.Name = "lblFillOpacity";
            this.lblFillOpacity.Size = new System.Drawing.Size(63, 16);
            this.lblFillOpacity.TabIndex = 0;
            this.lblFillOpacity.Text = "Fill Opacity:";
            this.lblFillOpacity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cswSelectorColor
            // 
            this.cswSelectorColor.Color = System.Drawing.Color.Red;
            this.cswSelectorColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cswSelectorColor.DropDownOnMouseHover = false;
            this.cswSelectorColor.EditValue = "";
            this.cswSelectorColor.InternalCloseOnLostFocus = true;
            this.cswSelectorColor.InternalCloseOnOuterMouseClick = true;
            this.cswSelectorColor.Location = new System.Drawing.Point(84, 4);
            this.cswSelectorColor.Name = "cswSelectorColor";
            this.cswSelectorColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                                                                                  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cswSelectorColor.Properties.PopupSizeable = false;
            this.cswSelectorColor.Properties.ShowPopupCloseButton = false;
            this.cswSelectorColor.ShowColorName = false;
            this.cswSelectorColor.Size = new System.Drawing.Size(148, 19);
            this.cswSelectorColor.TabIndex = 20;
            this.cswSelectorColor.ToolTip = null;
            this.cswSelectorColor.Closed += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventHandler(this.ColorSwatch_Closed);
            // 
            // lblSelectorColor
            // 
            this.lblSelectorColor.AutoSize = true;
            this.lblSelectorColor.Location = new System.Drawing.Point(0, 8);
            this.lblSelectorColor.Name = "lblSelectorColor";
            this.lblSelectorColor.Size = new System.Drawing.Size(34, 16);
            this.lblSelectorColor.TabIndex = 0;
            this.lblSelectorColor.Text = "Color:";
            // 
            // cswCheckedSelectorColor
            // 
            this.cswCheckedSelectorColor.Color = System.Drawing.Color.Red;
            this.cswCheckedSelectorColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cswCheckedSelectorColor.DropDownOnMouseHover = false;
            this.cswCheckedSelectorColor.EditValue = "";
            this.cswCheckedSelectorColor.InternalCloseOnLostFocus = true;
            this.cswCheckedSelectorColor.InternalCloseOnOuterMouseClick = true;
            this.cswCheckedSelectorColor.Location = new System.Drawing.Point(84, 32);
            this.cswCheckedSelectorColor.Name = "cswCheckedSelectorColor";
            this.cswCheckedSelectorColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                                                                                  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cswCheckedSelectorColor.Properties.PopupSizeable = false;
            this.cswCheckedSelectorColor.Properties.ShowPopupCloseButton = false;
            this.cswCheckedSelectorColor.ShowColorName = false;
            this.cswCheckedSelectorColor.Size = new System.Drawing.Size(148, 19);
            this.cswCheckedSelectorColor.TabIndex = 21;
            this.cswCheckedSelectorColor.ToolTip = null;
            this.cswCheckedSelectorColor.Closed += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventHandler(this.ColorSwatch_Closed);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(52, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Checked:";
            // 
            // ReorderSelectorAppearanceSettings
            // 
            this.Controls.Add(this.cswCheckedSelectorColor);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cswSelectorColor);
            this.Controls.Add(this.lblSelectorColor);
            this.Controls.Add(this.label15);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.trbFillOpacity);
            this.Controls.Add(this.lblFillOpacity);
            this.Name = "ReorderSelectorAppearanceSettings";
            this.Size = new System.Drawing.Size(244, 148);
            this.Load += new System.EventHandler(this.UpdatePreview);
            ((System.ComponentModel.ISupportInitialize)(this.trbFillOpacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswSelectorColor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cswCheckedSelectorColor.Properties)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

        private void UpdateControls()
        {
            // Raise the guard before the writes so that any handler the setters fire leaves the
            // model untouched.
            _UpdatingControls = true;
            SelectorColor = SelectorAppearance.SelectorColor;
            CheckedSelectorColor = SelectorAppearance.CheckedSelectorColor;
            // The track bar accepts 0 to 255 (Minimum 0, Maximum 255); WinForms throws
            // ArgumentOutOfRangeException for a stored value outside that range.
            FillOpacity = SelectorAppearance.FillOpacity;
            _UpdatingControls = false;
        }

        private void UpdateSelector()
        {
            // Applies this instance's model to the shared static selector appearance.
            UpdateSelector(SelectorAppearance);
        }

        private void UpdateSelectorAppearance()
        {
            // Skipped while the controls are being filled from the model.
            if (_UpdatingControls) return;
            SelectorAppearance.SelectorColor = SelectorColor;
            SelectorAppearance.CheckedSelectorColor = CheckedSelectorColor;
            SelectorAppearance.FillOpacity = FillOpacity;
        }

		private static void UpdateSelector(ReorderSelectorAppearance appearance)
        {
			// The instance property never yields null, but the static caller passes its own
			// instance.
			if (appearance != null)
                ReorderSelector.Appearance = appearance;
        }

        /// <summary>
        /// Reads into the model first, then shows the result in the controls.
        /// </summary>
        public void LoadOptions(DecoupledStorage storage)
        {
            SelectorAppearance.LoadFrom(storage);
            UpdateControls();
        }

        /// <summary>
        /// The track bar has no change handler here, so opacity edits reach the model only through
        /// this pull, a swatch closing, or Load. The model must be current before it is applied and
        /// saved.
        /// </summary>
        public void SaveOptions(DecoupledStorage storage)
        {
            UpdateSelectorAppearance();
            UpdateSelector();
            SelectorAppearance.SaveTo(storage);
        }

        /// <summary>
        /// Restores defaults in the model and the controls only; the selector and storage change
        /// only when SaveOptions runs.
        /// </summary>
        public void ResetColors()
        {
            SelectorAppearance.ResetToDefaults();
            UpdateControls();

        }

        /// <summary>
        /// A null storage returns early and leaves the current selector appearance unchanged.
        /// </summary>
        public static void SetupPickerOptions(DecoupledStorage storage)
        {
            if (storage == null) return;
			ReorderSelectorAppearance appearance = new ReorderSelectorAppearance();
            appearance.LoadFrom(storage);
            UpdateSelector(appearance);
        }

        public Color SelectorColor
        {
            get { return cswSelectorColor.Color; }
            set { cswSelectorColor.Color = value; }
        }

		public Color CheckedSelectorColor
        {
            get { return cswCheckedSelectorColor.Color; }
            set { cswCheckedSelectorColor.Color = value; }
        }

        public int FillOpacity
        {
            get { return trbFillOpacity.Value; }
            set { trbFillOpacity.Value = value; }
        }

        /// <summary>
        /// Creates the model on first use, so load, save and reset never see null.
        /// </summary>
        private ReorderSelectorAppearance SelectorAppearance
		{
			get
			{
				if (_SelectorAppearance == null)
				{
                    _SelectorAppearance = new ReorderSelectorAppearance();					
				}

				return _SelectorAppearance;
			}
		}

		
        /// <summary>
        /// Handles Load. If LoadOptions has not run yet, this copies the designer defaults (red,
        /// red, opacity 0) into the model.
        /// </summary>
        private void UpdatePreview(object sender, System.EventArgs e)
        {
            UpdateSelectorAppearance();
        }
        
        /// <summary>
        /// Both swatches share this handler, and it copies all three values, not only the color
        /// that changed.
        /// </summary>
        private void ColorSwatch_Closed(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventArgs e)
        {
            UpdateSelectorAppearance();
        }
	}
}
