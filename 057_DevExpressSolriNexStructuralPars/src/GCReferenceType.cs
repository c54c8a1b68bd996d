namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// How a C++ type reference holds its object: None for an ordinary (native) reference, a
	/// pointer or handle, or the managed kind written before the type.
	/// </summary>
	public enum GCReferenceType
	{
		None,
		Pointer,
		Handle,
		Nested,
		Modifier,
		Platform,
		Value,
		Default,
		CPlusPlus
	}
}
