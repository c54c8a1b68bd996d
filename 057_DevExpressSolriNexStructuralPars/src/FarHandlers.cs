namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A find-all-references search starts for the declaration.
	/// </summary>
	public delegate void FarStartHandler(object sender, IElement declaration);
	/// <summary>
	/// A find-all-references search found one more reference.
	/// </summary>
	public delegate void FarReferenceFoundHandler(object sender, IElement reference);
	/// <summary>
	/// A find-all-references search ended with the references it found.
	/// </summary>
	public delegate void FarStopHandler(object sender, IElementCollection references);
}
