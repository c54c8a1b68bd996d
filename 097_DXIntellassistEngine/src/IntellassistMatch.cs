using System;
using DevExpress.SolriNex.Core;

namespace DX_IntellassistEngine
{
	/// <summary>
	/// The identifier being completed at the caret: Left is the part typed before the caret, Right
	/// the identifier characters after it, FarLeft the rest of the line before Left.
	/// </summary>
	public class IntellassistMatch
	{
		private string _Left = String.Empty;
		private string _Right = String.Empty;
		private string _FarLeft = String.Empty;

		static bool IsIdentifierChar(char ch)
		{
			return char.IsLetterOrDigit(ch) || ch == '_';
		}

		/// <summary>
		/// Reads the three parts from the text around the caret of the active view.
		/// </summary>
		public void Calculate()
		{
			string leftText = SolriNex.Caret.LeftText ?? String.Empty;
			string rightText = SolriNex.Caret.RightText ?? String.Empty;
			int start = leftText.Length;
			while (start > 0 && IsIdentifierChar(leftText[start - 1]))
				start--;
			_Left = leftText.Substring(start);
			_FarLeft = leftText.Substring(0, start);
			int end = 0;
			while (end < rightText.Length && IsIdentifierChar(rightText[end]))
				end++;
			_Right = rightText.Substring(0, end);
		}

		public void SetLeft(string left)
		{
			_Left = left ?? String.Empty;
		}

		public void SetRight(string right)
		{
			_Right = right ?? String.Empty;
		}

		public string Left { get { return _Left; } }
		public string Right { get { return _Right; } }
		public string FarLeft { get { return _FarLeft; } }
	}
}
