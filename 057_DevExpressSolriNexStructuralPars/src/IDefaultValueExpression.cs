/*
 * Default value expression node that exposes the type reference it applies to.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public interface IDefaultValueExpression : IExpression, IElement {
		ITypeReferenceExpression TypeReference { get; }
	}
}
