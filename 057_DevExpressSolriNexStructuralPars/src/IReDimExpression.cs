using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents ReDim expression.
	/// </summary>
	public interface IReDimExpression : IExpression, IElement
	{
		/// <summary>
		/// ReDim modifiers.
		/// </summary>
		ICollection Modifiers { get; }
		/// <summary>
		/// Redimmed expression.
		/// </summary>
		IExpression Expression { get; }
	}
}
