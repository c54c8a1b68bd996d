/*
 * Declares an indexed type-reference-expression collection that exposes no add or remove. An
 * internal modifier interface returns an ITypeReferenceExpression from CreateResolvePoint.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	#region TypeReferenceExpressionCollection
	/// <summary>
	/// This class is used to enumerate TypeReferenceExpression elements.
	/// </summary>
	public interface ITypeReferenceExpressionCollection : ICollection
	{
		int IndexOf(ITypeReferenceExpression t);
		ITypeReferenceExpression this[int index] { get; }
	}
	#endregion

	#region ITypeReferenceExpressionModifier
	/// <summary>
	/// Internal, so only this assembly can implement or call CreateResolvePoint.
	/// </summary>
	internal interface ITypeReferenceExpressionModifier
	{
		ITypeReferenceExpression CreateResolvePoint();
	}
	#endregion
}
