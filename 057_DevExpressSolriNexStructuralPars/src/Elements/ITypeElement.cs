namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A type declaration: class, struct, interface, module, enum, delegate.
	/// </summary>
	public interface ITypeElement : IMemberElement
	{
	}
}
