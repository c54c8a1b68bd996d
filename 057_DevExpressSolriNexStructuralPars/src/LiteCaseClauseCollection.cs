/*
 * Keeps case clause nodes in a NodeList and serves them through the case-clause collection
 * interface, tagged with its own CollectionType. Lookups cast each stored element, so an element
 * of another type reads as null by index and is skipped by Find, which returns the first name
 * match in list order.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteCaseClauseCollection : NodeList, ICaseClauseCollection, ISerializableCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteCaseClauseCollection();
		}
		public CollectionType CollectionType
		{
			get { return CollectionType.CaseClauseCollection; }
		}
		int ICaseClauseCollection.IndexOf(ICaseClauseStatement st)
		{
			return this.IndexOf(st);
		}
		ICaseClauseStatement ICaseClauseCollection.Find(string name)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				ICaseClauseStatement m = this[i] as ICaseClauseStatement;
				if (m != null && m.Name == name)
					return m;
			}
			return null;
		}
		ICaseClauseStatement ICaseClauseCollection.this[int index]
		{
			get { return this[index] as ICaseClauseStatement; }
		}
	}
}
