/*
 * Combines several if statements into one whose condition joins their parenthesized conditions
 * with ||, as an editor refactoring. The set of ifs comes from one of two places. If there is a
 * selection, it is what ConditionalsHelper finds in it, provided it finds more than one and the
 * selection stays inside their span and their parent block. Otherwise it is what
 * ConditionalsHelper reports for the if under the caret. Each query here (preview ranges, replace
 * ranges, preview text, repaint range) recomputes that set from the live editor state, so the
 * queries agree only while the view is unchanged. Applying inserts the generated statement at the
 * first if's start, deletes every if and else range, then removes blank lines and formats the
 * region; previewing highlights each condition and shows the combined condition in a preview
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

using SP = DevExpress.SolriNex.StructuralParser;
using System.Drawing;



namespace Refactor_CombineConditionals
{
	/// <summary>
	/// Plugs into BaseRefactoring through IsAvailable, Apply and the preview overrides; the fields
	/// at the end carry state between PrepareForPreview, PaintPreview and HidePreview.
	/// </summary>
	public class CombineConditionalsRefactoring : BaseRefactoring
	{
		public CombineConditionalsRefactoring()
		{
		}

		public SP.SourceRange GetAvailabilityRange(SP.If conditional)
		{
			if (conditional == null)
				return DevExpress.SolriNex.StructuralParser.SourceRange.Empty;

			SP.SourcePoint start = conditional.Range.Start;
			SP.SourcePoint end = start.OffsetPoint(0, _IfKeyWord.Length);
			return new SP.SourceRange(start, end);
		}

		/// <summary>
		/// Caret path of availability: true only when an active view with a caret exists and the
		/// caret lies in the keyword span, so the action is not offered from inside the condition
		/// or body.
		/// </summary>
		private bool GetCaretAvailbility(SP.If conditional)
		{
			var textView = SolriNex.TextViews.Active;
			if (textView == null || textView.Caret == null)
				return false;

			SP.SourcePoint caretPoint = textView.Caret.SourcePoint;
			SP.SourceRange conditionalRange = GetAvailabilityRange(conditional);
			return !conditionalRange.IsEmpty && conditionalRange.Contains(caretPoint);
		}

		/// <summary>
		/// Walks up from the element's parent, not the element itself, and stops at the first
		/// DelimiterCapableBlock ancestor; the loop leaves parent on that block, or null when there
		/// is none, so the final cast returns it.
		/// </summary>
		private SP.DelimiterCapableBlock GetParentDelimiterBlock(SP.LanguageElement el)
		{
			if (el == null)
				return null;

			SP.LanguageElement parent = el.Parent;
			while (parent != null)
			{
				var block = parent as SP.DelimiterCapableBlock;
				if (block != null)
					break;
				parent = parent.Parent;
			}
			return parent as SP.DelimiterCapableBlock;
		}

		private SP.SourceRange GetTotalRange(SP.If[] elements)
		{
			if (elements == null || elements.Length == 0)
				return DevExpress.SolriNex.StructuralParser.SourceRange.Empty;

			SP.SourcePoint start = elements[0].Range.Start;
			SP.SourcePoint end = elements[0].Range.End;

			for (int i = 0, count = elements.Length; i < count; i++)
			{
				if (elements[i].Range.Start < start)
					start = elements[i].Range.Start;

				if (elements[i].Range.End > end)
					end = elements[i].Range.End;
			}

			return new SP.SourceRange(start, end);
		}

		/// <summary>
		/// True when the selection touches any node of the active member that does not lie wholly
		/// within range, meaning the selection reaches past the ifs being combined. False when no
		/// member is active or no nodes are found.
		/// </summary>
		private bool SelectionIntersectsNodes(SP.SourceRange range)
		{
			var active = SolriNex.Source.ActiveMethodPropertyOrEvent;
			if (active == null)
				return false;

			var view = SolriNex.TextViews.Active;
			SP.SourceRange selection = view.Selection.LogicalRange;
			SP.LanguageElement[] nodes = SourceModelUtils.GetNodesAffectedByRange(active, selection);
			if (nodes == null)
				return false;

			for (int i = 0, count = nodes.Length; i < count; i++)
				if (!range.Contains(nodes[i].Range))
					return true;

			return false;
		}

		/// <summary>
		/// True when the selection is not inside the code of the block enclosing the active if. For
		/// brace blocks the allowed range is narrowed to the text between the braces, so a
		/// selection that includes a brace counts as leaving the block.
		/// </summary>
		private bool SelectionIntersectsParent()
		{
			var parentBlock = GetParentDelimiterBlock(ActiveConditional);
			if (parentBlock == null)
				return false;

			var view = SolriNex.TextViews.Active;
			SP.SourceRange selection = view.Selection.LogicalRange;
			SP.SourceRange range = parentBlock.BlockCodeRange;
			if (parentBlock.HasDelimitedBlock && parentBlock.BlockType == SP.DelimiterBlockType.Brace)
				range = new SP.SourceRange(parentBlock.BlockStart.End, parentBlock.BlockEnd.Start);

			return !range.Contains(selection);
		}

		private bool GetSelectionAvailbility()
		{
			SP.If[] conditionals;
			return GetSelectionAvailbility(out conditionals);
		}

		/// <summary>
		/// Selection path. It needs an existing selection and at least two conditionals from
		/// ConditionalsHelper. The selection must not spill over nodes outside their total range
		/// and must not leave the parent block. conditionals keeps whatever the helper returned
		/// even when the result is false.
		/// </summary>
		private bool GetSelectionAvailbility(out SP.If[] conditionals)
		{
			conditionals = null;
			var view = SolriNex.TextViews.Active;
			if (view == null || !view.Selection.Exists)
				return false;

			conditionals = ConditionalsHelper.GetEqualConditonsInSelection(view.Selection);
			if (conditionals == null || conditionals.Length <= 1)
				return false;

			return !SelectionIntersectsNodes(GetTotalRange(conditionals)) && !SelectionIntersectsParent();
		}

		/// <summary>
		/// Range highlighted for one if: its condition expression, or the keyword span when it has
		/// none. Empty for null, which also covers elements that are not ifs after the caller's
		/// cast.
		/// </summary>
		private SP.SourceRange GetRangeToPreview(SP.If conditional)
		{
			if (conditional == null)
				return DevExpress.SolriNex.StructuralParser.SourceRange.Empty;

			SP.SourcePoint start = conditional.Range.Start;
			SP.SourcePoint end = start.OffsetPoint(0, _IfKeyWord.Length);
			if (conditional.Expression != null)
			{
				start = conditional.Expression.Range.Start;
				end = conditional.Expression.Range.End;
			}

			return new SP.SourceRange(start, end);
		}

		/// <summary>
		/// The same choice appears in every query here: use the selection's conditionals when the
		/// selection qualifies, otherwise the siblings reported for ActiveConditional.
		/// </summary>
		private SourceRangeCollection GetRangesToPreview()
		{
			SP.If[] conditionals = null;

			if (GetSelectionAvailbility(out conditionals))
				return GetRangesToPreview(conditionals);

			conditionals = ConditionalsHelper.GetSiblingEqualConditionals(ActiveConditional);
			return GetRangesToPreview(conditionals);
		}

		/// <summary>
		/// Ifs whose preview range is empty are skipped, so the result can be shorter than the
		/// input.
		/// </summary>
		private SourceRangeCollection GetRangesToPreview(SP.LanguageElement[] elements)
		{
			var ranges = new SourceRangeCollection(null);
			if (elements == null || elements.Length == 0)
				return ranges;

			for (int i = 0, count = elements.Length; i < count; i++)
			{
				SP.SourceRange range = GetRangeToPreview(elements[i] as SP.If);
				if (!range.IsEmpty)
					ranges.Add(range);
			}

			return ranges;
		}

		private SourceRangeCollection GetRangesToReplace()
		{
			SP.If[] conditionals = null;

			if (GetSelectionAvailbility(out conditionals))
				return GetRangesToReplace(conditionals);

			conditionals = ConditionalsHelper.GetSiblingEqualConditionals(ActiveConditional);
			return GetRangesToReplace(conditionals);
		}

		/// <summary>
		/// Each if adds its own range and, when it has one, its else's range as a separate entry,
		/// so the else text is deleted too. For two ifs where only the second has an else, the
		/// order is if1, if2, else2.
		/// </summary>
		private SourceRangeCollection GetRangesToReplace(SP.LanguageElement[] elements)
		{
			var ranges = new SourceRangeCollection(null);
			if (elements == null || elements.Length == 0)
				return ranges;

			for (int i = 0; i < elements.Length; i++)
			{
				ranges.Add(elements[i].Range);
				SP.If conditional = elements[i] as SP.If;
				if (conditional != null && conditional.ElseStatement != null)
					ranges.Add(conditional.ElseStatement.Range);
			}

			return ranges;
		}

		private string GetExpansionToPreview()
		{
			SP.If[] conditionals = null;

			if (GetSelectionAvailbility(out conditionals))
				return GetExpansionToPreview(conditionals);

			conditionals = ConditionalsHelper.GetSiblingEqualConditionals(ActiveConditional);
			return GetExpansionToPreview(conditionals);
		}

		/// <summary>
		/// The preview text holds only the combined condition, not the whole statement.
		/// </summary>
		private string GetExpansionToPreview(SP.If[] conditionals)
		{
			if (conditionals == null || conditionals.Length == 0)
				return string.Empty;

			SP.Expression expr = CombineExpressions(conditionals);
			if (expr == null)
				return string.Empty;

			return SolriNex.Language.GenerateElement(expr);
		}

		/// <summary>
		/// Clones each non-null condition so wrapping and combining never alter the parsed
		/// originals; ifs without a condition are skipped.
		/// </summary>
		private SP.ExpressionCollection GetConbinedExpressions(SP.If[] elements)
		{
			var expressions = new SP.ExpressionCollection();
			if (elements == null || elements.Length == 0)
				return expressions;

			for (int i = 0, count = elements.Length; i < count; i++)
			{
				if (elements[i].Expression != null)
					expressions.Add(elements[i].Expression.Clone() as SP.Expression);
			}

			return expressions;
		}

		private SP.Expression MakeParenthesized(SP.Expression expr)
		{
			if (expr == null)
				return null;

			return new SP.ParenthesizedExpression(expr);
		}

		/// <summary>
		/// Wraps each condition in parentheses and chains them left to right with || before handing
		/// the tree to ConditionalsHelper. Conditions a, b &gt; 0 and c become ((a) || (b &gt; 0))
		/// || (c). Returns null when there are no conditions.
		/// </summary>
		private SP.Expression CombineExpressions(SP.If[] elements)
		{
			SP.ExpressionCollection expressions = GetConbinedExpressions(elements);
			if (expressions == null || expressions.Count == 0)
				return null;

			SP.Expression combinedExpr = MakeParenthesized(expressions[0]);
			for (int i = 1; i < expressions.Count; i++)
			{
				var expr = MakeParenthesized(expressions[i]);
				combinedExpr = new SP.LogicalOperation(combinedExpr, SP.LogicalOperator.ShortCircuitOr, expr);
			}

			return ConditionalsHelper.GetSimplifiedExpressionIfNeeded(combinedExpr);
		}

		/// <summary>
		/// Clones the first if, keeping its body, and replaces only its condition with the combined
		/// one.
		/// </summary>
		private SP.LanguageElement GetCombinedConditional(SP.If[] elements)
		{
			if (elements == null || elements.Length == 0)
				return null;

			var activeElement = elements[0];
			if (activeElement == null)
				return null;

			var combinedIf = activeElement.Clone() as SP.If;
			combinedIf.Expression = CombineExpressions(elements);
			return combinedIf;
		}

		private void ExpandRangeIfNeeded(TextDocument document, ref SP.SourceRange rangeToDelete)
		{
			int endLine = rangeToDelete.End.Line;
			SP.SourceRange CurEndLineRange = document.GetLineRange(endLine);
			SP.SourceRange restOfLineRange = new SP.SourceRange(rangeToDelete.End, CurEndLineRange.End);
			string restOfLineText = document.GetText(restOfLineRange.LogicalRange);
			restOfLineText = restOfLineText.Trim();
			if (!String.IsNullOrEmpty(restOfLineText))
				return;

			rangeToDelete.End.Line++;
			rangeToDelete.End.Offset = 1;
		}

		/// <summary>
		/// Adds one change per range that replaces its text with nothing in the active file; adds
		/// nothing if the active document or file is missing.
		/// </summary>
		private void FillDeletions(DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes, SourceRangeCollection ranges)
		{
			var document = SolriNex.Documents.ActiveTextDocument;
			var sourceFile = SolriNex.Source.ActiveSourceFile;
			if (document == null || sourceFile == null || ranges == null || ranges.Count == 0)
				return;

			for (int i = 0, count = ranges.Count; i < count; i++)
			{
				DevExpress.SolriNex.Core.Replacement.FileChange change = new DevExpress.SolriNex.Core.Replacement.FileChange(sourceFile.FilePath, ranges[i], string.Empty);
				changes.Add(change);
			}
		}

		/// <summary>
		/// Whitespace-only lines count as empty, and so does a null line.
		/// </summary>
		private bool LineIsEmpty(TextDocument document, int line)
		{
			string lineContent = document.GetLine(line);
			if (lineContent == null)
				return true;

			lineContent = lineContent.Trim();
			return string.IsNullOrEmpty(lineContent);
		}

		/// <summary>
		/// Goes from the last line upward, so each deletion shifts only lines already checked.
		/// </summary>
		private void ClearEmptyLines(TextDocument document, SP.SourceRange range)
		{
			if (document == null || range.IsEmpty)
				return;

			int startLine = range.Start.Line;
			int endLine = range.End.Line;
			for (int line = endLine; line >= startLine; line--)
				if (LineIsEmpty(document, line))
					document.DeleteLine(line);
		}

		/// <summary>
		/// Builds an insertion of expansion at a zero-length range at the first range's start, then
		/// a deletion for every range. changesRange runs from the first range's start to the last
		/// range's end, which relies on the order GetRangesToReplace produces. Returns null, so
		/// nothing is applied, when the ranges or the expansion are empty.
		/// </summary>
		private DevExpress.SolriNex.Core.Replacement.FileChangeCollection GetChanges(SourceRangeCollection rangesToReplace, string expansion, out SP.SourceRange changesRange)
		{
			changesRange = SP.SourceRange.Empty;
			if (rangesToReplace == null || rangesToReplace.Count == 0 || expansion == null || expansion.Length == 0)
				return null;

			SP.SourceFile sourceFile = SolriNex.Source.ActiveSourceFile;
			if (sourceFile == null)
				return null;

			var changes = new DevExpress.SolriNex.Core.Replacement.FileChangeCollection();
			SP.SourcePoint start = rangesToReplace[0].Start;
			DevExpress.SolriNex.Core.Replacement.FileChange change = new DevExpress.SolriNex.Core.Replacement.FileChange(sourceFile.FilePath, new SP.SourceRange(start), expansion);
			changes.Add(change);
			FillDeletions(changes, rangesToReplace);
			changesRange = new SP.SourceRange(rangesToReplace[0].Start, rangesToReplace[rangesToReplace.Count - 1].End);
			return changes;
		}

		/// <summary>
		/// Turns two edit points into a range; empty if either is null.
		/// </summary>
		private SP.SourceRange GetRange(EditPoint start, EditPoint end)
		{
			if (start == (EditPoint)null || end == (EditPoint)null)
				return SP.SourceRange.Empty;

			return new SP.SourceRange(start.ToSourcePoint(), end.ToSourcePoint());
		}

		/// <summary>
		/// The edit points are created before the changes are applied so they follow the text as it
		/// shifts. Afterwards they bound the region that is cleared of blank lines and formatted.
		/// </summary>
		private void ReplaceWithNewExpansion(SourceRangeCollection rangesToReplace, string expansion)
		{
			SP.SourceRange changesRange;
			DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes = GetChanges(rangesToReplace, expansion, out changesRange);
			if (changes == null || changes.Count == 0)
				return;

			var document = SolriNex.Documents.ActiveTextDocument;
			var view = SolriNex.TextViews.Active;
			if (document == null || view == null)
				return;

			int line0;
			EditPoint fmtStart = document.CreateEditPoint(changesRange.Start.Line, changesRange.Start.Offset, "CombineConditionals format start point", out line0);
			EditPoint fmtEnd = document.CreateEditPoint(changesRange.End.Line, changesRange.End.Offset, "CombineConditionals format end point", out line0);
			fmtStart.SetOption(EditPointOptions.AllowDuplicates, false);
			fmtEnd.SetOption(EditPointOptions.AllowDuplicates, true);
			// Both stand at the borders of text the changes delete, which they outlive.
			fmtStart.IsAnchorable = true;
			fmtEnd.IsAnchorable = true;
			// If applying or the line cleanup throws, the finally still moves the caret to the
			// start point and formats the region.
			try
			{
				SolriNex.File.ApplyChanges(changes, false);
				ClearEmptyLines(document, GetRange(fmtStart, fmtEnd));
			}
			finally
			{
				changesRange.RemoveBinding();
				view.Caret.MoveTo(fmtStart.ToSourcePoint());
				document.Format(GetRange(fmtStart, fmtEnd));
			}
		}

		/// <summary>
		/// Collects clones of the comment elements met while enumerating element and ignores other
		/// elements; null for a null element.
		/// </summary>
		private SP.CommentCollection GetComments(SP.LanguageElement element)
		{
			if (element == null)
				return null;

			var comments = new SP.CommentCollection();
			foreach (SP.LanguageElement el in element)
			{
				var comment = el as SP.Comment;
				if (comment != null)
				{
					var newComment = comment.Clone() as SP.Comment;
					if (newComment != null)
						comments.Add(newComment);
				}
			}
			return comments;
		}

		/// <summary>
		/// Gathers comments from every if except the first, whose content comes along in the clone
		/// made by GetCombinedConditional. Null with fewer than two ifs.
		/// </summary>
		private SP.CommentCollection GetComments(SP.If[] elements)
		{
			if (elements == null || elements.Length < 2)
				return null;

			var comments = new SP.CommentCollection();
			for (int i = 1, count = elements.Length; i < count; i++)
			{
				SP.CommentCollection currentComments = GetComments(elements[i]);
				if (currentComments != null && currentComments.Count > 0)
					comments.AddRange(currentComments);
			}

			return comments;
		}

		/// <summary>
		/// Generates the replacement text: the combined if, then the active if's else when there is
		/// one, then the other ifs' comments, all trimmed. Returns an empty string when there is no
		/// active if or combining fails, which GetChanges treats as nothing to do.
		/// </summary>
		private string GetNewExpansion()
		{
			var originalIf = ActiveConditional;
			if (originalIf == null)
				return string.Empty;

			SP.LanguageElement combinedIf = null;
			SP.If[] Conditionals = null;

			if (GetSelectionAvailbility(out Conditionals))
			{
				combinedIf = GetCombinedConditional(Conditionals);
			}
			else
			{
				Conditionals = ConditionalsHelper.GetSiblingEqualConditionals(originalIf);
				combinedIf = GetCombinedConditional(Conditionals);
			}

			if (combinedIf == null)
				return string.Empty;

			SP.Else elseBlock = null;
			// The else is cloned from the if at the caret or selection, not from the first
			// combined if.
			if (ActiveConditional.HasElseStatement)
				elseBlock = originalIf.ElseStatement.Clone() as SP.Else;

			SP.CommentCollection comments = GetComments(Conditionals);
			SP.ElementList elements = new SP.ElementList();
			elements.AddNode(combinedIf);
			if (elseBlock != null)
				elements.AddNode(elseBlock);

			if (comments != null)
				elements.AddNodes(comments);

			string text = SolriNex.Language.GenerateElement(elements);
			return text.Trim();
		}

		/// <summary>
		/// Both the ranges and the text are computed before any edit, while the parse tree still
		/// matches the document.
		/// </summary>
		private void ConbineConditionals()
		{
			var ranges = GetRangesToReplace();
			string expansion = GetNewExpansion();
			ReplaceWithNewExpansion(ranges, expansion);
		}

		/// <summary>
		/// Whole span of the involved ifs; it is invalidated when the preview is shown and when it
		/// is hidden, so the highlights are drawn and then erased.
		/// </summary>
		private SP.SourceRange GetRepaintRange()
		{
			SP.If[] conditionals = null;

			if (GetSelectionAvailbility(out conditionals))
				return GetTotalRange(conditionals);

			conditionals = ConditionalsHelper.GetSiblingEqualConditionals(ActiveConditional);
			return GetTotalRange(conditionals);
		}

		/// <summary>
		/// Paints one range with an antialiased brush stroke in the move-code color. The finally
		/// restores the earlier smoothing mode, so the view's shared graphics is left as it was
		/// even if painting fails.
		/// </summary>
		private void PaintRange(TextView view, SP.SourceRange range)
		{
			if (view == null || range.IsEmpty)
				return;

			System.Drawing.Drawing2D.SmoothingMode prevSmoothingMode = view.Graphics.SmoothingMode;
			view.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			try
			{
				using (BrushStrokeHighlighter painter = new BrushStrokeHighlighter())
				{
					painter.FillColor = RefactorColors.MoveCode;
					painter.TextView = view;
					painter.Range = range;
					painter.Paint(view.Graphics);
				}
			}
			finally
			{
				view.Graphics.SmoothingMode = prevSmoothingMode;
			}
		}

		private void PaintPreview(TextView view)
		{
			SourceRangeCollection rangesToPreview = GetRangesToPreview();
			if (rangesToPreview == null || rangesToPreview.Count == 0)
				return;

			for (int i = 0; i < rangesToPreview.Count; i++)
				PaintRange(view, rangesToPreview[i]);
		}

		/// <summary>
		/// Opens the preview window at the start of the first highlighted condition, showing the
		/// combined condition text. It keeps the window in _CodePreviewWindow for
		/// HideCodePreviewWindow and shows nothing when the ranges, the text or the location are
		/// empty.
		/// </summary>
		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
		{
			SourceRangeCollection rangesToPreview = GetRangesToPreview();
			string expansionToPreview = GetExpansionToPreview();
			if (rangesToPreview == null || rangesToPreview.Count == 0 || expansionToPreview == null || expansionToPreview.Length == 0)
				return;

			DevExpress.SolriNex.StructuralParser.SourcePoint location = rangesToPreview[0].LogicalRange.Start;
			if (location.IsEmpty)
				return;

			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, location);
			_CodePreviewWindow.AddHighlightedCode(expansionToPreview);
			_CodePreviewWindow.ShowPreview();
		}

		/// <summary>
		/// The field is cleared in finally, so a failing hide still drops the window reference.
		/// </summary>
		private void HideCodePreviewWindow()
		{
			if (_CodePreviewWindow == null)
				return;

			try
			{
				_CodePreviewWindow.HidePreview();
			}
			finally
			{
				_CodePreviewWindow = null;
			}
		}

		/// <summary>
		/// Recomputed on each access. It starts from the first selected node when a selection
		/// yields any nodes, else from the element at the caret. It returns that element if it is
		/// an if, otherwise its nearest if ancestor.
		/// </summary>
		private SP.If ActiveConditional
		{
			get
			{
				var element = SolriNex.Source.CodeActive;
				var textView = SolriNex.TextViews.Active;
				if (textView.Selection.Exists)
				{
					SP.LanguageElement[] selectedNodes = SolriNex.Source.GetSelectedNodes();
					if (selectedNodes != null && selectedNodes.Length > 0)
						element = selectedNodes[0];
				}
				if (element == null)
					return null;

				if (element is SP.If)
					return (SP.If)element;

				return element.GetParent(LanguageElementType.If) as SP.If;
			}
		}

		#region Overrides of BaseRefactoring

		/// <summary>
		/// With a selection only the selection rules apply. Without one, the caret must be on the
		/// keyword of an if, and ConditionalsHelper must return more than one sibling conditional
		/// for it.
		/// </summary>
		protected override bool IsAvailable(RefactoringContext context)
		{
			if (context.View == null)
				return false;

			var selection = context.View.Selection;
			if (selection.Exists)
				return GetSelectionAvailbility();

			else
			{
				SP.If conditional = ActiveConditional;
				if (conditional == null)
					return false;

				bool caretIsValid = GetCaretAvailbility(conditional);
				if (caretIsValid)
				{
					SP.If[] conditionals = ConditionalsHelper.GetSiblingEqualConditionals(conditional);
					if (conditionals != null && conditionals.Length > 1)
					{
						return true;
					}
				}
			}

			return false;
		}

		protected override void Apply(RefactoringContext context)
		{
			ConbineConditionals();
		}

		/// <summary>
		/// The range and flag are stored before invalidating, so the repaint this triggers finds
		/// them; an empty range leaves the preview off.
		/// </summary>
		protected override void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview)
		{
			wantPaintPreview = false;
			_PreviewRange = GetRepaintRange();
			if (_PreviewRange.IsEmpty)
				return;

			_PreviewIsActive = true;
			ea.TextView.Invalidate(_PreviewRange);
			wantPaintPreview = true;
			CreateCodePreviewWindow(ea);
		}

		/// <summary>
		/// Invalidates the same stored range so the highlights painted earlier are redrawn away.
		/// </summary>
		protected override void HidePreview(HideRefactoringPreviewEventArgs ea)
		{
			_PreviewIsActive = false;
			HideCodePreviewWindow();

			if (!_PreviewRange.IsEmpty)
				ea.TextView.Invalidate(_PreviewRange);
		}

		protected override void PaintPreview(DevExpress.SolriNex.Core.EditorPaintEventArgs ea)
		{
			if (_PreviewIsActive)
				PaintPreview(ea.TextView);
		}

		public override string Caption { get { return DevExpress.Refactor.Core.UI.CombineConditionals.Name; } }
		public override string Description { get { return DevExpress.Refactor.Core.UI.CombineConditionals.Description; } }
		public override string Name { get { return DevExpress.Refactor.Core.UI.CombineConditionals.Name; } }
		#endregion

		/// <summary>
		/// Set by PrepareForPreview and cleared by HidePreview; painting happens only while it is
		/// true.
		/// </summary>
		private bool _PreviewIsActive;
		private CodePreviewWindow _CodePreviewWindow;
		/// <summary>
		/// Its length sets the width of the keyword span used for caret availability and as the
		/// preview fallback.
		/// </summary>
		private string _IfKeyWord = "if";
		/// <summary>
		/// Span invalidated when the preview is shown and again when it is hidden.
		/// </summary>
		private SP.SourceRange _PreviewRange = SP.SourceRange.Empty;
	}
}
