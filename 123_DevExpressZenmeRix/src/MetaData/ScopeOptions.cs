using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Flags that combine when a scope is opened.
	/// </summary>
	[Flags]
	public enum ScopeOptions {
		None = 0,
		LoadAssemblyReferences = 1,
		/// <summary>
		/// Each option takes its own bit so that options can be OR-ed together.
		/// </summary>
		OpenLocal = 2,
		LoadInternalElements = 4,
		[EditorBrowsable(EditorBrowsableState.Never)]
		LoadPrivateElements = 8,
		[EditorBrowsable(EditorBrowsableState.Never)]
		LoadInvalidTypes = 32,
		/// <summary>
		/// Asks for the types' derived hierarchy to be collected as the scope is read.
		/// </summary>
		CollectDerivedHierarchy = 16,
	}
}
