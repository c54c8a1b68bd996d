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
		LeftRightWithStartEnd,
		/// <summary>The names the Embeddings options page uses: a new embedding's style and
		/// the one that puts text on all sides.</summary>
		Normal = TopBottom,
		AllSides = Surround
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
