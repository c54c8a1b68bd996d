using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.Win32;

namespace DX_IntellassistEngine
{
	/// <summary>
	/// The hint of the current suggestion, shown under the caret line while Intellassist is active.
	/// </summary>
	public class IntellassistHintWindow : DescriptionHint
	{
		private int _ImageIndex = -1;

		public IntellassistHintWindow()
		{
			DisplayTime = 0;
		}

		/// <summary>
		/// Sizes the window to its text; refresh repaints it now.
		/// </summary>
		public void Update(bool refresh)
		{
			Hint = Text ?? String.Empty;
			if (refresh && Visible)
				Refresh();
		}

		public void Update(IntellassistSuggestion suggestion, bool refresh)
		{
			if (suggestion != null)
			{
				Text = suggestion.Hint;
				_ImageIndex = suggestion.ImageIndex;
			}
			Update(refresh);
		}

		/// <summary>
		/// Places the window at a point of the view's client area.
		/// </summary>
		public void PositionInTextView(TextView textView, Point point)
		{
			Location = NativeMethods.ClientToScreen(textView, new POINT(point.X, point.Y));
		}

		public int ImageIndex
		{
			get { return _ImageIndex; }
			set { _ImageIndex = value; }
		}
	}
}
