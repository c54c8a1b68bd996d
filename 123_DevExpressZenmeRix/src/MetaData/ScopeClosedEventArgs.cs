using System;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Raised after a scope is closed.
	/// </summary>
	public delegate void ScopeClosedEventHandler(object sender, ScopeClosedEventArgs e);
	/// <summary>
	/// Arguments of the event raised after a scope is closed.
	/// </summary>
	public class ScopeClosedEventArgs : EventArgs {
	}
}
