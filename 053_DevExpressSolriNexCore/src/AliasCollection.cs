using System.Collections;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The regular expression aliases of a language, found by index or by name.
	/// </summary>
	public class AliasCollection : CollectionBase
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
	}
}
