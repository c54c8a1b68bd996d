using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Win32;

namespace DX_IntellassistEngine
{
	/// <summary>
	/// The bar under the caret line that tells which of several suggestions is shown
	/// ("2 of 5: GetValue").
	/// </summary>
	public class IntellassistStatusBar : DescriptionHint
	{
		public IntellassistStatusBar()
		{
			DisplayTime = 0;
		}

		public void Update(IntellassistSuggestions suggestions)
		{
			if (suggestions == null || suggestions.Current == null)
				return;
			Hint = String.Format("{0} of {1}: {2}", suggestions.Index + 1, suggestions.Count, suggestions.Current.Text);
			if (Visible)
				Refresh();
		}

		/// <summary>
		/// Places the bar at a point of the view's client area.
		/// </summary>
		public void PositionInTextView(TextView textView, Point point)
		{
			Location = NativeMethods.ClientToScreen(textView, new POINT(point.X, point.Y));
		}
	}
}
