namespace DevExpress.SolriNex.StructuralParser
{
	public partial class ElementBuilder
	{
		/// <summary>
		/// The code of the top-level elements, one after another, in the active language.
		/// </summary>
		public string GenerateCode()
		{
			return GenerateCode(null);
		}
		/// <summary>
		/// The code of the top-level elements in the language languageID names (the active one
		/// when it is null).
		/// </summary>
		public string GenerateCode(string languageID)
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();
			ILanguageService language = ParserServices.LanguageService;
			foreach (LanguageElement element in _TopLevelElements)
				code.Append(languageID == null ? language.GenerateElement(element) : language.GenerateElement(element, languageID));
			return code.ToString();
		}
		/// <summary>
		/// The code of the top-level elements, each after as many spaces as precedingWhiteSpaceCount.
		/// </summary>
		public string GenerateCode(string languageID, int precedingWhiteSpaceCount)
		{
			System.Text.StringBuilder code = new System.Text.StringBuilder();
			foreach (LanguageElement element in _TopLevelElements)
				code.Append(ParserServices.LanguageService.GenerateElement(element, languageID, precedingWhiteSpaceCount));
			return code.ToString();
		}
	}
}
