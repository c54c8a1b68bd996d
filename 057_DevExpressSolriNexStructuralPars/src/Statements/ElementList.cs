using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Several elements that stand where one is expected: statements made to replace one, or
	/// nodes given to the code generator together.
	/// </summary>
	[Serializable]
	public class ElementList : LanguageElement
	{
		public ElementList()
		{
		}
		/// <summary>
		/// The list of elements; with keepParents they stay the nodes of their own parent, and
		/// the list only holds them.
		/// </summary>
		public ElementList(ICollection elements, bool keepParents)
		{
			if (elements == null)
				return;
			if (!keepParents)
			{
				AddNodes(elements);
				return;
			}
			PrepareNodeList();
			foreach (object element in elements)
				if (element is LanguageElement)
					Nodes.Add(element);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ElementList result = new ElementList();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ElementList; }
		}
	}
}
