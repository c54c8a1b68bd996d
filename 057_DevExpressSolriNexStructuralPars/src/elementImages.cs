namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Indexes of namespace images in the shared element image list: a namespace (32, as the
	/// metadata namespaces give it) and a reference to one (53, as extern aliases give it).
	/// </summary>
	public enum elementImages
	{
		namespaceimage = 32,
		referenceimage = 53
	}
}
