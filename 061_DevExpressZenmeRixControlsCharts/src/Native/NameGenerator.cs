/*
 * Returns baseName followed by the smallest counter from 1 upward that no list entry equals
 * exactly, e.g. "Series2" when only "Series1" is taken.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.Charts.Native {
	public static class NameGenerator {
		static bool TestName(IList<string> nameList, string name) {
			for (int i = 0; i < nameList.Count; i++) {
				if (nameList[i] == name)
					return false;
			}
			return true;
		}
		public static string UniqueName(string baseName, IList<string> nameList) {
			string result = null;
			int id = 1;
			do {
				result = baseName + Convert.ToString(id++);
			} while (!TestName(nameList, result));
			return result;
		}
	}
}
