/*
 * Holds an ordered list of Tag objects and renders them by concatenating each tag's text in list
 * order. Lookup by element name returns the first match.
 */
using System.Collections;
using DevExpress.SolriNex.Core;

namespace BriteLio
{	
	public class TagCollection : CollectionBase, IComparer
	{		
		public void Add(Tag value)
		{
			List.Add(value);
		}

		public void Remove(Tag value)
		{
			List.Remove(value);
		}

		public Tag Get(string name)
		{
			for (int i = 0; i < Count; i++)
			{
				if (this[i].Name == name)
					return this[i];
			}

			return null;
		}

		public void Sort()
		{
			InnerList.Sort(this);
		}

		public override string ToString()
		{
			if (Count == 0)
				return string.Empty;

			SharedStringBuilder builder = SolriNex.StrUtil.GetSharedStringBuilder();

			for (int i = 0; i < Count; i++)			
				builder.Append(this[i]);			

			return builder.ToString();
		}

		public Tag this[int index]
		{
			get
			{
				
					return (Tag) List[index];
			}
		}
								
		public Tag this[string name]
		{
			get
			{
				return Get(name);
			}
		}

		/// <summary>
		/// When both tags carry a "name" attribute they compare by its value. Otherwise they
		/// compare by element name, so a tag with the attribute next to one without falls back to
		/// element names.
		/// </summary>
		int IComparer.Compare(object x, object y)
		{
			Tag tx = (Tag) x;
			Tag ty = (Tag) y;

			if (tx.Attributes.Contains("name") && ty.Attributes.Contains("name"))
			{
				return string.Compare(tx.Attributes["name"], ty.Attributes["name"]);
			}
			else
			{			
				return string.Compare(tx.Name, ty.Name);
			}		
		}
	}
}
