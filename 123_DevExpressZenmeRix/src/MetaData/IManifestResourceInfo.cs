namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// A resource listed in the assembly manifest.
	/// </summary>
	public interface IManifestResourceInfo : IMetaDataInfo, IAssemblyItem {
	}
}
