namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Indexes of declaration images in the shared element image list, the same that fields
	/// (19) and events (17) give as numbers.
	/// </summary>
	public enum WinControlImageIndex
	{
		Event = 17,
		Variable = 19
	}
}
