#region #ScopeReferencesFlags

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// Bit values; any further option would take 1 &lt;&lt; 1 and up.
	/// </summary>
	public enum ScopeReferencesFlags {
		None           = 0,
		ResolveLocals  = 1 << 0,
		/// <summary>
		/// References that have no declaration are kept in the result too (with none).
		/// </summary>
		ResolveUndeclaredReferences = 1 << 1,
	}
}
#endregion
