/*
 * A check box control that also carries a display name and a set of language element types, kept
 * in an ArrayList built on demand.
 */
namespace Refactor_ComplexityMetrics {
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.Common;

	public class CheckButton : CheckBox {
		string _DisplayName = string.Empty;
		private ArrayList _NoSupportedElementTypes;

		public CheckButton() {
		}

		public string DisplayName {
			get {
				return _DisplayName;
			}
			set {
				_DisplayName = value;
			}
		}
		
		public ArrayList NoSupportedElementTypes {
			get { return _NoSupportedElementTypes; }
		}

		/// <summary>
		/// Until the first call the list is null, so readers of NoSupportedElementTypes must handle
		/// null; duplicates are skipped, so each type is stored once.
		/// </summary>
		public void AddNoSupportedElementType(LanguageElementType elementType) {
			if (_NoSupportedElementTypes == null) {
				_NoSupportedElementTypes = new ArrayList();
			}
			if (!_NoSupportedElementTypes.Contains(elementType)) {
				_NoSupportedElementTypes.Add(elementType);
			}
		}
	}
}
