namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The words and token kinds of a language: which names are its keywords and its standard
	/// types, and which token kinds are numbers. A language extension answers its keyword, number
	/// and built-in type checks from them.
	/// </summary>
	public abstract class LanguageTokensBase
	{
		public abstract bool IsKeyword(string value);
		public abstract bool IsNumber(int tokenType);
		public abstract bool IsStandardType(string typeName);
	}
}
