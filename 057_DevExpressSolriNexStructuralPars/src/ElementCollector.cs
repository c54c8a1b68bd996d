/*
 * Gathers the elements that pass an optional filter into a new IElementCollection, keeping their
 * source order. Everything ends in CollectElements: Filter is another name for it, and the
 * CollectDirectChildren overloads feed it the Children of one parent, or of each parent in turn.
 * They go one level deep only. Null input gives an empty result, a null filter accepts everything,
 * and items that are not IElement are dropped.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Collects the elements of a collection, or the direct children of elements, that pass a
	/// filter, in their order.
	/// </summary>
	public static class ElementCollector
	{
		public static IElementCollection CollectElements(ICollection elements, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			foreach (object item in elements)
			{
				IElement element = item as IElement;
				if (element != null && (filter == null || filter.Apply(element)))
					result.Add(element);
			}
			return result;
		}
		public static IElementCollection Filter(ICollection elements, IElementFilter filter)
		{
			return CollectElements(elements, filter);
		}
		public static IElementCollection CollectDirectChildren(IElement parent, IElementFilter filter)
		{
			if (parent == null)
				return new IElementCollection();
			return CollectElements(parent.Children, filter);
		}
		public static IElementCollection CollectDirectChildren(IElementCollection parents, IElementFilter filter)
		{
			IElementCollection result = new IElementCollection();
			if (parents == null)
				return result;
			foreach (IElement parent in parents)
				if (parent != null)
					result.AddRange(CollectDirectChildren(parent, filter));
			return result;
		}
	}
}
