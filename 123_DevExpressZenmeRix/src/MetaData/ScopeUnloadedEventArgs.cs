using System;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Raised after a scope is unloaded.
	/// </summary>
	public delegate void ScopeUnloadedEventHandler(object sender, ScopeUnloadedEventArgs e);
	/// <summary>
	/// Arguments of the event raised after a scope is unloaded.
	/// </summary>
	public class ScopeUnloadedEventArgs : EventArgs {
	}
}
