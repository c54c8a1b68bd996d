namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Whether an attribute's name gets the "Attribute" suffix when the name of its class is formed.
	/// </summary>
	public enum AttributeSyffixAppendOptions
	{
		DoNotAppend,
		AppendIfAbsent,
		Always
	}
}
