namespace DevExpress.ZenmeRix.AssemblyParser {
	/// <summary>
	/// A map row (EventMap, PropertyMap) that gives a TypeDef row and the first row of the run of
	/// rows it owns; the run ends where the next map row's run starts.
	/// </summary>
	internal interface IMappingScheme {
		uint Parent { get; }
		uint Start { get; }
	}
}
