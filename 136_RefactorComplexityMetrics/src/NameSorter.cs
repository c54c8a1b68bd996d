namespace Refactor_ComplexityMetrics {
	using System;
	using System.Collections;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Common;

	/// <summary>
	/// Sort SourceItem list by name, when Sort Option = ByName.
	/// </summary>
	internal class NameSorter : IComparer {
		// Get element name.
		string GetElementName(object x) {
			string elementName = ((LanguageElement)x).Name;
			// Accessors drop their get_ or set_ prefix so they sort next to their property name.
			if (x is Get) {
				if (elementName.StartsWith("get_")) {
					elementName = elementName.Remove(0, 4);
				}
			} else if (x is Set) {
				if (elementName.StartsWith("set_")) {
					elementName = elementName.Remove(0, 4);
				}
			}
			return elementName;
		}

		#region IComparer Members
		// Compare two elements by name.
		public int Compare(object x, object y) {
			// Uses culture-sensitive comparison; a null name sorts before any other.
			return string.Compare(GetElementName(x), GetElementName(y));	
		}

		#endregion
	}
}
