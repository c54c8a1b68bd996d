using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Which declarations CodeDependencyBuilder follows: Local traces the locals an element is
	/// computed from.
	/// </summary>
	public enum CodeDependencyTargets
	{
		Local,
		AllExceptInterfaceMembers
	}

	/// <summary>
	/// One node of a dependency tree (CodeDependencyBuilder.Build): an element, the node that
	/// depends on it and the nodes it depends on directly.
	/// </summary>
	public class CodeDependency
	{
		private LanguageElement _Element;
		private CodeDependency _Parent;
		private ArrayList _DirectDependencies = new ArrayList();

		public CodeDependency(LanguageElement element)
		{
			_Element = element;
		}

		public void SetParent(CodeDependency parent)
		{
			_Parent = parent;
		}

		public LanguageElement Element
		{
			get { return _Element; }
		}

		public CodeDependency Parent
		{
			get { return _Parent; }
		}

		public ArrayList DirectDependencies
		{
			get { return _DirectDependencies; }
		}
	}
}
