/*
 * Wraps a NodeList of case statements behind the case-statement collection interface, returning a
 * fresh list of the same type from CreateInstance and reporting the CaseStatementCollection tag.
 * Find scans in index order and returns the first ICaseStatement whose Name equals name, or null.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteCaseStatementCollection : NodeList, ICaseStatementCollection, ISerializableCollection
	{
		protected override NodeList CreateInstance()
		{
			return new LiteCaseStatementCollection();
		}
		public CollectionType CollectionType
		{
			get { return CollectionType.CaseStatementCollection; }
		}
		int ICaseStatementCollection.IndexOf(ICaseStatement st)
		{
			return this.IndexOf(st);
		}
		ICaseStatement ICaseStatementCollection.Find(string name)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				ICaseStatement m = this[i] as ICaseStatement;
				if (m != null && m.Name == name)
					return m;
			}
			return null;
		}
		ICaseStatement ICaseStatementCollection.this[int index]
		{
			get { return this[index] as ICaseStatement; }
		}
	}
}
