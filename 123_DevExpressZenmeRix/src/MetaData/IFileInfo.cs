namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// A file of a multi-file assembly.
	/// </summary>
	public interface IFileInfo : IMetaDataInfo, IAssemblyItem {
		IModuleInfo Resolve();
	}
}
