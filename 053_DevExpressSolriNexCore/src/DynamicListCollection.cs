/*
 * Keeps DynamicList objects in a CollectionBase and stores them in a DecoupledStorage in a flat
 * layout: section General holds Count, and list i lives in section List{i} with its fields and its
 * entries keyed Name{j}, Expansion{j} and CustomData{j}. Load reads back exactly what Save writes.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The dynamic lists of a language, as the options keep them: Save writes each list to its own
	/// section of the storage, Load reads them back.
	/// </summary>
	[Serializable]
	public class DynamicListCollection : CollectionBase
	{
		private const string STR_General = "General";
		private const string STR_Count = "Count";
		private const string STR_ListSection = "List";

		public int Add(DynamicList list)
		{
			return InnerList.Add(list);
		}

		public void Insert(int index, DynamicList list)
		{
			InnerList.Insert(index, list);
		}

		public int IndexOf(DynamicList list)
		{
			return InnerList.IndexOf(list);
		}

		public DynamicList this[int index]
		{
			get { return (DynamicList)InnerList[index]; }
		}

		public void Load(DecoupledStorage storage)
		{
			// Clear first, so loading replaces the lists instead of appending to them.
			Clear();
			// Missing keys fall back to 0, empty or false, so a storage that was never saved
			// yields an empty collection.
			int count = storage.ReadInt32(STR_General, STR_Count, 0);
			for (int i = 0; i < count; i++)
			{
				// E.g. the third list is read from section List2.
				string section = STR_ListSection + i.ToString();
				DynamicList list = new DynamicList();
				list.DisplayName = storage.ReadString(section, "DisplayName", string.Empty);
				list.TemplateVariable = storage.ReadString(section, "TemplateVariable", string.Empty);
				list.Comment = storage.ReadString(section, "Comment", string.Empty);
				list.HoldsTypes = storage.ReadBoolean(section, "HoldsTypes", false);
				int entryCount = storage.ReadInt32(section, "EntryCount", 0);
				for (int j = 0; j < entryCount; j++)
				{
					string index = j.ToString();
					list.Add(new DynamicEntry(storage.ReadString(section, "Name" + index, string.Empty),
						storage.ReadString(section, "Expansion" + index, string.Empty),
						storage.ReadString(section, "CustomData" + index, string.Empty)));
				}
				Add(list);
			}
		}

		public void Save(DecoupledStorage storage)
		{
			// Erase every section the previous save wrote, so that going from 5 lists to 3 leaves
			// no List3 or List4, and a list with fewer entries keeps no stale Name or Expansion
			// keys.
			int oldCount = storage.ReadInt32(STR_General, STR_Count, 0);
			for (int i = 0; i < oldCount; i++)
				storage.EraseSection(STR_ListSection + i.ToString());
			storage.WriteInt32(STR_General, STR_Count, Count);
			for (int i = 0; i < Count; i++)
			{
				string section = STR_ListSection + i.ToString();
				DynamicList list = this[i];
				storage.WriteString(section, "DisplayName", list.DisplayName);
				storage.WriteString(section, "TemplateVariable", list.TemplateVariable);
				storage.WriteString(section, "Comment", list.Comment);
				storage.WriteBoolean(section, "HoldsTypes", list.HoldsTypes);
				storage.WriteInt32(section, "EntryCount", list.Entries.Count);
				// Values has no index, so j counts entries in enumeration order; Load adds them
				// back in that order.
				int j = 0;
				foreach (DynamicEntry entry in list.Entries.Values)
				{
					string index = j.ToString();
					storage.WriteString(section, "Name" + index, entry.Name);
					storage.WriteString(section, "Expansion" + index, entry.ExpansionText);
					storage.WriteString(section, "CustomData" + index, entry.CustomData);
					j++;
				}
			}
		}
	}
}
