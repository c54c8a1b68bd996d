namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Matches a name's capital letters (and digits) against a typed mask of capitals: "GFN" accepts
	/// GetFileName (its letters "GFN"). A mask holding anything else (a lower-case letter, a
	/// wildcard) accepts no name.
	/// </summary>
	public class CamelCaseFilter
	{
		string _Mask;

		public CamelCaseFilter(string mask)
		{
			_Mask = IsUpperCaseMask(mask) ? mask : string.Empty;
		}

		static bool IsUpperCaseMask(string mask)
		{
			if (string.IsNullOrEmpty(mask))
				return false;
			for (int i = 0; i < mask.Length; i++)
			{
				char ch = mask[i];
				if (!char.IsDigit(ch) && !(char.IsLetter(ch) && char.IsUpper(ch)))
					return false;
			}
			return true;
		}

		/// <summary>
		/// With fromStart the name's letters must begin with the mask ("GF" accepts "GFN"); else the
		/// mask's letters must stand among the name's in their order ("GN" accepts "GFN").
		/// </summary>
		public bool Accept(string upperCaseLetters, bool fromStart)
		{
			if (_Mask.Length == 0 || string.IsNullOrEmpty(upperCaseLetters))
				return false;
			if (fromStart)
				return upperCaseLetters.StartsWith(_Mask, System.StringComparison.Ordinal);
			int position = 0;
			for (int i = 0; i < upperCaseLetters.Length && position < _Mask.Length; i++)
				if (upperCaseLetters[i] == _Mask[position])
					position++;
			return position == _Mask.Length;
		}
	}
}
