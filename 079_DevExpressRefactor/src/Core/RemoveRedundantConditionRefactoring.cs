/*
 * Offers a refactoring that rewrites an if/else, an if followed by a return, or a conditional
 * expression into a single statement or expression built from its condition, provided
 * BranchChecker accepts its two branches. ActiveCondition picks the construct under the caret, and
 * the ConditionIsValid overloads split it into two ConditionBranch objects that IsAvailable hands
 * to BranchChecker. Apply clones the true-branch element, replaces the boolean literal arguments
 * that BranchChecker lists with the condition or its inversion, and ReplaceCondition swaps the
 * source text. Preview calls store _PreviewRange and _PreviewIsActive, which PaintPreview reads to
 * strike through the old code while a preview window shows the new text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Diagnostics;
using ZenmeRix = DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core {
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	public class RemoveRedundantConditionRefactoring : BaseRefactoring {
		/// <summary>
		/// Its length sets the width of the caret zone that ActiveIf accepts at the start of an if
		/// statement.
		/// </summary>
		private string _IfKeyWord = "if";
		private bool _PreviewIsActive;
		private SourceRange _PreviewRange = SourceRange.Empty;
		private CodePreviewWindow _CodePreviewWindow;

		/// <summary>
		/// For an if, the range extends to the next code sibling when that sibling completes the
		/// previous element or is a Return, so the strike-through covers "if (...) return x; return
		/// y;" as one unit.
		/// </summary>
		private SourceRange GetPreviewRange() {
			LanguageElement cond = ActiveCondition;
			if(cond == null || cond.Range.IsEmpty)
				return SourceRange.Empty;
			SourceRange range = cond.Range;
			LanguageElement next = cond.NextCodeSibling;
			if(next != null)
				if(next.CompletesPrevious || (cond is If && next is Return))
					range = new SourceRange(range.Start, next.Range.End);
			return range;
		}
		/// <summary>
		/// Maps a leading LogicalInversion to swapped kinds, so for "!a" the first branch is the
		/// false branch.
		/// </summary>
		private void GetConditionKinds(Expression expr, out ConditionBranchKind first, out ConditionBranchKind second) {
			first = ConditionBranchKind.TrueBranch;
			second = ConditionBranchKind.FalseBranch;
			if(expr is LogicalInversion) {
				first = ConditionBranchKind.FalseBranch;
				second = ConditionBranchKind.TrueBranch;
			}
		}
		/// <summary>
		/// Accepts an if whose body holds exactly one node and whose else also holds one node; an
		/// if without an else qualifies only when a return follows it directly. Else-if chains and
		/// literal conditions such as "if (true)" are rejected.
		/// </summary>
		private bool ConditionIsValid(If condition, out ConditionBranch first, out ConditionBranch second) {
			first = null; second = null;
			if(condition == null || condition.Expression == null || condition.Expression is PrimitiveExpression)
				return false;
			// With no else, this following return serves as the false branch.
			Return ret = condition.NextCodeSibling as Return;
			if(!condition.HasElseStatement && ret == null)
				return false;
			if(condition.NodeCount != 1 || (condition.HasElseStatement && condition.ElseStatement.NodeCount != 1 ||
				!condition.HasElseStatement && ret == null))
				return false;
			if(condition.ElseStatement is ElseIf) 
				return false;
			// The trailing return is the default false element, and an existing else overrides it
			// below.
			LanguageElement elseElement = ret;
			if(condition.HasElseStatement) {
				elseElement = condition.ElseStatement.Nodes[0] as LanguageElement;
				ElseIf elseIf = condition.ElseStatement as ElseIf;
				if(elseIf != null && elseIf.HasElseStatement)
					return false;
			}
			// Nodes[0] is the single statement of the if body.
			first = new ConditionBranch(ConditionBranchKind.TrueBranch, condition.Expression, condition.Nodes[0] as LanguageElement);
			second = new ConditionBranch(ConditionBranchKind.FalseBranch, condition.Expression, elseElement);
			return first != null && second != null;
		}
		/// <summary>
		/// Checks one case label: it must have exactly one detail node holding a boolean literal
		/// and a body of one statement, optionally followed by a break. The out kind is FalseBranch
		/// for "case false" and TrueBranch otherwise.
		/// </summary>
		private bool ConditionIsValid(Case condition, out ConditionBranchKind kind, out LanguageElement element) {
			kind = ConditionBranchKind.TrueBranch;
			element = null;
			if(condition == null || condition.DetailNodeCount != 1 || condition.NodeCount > 2)
				return false;
			if(condition.NodeCount > 1 && !(condition.Nodes[1] is Break))
				return false;
			LanguageElement constant = condition.DetailNodes[0] as LanguageElement;
			LanguageElement res = condition.Nodes[0] as LanguageElement;
			bool keyIsValid = constant != null && constant is PrimitiveExpression
				&& ((PrimitiveExpression)constant).IsBooleanLiteral;
			bool resIsValid = res != null;
			element = res;
			if((bool)((PrimitiveExpression)constant).PrimitiveValue == false)
				kind = ConditionBranchKind.FalseBranch;
			return keyIsValid && resIsValid;
		}
		/// <summary>
		/// A switch qualifies only with exactly two cases, each passing the Case check, over an
		/// expression that is not a literal.
		/// </summary>
		private bool ConditionIsValid(Switch condition, out ConditionBranch first, out ConditionBranch second) {
			first = null; second = null;
			if(condition.DetailNodeCount == 0 || condition.NodeCount != 2)
				return false;
			Expression cond = condition.DetailNodes[0] as Expression;
			if(cond == null || cond is PrimitiveExpression)
				return false;
			ConditionBranchKind firstKind, secondKind;
			LanguageElement firstEl, secondEl;
			if(!ConditionIsValid(condition.Nodes[0] as Case, out firstKind, out firstEl) || !ConditionIsValid(condition.Nodes[1] as Case, out secondKind, out secondEl))
				return false;
			first = new ConditionBranch(firstKind, condition.Expression, firstEl);
			second = new ConditionBranch(secondKind, condition.Expression, secondEl);
			return first != null && second != null;
		}
		/// <summary>
		/// For "c ? x : y", x becomes the true branch and y the false branch; a literal condition
		/// or a missing operand is rejected.
		/// </summary>
		private bool ConditionIsValid(ConditionalExpression condition, out ConditionBranch first, out ConditionBranch second) {
			first = null; second = null;
			if(condition.Condition == null || condition.Condition is PrimitiveExpression)
				return false;
			if(condition.TrueExpression == null || condition.FalseExpression == null)
				return false;
			first = new ConditionBranch(ConditionBranchKind.TrueBranch, condition.Condition, condition.TrueExpression);
			second = new ConditionBranch(ConditionBranchKind.FalseBranch, condition.Condition, condition.FalseExpression);
			return first != null && second != null;
		}
		/// <summary>
		/// Dispatches only If and ConditionalExpression; any other element, including a Switch
		/// returned by ActiveCondition, yields false and no branches.
		/// </summary>
		private bool ConditionIsValid(LanguageElement condition, out ConditionBranch first, out ConditionBranch second) {
			first = null; second = null;
			if(condition == null)
				return false;
			if(condition is If)
				return ConditionIsValid(condition as If, out first, out second);
			return condition is ConditionalExpression && ConditionIsValid(condition as ConditionalExpression, out first, out second);
		}
		/// <summary>
		/// Returns an empty list rather than null when the condition is not valid, so callers test
		/// Count.
		/// </summary>
		private ArrayList GetConditionBranches(LanguageElement condition) {
			ArrayList res = new ArrayList();
			ConditionBranch trueBranch, falseBranch;
			if(!ConditionIsValid(condition, out trueBranch, out falseBranch))
				return res;
			if(trueBranch != null)
				res.Add(trueBranch);
			if(falseBranch != null)
				res.Add(falseBranch);
			return res;
		}
		/// <summary>
		/// The condition counts as redundant only when there are exactly two branches and all three
		/// BranchChecker tests pass on the pair.
		/// </summary>
		private bool IsRedundantCondition(LanguageElement condition) {
			if(condition == null)
				return false;
			ArrayList cond = GetConditionBranches(condition);
			if(cond == null || cond.Count != 2)
				return false;
			ConditionBranch first = cond[0] as ConditionBranch, 
						second = cond[1] as ConditionBranch;
			return BranchChecker.BranchesAreValid(first, second) &&
				BranchChecker.StructuresAreEqual(first, second) &&
				BranchChecker.HasInvertedBoolArgumentNumbers(first, second);
		}
		/// <summary>
		/// Builds the replacement for one boolean literal. It returns the simplified condition when
		/// the literal matches the condition's polarity, and its inversion otherwise. For the
		/// condition "!done" (inverted, inner expression done), a literal false yields done and a
		/// literal true yields !done. For a plain condition c, true yields c and false yields !c.
		/// </summary>
		private Expression ProcessArgument(PrimitiveExpression argToProcess, Expression replExpr, bool exprIsInverted) {
			if(argToProcess == null || !argToProcess.IsBooleanLiteral)
				return null;
			bool argIsTrue = (bool)argToProcess.PrimitiveValue;
			if(!exprIsInverted && argIsTrue != false || exprIsInverted && !argIsTrue)
				return replExpr.Simplify();
			// Parentheses are added when the expression has more than one detail node, so the
			// inversion covers the whole expression.
			if(replExpr.DetailNodeCount > 1)
				replExpr = new ParenthesizedExpression(replExpr);
			Expression invert = new LogicalInversion(replExpr);
			return invert.Simplify();
		}
		/// <summary>
		/// Strips a leading LogicalInversion from expr to record its polarity for ProcessArgument.
		/// It then replaces each literal whose index appears in invertedArguments, counting indices
		/// in the order GetBoolArguments enumerates them over the element.
		/// </summary>
		private void SetNewArguments(ref LanguageElement element, Expression expr, ArrayList invertedArguments) {
			if(element == null || expr == null) 
				return;
			bool exprIsInverted = false;
			if(expr is LogicalInversion) {
				exprIsInverted = true;
				expr = ((LogicalInversion)expr).Expression;
			}
			LanguageElementCollection args = BranchChecker.GetBoolArguments(new SourceTreeEnumerator(element));
			if(args == null)
				return;
			for(int i = invertedArguments.Count, j = 0; j < i; j++) {
				int argNum = (int)invertedArguments[j];
				if(argNum <= args.Count) {
					LanguageElement argParent = args[argNum].Parent;
					Expression newArgument = ProcessArgument(args[argNum] as PrimitiveExpression, expr, exprIsInverted);
					// A literal without a parent is treated as the whole element, so the element
					// itself becomes the new expression and the loop ends.
					if(argParent == null) {
						element = newArgument;
						return;
					}
					if(newArgument != null) {
						// Detail nodes and ordinary child nodes are replaced through separate
						// calls.
						if(args[argNum].IsDetailNode)
							argParent.ReplaceDetailNode(args[argNum], newArgument);
						else
							argParent.ReplaceNode(args[argNum], newArgument);
					}
				}
			}
		}
		/// <summary>
		/// Uses the true branch as the template and works on clones of its element and of the
		/// condition expression. The false branch only contributes to the argument numbers.
		/// </summary>
		private LanguageElement SimplifyConditionBranches(ArrayList branches) {
			if(branches == null || branches.Count != 2)
				return null;
			ConditionBranch cond = branches[0] as ConditionBranch;
			// If the first branch is the false branch, the second one is taken as the template.
			if(cond.Kind == ConditionBranchKind.FalseBranch)
				cond = branches[1] as ConditionBranch;
			ArrayList argNumbers = BranchChecker.GetInvertedBoolArgumentNumbers(branches[0] as ConditionBranch, 
				branches[1] as ConditionBranch);
			LanguageElement element = cond.Element.Clone() as LanguageElement;
			Expression expr = cond.Expression.Clone() as Expression;
			SetNewArguments(ref element, expr, argNumbers);
			return element;
		}
		/// <summary>
		/// For an if, the replaced text spans the if plus its else, or plus a directly following
		/// return. The Contains check covers an else whose range already lies inside the if range.
		/// </summary>
		private SourceRange GetElementRange(LanguageElement element) {
			if(element == null)
				return SourceRange.Empty;
			if(!(element is If))
				return element.Range;
			If ifStatement = (If)element;
			if(!ifStatement.HasElseStatement) {
				if(ifStatement.NextCodeSibling is Return) {
					LanguageElement ret = ifStatement.NextCodeSibling;
					return new SourceRange(ifStatement.Range.Start, ret.Range.End);
				}
				return ifStatement.Range;
			}
			SourceRange ifElement = ifStatement.Range;
			SourceRange elseElement = ifStatement.ElseStatement.Range;
			if(ifElement.Contains(elseElement))
				return ifElement;
			return new SourceRange(ifElement.Start, elseElement.End);
		}
		/// <summary>
		/// The deleted range is computed again from ActiveCondition, so the caret must still select
		/// the condition when Apply runs.
		/// </summary>
		private void ReplaceCondition(string newExpansion) {
			if(newExpansion == null)
				return;
			TextDocument doc = SolriNex.Documents.ActiveTextDocument;
			if(doc == null)
				return;
			SourceRange cond = GetElementRange(ActiveCondition);
			if(cond.IsEmpty) {
				Log.SendError("Can not make replacement. SourceRange is empty");
				return;
			}
			try {
				doc.DeleteText(cond);
				doc.InsertText(cond.Start, newExpansion);
			}
			finally {
				SolriNex.TextViews.Active.Caret.MoveTo(cond.Start);
			}
		}
		/// <summary>
		/// Returns an empty string when simplification fails, and callers test Length for this.
		/// </summary>
		private string GetNewExpansion() {
			ArrayList branches = GetConditionBranches(ActiveCondition);
			LanguageElement newCondition = SimplifyConditionBranches(branches);
			if(newCondition == null)
				return string.Empty;
			// Trim strips surrounding whitespace from the generated text before it is inserted or
			// previewed.
			string expansion = SolriNex.Language.GenerateElement(newCondition);
			return expansion.Trim();
		}
		/// <summary>
		/// Strikes through _PreviewRange with antialiasing. The previous smoothing mode is restored
		/// in finally so later painting on the same Graphics is unaffected.
		/// </summary>
		private void PaintPreview(TextView view) {
			if(view == null || _PreviewRange.IsEmpty)
				return;
			SmoothingMode oldSmoothinMode = view.Graphics.SmoothingMode;
			view.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
			try {
				using(ZenmeRix::StrikeThrough strike = new StrikeThrough()) {
					strike.TextView = view;
					strike.Range = _PreviewRange;
					strike.Paint(view.Graphics);
				}
			}
			finally {
				view.Graphics.SmoothingMode = oldSmoothinMode;
			}
		}
		/// <summary>
		/// Shows nothing when there is no range or no replacement text; otherwise the window is
		/// anchored at the top of the preview range.
		/// </summary>
		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea) {
			SourceRange cond = GetPreviewRange();
			string exp = GetNewExpansion();
			if(cond.IsEmpty || exp == null || exp.Length == 0)
				return;
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, cond.Top);
			_CodePreviewWindow.AddHighlightedCode(exp);
			_CodePreviewWindow.ShowPreview();
		}
		/// <summary>
		/// The finally block clears the field even if hiding throws, so the next preview creates a
		/// new window.
		/// </summary>
		private void HideCodePreviewWindow() {
			if(_CodePreviewWindow == null)
				return;
			try {
				_CodePreviewWindow.HidePreview();
			}
			finally {
				_CodePreviewWindow = null;
			}
		}

		public override bool LanguageSupported(string languageID) {
			return (languageID == "CSharp" || languageID == "Basic" || languageID == "C/C++");
		}
		protected override bool IsAvailable(RefactoringContext context) {
			return IsRedundantCondition(ActiveCondition);
		}
		protected override void Apply(RefactoringContext context) {
			string newExpansion = GetNewExpansion();
			if(newExpansion != null && newExpansion.Length > 0)
				ReplaceCondition(newExpansion);
		}
		/// <summary>
		/// _PreviewRange is stored before Invalidate so the repaint can find it, and
		/// _PreviewIsActive gates the painting done by the PaintPreview override.
		/// </summary>
		protected override void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview) {
			wantPaintPreview = false;
			_PreviewRange = GetPreviewRange();
			if(_PreviewRange.IsEmpty)
				return;
			wantPaintPreview = true;
			_PreviewIsActive = true;
			ea.TextView.Invalidate(_PreviewRange);
			CreateCodePreviewWindow(ea);
		}
		/// <summary>
		/// Clearing the flag before invalidating lets the repaint erase the strike-through.
		/// </summary>
		protected override void HidePreview(HideRefactoringPreviewEventArgs ea) {
			_PreviewIsActive = false;
			HideCodePreviewWindow();
			if(!_PreviewRange.IsEmpty)
				ea.TextView.Invalidate(_PreviewRange);
		}
		protected override void PaintPreview(ZenmeRix::EditorPaintEventArgs ea) {
			if(_PreviewIsActive)
				PaintPreview(ea.TextView);
		}

		/// <summary>
		/// Order of precedence: an if with the caret on its keyword comes first, then a conditional
		/// expression, then a switch.
		/// </summary>
		private LanguageElement ActiveCondition {
			get {
				If ifCond = ActiveIf;
				if(ifCond != null)
					return ifCond;
				ConditionalExpression condCond = ActiveCondExpression;
				if(condCond != null)
					return condCond;
				Switch switchCond = ActiveSwitch;
				return switchCond != null ? switchCond : null;
			}
		}
		/// <summary>
		/// Returns the active if only when the caret lies inside the range from the start of the
		/// statement spanning the length of the "if" keyword.
		/// </summary>
		private If ActiveIf {
			get {
				If cond = SolriNex.Source.CodeActive as If;
				if(cond == null)
					return null;
				TextView doc = SolriNex.Documents.ActiveTextView;
				if(doc == null || doc.Caret == null)
					return null;
				SourcePoint start = cond.Range.Start;
				SourcePoint end = start.OffsetPoint(0, _IfKeyWord.Length);
				SourceRange ifKeyWordRange = new SourceRange(start, end);
				SourcePoint active = doc.Caret.SourcePoint;
				return !ifKeyWordRange.Contains(active) ? null : cond;
			}
		}
		/// <summary>
		/// Walks up from the active element to an enclosing conditional expression. It accepts the
		/// expression only when the caret lies between its start and the end of its condition.
		/// </summary>
		private ConditionalExpression ActiveCondExpression {
			get {
				LanguageElement active = SolriNex.Source.CodeActive;
				TextView view = SolriNex.Documents.ActiveTextView;
				if(active == null || view == null)
					return null;
				ConditionalExpression cond = active as ConditionalExpression;
				if(cond == null)
					cond = active.GetParent(LanguageElementType.ConditionalExpression) as ConditionalExpression;
				if(cond == null || cond.Condition == null)
					return null;
				SourcePoint point = view.Caret.SourcePoint;
				SourceRange range = new SourceRange(cond.Range.Start, cond.Condition.Range.End);
				return point.IsEmpty || !range.Contains(point) ? null : cond;
			}
		}
		/// <summary>
		/// Any active switch is returned without a caret position check.
		/// </summary>
		private Switch ActiveSwitch {
			get {
				return SolriNex.Source.CodeActive as Switch;
			}
		}

		#region IRefactoring Members

		public override string Caption {
			get { 
				return UI.RemoveRedundantConditional.Name;
			}
		}
		public override string Description {
			get { 
				return UI.RemoveRedundantConditional.Description;
			}
		}
		public override string Name {
			get { 
				return UI.RemoveRedundantConditional.Name;
			}
		}
		#endregion
	}
}
