using System.Drawing;
using DevExpress.SolriNex.Core;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// An editor colour item that the summary tile is painted in: its colour and weight, read again from the
	/// editor's fonts and colours before each paint.
	/// </summary>
	class VsSetting
	{
		public static readonly VsSetting PlainText = new VsSetting("Plain Text");
		public static readonly VsSetting Keyword = new VsSetting("Keyword");

		readonly string _Name;
		Color _ForegroundColor = SystemColors.WindowText;
		bool _IsBold;

		VsSetting(string name)
		{
			_Name = name;
		}
		/// <summary>Reads the colours again, so a changed colour scheme shows in the next paint.</summary>
		public static void PrepareToPaint()
		{
			PlainText.Refresh(SolriNex.VSSettings.PlainText);
			Keyword.Refresh(SolriNex.VSSettings.Keyword);
		}
		void Refresh(FontAndColorSetting setting)
		{
			if (setting == null)
				return;
			_ForegroundColor = setting.ForegroundColor;
			_IsBold = setting.IsBold;
		}
		public string Name { get { return _Name; } }
		public Color ForegroundColor { get { return _ForegroundColor; } }
		public bool IsBold { get { return _IsBold; } }
	}
}
