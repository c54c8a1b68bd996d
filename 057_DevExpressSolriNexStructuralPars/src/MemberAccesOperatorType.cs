#region #MemberAccesOperatorType
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Default is zero, so an unset field means the ordinary member access.
	/// </summary>
	public enum MemberAccesOperatorType
	{
		Default,
		Object = Default,
		Nested,	// VC++ - :: operator
		Pointer,	// C++ - -> operator
		// The names the refactorings use for a static member, an enum's member or a namespace's part (C++ ::).
		StaticMemberAccessOperator = Nested,
		DirectAccess = Nested,
		SpotNotation = Nested,
		// The names the refactorings use for the . operator (an instance member).
		PointSeparated = Default,
		// The names Decompose Parameter uses for the . and -> operators.
		Dot = Default,
		UnaryPointer = Pointer
	}
}
#endregion
