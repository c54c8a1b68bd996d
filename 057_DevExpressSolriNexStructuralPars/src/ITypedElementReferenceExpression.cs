namespace DevExpress.SolriNex.StructuralParser
{
	#region TypedElementReferenceExpression
	/// <summary>
	/// This class represents reference to a typed element.
	/// </summary>
	public interface ITypedElementReferenceExpression : IElementReferenceExpression, IReferenceExpression
	{
		/// <summary>
		/// Returns type character.
		/// </summary>
		char TypeCharacter { get; }
	}
	#endregion
}
