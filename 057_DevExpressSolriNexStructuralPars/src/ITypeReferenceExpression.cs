namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An expression that names a type.
	/// </summary>
	public interface ITypeReferenceExpression : IExpression
	{
	}
}
