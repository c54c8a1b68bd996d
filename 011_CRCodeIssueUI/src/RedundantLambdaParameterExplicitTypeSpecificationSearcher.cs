/*
 * Marks explicit parameter types in lambdas that the content service reports as redundant. Each
 * accepted lambda gets one dead-code mark for each typed parameter.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	public class RedundantLambdaParameterExplicitTypeSpecificationSearcher : BaseCodeIssueSearcher {

		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection result = new IElementCollection();
			// A null scope gives an empty collection and no marks.
			if (scope == null) return result;

			IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.LambdaExpression));
			foreach (IElement element in elements) {
				ILambdaExpression expression = element as ILambdaExpression;
				// The service decides at the lambda level; the individual type ranges are chosen
				// in CheckCodeIssues.
				if (expression != null && ParserServices.ContentService.IsAvailable("Lambda parameter has redundant type specification", expression))
					result.Add(expression);
			}

			return result;
		}

		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			IElementCollection elements = GetIssueElements(ea.Scope);
			// A lambda with two explicitly typed parameters produces two separate dead-code marks,
			// one on each type name.
			foreach (ILambdaExpression lambda in elements) {
				foreach (IParameterElement param in lambda.Parameters) {
					// Parameters without a written type are left unmarked.
					if (param.Type != null)
						ea.AddDeadCode(param.Type.FirstNameRange, "Lambda parameter has redundant type specification");
				}
			}
		}

	}
}
