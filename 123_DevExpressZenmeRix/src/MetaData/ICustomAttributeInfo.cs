namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// A custom attribute applied to an item; Name is the attribute type's full name.
	/// </summary>
	public interface ICustomAttributeInfo : IMetaDataInfo {
		ITypeInfo Type { get; }
	}
}
