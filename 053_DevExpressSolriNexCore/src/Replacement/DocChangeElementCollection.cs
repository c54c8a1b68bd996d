/*
 * Typed list of DocChangeElement objects built on CollectionBase, with reference-based lookup and
 * an implicit conversion that copies the items into a new IDocChangeElementCollection.
 */
using System;
using System.Collections;
namespace DevExpress.SolriNex.Core.Replacement{
	public class DocChangeElementCollection : CollectionBase
	{
		public DocChangeElementCollection()
		{
		}

		public int Add(DocChangeElement docChange)
		{
			return List.Add(docChange);
		}

		public void AddRange(DocChangeElementCollection changes)
		{
			// Adds straight to InnerList, so CollectionBase's insert hooks do not run for these
			// items.
			InnerList.AddRange(changes);
		}

		public int IndexOf(DocChangeElement docChange)
		{
			return List.IndexOf(docChange);
		}

		public void Insert(int index, DocChangeElement docChange)
		{
			List.Insert(index, docChange);
		}

		public void Remove(DocChangeElement docChange)
		{
			List.Remove(docChange);
		}

		/// <summary>
		/// Matches by reference equality and returns the very object passed in when present;
		/// Contains is built on this.
		/// </summary>
		public DocChangeElement Find(DocChangeElement docChange)
		{
			foreach (DocChangeElement element in this)
			{
				if (element == docChange)
					return element;
			}
			return null;
		}

		public bool Contains(DocChangeElement docChange)
		{
			return !(Find(docChange) == null);
		}

		public static implicit operator IDocChangeElementCollection(DocChangeElementCollection changes)
		{
			// A null collection converts to null; otherwise every element is copied in index
			// order.
			if (changes == null)
				return null;
			IDocChangeElementCollection docChangeCollection = new IDocChangeElementCollection();
			for (int i = 0; i < changes.Count; i++)
			{
				docChangeCollection.Add(changes[i]);
			}
			return docChangeCollection;
		}

		public DocChangeElement this[int index]
		{
			get { return (DocChangeElement)List[index]; }
			set { List[index] = value; }
		}
	}
}
