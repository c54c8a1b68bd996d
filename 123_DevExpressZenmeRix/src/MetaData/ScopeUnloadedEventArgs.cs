namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Raised after a scope is unloaded.
	/// </summary>
	public delegate void ScopeUnloadedEventHandler(object sender, ScopeUnloadedEventArgs e);
}
