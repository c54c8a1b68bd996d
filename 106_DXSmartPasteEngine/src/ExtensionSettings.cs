namespace DX_SmartPasteEngine
{
	using DevExpress.SolriNex.Extensions;

	/// <summary>
	/// The setup of one smart paste extension: the most clipboard lines it is asked for. The options
	/// page lists these by the extension's name.
	/// </summary>
	public class ExtensionSettings
	{
		public const int DefaultMaxLineThreshold = 100;

		private readonly SmartPasteExtension _Extension;
		private int _MaxLineThreshold = DefaultMaxLineThreshold;

		public ExtensionSettings(SmartPasteExtension extension)
		{
			_Extension = extension;
		}

		public SmartPasteExtension Extension
		{
			get { return _Extension; }
		}

		public int MaxLineThreshold
		{
			get { return _MaxLineThreshold; }
			set { _MaxLineThreshold = value; }
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(_Extension.DisplayName))
				return _Extension.DisplayName;
			return _Extension.ExtensionName;
		}
	}
}
