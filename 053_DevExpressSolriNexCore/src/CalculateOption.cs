namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// When a code metric is calculated: on the user's request, after each parse, or on a parse
	/// followed by a refresh after the parse or after the caret moves.
	/// </summary>
	public enum CalculateOption
	{
		UserInvoke,
		Parsing,
		ParseAndRefreshAfterParse,
		ParseAndRefreshAfterCaretMoved
	}
}
