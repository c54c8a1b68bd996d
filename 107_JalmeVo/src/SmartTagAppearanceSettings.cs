/*
 * A WinForms user control where the user picks a border colour, a circle colour and a circle
 * opacity, with a live preview drawn by SmartTagPainting.DrawButton into lblPreview. The three
 * public properties read and write the two colour swatches and the track bar directly, so the
 * editors themselves hold the values. Colour changes, swatch closes, opacity changes and the
 * control's Load event all call lblPreview.Refresh. The label's Paint handler then redraws the
 * preview from the current values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.VSCore;
using EnvDTE;
using Microsoft.VisualStudio.TextManager.Interop;
namespace JalmeVo
{
	public class SmartTagAppearanceSettings : System.Windows.Forms.UserControl
	{
		public SmartTagAppearanceSettings()
		{
			InitializeComponent();
			// This must follow InitializeComponent, because it reads and resizes lblPreview, which
			// is created there.
			SetPreviewSize();
		}
		#region Methods
		#region Private Methods
		
		private void UpdatePreview(object sender, System.EventArgs e)
		{
			lblPreview.Refresh();
		}
		private void lblPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			ShowPreview(e.Graphics);
		}
		private void ColorSwatch_Closed(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventArgs e)
		{
			lblPreview.Refresh();
		}

		private void ColorSwatch_ColorChange(object sender, EventArgs e)
		{
			lblPreview.Refresh();
		}
		#endregion
		#region Public Methods
		public void ShowPreview()
		{
			// This draws outside a Paint event, so it creates its own Graphics for the label; the
			// finally block disposes it even if drawing throws.
			Graphics graphics = lblPreview.CreateGraphics();
			try
			{
				ShowPreview(graphics);
			}
			finally
			{
				graphics.Dispose();
			}
		}
		public void ShowPreview(Graphics grfx)
		{
			// The background is not filled, so the label's white BackColor shows behind the border
			// and circles.
			SmartTagPainting.DrawButton(grfx, lblPreview.ClientRectangle,
				false, true, BorderColor, CircleColor, CircleOpacity);
		}
		public void ResetColors(Color borderColor, Color circleColor, int circleOpacity)
		{
			BorderColor = borderColor;
			CircleColor = circleColor;
			CircleOpacity = circleOpacity;
			// One explicit refresh after all three assignments makes the preview show the new
			// values whether or not the editors raise change events.
			lblPreview.Refresh();
		}
		public void SetPreviewSize()
		{
			// This shrinks the label to the tag size that fits its current size. Example: 88x24
			// gives a diameter of min(18, 26) = 18, then a width of 3*18+8+2-1 = 63 and a height
			// of 24, so the label becomes 63x24.
			lblPreview.Size = Size.Round(SmartTagPainting.GetBestSize(lblPreview.Size));
		}
		#endregion
		#endregion
		#region Properties
		public Color BorderColor
		{
			get { return cswBorderColor.Color; }
			set { cswBorderColor.Color = value; }
		}
		public Color CircleColor
		{
			get { return cswCircleColor.Color; }
			set	{ cswCircleColor.Color = value; }
		}
		/// <summary>
		/// The track bar allows 0 to 255 (Maximum 255 with the default Minimum 0). TrackBar throws
		/// ArgumentOutOfRangeException for a value outside that range.
		/// </summary>
		public int CircleOpacity
		{
			get { return trbOpacity.Value; }
			set	{ trbOpacity.Value = value; }
		}
		#endregion
		#region SolriNex-generated Code
      #region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.trbOpacity = new System.Windows.Forms.TrackBar();
			this.label1 = new System.Windows.Forms.Label();
			this.cswCircleColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.cswBorderColor = new DevExpress.SolriNex.UserControls.ColorSwatch();
			this.lblBorderColor = new System.Windows.Forms.Label();
			this.lblCircleColor = new System.Windows.Forms.Label();
			this.lblPreview = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.trbOpacity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cswCircleColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cswBorderColor.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label16.Location = new System.Drawing.Point(165, 100);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(42, 16);
			this.label16.TabIndex = 46;
			this.label16.Text = "opaque";
			this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.label17.Location = new System.Drawing.Point(81, 100);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(61, 16);
			this.label17.TabIndex = 45;
			this.label17.Text = "transparent";
			this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// trbOpacity
			// 
			this.trbOpacity.LargeChange = 25;
			this.trbOpacity.Location = new System.Drawing.Point(72, 65);
			this.trbOpacity.Maximum = 255;
			this.trbOpacity.Name = "trbOpacity";
			this.trbOpacity.Size = new System.Drawing.Size(140, 45);
			this.trbOpacity.SmallChange = 25;
			this.trbOpacity.TabIndex = 44;
			this.trbOpacity.TickFrequency = 15;
			this.trbOpacity.ValueChanged += new System.EventHandler(this.ColorSwatch_ColorChange);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(4, 68);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(46, 16);
			this.label1.TabIndex = 43;
			this.label1.Text = "Opacity:";
			// 
			// cswCircleColor
			// 
			this.cswCircleColor.Color = System.Drawing.Color.LightCoral;
			this.cswCircleColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cswCircleColor.DropDownOnMouseHover = false;
			this.cswCircleColor.EditValue = "";
			this.cswCircleColor.InternalCloseOnLostFocus = true;
			this.cswCircleColor.InternalCloseOnOuterMouseClick = true;
			this.cswCircleColor.Location = new System.Drawing.Point(80, 33);
			this.cswCircleColor.Name = "cswCircleColor";
			this.cswCircleColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cswCircleColor.Properties.PopupSizeable = false;
			this.cswCircleColor.Properties.ShowPopupCloseButton = false;
			this.cswCircleColor.ShowColorName = false;
			this.cswCircleColor.Size = new System.Drawing.Size(128, 19);
			this.cswCircleColor.TabIndex = 41;
			this.cswCircleColor.ToolTip = null;
			this.cswCircleColor.Closed += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventHandler(this.ColorSwatch_Closed);
			this.cswCircleColor.ColorChange += new System.EventHandler(this.ColorSwatch_ColorChange);
			// 
			// cswBorderColor
			// 
			this.cswBorderColor.Color = System.Drawing.Color.Red;
			this.cswBorderColor.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cswBorderColor.DropDownOnMouseHover = false;
			this.cswBorderColor.EditValue = "";
			this.cswBorderColor.InternalCloseOnLostFocus = true;
			this.cswBorderColor.InternalCloseOnOuterMouseClick = true;
			this.cswBorderColor.Location = new System.Drawing.Point(80, 9);
			this.cswBorderColor.Name = "cswBorderColor";
			this.cswBorderColor.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cswBorderColor.Properties.PopupSizeable = false;
			this.cswBorderColor.Properties.ShowPopupCloseButton = false;
			this.cswBorderColor.ShowColorName = false;
			this.cswBorderColor.Size = new System.Drawing.Size(128, 19);
			this.cswBorderColor.TabIndex = 39;
			this.cswBorderColor.ToolTip = null;
			this.cswBorderColor.Closed += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ClosedEventHandler(this.ColorSwatch_Closed);
			this.cswBorderColor.ColorChange += new System.EventHandler(this.ColorSwatch_ColorChange);
			// 
			// lblBorderColor
			// 
			this.lblBorderColor.AutoSize = true;
			this.lblBorderColor.Location = new System.Drawing.Point(4, 12);
			this.lblBorderColor.Name = "lblBorderColor";
			this.lblBorderColor.Size = new System.Drawing.Size(41, 16);
			this.lblBorderColor.TabIndex = 40;
			this.lblBorderColor.Text = "Border:";
			// 
			// lblCircleColor
			// 
			this.lblCircleColor.AutoSize = true;
			this.lblCircleColor.Location = new System.Drawing.Point(4, 36);
			this.lblCircleColor.Name = "lblCircleColor";
			this.lblCircleColor.Size = new System.Drawing.Size(36, 16);
			this.lblCircleColor.TabIndex = 42;
			this.lblCircleColor.Text = "Circle:";
			// 
			// lblPreview
			// 
			this.lblPreview.BackColor = System.Drawing.Color.White;
			this.lblPreview.Location = new System.Drawing.Point(8, 124);
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Size = new System.Drawing.Size(88, 24);
			this.lblPreview.TabIndex = 47;
			this.lblPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.lblPreview_Paint);
			// 
			// SmartTagAppearanceSettings
			// 
			this.Controls.Add(this.lblPreview);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cswCircleColor);
			this.Controls.Add(this.cswBorderColor);
			this.Controls.Add(this.lblBorderColor);
			this.Controls.Add(this.lblCircleColor);
			this.Controls.Add(this.label16);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.trbOpacity);
			this.Name = "SmartTagAppearanceSettings";
			this.Size = new System.Drawing.Size(236, 156);
			this.Load += new System.EventHandler(this.UpdatePreview);
			((System.ComponentModel.ISupportInitialize)(this.trbOpacity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cswCircleColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cswBorderColor.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.TrackBar trbOpacity;
		private System.Windows.Forms.Label label1;
		private ColorSwatch cswCircleColor;
		private ColorSwatch cswBorderColor;
		private System.Windows.Forms.Label lblBorderColor;
		private System.Windows.Forms.Label lblCircleColor;
		private System.Windows.Forms.Label lblPreview;
		private System.ComponentModel.Container components = null;
		#endregion
	}
}
