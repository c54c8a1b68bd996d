namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Anything that can carry custom attributes; IsDefined takes the attribute's full type name.
	/// </summary>
	public interface IAttributeSupporter {
		ICustomAttributeInfo[] GetCustomAttributes(bool inherited);
		bool IsDefined(string attribute, bool inherited);
	}
}
