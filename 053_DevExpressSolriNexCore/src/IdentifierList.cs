using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The declarations whose names are in scope at a point in an element, the nearest scope first:
	/// the locals declared before the point in the blocks around it, the parameters of the members
	/// around it, the members of the types around it and the types of the namespaces and file around
	/// it. Enumerates LanguageElements.
	/// </summary>
	public class IdentifierList : IEnumerable
	{
		readonly List<LanguageElement> _Identifiers = new List<LanguageElement>();

		public IdentifierList(LanguageElement element, int line, int offset)
		{
			SourcePoint point = new SourcePoint(line, offset);
			for (LanguageElement scope = element; scope != null; scope = scope.Parent)
			{
				for (int i = 0; i < scope.DetailNodeCount; i++)
					Add(scope.DetailNodes[i] as LanguageElement, point);
				for (int i = 0; i < scope.NodeCount; i++)
					Add(scope.Nodes[i] as LanguageElement, point);
			}
		}

		void Add(LanguageElement node, SourcePoint point)
		{
			if (!(node is Member || node is TypeDeclaration) || _Identifiers.Contains(node))
				return;
			BaseVariable variable = node as BaseVariable;
			if (variable != null && variable.IsLocal && variable.Range.Start > point)
				return;
			_Identifiers.Add(node);
		}

		public IEnumerator GetEnumerator()
		{
			return _Identifiers.GetEnumerator();
		}
	}
}
