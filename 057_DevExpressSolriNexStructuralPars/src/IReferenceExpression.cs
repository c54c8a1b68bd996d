using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// This class represents a reference expression. Reference expression - is an expression that specifies the name of any managed code entity.
	/// </summary>
	public interface IReferenceExpression : IExpression, IElement, IGenericExpression, IWithSource
	{
		/// <summary>
		/// Full name of referenced entity part.
		/// </summary>
		string FullSignature { get; }
		/// <summary>
		/// The expression before dot.
		/// </summary>
		IExpression NameQualifier { get; }
		/// <summary>
		/// Hidden from editor completion; not meant for general use by callers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool IsMulOperator { get; }
	}
}
