using DevExpress.SolriNex.StructuralParser;

namespace BradaLor {
	/// <summary>
	/// A token of markup that knows its category for coloring (the HtmlParser's tokens when
	/// SetTokensCategory is set).
	/// </summary>
	public class CategorizedToken : Token {
		TokenCategory _Category;

		public CategorizedToken(int line, int column, int endLine, int endColumn, int type, string value, TokenCategory category)
			: base(line, column, endLine, endColumn, type, value) {
			_Category = category;
		}
		/// <summary>
		/// The name of the token's category (TokenCategory), as LanguageParserBase.GetTokenCategory
		/// gives it.
		/// </summary>
		public string GetTokenCategory() {
			return _Category.ToString();
		}
	}
}
