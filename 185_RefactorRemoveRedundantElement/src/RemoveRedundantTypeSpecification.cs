/*
 * Offers an editor refactoring that rewrites the lambda expression at the caret so that every
 * parameter becomes implicitly typed, keeping its name. InitializeComponent configures one
 * refactoring provider and wires four handlers to it. CheckAvailability finds the enclosing lambda
 * and requires the caret or selection to sit on its parameter list. Apply regenerates the lambda's
 * code and swaps it into the document. PreparePreview and HidePreview share _PreviewRange,
 * _PreviewWindow and _HandlingEditorForegroundPaint: while a preview is shown, the old lambda is
 * struck through and a window displays the new code.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;

namespace Refactor_RemoveRedundantElement
{
	public class RemoveRedundantTypeSpecificationPlugIn : StandardPlugIn
	{
		private IContainer components;
		private RefactoringProvider rpRemoveTypeSpecification;

		/// <summary>
		/// The message is set after InitializeComponent because the provider field is only created
		/// there.
		/// </summary>
		public RemoveRedundantTypeSpecificationPlugIn()
		{
			InitializeComponent();
			rpRemoveTypeSpecification.CodeIssueMessage = "Lambda parameter has redundant type specification";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The provider is created inside the components container, so disposing components in
		/// Dispose also disposes it; its properties and handlers are set between BeginInit and
		/// EndInit.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			rpRemoveTypeSpecification = new RefactoringProvider(components);
			((ISupportInitialize)rpRemoveTypeSpecification).BeginInit();
			((ISupportInitialize)this).BeginInit();
			rpRemoveTypeSpecification.ActionHintText = "Remove Type Specification";
			rpRemoveTypeSpecification.AutoActivate = true;
			rpRemoveTypeSpecification.AutoUndo = true;
			rpRemoveTypeSpecification.Description = "Removes redundant lambda parameter explicit type specification.";
			rpRemoveTypeSpecification.ProviderName = "Remove Redundant Type Specification";
			rpRemoveTypeSpecification.Register = true;
			rpRemoveTypeSpecification.SupportsAsyncMode = false;
			rpRemoveTypeSpecification.Apply += new ApplyRefactoringEventHandler(rpRemoveTypeSpecification_Apply);
			rpRemoveTypeSpecification.HidePreview += new HideRefactoringPreviewEventHandler(rpRemoveTypeSpecification_HidePreview);
			rpRemoveTypeSpecification.CheckAvailability += new CheckAvailabilityEventHandler(rpRemoveTypeSpecification_CheckAvailability);
			rpRemoveTypeSpecification.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpRemoveTypeSpecification_PreparePreview);
			((ISupportInitialize)rpRemoveTypeSpecification).EndInit();
			((ISupportInitialize)this).EndInit();
		}

		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

        /// <summary>
        /// Returns the element itself if it is a lambda, otherwise its nearest lambda ancestor, so
        /// with nested lambdas the innermost one around the caret is chosen; returns null for a
        /// null element or when no lambda encloses it.
        /// </summary>
        private LambdaExpression GetActiveLambdaExpression(LanguageElement element)
        {
            if(element == null)
                return null;

            LambdaExpression lambda = element as LambdaExpression;

            if(lambda == null)
                lambda = element.GetParent(LanguageElementType.LambdaExpression) as LambdaExpression;

            return lambda;
        }

        private string GetNewLambdaExpressionCode(LambdaExpression lambda)
        {
            if(lambda == null)
                return string.Empty;

            // A clone is edited so the parsed tree of the document stays untouched until the text
            // itself is replaced.
            LambdaExpression newLambda = (LambdaExpression)lambda.Clone();

            // Every parameter is replaced by name alone, so parameters declared as int a and
            // string b come out as a and b with no type.
            for(int i = 0; i < newLambda.ParameterCount; i++)
            {
                LanguageElement parameter = newLambda.Parameters[i];
                LambdaImplicitlyTypedParam newParameter = new LambdaImplicitlyTypedParam(parameter.Name);
                
                newLambda.Parameters[i] = newParameter;
            }

            string newLambdaCode = SolriNex.Language.GenerateExpressionCode(newLambda);

            // A trailing line break from the code generator is dropped so the inserted lambda does
            // not push following code onto a new line.
            if(newLambdaCode.EndsWith("\r\n"))
                return SolriNex.StrUtil.RemoveLastLineTerminator(newLambdaCode);
            else
                return newLambdaCode;
        }

        private bool IsValidSelection(LambdaExpression lambda, TextViewSelection selection, SourcePoint caret)
        {
            if(lambda == null || selection == null)
                return false;

            // The parameter list runs from the lambda's start to its operator; when the operator
            // range is empty, the end of the closing parenthesis is used instead.
            SourcePoint paramListEnd = lambda.OperatorRange.Start;

            if(paramListEnd.IsEmpty)
                paramListEnd = lambda.ParamCloseRange.End;

            SourceRange lambdaParametersRange = new SourceRange(lambda.Range.Start, paramListEnd);

            // A selection must match the parameter range exactly; without one, the caret only has
            // to lie inside it.
            if(selection.Exists)
                return lambdaParametersRange == selection.LogicalRange;
            else
                return lambdaParametersRange.Contains(caret);
        }

        private void ReplaceLambdaExpression(TextDocument document, LambdaExpression lambda, string newCode)
        {
            if(document == null || lambda == null || string.IsNullOrEmpty(newCode))
                return;

            // The range is copied before the deletion, so the insertion point is the lambda's
            // original start.
            SourceRange lambdaRange = lambda.Range.Clone();
            document.DeleteText(lambdaRange);
            SolriNex.TextExpansions.Insert(document, lambdaRange.Start, newCode, false, true);
        }

        private void rpRemoveTypeSpecification_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);

            if(lambda == null || !IsValidSelection(lambda, ea.Selection, ea.Caret))
                return;

            // Available is only ever set to true here, never cleared.
            if(SolriNex.Content.IsAvailable(rpRemoveTypeSpecification, lambda))
                ea.Available = true;
        }

        private void rpRemoveTypeSpecification_Apply(object sender, ApplyContentEventArgs ea)
        {
            // Apply does not repeat the selection check and acts on whichever lambda encloses the
            // element.
            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);

            if(lambda == null)
                return;

            string newLambdaCode = GetNewLambdaExpressionCode(lambda);
            ReplaceLambdaExpression(ea.TextDocument, lambda, newLambdaCode);
        }

        /// <summary>
        /// Empty means no preview is active; the paint handler and InvalidatePreviews both do
        /// nothing in that state.
        /// </summary>
        SourceRange _PreviewRange;
        CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Guards the paint subscription so repeated previews attach the handler only once.
        /// </summary>
        bool _HandlingEditorForegroundPaint;

        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, LambdaExpression lambda)
        {
            if(ea == null || lambda == null)
                return;

            string newLambdaCode = GetNewLambdaExpressionCode(lambda);

            // Reads _PreviewRange, so PreparePreview must assign it before this call.
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(newLambdaCode);
            _PreviewWindow.ShowPreview();
        }

        private void rpRemoveTypeSpecification_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {

            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);

            if(lambda == null)
                return;

            // Assigned first because InvalidatePreviews and CreatePreviewWindow both read it.
            _PreviewRange = lambda.Range.Clone();

            if(!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, lambda);
        }

        private void rpRemoveTypeSpecification_HidePreview(object sender, HideContentPreviewEventArgs ea)
        {
            if(_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if(_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                DevExpress.SolriNex.Core.EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }

            // Invalidation happens before the range is cleared; in the reverse order
            // InvalidatePreviews would return early and the strike-through would stay on screen.
            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }

        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if(_PreviewRange.IsEmpty)
                return;

            // Inflate grows each side, so the repainted area gains four space widths across and
            // two line heights down.
            int width = ea.TextView.SpaceWidth * 2;  
            int height = ea.TextView.LineHeight;

            Rectangle rect = ea.TextView.GetRectangleFromRange(_PreviewRange);
            rect.Inflate(width, height);
            ea.TextView.Invalidate(rect);
        }

        /// <summary>
        /// Redraws the strike-through over the previewed lambda on every foreground paint until
        /// HidePreview unsubscribes.
        /// </summary>
        void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if(_PreviewRange.IsEmpty)
                return;

            using(StrikeThrough strikeThrough = new StrikeThrough())
            {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = _PreviewRange;
                
                strikeThrough.Paint(ea.Graphics);
            }
        }
	}

    
	enum RedundantAssignmentType
	{
		Conditional,
		Field,
	}
}
