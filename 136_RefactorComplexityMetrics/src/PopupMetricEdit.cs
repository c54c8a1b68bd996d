/*
 * A popup container editor whose popup stays open on outside clicks, opens above the editor when
 * there is room, and is clamped horizontally to the screen's working area.
 */
using System;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System.Windows.Forms;
using System.Drawing;

namespace Refactor_ComplexityMetrics {
	public class PopupMetricEdit : PopupContainerEdit {
		public PopupMetricEdit() {
			base.Properties.CloseOnOuterMouseClick = false;
		}
		/// <summary>
		/// Prefers opening upward: the popup moves above topLocation only if its height fits above
		/// Y 0. For example, top Y 100 and height 150 give dy -50, so Y stays 100.
		/// </summary>
		private static Point CalcLocation(Point bottomLocation, Point topLocation, Size popupSize) {
			Point res = topLocation;
			Rectangle workingArea = SystemInformation.VirtualScreen;

			// With several monitors, the working area of the screen holding the editor's bottom
			// edge is used; with one, the whole virtual screen is used.
			if (SystemInformation.MonitorCount > 1) {
				workingArea = SystemInformation.WorkingArea;
				Screen bottomScreen = Screen.FromPoint(bottomLocation);
				Screen topScreen;
				if (bottomLocation == topLocation)
					topScreen = bottomScreen;
				else
					topScreen = Screen.FromPoint(topLocation);

				if(bottomScreen.Equals(topScreen))
					workingArea = topScreen.WorkingArea;
				else
					workingArea = bottomScreen.WorkingArea;
			}
			int dy = topLocation.Y - popupSize.Height;
			if (dy >= 0)
				res.Y -= popupSize.Height;
			// The popup shifts left to keep its right edge in the area; the left clamp runs last,
			// so it wins when the popup is wider than the area.
			if (res.X + popupSize.Width > workingArea.Right)
				res.X = workingArea.Right - popupSize.Width;
			if (res.X < workingArea.Left)
				res.X = workingArea.Left;
			return res;
		}
		protected override Rectangle CalcPopupFormBounds(Size size)
		{
			Point sreenLoc = PointToScreen(Point.Empty);
			sreenLoc.Offset(Properties.PopupOffset.X, Properties.PopupOffset.Y);
			// Bottom edge of the editor, using the AltBounds height when AltBounds is set.
			Point bottomLocation = new Point(
							sreenLoc.X,
							sreenLoc.Y + (this.AltBounds.IsEmpty ? Height : AltBounds.Height)
							);
			Point calcLocation = CalcLocation(bottomLocation, sreenLoc, size);
			return new Rectangle(calcLocation, size);
		}
	}
}
