using System.Collections;

namespace TelraTro.CppParser
{
	/// <summary>
	/// The errors a generated parser reports: each syntax error by its number (the text is the
	/// parser's GetSyntaxErrorText), each other error by its message, at its line and column.
	/// </summary>
	public abstract class ParserErrorsBase
	{
		readonly ArrayList _Messages = new ArrayList();

		protected abstract string GetSyntaxErrorText(int n);

		public void SynErr(int line, int column, int n)
		{
			Error(line, column, GetSyntaxErrorText(n));
		}
		public void Error(int line, int column, string message)
		{
			_Messages.Add(string.Format("({0},{1}): {2}", line, column, message));
		}
		public int Count
		{
			get { return _Messages.Count; }
		}
		/// <summary>
		/// The messages in the order they were reported, each "(line,column): text".
		/// </summary>
		public ArrayList Messages
		{
			get { return _Messages; }
		}
	}
}
