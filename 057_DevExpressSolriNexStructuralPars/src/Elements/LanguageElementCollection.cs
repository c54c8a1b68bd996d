using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An untyped list of elements.
	/// </summary>
	[Serializable]
	public class LanguageElementCollectionBase : CollectionBase
	{
		public int Add(object element)
		{
			return List.Add(element);
		}
		public void AddRange(ICollection elements)
		{
			if (elements == null)
				return;
			foreach (object element in elements)
				List.Add(element);
		}
		public ArrayList ToArrayList()
		{
			return new ArrayList(InnerList);
		}
		public Array ToArray(Type type)
		{
			return InnerList.ToArray(type);
		}
	}

	/// <summary>
	/// A list of LanguageElement items.
	/// </summary>
	[Serializable]
	public class LanguageElementCollection : LanguageElementCollectionBase
	{
		public LanguageElementCollection()
		{
		}

		public int Add(LanguageElement element)
		{
			return List.Add(element);
		}
		public void Insert(int index, LanguageElement element)
		{
			List.Insert(index, element);
		}
		public void Remove(LanguageElement element)
		{
			List.Remove(element);
		}
		public bool Contains(LanguageElement element)
		{
			return List.Contains(element);
		}
		public int IndexOf(LanguageElement element)
		{
			return List.IndexOf(element);
		}
		public void CopyTo(LanguageElement[] array, int index)
		{
			List.CopyTo(array, index);
		}
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}
		/// <summary>
		/// A collection holding clones of the items.
		/// </summary>
		public LanguageElementCollection DeepClone(ElementCloneOptions options)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (LanguageElement element in List)
				result.Add(element == null ? null : (LanguageElement)element.Clone(options));
			return result;
		}
		public LanguageElementCollection DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		/// <summary>
		/// The range from the start of the first item to the end of the last one.
		/// </summary>
		public SourceRange GetRange()
		{
			SourceRange result = SourceRange.Empty;
			foreach (LanguageElement element in List)
				if (element != null)
					result = SourceRange.Union(result, element.Range);
			return result;
		}
		public static LanguageElementCollection FromNodeList(NodeList nodes)
		{
			LanguageElementCollection result = new LanguageElementCollection();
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
			if (elements != null)
				foreach (LanguageElement element in elements)
					result.Add(element);
			return result;
		}

		public LanguageElement this[int index]
		{
			get { return (LanguageElement)List[index]; }
			set { List[index] = value; }
		}
		/// <summary>
		/// A new empty collection on every call.
		/// </summary>
		public static LanguageElementCollection Empty
		{
			get { return new LanguageElementCollection(); }
		}
	}
}
