namespace DevExpress.SolriNex.Extensions
{
	/// <summary>
	/// The key that accepted an Intellassist suggestion.
	/// </summary>
	public enum AcceptKey
	{
		Unknown,
		None,
		Enter,
		ShiftEnter,
		Dot,
		Paren
	}
}
