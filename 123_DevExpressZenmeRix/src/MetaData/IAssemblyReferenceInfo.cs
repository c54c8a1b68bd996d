namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// A reference to another assembly; Resolve opens it and returns its assembly info, or null
	/// when it cannot be found.
	/// </summary>
	public interface IAssemblyReferenceInfo : IMetaDataInfo, IModuleItem {
		string FullName { get; }
		IAssemblyInfo Resolve();
	}
}
