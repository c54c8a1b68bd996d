/*
 * Adds an "Initializer can be used" hint on variable declarations that the content service
 * accepts. GetIssueElements gathers candidates under the scope, and CheckCodeIssues marks each one
 * at its name range.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class InitializerCanBeUsedSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			// A null scope returns an empty collection.
			if (scope == null) return result;

			// Three declaration kinds are enumerated, but only elements that cast to
			// IVariableDeclarationStatement are passed to the service.
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.Variable, LanguageElementType.InitializedVariable, LanguageElementType.ImplicitVariable));
			foreach (IElement element in elements) {
				IVariableDeclarationStatement statement = element as IVariableDeclarationStatement;
				if (statement != null && ParserServices.ContentService.IsAvailable("Initializer can be used", statement))
					result.Add(statement);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			foreach (IElement element in elements)
				ea.AddHint(element.FirstNameRange, "Initializer can be used");
		}

	}
}
