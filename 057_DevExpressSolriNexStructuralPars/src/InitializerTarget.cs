#region #InitializerTarget
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Stored as a byte; Ancestor is zero, so an unset target reads as Ancestor.
	/// </summary>
	public enum InitializerTarget : byte
	{
		Ancestor,
		ThisClass,
		Expression,
		/// <summary>No target: the element is not a constructor initializer.</summary>
		None,
		Base = Ancestor,
		This = ThisClass
	}
}
#endregion
