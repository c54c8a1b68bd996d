#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	#region #InitialzeOptions
	/// <summary>
	/// Bit flags: UseLiteralInitializer is 1 and UseNullInitializer is 2, so both together make 3.
	/// </summary>
	[System.Flags]
	public enum InitialzeOptions {
		None,
		UseLiteralInitializer,
		UseNullInitializer,
		/// <summary>Type names are resolved with the usings in effect at the start element.</summary>
		UsingsAtTextPoint = 4
	}
	#endregion
}
#endregion
