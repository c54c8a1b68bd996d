using System;
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The text editor's items as the host ships them, for a name that the host's categories do
	/// not hold (or while the host has no fonts and colors to read).
	/// </summary>
	public static class DefaultFontAndColorSettings
	{
		/// <summary>
		/// The item of that name in the editor's default colours; an item the defaults do not know
		/// is drawn as plain text.
		/// </summary>
		public static FontAndColorSetting ByName(string name)
		{
			switch (name)
			{
				case "Selected Text":
					return new FontAndColorSetting(name, SystemColors.HighlightText, SystemColors.Highlight);
				case "Inactive Selected Text":
					return new FontAndColorSetting(name, SystemColors.InactiveCaptionText, SystemColors.InactiveCaption);
				case "Comment":
					return new FontAndColorSetting(name, Color.Green, Color.White);
				case "Keyword":
					return new FontAndColorSetting(name, Color.Blue, Color.White);
				case "String":
					return new FontAndColorSetting(name, Color.FromArgb(0xA3, 0x15, 0x15), Color.White);
				case "Preprocessor Keyword":
					return new FontAndColorSetting(name, Color.Blue, Color.White);
				case "Indicator Margin":
					return new FontAndColorSetting(name, Color.Black, SystemColors.Control);
				case "Line Numbers":
					return new FontAndColorSetting(name, Color.Teal, Color.White);
				default:
					return new FontAndColorSetting(name, Color.Black, Color.White);
			}
		}
	}
}
