using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Raised by an element that reads itself when its tokens break the language's grammar,
	/// such as a call without its closing parenthesis.
	/// </summary>
	[Serializable]
	public class ParserException : Exception
	{
		public ParserException(string message)
			: base(message)
		{
		}
	}
}
