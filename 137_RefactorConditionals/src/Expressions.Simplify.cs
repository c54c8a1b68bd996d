/*
 * Offers a refactoring that replaces the expression at the caret, or the selected expression, with
 * the simpler form that `Expression.Simplify` produces. CheckAvailability asks IsAvailable, which
 * simplifies a clone and offers the action only when the result has lower maintenance complexity.
 * PreparePreview stores the target range and the new code in fields, subscribes to editor
 * foreground painting and opens a preview window. HidePreview undoes both. Apply writes the
 * simplified code over the target range. The paint handler reads the fields that PreparePreview
 * set, so it only draws between a preview being prepared and hidden.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Refactor_Conditionals
{    
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Diagnostics;

    public partial class SimplifyConditionalPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Created in InitializeComponent, so it is null until that call has run.
        /// </summary>
        RefactoringProvider rpSimplifyConditional;

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

        /// <summary>
        /// Tracks whether EventNexus_EditorPaintForeground is subscribed, so the handler is added
        /// and removed at most once.
        /// </summary>
        bool _HandlingEditorForegroundPaint = false;
        /// <summary>
        /// Range of the expression being previewed; set by PreparePreview and read by painting and
        /// invalidation.
        /// </summary>
        SourceRange _TargetRange;
        string _TargetCode;
        DevExpress.SolriNex.UserControls.CodePreviewWindow _CodePreviewWindow;

        /// <summary>
        /// InitializeComponent must come first because it creates the provider whose texts
        /// LoadUserInterfaceText replaces.
        /// </summary>
        public SimplifyConditionalPlugIn()
        {
			InitializeComponent();
            LoadUserInterfaceText();
		}

        /// <summary>
        /// Overwrites the literal texts set in InitializeComponent with the ones from the UI
        /// resources.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpSimplifyConditional.Description = DevExpress.Refactor.Core.UI.SimplifyConditional.Description;
            rpSimplifyConditional.DisplayName = DevExpress.Refactor.Core.UI.SimplifyConditional.Name;
            rpSimplifyConditional.ActionHintText = DevExpress.Refactor.Core.UI.SimplifyConditional.ActionHintText;
        }

        public override void InitializePlugIn()
        {  
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.rpSimplifyConditional = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSimplifyConditional)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSimplifyConditional
            // 
            this.rpSimplifyConditional.ActionHintText = "$Simplify Conditional";
            this.rpSimplifyConditional.AutoActivate = true;
            this.rpSimplifyConditional.AutoUndo = true;
            this.rpSimplifyConditional.Description = "$Resolves this expression to its simplest form.";
            this.rpSimplifyConditional.ProviderName = "Simplify Expression";
            this.rpSimplifyConditional.Register = true;
            this.rpSimplifyConditional.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSimplifyConditional_CheckAvailability);
            this.rpSimplifyConditional.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSimplifyConditional_PreparePreview);
            this.rpSimplifyConditional.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpSimplifyConditional_HidePreview);
            this.rpSimplifyConditional.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSimplifyConditional_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpSimplifyConditional)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// The clone gets the original's parent, so it sits in the same place in the tree while
        /// simplification works on a separate object.
        /// </summary>
        private Expression CloneExpression(Expression expression)
        {
            Expression clone = expression.Clone() as Expression;
            clone.SetParent(expression.Parent);
            return clone;
        }
        
        public static Expression GetTargetExpression()
        {
            bool unused;
            return GetTargetExpression(out unused);
        }
        
        /// <summary>
        /// With a selection, the selected expression is used; otherwise, the outermost expression
        /// around the active element is used. isFromSelection tells IsAvailable which caret rule to
        /// apply.
        /// </summary>
        public static Expression GetTargetExpression(out bool isFromSelection)
        {
            Expression result = null;
            if (SolriNex.Selection.Exists)
            {
                isFromSelection = true;
                result = SolriNex.Source.SelectedExpression;
            }
            else
            {
                isFromSelection = false;
                LanguageElement context = SolriNex.Source.CodeActive;
                result = GetExpressionFromElement(context);
            }
            return result;
        }
        
        /// <summary>
        /// The outermost expression that holds the element, or null when the element is not in
        /// an expression.
        /// </summary>
        private static Expression GetExpressionFromElement(LanguageElement element)
        {
            Expression result = element as Expression;
            if (result == null)
                return null;
            // Climbs while the parent is still an expression, so an operand such as b in a + b * c
            // yields the whole sum.
            while (result.Parent is Expression)
                result = (Expression)result.Parent;
            return result;
        }

        /// <summary>
        /// The result comes from the target alone; callers pass a clone as the target.
        /// </summary>
        private Expression Simplify(Expression expression, Expression target)
        {
            return target.Simplify();
        }

        /// <summary>
        /// A null expression counts as simple, which makes the refactoring unavailable. Otherwise,
        /// it is simple when simplifying does not lower its complexity. For example, source
        /// complexity 3 against simplified complexity 3 is simple, and 4 against 2 is not. It is
        /// also simple when the simplified form is identical to the source.
        /// </summary>
        private bool IsSimpleExpression(Expression expression)
        {
            if (expression == null)
                return true;
            Expression clone = CloneExpression(expression);
            Expression simple = Simplify(expression, clone);
            int sourceComplexity = expression.GetMaintenanceComplexity();
            int simpleComplexity = simple.GetMaintenanceComplexity();
            if (sourceComplexity <= simpleComplexity)
                return true;
            if (simple.IsIdenticalTo(expression))
                return true;
            return false;
        }
        
        private bool IsAvailable()
        {
            LanguageElement context = SolriNex.Source.CodeActive;
            if (context == null)
                return false;

            SourcePoint caretPoint = SolriNex.Caret.SourcePoint;
            bool isFromSelection;
            Expression expression = GetTargetExpression(out isFromSelection);
            if (IsSimpleExpression(expression))
                return false;
            // With a selection, the caret must lie inside the expression. Without one, it must be
            // on the expression's first line, between the active element's start and the
            // expression's start.
            if (isFromSelection)
                return expression.Range.Contains(caretPoint);
            else
                return caretPoint.Line == expression.Range.Start.Line &&
                caretPoint >= context.Range.Start && caretPoint <= expression.Range.Start;
        }
                
        private void rpSimplifyConditional_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            if (IsAvailable())
                ea.Availability = RefactoringAvailability.Available;
        }

        private void rpSimplifyConditional_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            Expression target = GetTargetExpression();
            if (target == null)
            {
                Log.SendError("There is no conditional found to simplify.");
                return;
            }

            // The caret stays where it was unless text is selected. In that case it moves to where
            // the target begins, because the selected text is replaced.
            SourcePoint repositionCaret = ea.Caret;
            if (!ea.TextView.Selection.Range.IsEmpty)
                repositionCaret = target.Range.Start;

            SourceRange targetRange = target.Range;
            Expression targetClone = CloneExpression(target);
            Expression simplifiedTarget = Simplify(target, targetClone);
            // Nothing is written when simplification changed nothing.
            if (simplifiedTarget.IsIdenticalTo(target))
                return;

            string code = SolriNex.Language.GenerateExpressionCode(simplifiedTarget);
            // SetText returns the range of the inserted code, and only that range is reformatted.
            SourceRange reformatRange = ea.TextDocument.SetText(targetRange, code);
            ea.TextDocument.Format(reformatRange, false);
            SolriNex.Caret.MoveTo(repositionCaret);
        }

        private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
        {
            _CodePreviewWindow = new DevExpress.SolriNex.UserControls.CodePreviewWindow(
                ea.TextView, _TargetRange.Top);
            _CodePreviewWindow.AddHighlightedCode(_TargetCode);
            _CodePreviewWindow.ShowPreview();
        }

        private void rpSimplifyConditional_PreparePreview(object sender, DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea)
        {
            Expression target = GetTargetExpression();
            if (target == null)
                return;
            _TargetRange = target.Range;
            Expression targetClone = CloneExpression(target);
            Expression simplifiedTarget = Simplify(target, targetClone);
            _TargetCode = SolriNex.Language.GenerateExpressionCode(simplifiedTarget);
            // Repeated previews without a hide in between would otherwise subscribe the paint
            // handler twice.
            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            // Repaints the target area so the foreground handler draws the new marks.
            InvalidatePreviews(ea);
            CreateCodePreviewWindow(ea);
        }

        private void rpSimplifyConditional_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
        {
            if (_CodePreviewWindow != null)
            {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
            }
            // Unsubscribes only if PreparePreview subscribed, then repaints so the marks
            // disappear.
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
        }

        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_TargetRange == SourceRange.Empty)
                return;
            // The rectangle grows by two space widths on each side and one line height above and
            // below, so marks drawn just outside the text are repainted too. With a space width of
            // 7, that is 14 pixels per side.
            int horizontalNudge = ea.TextView.SpaceWidth * 2;
            int verticalNudge = ea.TextView.LineHeight;
            Rectangle invalidateRectangle = ea.TextView.GetRectangleFromRange(_TargetRange);
            invalidateRectangle.Inflate(horizontalNudge, verticalNudge);
            ea.TextView.Invalidate(invalidateRectangle);
        }

        /// <summary>
        /// Draws an insert mark at the top of the target range and a strike-through over the range.
        /// Both use the editor's current graphics.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_TargetRange == SourceRange.Empty)
                return;
            InsertSymbol closeParenView = new InsertSymbol();
            closeParenView.TextView = ea.TextView;
            closeParenView.FillColor = RefactorColors.InsertSymbol;
            StrikeThrough targetView = new StrikeThrough();
            targetView.TextView = ea.TextView;
            targetView.FillColor = RefactorColors.StrikeThrough;
            closeParenView.Point = _TargetRange.Top;
            closeParenView.Paint(ea.Graphics);
            targetView.Range = _TargetRange;
            targetView.Paint(ea.Graphics);
        }
    }
}
