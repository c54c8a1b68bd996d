/*
 * Paints a small icon at a fixed rectangle in an editor text view and links it to a test element
 * and source point. The constructor records a tooltip screen location and reads a stored opacity
 * setting. Draw paints a faded copy, while DrawSelected paints the image at full opacity. One
 * static tooltip window is shared by all instances, so showing one replaces any other.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Drawing;
using System.Windows.Forms;

namespace CR_UnitTestRunner
{
	public class TileIcon
	{
		private Rectangle _DrawPosition;
		private Point _ToolTipLocation;
		private Image _Image;
		private TestElement _TestElement;
		private SourcePoint _Point;
		private string _ToolTipText;
		/// <summary>
		/// Static, so at most one tooltip is open across every icon.
		/// </summary>
		private static ToolTipWindow _ToolTip;
		private float _TileOpacity;

		#region Constructors
		public
			TileIcon(TextView textView, Rectangle drawPosition, Image image, SourcePoint point, TestElement testElement)
		{
			// Without a text view, every field keeps its default value.
			if (textView == null)
				return;

			_TestElement = testElement;
			_DrawPosition = drawPosition;
			_Image = image;
			_Point = point;
                        // The tooltip is anchored at the icon's top-right corner, converted to
                        // screen coordinates.
                        _ToolTipLocation = textView.ToScreenPoint(new Point(_DrawPosition.X + _DrawPosition.Width, _DrawPosition.Y));
			using (DecoupledStorage storage = DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(@"Editor\Painting", "Member Icons"))
			{
				int memberIconOpacity = storage.ReadInt32("Preferences", "MemberIconOpacity", 165);
				// A higher stored value gives a fainter icon; the default 165 gives 1 - 165/255 ≈
				// 0.35.
				_TileOpacity = 1f - (memberIconOpacity / 255f);
			}
		}
		#endregion
		#region Public Methods
		public void
			Draw(Graphics graphics, Color background)
		{
			if (graphics == null)
				return;

			// Opacity is applied to a clone rather than to _Image, and both temporary images are
			// disposed after drawing.
			using (Image unselectedImage = _Image.Clone() as Image)
                            using (Image pallettedImage = SolriNex.Graphics.SetImageOpacity(unselectedImage, _TileOpacity))
                            {
                                graphics.DrawImage(pallettedImage, DrawPosition.X + 1, DrawPosition.Y + 1);
                            }
		}
		public void
			DrawSelected(Graphics graphics)
		{
			if (graphics == null)
				return;

			graphics.DrawImage(_Image, DrawPosition.X + 1, DrawPosition.Y + 1);
		}
		public override bool
			Equals(object obj)
		{
			TileIcon tileIcon = obj as TileIcon;
			if (tileIcon == null)
				return false;

			// Icons are equal when they share a rectangle, whatever their image or test.
			return DrawPosition == tileIcon.DrawPosition;
		}
		public void
			ShowToolTip()
		{
			if (string.IsNullOrEmpty(_ToolTipText))
				return;

			// Closes any open tooltip before the new one is shown.
			HideToolTip();
			_ToolTip = new ToolTipWindow(_ToolTipText, _ToolTipLocation);
			_ToolTip.Show();
		}
		public static void
			HideToolTip()
		{
			if (_ToolTip == null)
				return;

			_ToolTip.Hide();
			_ToolTip = null;
		}
		#endregion
		#region Public Properties
		public Rectangle
			DrawPosition
		{
			get { return _DrawPosition; }
		}
                public SourcePoint
                        Point
                {
                        get { return _Point; }
                }
		public string
			ToolTipText
		{
			get { return _ToolTipText; }
			set { _ToolTipText = value; }
		}
		#endregion
	}
}
