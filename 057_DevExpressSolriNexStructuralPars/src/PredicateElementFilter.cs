/*
 * Passes exactly the elements for which the given predicate returns true.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Passes the elements that the predicate accepts.
	/// </summary>
	public class PredicateElementFilter : ElementFilterBase
	{
		readonly Predicate<IElement> _Predicate;

		public PredicateElementFilter(Predicate<IElement> predicate)
		{
			// Checked here, so Apply can call the predicate without a null test.
			if (predicate == null)
				throw new ArgumentNullException("predicate");
			_Predicate = predicate;
		}
		public override bool Apply(IElement element)
		{
			return _Predicate(element);
		}
	}
}
