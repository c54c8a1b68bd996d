using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A list of IElement items, as searches and the IElement members return them.
	/// </summary>
	[Serializable]
	public class IElementCollection : CollectionBase, ISerializableCollection, IEnumerable<IElement>
	{
		static readonly IElementCollection _Empty = new EmptyIElementCollection();

		/// <summary>
		/// The kind written ahead of the items when compact elements store the list.
		/// </summary>
		public CollectionType CollectionType
		{
			get { return CollectionType.ElementCollection; }
		}

		public IElementCollection()
		{
		}
		/// <summary>
		/// The elements as a node list (a copy), as the tree comparer walks an element's children.
		/// </summary>
		public static implicit operator NodeList(IElementCollection elements)
		{
			if (elements == null)
				return null;
			NodeList result = new NodeList();
			result.AddRange(elements.InnerList);
			return result;
		}

		public virtual int Add(IElement element)
		{
			return List.Add(element);
		}
		public virtual void Insert(int index, IElement element)
		{
			List.Insert(index, element);
		}
		public virtual void Remove(IElement element)
		{
			List.Remove(element);
		}
		/// <summary>
		/// Adds every IElement of the collection; other items are skipped.
		/// </summary>
		public void AddRange(ICollection elements)
		{
			if (elements == null)
				return;
			foreach (object item in elements)
			{
				IElement element = item as IElement;
				if (element != null)
					Add(element);
			}
		}
		public bool Contains(IElement element)
		{
			return List.Contains(element);
		}
		public int IndexOf(IElement element)
		{
			return List.IndexOf(element);
		}
		/// <summary>
		/// The index of element in elements, or -1.
		/// </summary>
		public static int IndexOf(ITypeElement[] elements, IElement element)
		{
			if (elements == null)
				return -1;
			return Array.IndexOf(elements, element);
		}
		public Array ToArray(Type type)
		{
			return InnerList.ToArray(type);
		}
		public IElementCollection DeepClone(ElementCloneOptions options)
		{
			IElementCollection result = new IElementCollection();
			foreach (IElement element in List)
				result.Add(element == null ? null : element.Clone(options));
			return result;
		}
		public IElementCollection DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		/// <summary>
		/// The items as full elements: compact ones are converted, those that cannot be are left
		/// out.
		/// </summary>
		public LanguageElementCollection ToLanguageElementCollection()
		{
			LanguageElementCollection result = new LanguageElementCollection();
			foreach (IElement element in List)
			{
				LanguageElement languageElement = element == null ? null : element.ToLanguageElement();
				if (languageElement != null)
					result.Add(languageElement);
			}
			return result;
		}
		public IEnumerable<IElement> GetEnumerable()
		{
			foreach (IElement element in List)
				yield return element;
		}
		IEnumerator<IElement> IEnumerable<IElement>.GetEnumerator()
		{
			return GetEnumerable().GetEnumerator();
		}
		/// <summary>
		/// The first item whose FullName is fullName, or null.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			foreach (IElement element in List)
				if (element != null && String.Equals(element.FullName, fullName, comparison))
					return element;
			return null;
		}

		public IElement this[int index]
		{
			get { return (IElement)List[index]; }
			set { List[index] = value; }
		}
		/// <summary>
		/// The shared empty collection; it refuses every change.
		/// </summary>
		public static IElementCollection Empty
		{
			get { return _Empty; }
		}
	}
}
