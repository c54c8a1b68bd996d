using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Measures text as a window draws it.
	/// </summary>
	public class TextDrawHelper
	{
		private TextDrawHelper()
		{
		}

		/// <summary>
		/// The size the text takes drawn in the font on the window's device, trailing spaces
		/// counted.
		/// </summary>
		public static SizeF GetTextBox(string text, IntPtr handle, Font font)
		{
			using (Graphics graphics = Graphics.FromHwnd(handle))
				return SolriNex.Graphics.MeasureString(graphics, text, font);
		}
	}
}
