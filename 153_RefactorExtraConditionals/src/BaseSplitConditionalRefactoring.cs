using System;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_ExtraConditionals
{
	/// <summary>
	/// Shared base for refactorings that split an if whose condition chains one logical operator;
	/// subclasses supply the operator and build the split code for the two break modes.
	/// </summary>
	public abstract class BaseSplitConditionalRefactoring : BaseRefactoring
	{
		/// <summary>
		/// Set only by IsValidSelection during availability checks, and read later by Apply and the
		/// preview, so those depend on IsAvailable having run first for the same caret.
		/// </summary>
		private BreakConditionalType _BreakType;
		/// <summary>
		/// Captured in SplitConditional before any text is deleted, so the insert point stays the
		/// start of the original if.
		/// </summary>
		private SourceRange _RemoveRange;
		protected bool _HasElseStatement = false;
		private Arrow90[] _Arrows90List;
		private SourceRangeCollection _ExpressionRanges;

		protected abstract string BreakAllConditionals(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes);
		protected abstract string BreakCurrentConditional(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes, SourcePoint caret);
		protected abstract LogicalOperator ExpectedOperator { get; }

		#region Verification methods required to get a refactoring context

		/// <summary>
		/// Determines whether the operation tree consists of an expected operator and operands.
		/// </summary>
		/// <param name="operation">Logical operation to evaluate.</param>
		/// <returns>A value indicating if the tree is valid for the refactoring.</returns>
		private bool IsValidLogicalOperation(LogicalOperation operation)
		{
			if (operation == null)
				return false;

			if (operation.LogicalOperator != this.ExpectedOperator)
				return false;

			Expression leftside = operation.LeftSide;
			Expression rightside = operation.RightSide;

			if (leftside == null || rightside == null)
				return false;

			// Every nested operation must use the same operator; a mixed tree such as a && (b ||
			// c) makes the whole condition invalid.
			if (leftside is LogicalOperation && !IsValidLogicalOperation((LogicalOperation)leftside))
				return false;

			if(rightside is LogicalOperation && !IsValidLogicalOperation((LogicalOperation)rightside))
				return false;

			return true;
		}

		/// <summary>
		/// Determines whether the current selection is a refactoring candidate.
		/// Verifies that the caret is over an operator within the operation tree.
		/// Or that the caret is over the starting statement of the active if.
		/// </summary>
		/// <param name="activeIf">Active If element.</param>
		/// <param name="caret">Current caret position.</param>
		/// <returns>A value indicating if the refactoring should perform a break all or a break single.</returns>
		private bool IsValidSelection(If activeIf, ExpressionCollection operations, TextViewSelection selection, SourcePoint caret)
		{
			if (activeIf == null || operations == null || selection == null)
				return false;

			if (selection.Exists)
				return false;

			// Checking operators first means a caret on an operator always selects the single
			// split, even if it also lies in the statement-start range.
			foreach(LogicalOperation operation in operations)
			{
				SourceRange operatorRange = operation.OperatorRange;

				// Determine if the refactoring should break apart everything or only the current operation.
				if (operatorRange.Contains(caret))
				{
					_BreakType = BreakConditionalType.BreakCurrentOnly;
					return true;
				}
			}

			// The range runs from the if keyword up to the condition start, and its end point
			// itself is excluded, so a caret touching the condition does not count as the keyword.
			SourcePoint statementEnd = activeIf.Expression.Range.Start;
			SourceRange ifStatementStart = new SourceRange(activeIf.Range.Start, statementEnd);

			if (ifStatementStart.Contains(caret) && caret != statementEnd)
			{
				_BreakType = BreakConditionalType.BreakEverything;
				return true;
			}

			return false;
		}

		protected virtual bool IsValidConditional(If activeIf)
		{
			return true;
		}

		protected bool GetAvailability(RefactoringContext context)
		{
			// Reset before any early return so Name and Description never report an else block
			// from an earlier, rejected check.
			_HasElseStatement = false;
			if (context == null)
				return false;

			If activeIf = GetActiveIfStatement(context.Element);
			if (activeIf == null)
				return false;

			LogicalOperation logicalOperation = activeIf.Expression as LogicalOperation;
			if (!IsValidLogicalOperation(logicalOperation))
				return false;

			// Generate nodes list
			ExpressionCollection operations = GetAllLogicalOperations(logicalOperation);

			if (!IsValidSelection(activeIf, operations, context.Selection, context.CaretPoint))
				return false;

			if (!IsValidConditional(activeIf))
				return false;

			_HasElseStatement = activeIf.HasElseStatement;

			return true;
		}
		#endregion

		private string GenerateConditionalCode(If activeIf, ExpressionCollection expressions, LanguageElementCollection nodes, SourcePoint caret)
		{
			if (activeIf == null || expressions == null || nodes == null)
				return String.Empty;

			BreakConditionalType breakType = _BreakType;

			switch (breakType)
			{
				case BreakConditionalType.BreakEverything:
					return BreakAllConditionals(activeIf, expressions, nodes);

				case BreakConditionalType.BreakCurrentOnly:
					return BreakCurrentConditional(activeIf, expressions, nodes, caret);
			}
			return String.Empty;
		}

		protected string GenerateElement(LanguageElement element)
		{
			string code = SolriNex.Language.GenerateElement(element);
			return SolriNex.StrUtil.RemoveLastLineTerminator(code);
		}

		/// <summary>
		/// Generates code using the provided block that provides language specific block informtion.
		/// </summary>
		/// <param name="activeIf">Active If statement to use to get necessary block tags.</param>
		/// <param name="element">Element to get the generated code from.</param>
		/// <returns>String containing the generated code for the element.</returns>
		protected string GenerateElement(LanguageElement activeIf, LanguageElement element)
		{
			if (activeIf != null)
			{
				ParentingStatement parentWithElse = activeIf.Parent as ParentingStatement;
				
				if (parentWithElse != null)
				{
					BlockInformationArgs blockInfo = SolriNex.Language.GetBlockNecessityInformation(parentWithElse);
					// Wrapping happens only when the language reports both a start and an end tag;
					// with either one empty the element is returned without tags.
					if (!String.IsNullOrEmpty(blockInfo.BlockStartTag) && !String.IsNullOrEmpty(blockInfo.BlockEndTag))
					{
						return blockInfo.BlockStartTag + GenerateElement(element) + blockInfo.BlockEndTag;
					}
				}
			}
			
			return GenerateElement(element);
		}

		private SourceRange GetActiveConditionalRange(If activeIf)
		{
			if (activeIf == null)
				return SourceRange.Empty;

			// Extends the range through the else block so that the replacement also overwrites it;
			// otherwise the original else would be left after the new code.
			if (activeIf.HasElseStatement && activeIf.ElseStatement != null)
			{
				SourcePoint start = activeIf.Range.Start;
				SourcePoint end = activeIf.ElseStatement.Range.End;
				return new SourceRange(start, end);
			}
			
			return activeIf.Range;
		}

		/// <summary>
		/// Clones the nodes from the active if statement that contain a set of statements / nodes to occur when the condition evaluates to true.
		/// </summary>
		/// <param name="activeIf">Active If statement to perform the cloning operation on.</param>
		/// <returns>A new language element collection containing a clone of the true nodes from the active if.</returns>
		protected LanguageElementCollection GetActiveIfNodes(If activeIf)
		{
			LanguageElementCollection elements = new LanguageElementCollection();
			if (activeIf == null)
				return elements;

			for (int i = 0; i < activeIf.NodeCount; i++)
			{
				LanguageElement node = (LanguageElement)activeIf.Nodes[i];
				elements.Add((LanguageElement)node.Clone());
			}
			return elements;
		}

		/// <summary>
		/// Verifies the passed in element is an if statement, or attempts to find an if statement in its parents.
		/// </summary>
		/// <param name="element">Language element to attempt to locate an if statement within.</param>
		/// <returns>Reference to an active if statement, or null if none was found.</returns>
		protected If GetActiveIfStatement(LanguageElement element)
		{
			if (element == null)
				return null;

			if (element is If)
				return (If)element;

			return element.GetParent(LanguageElementType.If) as If;
		}

		/// <summary>
		/// Locates all operands within a collection of logical operations that are not logical operations themselves.
		/// </summary>
		/// <param name="logicalOperations">Logical operations to collect the operands from.</param>
		/// <returns>Operands sorted by their source ranges.</returns>
		private ExpressionCollection GetAllLogicalExpressions(ExpressionCollection logicalOperations)
		{
			ExpressionCollection operands = new ExpressionCollection();
			if (logicalOperations == null)
				return operands;

			foreach (LogicalOperation operation in logicalOperations)
			{
				Expression leftside = operation.LeftSide;
				Expression rightside = operation.RightSide;

				// Only leaf operands are collected; sorting by range restores source order, so for
				// a && b && c the result is a, b, c whatever the tree shape.
				if (!(leftside is LogicalOperation))
					operands.Add(leftside);

				if (!(rightside is LogicalOperation))
					operands.Add(rightside);
			}

			operands.Sort(new SourceRangeSorter());
			return operands;
		}

		/// <summary>
		/// Retrieves all logical operations within the logical operation tree.
		/// </summary>
		/// <param name="expression">Outter most logical operation to base the search.</param>
		/// <returns>Collection containing all logical operations within the tree.</returns>
		private ExpressionCollection GetAllLogicalOperations(Expression expression)
		{
			ExpressionCollection operations = new ExpressionCollection();
			if (expression == null)
				return operations;

			LogicalOperation operation = expression as LogicalOperation;
			if (operation == null)
				return operations;

			// Clones are stored, so the source ranges stay those of the original text while later
			// code builds new trees.
			operations.Add((LogicalOperation)operation.Clone());

			operations.AddRange(GetAllLogicalOperations(operation.LeftSide));
			operations.AddRange(GetAllLogicalOperations(operation.RightSide));

			// Sorting by range puts the operations in left-to-right source order, which
			// IsValidSelection relies on when it matches the caret against each operator.
			operations.Sort(new SourceRangeSorter());
			return operations;
		}

		/// <summary>
		/// Gets a clone of the statemen contained in the active if statement's else block.
		/// </summary>
		/// <param name="activeIf">If statement to perform the cloning operation on.</param>
		/// <returns>Cloned language element containing the else statement.</returns>
		protected LanguageElement GetElseStatementClone(If activeIf)
		{
			if (activeIf == null)
				return null;

			Statement elseStatement = activeIf.ElseStatement;
			if (elseStatement == null)
				return null;

			return (LanguageElement)elseStatement.Clone();
		}

		/// <summary>
		/// Creates two boolean expressions contained in the provided expressions collection.
		/// </summary>
		/// <param name="expressions">Expressions from the logical operation to split</param>
		/// <param name="caret">Caret location within code editor.</param>
		/// <param name="parentIfExpresion">Expression used by the parent if statement.</param>
		/// <param name="innerIfExpression">Expression used by the wrapped if statement.</param>
		protected void GetIfStatementExpressions(ExpressionCollection expressions, SourcePoint caret, out Expression parentIfExpresion, out Expression innerIfExpression)
		{
			parentIfExpresion = null;
			innerIfExpression = null;

			if (expressions == null)
				return;
			
			// The first operand starting after the caret marks the split: for a && b && c with the
			// caret on the second operator, i is 2 and the result is (a && b) and c. If no operand
			// starts after the caret, both outputs stay null.
			for (int i = 0; i < expressions.Count; i++)
			{
				Expression orignalExpression = expressions[i];
				if (orignalExpression.Range.Start > caret)
				{
					parentIfExpresion = GetNewLogicalExpression(expressions, 0, i);
					innerIfExpression = GetNewLogicalExpression(expressions, i, expressions.Count);
					return;
				}
			}
		}

		/// <summary>
		/// Retrieves the code for a new split condition.
		/// </summary>
		/// <param name="activeIf">Active If statement to perform the split upon.</param>
		/// <param name="operations">Current logical operations to split.</param>
		/// <param name="caret">Caret location within code editor.</param>
		/// <returns></returns>
		private string GetNewConditionalCode(If activeIf, ExpressionCollection operations, SourcePoint caret)
		{
			if (activeIf == null || operations == null)
				return String.Empty;

			ExpressionCollection expressions = GetAllLogicalExpressions(operations);
			LanguageElementCollection nodes = GetActiveIfNodes(activeIf);
			return GenerateConditionalCode(activeIf, expressions, nodes, caret);
		}

		private Expression GetNewLogicalExpression(ExpressionCollection expressions, int startIndex, int endIndex)
		{
			if (expressions == null)
				return null;

			// A single operand (or an empty span) is returned as itself instead of being wrapped
			// in an operation.
			if (endIndex - startIndex <= 1)
				return expressions[startIndex].Simplify();

			Expression exp1 = expressions[startIndex];
			Expression exp2 = expressions[startIndex + 1];
			LogicalOperation newOperation = new LogicalOperation(exp1, this.ExpectedOperator, exp2);
			
			// The chain is built left-associative, so operands a, b, c become ((a && b) && c).
			for (int i = startIndex + 2; i < endIndex; i++)
			{
				newOperation = new LogicalOperation(newOperation, this.ExpectedOperator, expressions[i]);
			}
			return newOperation.Simplify();
		}

		/// <summary>
		/// Replaces the active if statement with a new split statement.
		/// </summary>
		/// <param name="document">Active document.</param>
		/// <param name="newConditionalCode">Code to replace the if statement with.</param>
		private void ReplaceConditional(TextDocument document, string newConditionalCode)
		{
			if (document == null || SolriNex.StrUtil.IsNullOrEmpty(newConditionalCode))
				return;

			// Deletion must come first: the insert goes at the start of the removed range, and
			// inserting earlier would shift the text that the range describes.
			document.DeleteText(_RemoveRange);
			// Now that original code is gone, insert new code at the start of the removed range...
			SolriNex.TextExpansions.Insert(document, _RemoveRange.Start, newConditionalCode, false, true);
		}

		/// <summary>
		/// Performs the split based on the current operation.
		/// </summary>
		private void SplitConditional(TextDocument document, If activeIf, ExpressionCollection operations, SourcePoint caret)
		{
			if (document == null || activeIf == null || operations == null)
				return;

			_RemoveRange = GetActiveConditionalRange(activeIf);

			string newConditionalCode = GetNewConditionalCode(activeIf, operations, caret);
			ReplaceConditional(document, newConditionalCode);
		}
		#region Apply refactoring methods

		protected void ApplyRefactoring(TextDocument document, If activeIf, SourcePoint caret)
		{
			if (document == null)
			{
				Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if (activeIf == null)
			{
				Log.SendErrorWithStackTrace("Active If statement is null.");
				return;
			}

			LogicalOperation operation = activeIf.Expression as LogicalOperation;
			if (operation == null)
			{
				Log.SendErrorWithStackTrace("Invalid If statement expression.");
				return;
			}

			ExpressionCollection operations = GetAllLogicalOperations(operation);
			SplitConditional(document, activeIf, operations, caret);
		}

		#region Refactoring creator overloaded methods
		public override bool LanguageSupported(string languageID)
		{
			return base.LanguageSupported (languageID);
		}

		#endregion

		protected override bool IsAvailable(RefactoringContext context)
		{
			return GetAvailability(context);
		}

		protected override void Apply(RefactoringContext context)
		{
			If activeIf = GetActiveIfStatement(context.Element);
			ApplyRefactoring(context.Document, activeIf, context.CaretPoint);
		}

		#endregion

		#region Preview methods
		private void DrawPreviewArrows(PrepareRefactoringPreviewEventArgs ea)
		{
			if (_ExpressionRanges == null)
				return;

			int count = _ExpressionRanges.Count;
			_Arrows90List = new Arrow90[count];

			for (int i = 0; i < count; i++)
			{
				_Arrows90List[i] = new Arrow90();
				_Arrows90List[i].FillColor = RefactorColors.ArrowFill;
				_Arrows90List[i].OutlineColor = RefactorColors.ArrowOutline;
				_Arrows90List[i].Point = _ExpressionRanges[i].End;
				_Arrows90List[i].HorizontalOffset = ea.TextView.SpaceWidth / 2;
				_Arrows90List[i].TextView = ea.TextView;
				_Arrows90List[i].Show();
			}
		}

		private void SetupExpressionRanges(ExpressionCollection expressions, LanguageElement active, SourcePoint expressionEnd, SourcePoint caret)
		{
			_ExpressionRanges = new SourceRangeCollection();

			// In break-everything mode each leaf operand is highlighted; in single mode only the
			// two halves of the operation under the element are.
			if (_BreakType == BreakConditionalType.BreakEverything)
			{
				// Just highlight all of logical operations in the condition
				foreach (Expression expression in expressions)
				{
					_ExpressionRanges.Add(expression.Range);
				}
			}
			else
			{
				// Highlight both sides of the active operation
				if (active is LogicalOperation)
				{
					LogicalOperation operation = (LogicalOperation)active;
					_ExpressionRanges.Add(operation.LeftSide.Range);
					// The right highlight runs to the end of the whole condition, because
					// everything after the split operator moves into the inner if.
					_ExpressionRanges.Add(new SourceRange(operation.RightSide.Range.Start, expressionEnd));
				}
			}
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if (_ExpressionRanges == null)
				return;

			// The rectangles are inflated by two spaces and one line so that the arrows drawn
			// beside each range are repainted too.
			int xOffset = ea.TextView.SpaceWidth * 2;
			int yOffset = ea.TextView.LineHeight;

			foreach (SourceRange range in _ExpressionRanges)
			{
				Rectangle dirtyRect = ea.TextView.GetRectangleFromRange(range);
				dirtyRect.Inflate(xOffset, yOffset);
				ea.TextView.Invalidate(dirtyRect);
			}
		}

		protected override void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview)
		{
			wantPaintPreview = false;
			If activeIf = GetActiveIfStatement(ea.Element);

			if (activeIf == null || activeIf.Expression == null)
				return;

			ExpressionCollection allOperations = GetAllLogicalOperations(activeIf.Expression);
			ExpressionCollection allExpressions = GetAllLogicalExpressions(allOperations);

			if (allExpressions == null)
				return;

			SourcePoint expressionEnd = activeIf.Expression.Range.End;

			SetupExpressionRanges(allExpressions, ea.Element, expressionEnd, ea.Caret);
			InvalidatePreviews(ea);
			DrawPreviewArrows(ea);

			wantPaintPreview = true;
		}

		protected override void PaintPreview(EditorPaintEventArgs ea)
		{
			if (_ExpressionRanges == null)
				return;
			
			using(BrushStrokeHighlighter highlighter = new BrushStrokeHighlighter())
			{
				highlighter.TextView = ea.TextView;
				highlighter.FillColor = RefactorColors.MoveCode;

				foreach (SourceRange range in _ExpressionRanges)
				{
					highlighter.Range = range;
					highlighter.Paint(ea.Graphics);
				}
			}
		}
		
		protected override void HidePreview(HideRefactoringPreviewEventArgs ea)
		{
			if (_Arrows90List != null)
			{
				for (int i = 0; i < _Arrows90List.Length; i++)
				{
					_Arrows90List[i].Hide();
					_Arrows90List[i] = null;
				}
				_Arrows90List = null;
			}

			// Invalidation has to happen before the ranges are cleared, since InvalidatePreviews
			// returns early once they are null.
			InvalidatePreviews(ea);
			_ExpressionRanges = null;

		}
		#endregion

		#region Refactoring Information Overrides

		public override string Caption
		{
			get { return SplitConditionals.ActionHintText; }
		}

		public override string Description
		{
			get { return String.Empty; }
		}
		public override string Name
		{
			get
			{
				string name = SplitConditionals.Name;
				if (_HasElseStatement)
					name += " (and duplicate else block)";

				return name;
			}
		}
		#endregion
	}
}
