/*
 * User control base class for plug-in windows: EndInit calls the InitializePlugIn hook that
 * subclasses override. Setting Image takes the bitmap's bottom-left pixel as ImageBackColor, which
 * can be overridden afterward.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core {
	[ToolboxItem(false), System.Runtime.InteropServices.ComVisible(true)]
	public class WindowPlugin : System.Windows.Forms.UserControl, ISupportInitialize {

		protected Bitmap _Image;
		protected Color	 _ImageBackColor;

		public virtual void BeginInit(){
		}

		public virtual void EndInit(){
			InitializePlugIn();
		}

		public virtual void InitializePlugIn(){
		}

		public virtual void FinalizePlugIn(){
		}

		private Color GetColorOfBottomLeftPixel(Bitmap bmp) {
			if (_Image == null)
				return Color.Empty;
			return bmp.GetPixel(0, bmp.Height - 1); 
		}

		protected void SetImage(Bitmap bitmap) {
			_Image = bitmap;
			_ImageBackColor = GetColorOfBottomLeftPixel(_Image);
		}

		[Description("Load an image to represent this control. The lower left pixel will be the transparent color for the image, unless otherwise specified.")]
		public Bitmap Image {
			get { return _Image; }
			set { SetImage(value); }
		}


		public Color ImageBackColor {
			get { return _ImageBackColor; }
			set { _ImageBackColor = value; }
		}

		protected override bool ProcessTabKey(bool forward) {
			return SelectNextControl(ActiveControl,forward,true,true,true);
		}

		/// <summary>
		/// Focus given to the control itself is passed on to its remembered active child, or to the
		/// first tab stop when there is none. This message is not forwarded to the base handler.
		/// </summary>
		protected override void WndProc(ref Message m) {
			if (m.Msg == 0x0007) { // WM_SETFOCUS
				if (ActiveControl == null)
					SelectNextControl(this, true, true, true, false);
				else
					ActiveControl.Focus();
			} else
				base.WndProc(ref m);
		}

	}
}
