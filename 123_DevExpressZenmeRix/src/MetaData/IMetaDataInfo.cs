namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// Anything read from metadata that has a name and a display text.
	/// </summary>
	public interface IMetaDataInfo {
		string Name { get; }
		string GetDisplayText();
		string GetDisplayText(DisplayTextOptions options);
	}
}
