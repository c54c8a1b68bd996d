using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using RalsaBex.VB90;

namespace RalsaBex
{
	/// <summary>
	/// Reads Visual Basic text into tokens, comments and directives among them, and names the
	/// category of each (a TokenCategory name) that the editor colours it by.
	/// </summary>
	public static class VBTokensHelper
	{
		public static TokenCollection GetTokens(string text)
		{
			if (String.IsNullOrEmpty(text))
				return null;
			TokenCollection result = new TokenCollection();
			foreach (Token token in VB90Scanner.GetAllTokens(text))
				if (token.Type != Tokens.LineTerminator && token.Type != Tokens.EOF)
					result.Add(token);
			return result;
		}
		public static string GetTokenCategory(Token token)
		{
			return GetTokenCategory(token, VisualStudioVersion.VS2008);
		}
		/// <summary>
		/// The category of the token in the version of Visual Basic that comes with the IDE
		/// given: a word that version does not reserve is an identifier.
		/// </summary>
		public static string GetTokenCategory(Token token, VisualStudioVersion version)
		{
			if (token == null)
				return TokenCategory.Text.ToString();
			int type = token.Type;
			if (type == Tokens.SingleLineXmlComment)
				return TokenCategory.XmlComment.ToString();
			if (type == Tokens.SingleLineComment)
				return TokenCategory.Comment.ToString();
			if (VB90Scanner.IsDirective(type))
				return TokenCategory.PreprocessorKeyword.ToString();
			if (type == Tokens.StringLiteral || type == Tokens.CharacterLiteral || type == Tokens.DateLiteral)
				return TokenCategory.String.ToString();
			if (type == Tokens.IntegerLiteral || type == Tokens.FloatingPointLiteral || type == Tokens.SingleLiteral)
				return TokenCategory.Number.ToString();
			if (type == Tokens.Identifier)
				return TokenCategory.Identifier.ToString();
			if (Array.IndexOf(Tokens.Keywords, type) >= 0)
			{
				if (VB90Scanner.GetKeyword(token.Value, GetLanguageVersion(version)) == Tokens.Identifier)
					return TokenCategory.Identifier.ToString();
				return TokenCategory.Keyword.ToString();
			}
			if (token.Value != null && token.Value.Length > 0 && !Char.IsLetterOrDigit(token.Value[0]) && token.Value[0] != '_')
				return TokenCategory.Operator.ToString();
			return TokenCategory.Text.ToString();
		}
		static int GetLanguageVersion(VisualStudioVersion version)
		{
			if (version == VisualStudioVersion.VS2002 || version == VisualStudioVersion.VS2003)
				return 71;
			return version == VisualStudioVersion.VS2005 ? 80 : 90;
		}
	}
}
