namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// How the file node of a text document stands to its text.
	/// </summary>
	public enum DocumentParseState
	{
		NotParsed,
		Parsed,
		/// <summary>
		/// The text changed since the last parse.
		/// </summary>
		Stale,
		/// <summary>
		/// Parts of the file node were parsed again after changes (incremental parsing).
		/// </summary>
		Incremental,
		Partial,
		ApplyingTextChanges,
		OutOfSyncDueToUncommittedTextChanges,
		ParsedTransientDocument,
		Disposed
	}
}
