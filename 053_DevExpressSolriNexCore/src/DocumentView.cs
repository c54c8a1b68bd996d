namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The view of a document to activate: its code editor or its designer.
	/// </summary>
	public enum DocumentView
	{
		Code,
		Design
	}
}
