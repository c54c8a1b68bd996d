namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Reports whether getting the word succeeded.
	/// </summary>
	public enum GetWordResult
	{
		Success,
		Failure,
		/// <summary>The point is on a character of the word found (the same as Success).</summary>
		OnChar = Success,
		/// <summary>
		/// The point stands past the end of its line, where there is no word.
		/// </summary>
		BeyondEndOfLine = 2
	}
}
