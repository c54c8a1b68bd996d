namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// What ITextBuffer.Format did.
	/// </summary>
	public enum FormatResult
	{
		NotFormatted,
		Formatted
	}
}
