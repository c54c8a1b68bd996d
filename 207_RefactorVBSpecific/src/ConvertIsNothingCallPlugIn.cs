/*
 * Offers a Visual Basic refactoring that replaces an IsNothing(x) call with an Is check of x
 * against the language's null reference. The provider's CheckAvailability goes through
 * IsAvailable, which climbs to the nearest call and tests its name, the selection and its single
 * argument. Apply rebuilds that call's text with ConvertMethodCall and swaps it in. PreparePreview
 * and HidePreview share _PreviewRange and _HandlingEditorForegroundPaint: while a preview is up,
 * the old call is struck through and a window shows the new code, and hiding unsubscribes and
 * clears the range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpressDescriptions = DevExpress.Refactor.Core.UI.ConvertIsNothingCall;

namespace Refactor_VBSpecific {
	public partial class ConvertIsNothingCallPlugIn : StandardPlugIn {
        /// <summary>
        /// Compared with == in IsValidMethodCallName and switched on in ConvertMethodCall, so the
        /// match is ordinal and case-sensitive: "isnothing" is not offered.
        /// </summary>
        private const string STR_IsNothing = "IsNothing";

        #region Fields
        /// <summary>
        /// Keeps the paint handler from being subscribed a second time when PreparePreview runs
        /// again before HidePreview.
        /// </summary>
        bool _HandlingEditorForegroundPaint;
        CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Range of the call being previewed; SourceRange.Empty means no preview, and both
        /// InvalidatePreviews and the paint handler return early on it.
        /// </summary>
        SourceRange _PreviewRange;
        private IContainer components;
        private RefactoringProvider rpConvert;
        #endregion

        #region InitializePlugIn & FinalizePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        private bool IsValidMethodCallName(LanguageElement methodCall) {
            if (methodCall == null)
                return false;

            string methodName = methodCall.Name;
            return methodName == STR_IsNothing;
        }

        /// <summary>
        /// With a selection, it must equal exactly the name range or the whole call range; without
        /// one, the caret must lie in the name or sit right at the call's end, for example just
        /// after the closing parenthesis of IsNothing(x).
        /// </summary>
        private bool IsValidSelection(LanguageElement methodCall, TextViewSelection selection, SourcePoint caret) {
            if (methodCall == null || selection == null)
                return false;

            SourceRange methodNameRange = methodCall.NameRange;

            if (selection.Exists) {
                SourceRange selectionRange = selection.LogicalRange;
                return (methodNameRange == selectionRange)
                    || methodCall.Range == selectionRange;
            }
            else
                return methodNameRange.Contains(caret) || caret == methodCall.Range.End;
        }

        /// <summary>
        /// Elements that do not implement IHasArguments are rejected, as are IsNothing() and
        /// IsNothing(a, b).
        /// </summary>
        private bool HasSingleArgument(LanguageElement methodCall) {
            if (methodCall == null)
                return false;

            IHasArguments argumentCall = methodCall as IHasArguments;
            return argumentCall != null && argumentCall.ArgumentsCount == 1;
        }

        /// <summary>
        /// Checks run in order and the first failure makes the refactoring unavailable.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea) {
            LanguageElement methodCall = GetActiveMethodCall(ea.Element);

            if (methodCall == null)
                return false;

            if (!IsValidMethodCallName(methodCall))
                return false;

            if (!IsValidSelection(methodCall, ea.TextView.Selection, ea.Caret))
                return false;

            if (!HasSingleArgument(methodCall))
                return false;

            return true;
        }

        /// <summary>
        /// The call (an expression or a statement) that the element is or lies in.
        /// </summary>
        private LanguageElement GetActiveMethodCall(LanguageElement element) {
            // The nearest call wins, so with the caret on Foo in IsNothing(Foo()) this returns
            // Foo, and the name check in IsAvailable then fails.
            for (LanguageElement current = element; current != null; current = current.Parent) {
                if (current is MethodCallExpression || current is MethodCall)
                    return current;
            }
            return null;
        }

        private Expression GetMethodCallArgument(LanguageElement methodCall) {
            if (methodCall == null)
                return null;

            IHasArguments argumentCall = methodCall as IHasArguments;

            if (argumentCall == null)
                return null;

            // Repeats the HasSingleArgument rule so Arguments[0] is only read when exactly one
            // argument exists.
            if (argumentCall.ArgumentsCount != 1)
                return null;

            return argumentCall.Arguments[0];
        }

        /// <summary>
        /// Returns an empty string when any step fails; otherwise it returns the generated code
        /// prefixed with the caret marker.
        /// </summary>
        private string ConvertMethodCall(LanguageElement methodCall) {
            string result = string.Empty;

            if (methodCall == null)
                return result;

            string methodName = methodCall.Name;

            Expression argument = GetMethodCallArgument(methodCall);

            if (argument == null)
                return result;

            LanguageElement conversion = null;

            switch (methodName) {
                case STR_IsNothing:
                    // The argument is cloned so the new Is node gets its own copy rather than the
                    // node in the existing tree.
                    conversion = new Is((Expression)argument.Clone(), SolriNex.Language.GetNullReferenceExpression());
                    break;
            }

            if (conversion == null)
                return result;

            result = SolriNex.Language.GenerateElement(conversion);
            // Leading caret marker tells the text expansion where to put the caret, and removing
            // the final line terminator keeps the insert on the call's line.
            return TextCommands.Caret + SolriNex.StrUtil.RemoveLastLineTerminator(result);
        }

        private void ApplyRefactoring(TextDocument document, LanguageElement methodCall) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (methodCall == null) {
                Log.SendErrorWithStackTrace("Active MethodCall is null.");
                return;
            }

            // Range is captured before DeleteText, and its Top is where the replacement is
            // inserted.
            SourceRange methodCallRange = methodCall.Range.Clone();
            string convertTo = ConvertMethodCall(methodCall);

            document.DeleteText(methodCallRange);
            SolriNex.TextExpansions.Insert(document, methodCallRange.Top, convertTo, false, true);
        }

        #region rpConvert_Methods     
        private void rpConvert_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Only the language ID "Basic" is handled, so the refactoring never appears for other
            // languages.
            ea.Handled = ea.LanguageID == "Basic";
        }

        private void rpConvert_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }

        private void rpConvert_Apply(object sender, ApplyContentEventArgs ea) {
            LanguageElement methodCall = GetActiveMethodCall(ea.Element);
            ApplyRefactoring(ea.TextDocument, methodCall);
        }

        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string convertTo) {
            if (ea == null || convertTo == null)
                return;

            // Any earlier window is hidden before its reference is replaced, so only one preview
            // stays on screen.
            if (_PreviewWindow != null)
                _PreviewWindow.HidePreview();

            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);

            _PreviewWindow.AddCode(convertTo);
            _PreviewWindow.ShowPreview();
        }

        private void rpConvert_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            LanguageElement methodCall = GetActiveMethodCall(ea.Element);

            if (methodCall == null)
                return;

            string convertTo = ConvertMethodCall(methodCall);
            // Caret marker is removed so the preview window shows only the code.
            convertTo = convertTo.Replace(TextCommands.Caret, string.Empty);

            // Must be set before InvalidatePreviews and CreatePreviewWindow, which both read it.
            _PreviewRange = methodCall.Range.Clone();

            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, convertTo);
        }

        private void rpConvert_HidePreview(object sender, HideContentPreviewEventArgs ea) {
            if (_PreviewWindow != null) {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                // A new delegate instance still removes the handler, because delegates compare
                // equal by target and method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Invalidation runs before the range is cleared, since InvalidatePreviews does nothing
            // on an empty range; the repaint then drops the strike-through.
            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }

        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            if (_PreviewRange.IsEmpty)
                return;

            // Inflate adds to each side: with a 7-pixel space and 16-pixel lines the rectangle
            // grows by 14 pixels left and right and 16 pixels above and below, covering the
            // strike-through's edges.
            int emptyCharacterWidth = ea.TextView.SpaceWidth * 2;
            int lineHeight = ea.TextView.LineHeight;

            Rectangle invalidationRectangle = ea.TextView.GetRectangleFromRange(_PreviewRange);
            invalidationRectangle.Inflate(emptyCharacterWidth, lineHeight);

            ea.TextView.Invalidate(invalidationRectangle);
        }

        void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_PreviewRange.IsEmpty)
                return;

            // A new painter is made for each paint event and disposed at the end of the using
            // block.
            using (StrikeThrough renamePainter = new StrikeThrough()) {
                renamePainter.TextView = ea.TextView;
                renamePainter.FillColor = RefactorColors.StrikeThrough;
                renamePainter.Range = _PreviewRange;

                renamePainter.Paint(ea.Graphics);
            }
        }
        #endregion

        /// <summary>
        /// InitializeComponent must run first because it creates rpConvert, whose designer text
        /// LoadUserInterfaceText then overwrites.
        /// </summary>
        public ConvertIsNothingCallPlugIn() {
			InitializeComponent();
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            rpConvert.DisplayName = DevExpressDescriptions.Name;
            rpConvert.Description = DevExpressDescriptions.Description;
            rpConvert.ActionHintText = DevExpressDescriptions.ActionHintText;
        }

        /// <summary>
        /// Disposing the container also disposes rpConvert, which was created with it.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpConvert = new DevExpress.Refactor.Core.RefactoringProvider(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.rpConvert)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvert
            // 
            this.rpConvert.ActionHintText = "$Convert IsNothing Call";
            this.rpConvert.AutoActivate = true;
            this.rpConvert.AutoUndo = true;
            this.rpConvert.Description = "$Converts IsNothing(expression) call to an appropriate \"expression is Nothing\" ch" +
    "eck.";
            this.rpConvert.ProviderName = "Convert to Is Nothing";
            this.rpConvert.Register = true;
            this.rpConvert.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpConvert_LanguageSupported);
            this.rpConvert.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvert_Apply);
            this.rpConvert.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvert_HidePreview);
            this.rpConvert.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvert_CheckAvailability);
            this.rpConvert.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvert_PreparePreview);

            ((System.ComponentModel.ISupportInitialize)(this.rpConvert)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
