using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The regular expression aliases of a language, found by index or by name, loaded from and
	/// saved to the storage of the language (sections Alias0 to AliasN-1).
	/// </summary>
	public class AliasCollection : CollectionBase, IStorable
	{
		public int Add(Alias alias)
		{
			return InnerList.Add(alias);
		}

		public Alias this[int index]
		{
			get { return (Alias)InnerList[index]; }
		}

		/// <summary>
		/// The alias of that name, or null.
		/// </summary>
		public Alias this[string name]
		{
			get
			{
				foreach (Alias alias in InnerList)
					if (alias.Name == name)
						return alias;
				return null;
			}
		}

		public void Load(DecoupledStorage storage)
		{
			Clear();
			int count = storage.ReadInt32("Header", "Count", 0);
			for (int i = 0; i < count; i++)
			{
				string section = "Alias" + i.ToString();
				Alias alias = new Alias();
				alias.Name = storage.ReadString(section, "Name", string.Empty);
				alias.Value = storage.ReadString(section, "Value", string.Empty);
				alias.Description = storage.ReadString(section, "Description", string.Empty);
				alias.Extras = storage.ReadStrings(section, "Extras", new string[0]);
				Add(alias);
			}
		}

		public void Save(DecoupledStorage storage)
		{
			storage.Clear();
			storage.WriteInt32("Header", "Count", Count);
			for (int i = 0; i < Count; i++)
			{
				string section = "Alias" + i.ToString();
				storage.WriteString(section, "Name", this[i].Name);
				storage.WriteString(section, "Value", this[i].Value);
				storage.WriteString(section, "Description", this[i].Description);
				storage.WriteStrings(section, "Extras", this[i].Extras != null ? this[i].Extras : new string[0]);
			}
		}
	}
}
