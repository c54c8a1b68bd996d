namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Raised after a scope is opened.
	/// </summary>
	public delegate void ScopeOpenedEventHandler(object sender, ScopeOpenedEventArgs e);
}
