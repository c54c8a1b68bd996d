/*
 * Holds report items in a typed list with lookups, in-place sorting and binary save and load.
 * Lookups by item compare references, while lookups by name return the first exact match or null.
 * LoadFromFile deserializes through a binder that accepts only the report types and returns an
 * empty collection on any failure.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DevExpress.SolriNex.Core.Testing {
	[Serializable]
	public class TestReportItemCollection : CollectionBase {
		public TestReportItemCollection() {
		}
		/// <summary>
		/// Copies the item references, not the items.
		/// </summary>
		public TestReportItemCollection(TestReportItemCollection items) {
			AddRange(items);
		}
		public int Add(TestReportItem item) {
			return List.Add(item);
		}
		public void AddRange(TestReportItemCollection items) {
			foreach(TestReportItem item in items)
				List.Add(item);
		}
		public int IndexOf(TestReportItem item) {
			for(int index = 0; index < List.Count; index++)
				if (this[index] == item)
					return index;
			return -1;
		}
		public void Insert(int index, TestReportItem item) {
			List.Insert(index, item);
		}
		public void Remove(TestReportItem item) {
			List.Remove(item);
		}
		public TestReportItem Find(TestReportItem item) {
			foreach(TestReportItem info in this)
				if (info == item)
					return info;
			return null;
		}
		public TestReportItem FindByName(string name) {
			foreach(TestReportItem info in this)
				if (info.Name == name)
					return info;
			return null;
		}
		public bool Contains(TestReportItem item) {
			return Find(item) != null;
		}
		public TestReportItem this[int index] {
			get { return (TestReportItem)List[index]; }
			set { List[index] = value; }
		}
		public TestReportItem this[string name] {
			get { 
				foreach(TestReportItem info in this) {
					if(info.Name == name)
						return info;
				}
				return null;
			}
		}
		#region Misc
		public string ToStringWithNodes(string separator) {
			string result = "";
			foreach(TestReportItem info in this) {
				result += info.ToStringWithNodes(separator);
			}
			return result;
		}
		/// <summary>
		/// Bubble sort in which swaped is true when a pass made no swap, which ends the loop. Items
		/// with equal names are never exchanged, so their order is kept. For example, [C, A, B]
		/// becomes [A, B, C] in the first pass, and the second pass makes no swap and stops.
		/// </summary>
		public void SortByName() {
			bool swaped = false;
			while (!swaped) {
				swaped = true;
				for(int i = 1; i < Count; i++) {
					if (String.Compare(this[i - 1].Name, this[i].Name) == 1) {
						swaped = false;
						// Swaps the two items in place, so the slots keep the original objects and
						// reference lookups such as IndexOf or Contains still match them.
						TestReportItem tmp = this[i - 1];
						this[i - 1] = this[i];
						this[i] = tmp;
					}
				}
			}
		}
		/// <summary>
		/// Children are sorted first, recursively. Then every Failed item moves ahead of the others
		/// while each group keeps its order: [A succeeded, B failed, C pending, D failed] becomes
		/// [B, D, A, C].
		/// </summary>
		public void SortByFailed() {
			foreach(TestReportItem item in this)
				item.Items.SortByFailed();
			bool swaped = false;
			while (!swaped) {
				swaped = true;
				for(int i = 1; i < Count; i++) {
					if (this[i - 1].Status != TestState.Failed && this[i].Status == TestState.Failed) {
						swaped = false;
						TestReportItem tmp = this[i - 1];
						this[i - 1] = this[i];
						this[i] = tmp;
					}
				}
			}
		}
		/// <summary>
		/// An I/O or serialization error reaches the caller, so a failed save is not taken for a
		/// saved report (a failed serialization may leave a truncated file behind).
		/// </summary>
		public void SaveToFile(string file) {
			// A null or empty path writes nothing; FileMode.Create replaces an existing file.
			if (String.IsNullOrEmpty(file))
				return;
			using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write)) {
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(fs, this);
			}
		}
		public static TestReportItemCollection LoadFromFile(string file) {
			TestReportItemCollection results = new TestReportItemCollection();
			if (String.IsNullOrEmpty(file))
				return results;
			if (!File.Exists(file))
				return results;
			// Every exception is swallowed, including a type refused by the binder, so a damaged
			// file reads the same as a missing one: an empty collection.
			try {
				using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read)) {
					BinaryFormatter bf = new BinaryFormatter();
					bf.Binder = new ReportBinder();
					results = (TestReportItemCollection)bf.Deserialize(fs);
				}
			}
			catch {
			}
			return results;
		}
		#endregion

		/// <summary>
		/// Matches on the full type name alone and ignores the assembly name; any other name throws
		/// SerializationException. ArrayList is listed because CollectionBase keeps its items in
		/// one.
		/// </summary>
		sealed class ReportBinder : SerializationBinder {
			static readonly Type[] AllowedTypes = new Type[] {
				typeof(TestReportItemCollection),
				typeof(TestReportItem),
				typeof(TestState),
				typeof(ArrayList)
			};
			public override Type BindToType(string assemblyName, string typeName) {
				foreach(Type type in AllowedTypes)
					if (type.FullName == typeName)
						return type;
				throw new SerializationException(typeName);
			}
		}
	}
}
