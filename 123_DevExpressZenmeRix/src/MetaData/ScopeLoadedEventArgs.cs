using System;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Raised after a scope's data has been loaded.
	/// </summary>
	public delegate void ScopeLoadedEventHandler(object sender, ScopeLoadedEventArgs e);

	/// <summary>
	/// Arguments of the event raised after a scope is loaded.
	/// </summary>
	public class ScopeLoadedEventArgs : EventArgs {
	}
}
