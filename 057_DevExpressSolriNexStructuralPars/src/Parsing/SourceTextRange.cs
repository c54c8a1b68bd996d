namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A piece of source read from tokens: its text, its range and the tokens it was read from.
	/// </summary>
	public class SourceTextRange
	{
		string _Text;
		SourceRange _Range;
		readonly TokenQueueBase _Tokens = new TokenQueueBase();

		public SourceTextRange()
		{
			_Text = string.Empty;
		}
		public SourceTextRange(string text, SourceRange range)
		{
			_Text = text;
			_Range = range;
		}
		public override string ToString()
		{
			return _Text;
		}
		public string Text
		{
			get { return _Text; }
			set { _Text = value; }
		}
		public SourceRange Range
		{
			get { return _Range; }
			set { _Range = value; }
		}
		public TokenQueueBase Tokens
		{
			get { return _Tokens; }
		}
	}
}
