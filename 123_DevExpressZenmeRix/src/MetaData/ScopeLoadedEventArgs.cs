namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Raised after a scope's data has been loaded.
	/// </summary>
	public delegate void ScopeLoadedEventHandler(object sender, ScopeLoadedEventArgs e);

}
