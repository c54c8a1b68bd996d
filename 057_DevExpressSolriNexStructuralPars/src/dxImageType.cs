namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Indexes of statement images in the shared element image list, the same that the other
	/// elements give as numbers (Abort 79, Finally 21; the loops' image for an iterator, the
	/// cases' image for a switch).
	/// </summary>
	public enum dxImageType
	{
		Switch = 3,
		Finally = 21,
		Iterator = 24,
		EndTag = 79,
		Return = 82
	}
}
