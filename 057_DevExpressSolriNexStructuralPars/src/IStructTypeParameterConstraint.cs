namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Marks the struct constraint (value types only).
	/// </summary>
	public interface IStructTypeParameterConstraint : ITypeParameterConstraint
	{
	}
}
