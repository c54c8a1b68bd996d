namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The base of the element filters: which elements pass, whether the search goes below an
	/// element, and the elements of a collection that pass.
	/// </summary>
	public abstract class ElementFilterBase : IElementFilter, IElementCollectionFilter
	{
		public abstract bool Apply(IElement element);
		/// <summary>
		/// True when the elements below element are not searched; by default they are.
		/// </summary>
		public virtual bool SkipChildren(IElement element)
		{
			return false;
		}
		/// <summary>
		/// The elements of elements that pass the filter, in their order.
		/// </summary>
		public IElementCollection Apply(IElementCollection elements)
		{
			IElementCollection result = new IElementCollection();
			if (elements == null)
				return result;
			foreach (IElement element in elements)
				if (element != null && Apply(element))
					result.Add(element);
			return result;
		}
	}
}
