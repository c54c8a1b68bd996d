/*
 * Typed lists of code-model elements built on NodeList. LanguageElementCollection narrows the add,
 * find and copy calls to LanguageElement and overrides CreateInstance, so DeepClone's copy keeps
 * its type. It also builds collections from other lists and measures the source range its items
 * span.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An untyped list of elements.
	/// </summary>
	[Serializable]
	public class LanguageElementCollectionBase : NodeList
	{
		protected override NodeList CreateInstance()
		{
			return new LanguageElementCollectionBase();
		}
	}

	/// <summary>
	/// A list of LanguageElement items.
	/// </summary>
	[Serializable]
	public class LanguageElementCollection : LanguageElementList
	{
		public LanguageElementCollection()
		{
		}

		protected override NodeList CreateInstance()
		{
			return new LanguageElementCollection();
		}
		public int Add(LanguageElement element)
		{
			return base.Add(element);
		}
		public void Insert(int index, LanguageElement element)
		{
			base.Insert(index, element);
		}
		public void Remove(LanguageElement element)
		{
			base.Remove(element);
		}
		public bool Contains(LanguageElement element)
		{
			return base.Contains(element);
		}
		public int IndexOf(LanguageElement element)
		{
			return base.IndexOf(element);
		}
		public void CopyTo(LanguageElement[] array, int index)
		{
			base.CopyTo(array, index);
		}
		/// <summary>
		/// A collection holding clones of the items.
		/// </summary>
		public new LanguageElementCollection DeepClone(ElementCloneOptions options)
		{
			// The cast holds because CreateInstance above makes the base clone a
			// LanguageElementCollection.
			return (LanguageElementCollection)base.DeepClone(options);
		}
		public new LanguageElementCollection DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		/// <summary>
		/// The range from the start of the first item to the end of the last one.
		/// </summary>
		public SourceRange GetRange()
		{
			// Items that are not LanguageElement are skipped, so a list without any yields
			// SourceRange.Empty.
			SourceRange result = SourceRange.Empty;
			foreach (object item in this)
			{
				LanguageElement element = item as LanguageElement;
				if (element != null)
					result = SourceRange.Union(result, element.Range);
			}
			return result;
		}
		public static LanguageElementCollection FromNodeList(NodeList nodes)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			// A null list gives an empty collection; nodes that are not LanguageElement, nulls
			// included, are dropped, so the result can be shorter.
			if (nodes != null)
				foreach (object node in nodes)
				{
					LanguageElement element = node as LanguageElement;
					if (element != null)
						result.Add(element);
				}
			return result;
		}
		public static LanguageElementCollection FromArray(LanguageElement[] elements)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			// Unlike FromNodeList, null entries of the array are added as they are.
			if (elements != null)
				foreach (LanguageElement element in elements)
					result.Add(element);
			return result;
		}

		public new LanguageElement this[int index]
		{
			// The base indexer casts the stored item to LanguageElement.
			get { return base[index]; }
			set { base[index] = value; }
		}
		/// <summary>
		/// A new empty collection on every call.
		/// </summary>
		public static LanguageElementCollection Empty
		{
			// Each caller gets its own list to fill, unlike NodeList.Empty, which refuses every
			// change.
			get { return new LanguageElementCollection(); }
		}
	}
}
