namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Where an embedding puts its text: lines above and below the selected lines (TopBottom),
	/// text left and right of the selected text (LeftRight), or either (Surround); StartEnd
	/// embeddings work on the selected lines like TopBottom.
	/// </summary>
	public enum EmbeddingStyle
	{
		TopBottom,
		LeftRight,
		Surround,
		StartEnd,
		LeftRightWithStartEnd
	}

	/// <summary>
	/// Whether embedded text is formatted.
	/// </summary>
	public enum FormatStyle
	{
		Default,
		None
	}
}
