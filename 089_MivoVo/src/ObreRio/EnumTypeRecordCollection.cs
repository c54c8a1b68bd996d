/*
 * Keeps a typed list of EnumTypeRecord objects plus an enabled flag, persisted to
 * DecoupledStorage. A Header section holds the count and the flag, and record i lives in the
 * section named "Record" followed by i. Load clears the list before rebuilding it from those
 * sections, so Save and Load must keep the same section naming.
 */
namespace ObreRio
{
	using System;
	using System.Collections;
	using DevExpress.SolriNex.Core;
	using System.Collections.Generic;

	public class EnumTypeRecordCollection : CollectionBase, IStorable
	{
		const string STR_Count = "Count";
		const string STR_Header = "Header";
		const string STR_Record = "Record";

		const string STR_Enabled = "Enabled";

		bool _Enabled;

		#region IStorable Members

		public void Load(DecoupledStorage storage)
		{
			Clear();

			// If no flag was saved, Enabled defaults to true.
			_Enabled = storage.ReadBoolean(STR_Header, STR_Enabled, true);
			// Because Clear has just run, the fallback this.Count is 0, so a missing count loads
			// no records.
			int count = storage.ReadInt32(STR_Header, STR_Count, this.Count);
			for (int i = 0; i < count; i++)
				Add(EnumTypeRecord.FromStorage(storage, STR_Record + i.ToString()));
		}

		public void Save(DecoupledStorage storage)
		{
			storage.WriteInt32(STR_Header, STR_Count, Count);

			storage.WriteBoolean(STR_Header, STR_Enabled, _Enabled);

			for (int i = 0; i < Count; i++)
				this[i].SaveToStorage(storage, STR_Record + i.ToString());
		}

		#endregion
		public int Add(EnumTypeRecord enumTypeRecord)
		{
			return this.List.Add(enumTypeRecord);
		}

		public int IndexOf(EnumTypeRecord enumTypeRecord)
		{
			for (int i = 0; i < this.List.Count; i++)
			{
				// EnumTypeRecord does not overload ==, so this compares references, not field
				// values.
				if (enumTypeRecord == this[i])
				{
					return i;
				}
			}
			return -1;
		}

		public void Insert(int index, EnumTypeRecord enumTypeRecord)
		{
			this.List.Insert(index, enumTypeRecord);
		}

		public void Remove(EnumTypeRecord enumTypeRecord)
		{
			this.List.Remove(enumTypeRecord);
		}

		/// <summary>
		/// Matches by reference, so it returns either the same object that was passed in or null.
		/// </summary>
		public EnumTypeRecord Find(EnumTypeRecord enumTypeRecord)
		{
			foreach (EnumTypeRecord r in this)
				if (r == enumTypeRecord)
					return r;

			return null;
		}

		public bool Contains(EnumTypeRecord enumTypeRecord)
		{
			return this.Find(enumTypeRecord) != null;
		}

		public EnumTypeRecord this[int index]
		{
			get { return (EnumTypeRecord)this.List[index]; }
			set { this.List[index] = value; }
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set
			{
				// Assigning the value that is already set returns early and changes nothing.
				if (_Enabled == value)
					return;

				_Enabled = value;
			}
		}
	}
}
