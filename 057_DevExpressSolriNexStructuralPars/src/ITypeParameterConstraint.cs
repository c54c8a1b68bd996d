namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A constraint on a type parameter (class, struct, new(), or a named type).
	/// </summary>
	public interface ITypeParameterConstraint : IElement
	{
	}
}
