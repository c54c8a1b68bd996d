namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The siblings that make one block together: an if with its else, a try with its catch and
	/// finally blocks, a case with the cases before it.
	/// </summary>
	public static class ElementRangeHelper
	{
		static bool IsOfKind(LanguageElement element, BlockElements elements)
		{
			if (element is ParentingStatement)
				return (elements & BlockElements.ScopeStatement) != 0;
			if (element is Statement)
				return (elements & BlockElements.Statement) != 0;
			return element is DelimiterCapableBlock && (elements & BlockElements.Scope) != 0;
		}
		/// <summary>
		/// The first sibling of the block element belongs to (element itself when it completes no
		/// sibling before it, or is of no kind elements names), and the code sibling before that
		/// first one, or null.
		/// </summary>
		public static void GetFullBlockNodes(LanguageElement element, BlockElements elements, out LanguageElement firstNode, out LanguageElement previousNode)
		{
			firstNode = element;
			previousNode = element == null ? null : element.PreviousCodeSibling;
			if (element == null || !IsOfKind(element, elements))
				return;
			while (previousNode != null && firstNode.CompletesPrevious)
			{
				firstNode = previousNode;
				previousNode = previousNode.PreviousCodeSibling;
			}
		}
	}
}
