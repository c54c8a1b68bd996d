/*
 * Keeps a process-wide, lazily created table that maps a section name, then an item name, to a
 * demandable item's TriggersLoad flag. SetTriggersLoadValue records the item's current value and
 * creates the section's inner table on first use. Later calls for the same section and name
 * overwrite it.
 */
#region Using directives

using System.Collections;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Diagnostics.Loader;

#endregion

namespace DevExpress.ZenmeRix.Loader {
	internal sealed class UserDemandableItemData {
		static Hashtable _Table;
		private UserDemandableItemData() { }
		static Hashtable Table {
			get {
				if(_Table == null) {
					_Table = new Hashtable();
				}
				return _Table;
			}
		}
		static void AddTriggersLoadValue(string sectionName, string keyName, bool value) {
			Hashtable hashTable = (Hashtable)Table[sectionName];
			if(hashTable == null) {
				hashTable = new Hashtable();
				Table.Add(sectionName, hashTable);
			}
			hashTable[keyName] = value;
		}
		internal static void SetTriggersLoadValue(DemandableItem item) {
			string sectionName = item.SectionName;
			string keyName = item.Name;
			bool value = item.TriggersLoad;
			Hashtable hashTable = (Hashtable)Table[sectionName];
			if(hashTable == null) {
				AddTriggersLoadValue(sectionName, keyName, value);
				return;
			}
			hashTable[keyName] = value;
		}
	}
}
