namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An attribute applied to a declaration.
	/// </summary>
	public interface IAttributeElement : IElement
	{
	}
}
