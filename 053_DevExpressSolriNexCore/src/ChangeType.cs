namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// How the structure of a file changed: an element added, one removed, or one changed in place
	/// (Mixed, with the old and the new element).
	/// </summary>
	public enum ChangeType
	{
		Add,
		Remove,
		Mixed
	}
}
