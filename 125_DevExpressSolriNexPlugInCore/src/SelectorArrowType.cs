namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// The shape of the arrows a reorder selector draws around the selected item.
	/// </summary>
	public enum SelectorArrowType
	{
		Default,
		Bezier,
		Direct,
		LeftRight,
		ArrowsRight,
		RoundArrows
	}
}
