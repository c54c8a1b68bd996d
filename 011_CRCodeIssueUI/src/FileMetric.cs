/*
 * Holds one label, value and optional icon resource path for a hint row; null inputs become empty
 * strings, and the value's text is fixed with ToString when the row is built.
 */
namespace CR_CodeIssueUI {
	public class FileMetric {
		private string _Name;
		private string _Value;
		private string _IconPath;

		public FileMetric(string name, object value)
			: this(name, value, string.Empty) { }

		public FileMetric(string name, object value, string iconPath) {
			if (name == null) {
				name = string.Empty;
			}
			if (value == null) {
				value = string.Empty;
			}
			if (iconPath == null) {
				iconPath = string.Empty;
			}

			_Name = name;
			_Value = value.ToString();
			_IconPath = iconPath;
		}

		public string Name {
			get {
				return _Name;
			}
		}
		public string Value {
			get {
				return _Value;
			}
		}
		public string IconPath {
			get {
				return _IconPath;
			}
		}
	}
}
