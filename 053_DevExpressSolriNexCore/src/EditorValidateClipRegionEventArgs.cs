using System.Collections;
using System.Drawing;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Raised before the editor paints a view. The clip region is the part of the view the editor
	/// is about to paint; a handler that draws over the editor validates the areas it draws on,
	/// and ValidateAllAreas takes them out of the region, so that the editor leaves them as they
	/// are.
	/// </summary>
	public class EditorValidateClipRegionEventArgs : BaseEditorPaintEventArgs
	{
		private HRGN _ClipRegion;
		private ArrayList _Areas = new ArrayList();

		public EditorValidateClipRegionEventArgs(TextView textView, HRGN clipRegion)
			: base(textView)
		{
			_ClipRegion = clipRegion;
		}

		public void ValidateRectangle(Rectangle rectangle)
		{
			if (rectangle.Width > 0 && rectangle.Height > 0)
				_Areas.Add(rectangle);
		}

		/// <summary>
		/// Validates the area of text drawn at a line and column; a framed or underlined text takes
		/// a pixel more on each side.
		/// </summary>
		public void ValidateText(string text, int line, int column, LineStyle style)
		{
			Point point;
			if (string.IsNullOrEmpty(text) || !GetPoint(line, column, out point))
				return;
			Rectangle area = new Rectangle(point, new Size(TextView.GetTextExtent(text).Width, LineHeight));
			if (style != LineStyle.None)
				area.Inflate(1, 1);
			ValidateRectangle(area);
		}

		/// <summary>
		/// Takes the validated areas out of the clip region.
		/// </summary>
		public void ValidateAllAreas()
		{
			if (_ClipRegion.IsEmpty)
				return;
			foreach (Rectangle area in _Areas)
			{
				HRGN areaRegion = NativeMethods.CreateRectRgn(area);
				try
				{
					NativeMethods.CombineRgn(_ClipRegion, _ClipRegion, areaRegion, RegionCombineMode.Diff);
				}
				finally
				{
					NativeMethods.DeleteObject(areaRegion);
				}
			}
			_Areas.Clear();
		}
	}

	/// <summary>
	/// Raised for each language element in view while a view's clip region is validated.
	/// </summary>
	public class EditorValidateLanguageElementClipRegionEventArgs : NodeIterationEventArgs
	{
		private EditorValidateClipRegionEventArgs _ValidateClipRegionArgs;

		internal EditorValidateLanguageElementClipRegionEventArgs(EditorValidateClipRegionEventArgs validateClipRegionArgs)
			: base(null)
		{
			_ValidateClipRegionArgs = validateClipRegionArgs;
		}

		public EditorValidateClipRegionEventArgs ValidateClipRegionArgs
		{
			get { return _ValidateClipRegionArgs; }
		}
	}
}
