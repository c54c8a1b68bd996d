// Stand-in for the control suite's window shadows (DevExpress.ZenmeRix.Controls.Utils.Win): a shadow is a small
// dark, half transparent borderless window that stands beside a window's right and bottom edges and moves with
// it. The owner keeps its shadows in a list and asks here to place, hide or destroy them.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.Utils.Win {
	public class Shadow : Form {
		public const int DefaultShadowSize = 4;
		public Shadow() {
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackColor = Color.Black;
			Opacity = 0.3;
		}
		protected override bool ShowWithoutActivation { get { return true; } }
		/// <summary>
		/// Places the shadows of one rectangle of the owner's client area: one strip right of it and one
		/// below it, size pixels wide and moved size pixels off the owner's edges.
		/// </summary>
		public static void CreateShadows(ArrayList shadows, int size, bool hasShadow, Form owner, Rectangle clientRect) {
			Rectangle bounds = owner.RectangleToScreen(clientRect);
			ArrayList rects = new ArrayList();
			rects.Add(bounds);
			MultiRectShadow.CreateMultiRectShadows(shadows, size, hasShadow, owner, rects);
		}
		public static void HideShadows(ArrayList shadows) {
			if(shadows == null) return;
			foreach(Shadow shadow in shadows)
				shadow.Hide();
		}
		public static void DestroyShadows(ArrayList shadows) {
			if(shadows == null) return;
			foreach(Shadow shadow in shadows)
				shadow.Dispose();
			shadows.Clear();
		}
		internal static void Place(ArrayList shadows, int index, Form owner, Rectangle bounds) {
			while(shadows.Count <= index)
				shadows.Add(new Shadow());
			Shadow shadow = (Shadow)shadows[index];
			shadow.Bounds = bounds;
			if(!shadow.Visible) {
				shadow.Owner = owner;
				shadow.Show();
			}
		}
	}
	public static class MultiRectShadow {
		/// <summary>
		/// Places the shadows of several rectangles of the screen that together make the owner's shape; without
		/// hasShadow they are hidden. Shadows left over from a shape with more rectangles are destroyed.
		/// </summary>
		public static void CreateMultiRectShadows(ArrayList shadows, int size, bool hasShadow, Form owner, ArrayList rects) {
			if(!hasShadow || rects == null) {
				Shadow.HideShadows(shadows);
				return;
			}
			int index = 0;
			foreach(Rectangle rect in rects) {
				Shadow.Place(shadows, index++, owner, new Rectangle(rect.Right, rect.Top + size, size, rect.Height));
				Shadow.Place(shadows, index++, owner, new Rectangle(rect.Left + size, rect.Bottom, rect.Width - size, size));
			}
			while(shadows.Count > index) {
				((Shadow)shadows[index]).Dispose();
				shadows.RemoveAt(index);
			}
		}
	}
}
