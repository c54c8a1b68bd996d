namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// An assembly; FullName is its display name with version, culture and public key token.
	/// </summary>
	public interface IAssemblyInfo : IMetaDataInfo {
		string FullName { get; }
	}
}
