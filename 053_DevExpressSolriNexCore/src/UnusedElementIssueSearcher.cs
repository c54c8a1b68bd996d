using System;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core {
	/// <summary>
	/// Reports as dead code, on its name, each declaration of the searcher's kinds in the scope
	/// that nothing refers to in its search scope. Subclasses choose the kinds, which of them are
	/// checked, where their references are looked for, and the issue's name.
	/// </summary>
	public abstract class UnusedElementIssueSearcher : BaseCodeIssueSearcher {
		protected abstract Type[] GetDeclarationTypes();
		protected abstract string IssueName { get; }

		protected virtual bool CanCheckUnusedDeclaration(IElement declaration) {
			return declaration != null;
		}
		/// <summary>
		/// Where the references to the declaration are looked for; the checked scope by default.
		/// </summary>
		protected virtual IElement GetSearchScope(IElement scope, IElement declaration) {
			return scope;
		}

		bool IsUnused(IElement scope, IElement declaration) {
			IElement searchScope = GetSearchScope(scope, declaration);
			if (searchScope == null)
				return false;
			IElementCollection references = declaration.FindAllReferences(searchScope);
			return references == null || references.Count == 0;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElement scope = ea.Scope;
			if (scope == null)
				return;
			IElementCollection unused = new IElementCollection();
			foreach (IElement declaration in scope.GetElementEnumerator(new ElementTypeFilter(GetDeclarationTypes())))
				if (CanCheckUnusedDeclaration(declaration) && IsUnused(scope, declaration))
					unused.Add(declaration);
			foreach (IElement declaration in unused)
				ea.AddDeadCode(declaration.FirstNameRange, IssueName);
		}
	}
}
