/*
 * Holds a resource file path and two flags recording whether the resource file and its designer
 * file were added.
 */
namespace Refactor_Resources {
	using DevExpress.SolriNex.Core;


	class ResourceInfo {
		string _ResourceFilePath;
		bool _DesignerFileAdded;
		bool _ResourceFileAdded;

		public bool DesignerFileAdded {
			get { return _DesignerFileAdded; }
			set { _DesignerFileAdded = value; }
		}

		public string ResourceFilePath {
			get { return _ResourceFilePath; }
			set { _ResourceFilePath = value; }
		}

		public bool ResourceFileAdded {
			get { return _ResourceFileAdded; }
			set { _ResourceFileAdded = value; }
		}

	}
}
