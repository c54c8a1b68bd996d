/*
 * Turns an if whose condition is a chain of short-circuit AND operands into nested ifs, either one
 * if per operand or a single split at the caret. The base class gathers the operands sorted by
 * source position and clones the original body, then calls one of the two overrides here; the text
 * they return replaces the original if. When the original has an else, a clone of it is copied
 * into the generated ifs unless both branches end in a return, and GenerateElseStatementLogic
 * emits the else content after the new if.
 */
using System;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core.UI;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_ExtraConditionals
{
	public class BreakApartConditionalRefactoring : BaseSplitConditionalRefactoring
	{
		/// <summary>
		/// Builds from the inside out: the last operand's if holds the original body, each earlier
		/// operand wraps the if after it, and the first operand's if is outermost. With operands a,
		/// b, c this gives if (a) { if (b) { if (c) body } }, with the else clone added to every
		/// level except the innermost.
		/// </summary>
		protected override string BreakAllConditionals(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes)
		{
			if (activeIf == null || expressions == null || nodes == null)
				return String.Empty;

			bool addElseStatement = ShouldAddElseStatement(activeIf);

			LanguageElement elseStatement = null;
			if (addElseStatement)
				elseStatement = GetElseStatementClone(activeIf);

			If newIf = new If(expressions[0], null);
			If parentIf = new If(expressions[expressions.Count - 1], nodes);

			for (int i = expressions.Count - 2; i >= 1; i--)
			{
				If currentIf = new If(expressions[i], null);
				currentIf.AddNode(parentIf);

				if (addElseStatement)
					currentIf.AddNode(elseStatement);

				parentIf = currentIf;
			}

			newIf.AddNode(parentIf);

			if (addElseStatement)
				newIf.AddNode(elseStatement);

			if (activeIf.HasElseStatement)
				return GenerateElseStatementLogic(activeIf, newIf);

			// The caret marker is put in front of the code so the caret lands at the start of the
			// inserted text.
			return TextCommands.Caret + GenerateElement(newIf);
		}

		protected override string BreakCurrentConditional(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes, SourcePoint caret)
		{
			if (activeIf == null || expressions == null || nodes == null)
				return String.Empty;

			Expression parentIfExpresion, innerIfExpression;
			// Operands that start after the caret go to the inner if and the rest go to the outer
			// one; for a && b && c with the caret on the second &&, the outer if gets a && b and
			// the inner if gets c.
			GetIfStatementExpressions(expressions, caret, out parentIfExpresion, out innerIfExpression);

			bool addElseStatement = ShouldAddElseStatement(activeIf);

			If parentIf = new If(parentIfExpresion, null);
			LanguageElement innerIf = new If(innerIfExpression, nodes);
			
			// Placed before the inner if so the caret ends up inside the outer if after insertion.
			parentIf.AddNode(new SnippetCodeElement(TextCommands.Caret));
			parentIf.AddNode(innerIf);
			
			if (addElseStatement)
				parentIf.AddNode(GetElseStatementClone(activeIf));

			if (activeIf.HasElseStatement)
				return GenerateElseStatementLogic(activeIf, parentIf);

			return GenerateElement(parentIf);
		}

		private string GenerateElseStatementLogic(If activeIf, If newIf)
		{
			ElementBuilder elementBuilder = SolriNex.Language.GetActiveElementBuilder();
			newIf.HasBlock = true;
			elementBuilder.AddNode(null, newIf);
			// If both branches end in a return, the else block's statements follow the new if;
			// in every other case the whole else block is appended after it.
			if (GetReturnNode(activeIf) != null)
			{
				LanguageElement elseStatement = GetElseStatementClone(activeIf);
				Return returnStatement = GetReturnNode(elseStatement);
				if (returnStatement != null)
				{
					for (int i = 0; i < elseStatement.NodeCount; i++)
						elementBuilder.AddNode(null, (LanguageElement)elseStatement.Nodes[i]);
				}
				else
				{
					elementBuilder.AddNode(null, GetElseStatementClone(activeIf));
				}
			}
			else
			{
				elementBuilder.AddNode(null, GetElseStatementClone(activeIf));
			}

			string code = TextCommands.Caret + elementBuilder.GenerateCode();
			code = SolriNex.StrUtil.RemoveLastLineTerminator(code);

			// If the original if is nested under a parenting statement, the emitted statements are
			// wrapped in that language's block tags.
			ParentingStatement parentWithElse = activeIf.Parent as ParentingStatement;
			if (parentWithElse != null)
			{
				BlockInformationArgs blockInfo = SolriNex.Language.GetBlockNecessityInformation(parentWithElse);
				if (blockInfo != null)
				{
					return blockInfo.BlockStartTag + code + blockInfo.BlockEndTag;
				}
			}
			return code;
		}

		/// <summary>
		/// Null elements and elements with no child nodes give null.
		/// </summary>
		private Return GetReturnNode(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element.NodeCount == 0)
				return null;

			int last = element.NodeCount - 1;
			return element.Nodes[last] as Return;
		}

		/// <summary>
		/// Skipped only when both the if body and the else end in a return, because
		/// GenerateElseStatementLogic then emits the else statements after the new if.
		/// </summary>
		private bool ShouldAddElseStatement(If activeIf)
		{
			return activeIf != null
				&& activeIf.HasElseStatement
				&& (GetReturnNode(activeIf) == null || GetReturnNode(activeIf.ElseStatement) == null);
		}

		public override string Description
		{
			get 
			{
				string description = BreakApartConditional.Description;

				if (_HasElseStatement)
					description += " The else block is duplicated to preserve program behavior.";

				return description;
			}
		}

		/// <summary>
		/// The base class rejects any condition tree that contains an operator other than this one.
		/// </summary>
		protected override LogicalOperator ExpectedOperator
		{
			get { return LogicalOperator.ShortCircuitAnd; }
		}
	}
}
