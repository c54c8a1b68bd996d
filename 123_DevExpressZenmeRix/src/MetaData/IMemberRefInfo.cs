namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// A reference to a field or method of another type or module; Parent is that type or module.
	/// </summary>
	public interface IMemberRefInfo : IMetaDataInfo, IModuleItem {
		IMetaDataInfo Parent { get; }
	}
}
