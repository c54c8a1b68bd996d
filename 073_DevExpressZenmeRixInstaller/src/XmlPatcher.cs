/*
 * Applies each patch in list order to one file path. Every patch loads, changes and saves that
 * file itself, so later patches see the results of earlier ones.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DevExpress.ZenmeRix.Installer {
	#region Patcher
	public class XmlPatcher {
		string _FilePath;
		List<PatchInfo> _Patches;
		public XmlPatcher(List<PatchInfo> patches, string filePath) {
			_FilePath = filePath;
			_Patches = patches;
		}
		public void Patch() {
			foreach (PatchInfo patch in _Patches)
				patch.Patch(_FilePath);
		}
	}
	#endregion
}
