/*
 * Matches only element reference expressions, and reports that the children of such a matched
 * element should be skipped.
 */
namespace DevExpress.SolriNex.StructuralParser.Query {
	using System.Runtime;
	
	internal class ElementReferenceFilter : ElementFilterBase {
		private bool IsElementReference(IElement element) 
		{
			return element is IElementReferenceExpression;
		}
		
		public override bool Apply(IElement element)
		{
			return IsElementReference(element);
		}
		
		public override bool SkipChildren(IElement element)
		{
			return IsElementReference(element);
		}
	}
}
