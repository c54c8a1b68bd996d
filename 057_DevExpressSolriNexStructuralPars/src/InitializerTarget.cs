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
		Expression
	}
}
#endregion
