namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The side of a point on which a highlighter looks for the identifier to mark.
	/// </summary>
	public enum IdentifierSearchDirection
	{
		Left,
		Right
	}
}
