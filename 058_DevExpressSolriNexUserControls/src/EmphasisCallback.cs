namespace DevExpress.SolriNex.UserControls
{
	/// <summary>Returns the depth (emphasis) of code at the given column.</summary>
	public delegate CodeEmphasis EmphasisCallback(int column);
}
