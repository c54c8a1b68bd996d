/*
 * Marks field initializers that the content service reports as redundant, showing them as dead
 * code. GetIssueElements collects the accepted fields, and GetIssueRange works out the span to
 * mark, which depends on the language.
 */
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class RedundantFieldInitializationSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			if (scope == null) return result;

			// Here the filter selects by interface type instead of by a LanguageElementType value.
			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IFieldElement)));
			foreach (IElement element in elements) {
				IFieldElement field = element as IFieldElement;
				if (field != null && ParserServices.ContentService.IsAvailable("Redundant field initialization", field))
					result.Add(field);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			// Each accepted field gets one dead-code mark covering the span from GetIssueRange.
			foreach (IFieldElement element in elements) {
				SourceRange range = GetIssueRange(element);
				ea.AddDeadCode(range, "Redundant field initialization");
			}
		}

		/// <summary>
		/// For Basic with a declared type, the span runs from the end of the type name to the end
		/// of the expression, as in "Dim x As Integer = 0". Otherwise it starts at the end of the
		/// field name, as in "int x = 0". A null element gives SourceRange.Empty.
		/// </summary>
		SourceRange GetIssueRange(IFieldElement element) {
			if (element == null) return SourceRange.Empty;
			if (ParserServices.LanguageService.IsBasic && element.Type != null)
				return new SourceRange(element.Type.FirstNameRange.End, element.Expression.FirstNameRange.End);
			else
				return new SourceRange(element.FirstNameRange.End, element.Expression.FirstNameRange.End);
		}
		
	}
}
