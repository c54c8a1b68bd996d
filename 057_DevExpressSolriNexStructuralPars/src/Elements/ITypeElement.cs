namespace DevExpress.SolriNex.StructuralParser
{
	public interface ITypeElement : IMemberElement
	{
		/// <summary>
		/// True when this type is, or derives from, the type named fullTypeName.
		/// </summary>
		bool Is(ISourceTreeResolver resolver, string fullTypeName);
	}
}
