namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Marks the class constraint (reference types only).
	/// </summary>
	public interface IClassTypeParameterConstraint : ITypeParameterConstraint
	{
	}
}
