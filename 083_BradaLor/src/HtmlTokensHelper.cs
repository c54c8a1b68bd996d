/*
 * Tokenizes markup text with HtmlParser, switching it to XML mode for LanguageKind.Xml and having
 * it tag tokens with categories, then reports a token's category.
 */
using DevExpress.SolriNex.StructuralParser;

namespace BradaLor {
	public enum LanguageKind { Unknown, Xml, Html }

	public class HtmlTokensHelper {
		public static TokenCollection GetTokens(string code) {
			return GetTokens(code, LanguageKind.Html);
		}
		public static TokenCollection GetTokens(string code, LanguageKind languageKind) {
			// Null or empty code yields null rather than an empty collection.
			if (code == null || code.Length == 0)
				return null;
			ISourceReader reader = new SourceStringReader(code, 1, 1);
			HtmlParser parser = new HtmlParser(languageKind == LanguageKind.Xml);
			parser.SetTokensCategory = true;
			parser.Parse(reader);
			return parser.SavedTokens;
		}
		public static string GetTokenCategory(Token token) {
			CategorizedToken categorizedToken = token as CategorizedToken;
			if (categorizedToken != null)
				return categorizedToken.GetTokenCategory();
			// Tokens that carry no category fall back to "Text".
			return "Text";
		}
	}
}
