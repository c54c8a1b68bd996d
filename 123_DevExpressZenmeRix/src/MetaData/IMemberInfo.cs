namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// A member of a type: field, method, property or event.
	/// </summary>
	public interface IMemberInfo : IMetaDataInfo {
		ITypeInfo ParentType { get; }
	}
}
