namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Raised after a scope is closed.
	/// </summary>
	public delegate void ScopeClosedEventHandler(object sender, ScopeClosedEventArgs e);
}
