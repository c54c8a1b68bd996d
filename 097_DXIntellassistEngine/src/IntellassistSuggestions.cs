using System;
using DevExpress.SolriNex.Extensions;

namespace DX_IntellassistEngine
{
	/// <summary>
	/// The suggestions of one lookup with the one shown now; cycling wraps around at both ends.
	/// </summary>
	public class IntellassistSuggestions
	{
		private IntellassistSuggestionCollection _Suggestions = new IntellassistSuggestionCollection();
		private int _Index;

		/// <summary>
		/// Takes the lookup's suggestions; the first becomes the current one.
		/// </summary>
		public void SetSuggestions(IntellassistSuggestionCollection suggestions)
		{
			_Suggestions = suggestions ?? new IntellassistSuggestionCollection();
			_Index = 0;
		}

		/// <summary>
		/// Makes the suggestion of this text the current one, where the list holds it.
		/// </summary>
		public void SetSuggestion(string text)
		{
			int index = _Suggestions.IndexOf(text);
			if (index >= 0)
				_Index = index;
		}

		public void Next()
		{
			if (Count > 0)
				_Index = (_Index + 1) % Count;
		}

		public void Previous()
		{
			if (Count > 0)
				_Index = (_Index + Count - 1) % Count;
		}

		public IntellassistSuggestion this[int index]
		{
			get { return _Suggestions[index]; }
		}

		public IntellassistSuggestion Current
		{
			get { return _Index < Count ? _Suggestions[_Index] : null; }
		}

		public int Index { get { return _Index; } }
		public int Count { get { return _Suggestions.Count; } }
	}
}
