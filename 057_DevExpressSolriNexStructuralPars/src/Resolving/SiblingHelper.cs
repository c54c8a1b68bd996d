using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Walks back from an element to the ones in front of it under the same parent, for the search
	/// of local declarations. One helper serves the elements of one member: it keeps the children of
	/// each parent it has met, so that a long body is listed once.
	/// </summary>
	public class SiblingHelper
	{
		readonly Hashtable _Children = new Hashtable();
		readonly Hashtable _CodeChildren = new Hashtable();

		/// <summary>
		/// A helper for the elements of that member (or of that element, where no member holds it).
		/// </summary>
		public SiblingHelper(IElement member)
		{
		}

		/// <summary>
		/// The nearest member that holds the element, or null.
		/// </summary>
		public static IElement GetParentMember(IElement element)
		{
			IElement current = element == null ? null : element.Parent;
			while (current != null && !(current is IMemberElement))
				current = current.Parent;
			return current;
		}

		IElementCollection GetChildren(IElement parent, Hashtable lists, bool codeOnly)
		{
			IElementCollection children = lists[parent] as IElementCollection;
			if (children == null)
			{
				children = codeOnly ? parent.CodeChildren : parent.Children;
				lists[parent] = children;
			}
			return children;
		}
		static int IndexOfReference(IElementCollection list, IElement element)
		{
			for (int i = 0; i < list.Count; i++)
				if (ReferenceEquals(list[i], element))
					return i;
			return -1;
		}

		/// <summary>
		/// The element in front of this one under its parent, or null for the first. A statement of
		/// the parent's body is a real statement: what is declared inside it is out of scope further
		/// on. A detail of the parent (a loop's initializer, a parameter) is not.
		/// </summary>
		public IElement GetPreviousElement(IElement element, out bool isRealStatement)
		{
			isRealStatement = false;
			IElement parent = element == null ? null : element.Parent;
			if (parent == null)
				return null;
			IElementCollection children = GetChildren(parent, _Children, false);
			int index = IndexOfReference(children, element);
			if (index <= 0)
				return null;
			IElement previous = children[index - 1];
			isRealStatement = IndexOfReference(GetChildren(parent, _CodeChildren, true), previous) >= 0;
			return previous;
		}
	}
}
