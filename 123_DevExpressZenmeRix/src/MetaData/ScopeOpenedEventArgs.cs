using System;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Raised after a scope is opened.
	/// </summary>
	public delegate void ScopeOpenedEventHandler(object sender, ScopeOpenedEventArgs e);
	/// <summary>
	/// Arguments of the event raised after a scope is opened.
	/// </summary>
	public class ScopeOpenedEventArgs : EventArgs {
	}
}
