namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// Where the selected item stands among its neighbours, which tells a reorder selector which
	/// arrows to draw: the item can move both ways from the middle, only one way from the first or
	/// the last place, and not at all from None or MovableStateNone.
	/// </summary>
	public enum SelectorPosition
	{
		None,
		Before,
		First,
		Middle,
		Last,
		Left,
		Right,
		Up,
		Down,
		CenterAtPoint,
		MovableStateNone,
		MovableStateLeft,
		MovableStateRight,
		NonParameter
	}
}
