/*
 * Expression element whose single declared member is a type reference expression.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public interface ITypeOfExpression : IExpression, IElement
	{
		ITypeReferenceExpression TypeReference { get; }
	}
}
