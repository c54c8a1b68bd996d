namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Marks the new() constraint (a public parameterless constructor).
	/// </summary>
	public interface INewTypeParameterConstraint : ITypeParameterConstraint
	{
	}
}
