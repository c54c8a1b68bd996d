/*
 * Panels that paint themselves, opaque and double-buffered, in one pass; the derived one can also
 * take focus and handle mouse input itself.
 */
using System.Windows.Forms;
#pragma warning disable 1591
namespace DevExpress.SolriNex.UserControls
{
	public class FlickerFreePanel : Panel
	{
		public FlickerFreePanel()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}
	}

	public class WheelPanel : FlickerFreePanel
	{
		public WheelPanel()
		{
			SetStyle(ControlStyles.Selectable | ControlStyles.UserMouse, true);
		}
	}
}
