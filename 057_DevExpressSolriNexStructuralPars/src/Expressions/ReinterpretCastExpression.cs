/*
 * Node for C++'s reinterpret_cast that reuses the type and target fields of TypeCastExpression. It
 * overrides Clone so that copies keep this type, and it overrides ElementType. It inherits
 * Resolve, so the resolver receives it through the TypeCastExpression overload.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// C++'s reinterpret_cast&lt;T&gt;(target).
	/// </summary>
	[Serializable]
	public class ReinterpretCastExpression : TypeCastExpression
	{
		public ReinterpretCastExpression()
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ReinterpretCastExpression result = new ReinterpretCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ReinterpretCastExpression; }
		}
	}
}
