/*
 * Replaces a C/C++ #define whose value is a literal or a unary expression with an equivalent const
 * declaration. The refactoring provider is created and wired in InitializeComponent, and its
 * events drive the rest of the class. The availability check parses the directive's text, and the
 * apply step deletes the directive and inserts the generated const. The preview events share
 * _PreviewRange and _HandlingEditorForegroundPaint: PreparePreview sets them and shows the
 * proposed code, the paint handler strikes through the old directive, and HidePreview resets them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core;
using UI = DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_DefineDirectives
{
    /// <summary>
    /// Converts macros that declare an alias for a primitive expression into a const declaration.
    /// </summary>
    public class UseConstPlugIn : StandardPlugIn
    {
        private RefactoringProvider rpUseConst;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// True while EventNexus_EditorPaintForeground is attached to the editor paint event. This
        /// stops PreparePreview from attaching it twice and HidePreview from detaching one that was
        /// never attached.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        private CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Range of the directive being previewed, or empty when no preview is shown. Invalidation
        /// and strike-through painting do nothing while it is empty.
        /// </summary>
        private SourceRange _PreviewRange;

        public UseConstPlugIn()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it overwrites the display text set there, and
            // rpUseConst must already exist.
            LoadUserInterfaceText();
        }

        #region UserInterfaceText
        public void LoadUserInterfaceText()
        {
            rpUseConst.DisplayName = UI.UseConst.Name;
            rpUseConst.Description = UI.UseConst.Description;
            rpUseConst.ActionHintText = UI.UseConst.Name;
        }
        #endregion

        #region PlugIn methods

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpUseConst = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpUseConst)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpUseConst
			// 
			this.rpUseConst.ActionHintText = "$Use Const";
			this.rpUseConst.AutoActivate = true;
			this.rpUseConst.AutoUndo = true;
			this.rpUseConst.Description = "$Converts macros that declare an alias for a primitive expression into a const de" +
				"claration.";
			this.rpUseConst.ProviderName = "Use Const";
			this.rpUseConst.Register = true;
			this.rpUseConst.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseConst_CheckAvailability);
			this.rpUseConst.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseConst_Apply);
			this.rpUseConst.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseConst_PreparePreview);
			this.rpUseConst.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpUseConst_HidePreview);
			this.rpUseConst.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpUseConst_LanguageSupported);
			((System.ComponentModel.ISupportInitialize)(this.rpUseConst)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
        #endregion

        #region Private Methods
        /// <summary>
        /// Each check returns None as soon as it fails, so Available is reached only when every
        /// condition holds.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            DefineDirective define = SolriNex.Source.ActiveDefineDirective;
            if (define == null)
                return RefactoringAvailability.None;

            if (ea.TextView.Selection.Exists)
                return RefactoringAvailability.None;

            // Check whether the define expression is a supported type.
            Expression defineExpression = GetDefineExpression(define);
            // Text that does not parse gives null, which matches neither type and so yields None.
            // A literal such as 3.14 or a negated value such as -1 passes.
            if (!(defineExpression is PrimitiveExpression) &&
                !(defineExpression is UnaryOperatorExpression))
                return RefactoringAvailability.None;

            // Check whether the caret is on the define name.
            SourceRange range = new SourceRange(define.Range.Start, define.NameRange.End);
            // The span runs from the start of the directive to the end of its name. For "#define
            // MAX 10" the caret on "#define" or "MAX" qualifies, but the caret on "10" does not.
            if (!range.Contains(ea.Caret))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Stringify a define directive into a const.
        /// </summary>
        /// <param name="define"></param>
        /// <example>
        /// Input: #define PI 3.14;
        /// Output: const double PI = 3.14;
        /// </example>
        private string GenerateConstant(DefineDirective define)
        {
            // Build a const declaration.
            Const newConst = new Const();
            newConst.Name = GetConstName(define);
            // The value is the directive's raw expression text wrapped as a snippet, so it is
            // emitted as written, while the type is worked out separately by reparsing that text.
            newConst.Value = GetConstValue(define);
            newConst.MemberTypeReference = GetConstType(define);

            // Stringify the const.
            return GetConstCode(newConst);
        }

        /// <summary>
        /// Get string representation of the given const element.
        /// </summary>
        /// <param name="newConst"></param>
        /// <returns></returns>
        private string GetConstCode(Const newConst)
        {
            string constCode = SolriNex.Language.GenerateElement(newConst);
            // Drops the final line terminator from the generated text so the declaration replaces
            // the directive without adding an extra line break.
            return SolriNex.StrUtil.RemoveLastLineTerminator(constCode);
        }

        /// <summary>
        /// Get const name.
        /// </summary>
        /// <param name="define"></param>
        /// <returns></returns>
        private string GetConstName(DefineDirective define)
        {
            return define.Name;
        }

        /// <summary>
        /// Get const type.
        /// </summary>
        /// <param name="define"></param>
        /// <returns></returns>
        private TypeReferenceExpression GetConstType(DefineDirective define)
        {
            Expression defineExpression = GetDefineExpression(define);
            PrimitiveExpression primitiveExp = defineExpression as PrimitiveExpression;
            // Only primitive literals in C++ take the hand-mapped path. For "#define MAX -1" the
            // unary expression skips it, and its type name comes from the general lookup below.
            if (primitiveExp != null && SolriNex.Language.IsCPlusPlus)
                return GetPrimitiveNativeType(primitiveExp);

            string typeName = SolriNex.Refactoring.GetExpressionTypeName(defineExpression);
            return new TypeReferenceExpression(typeName);
        }

        /// <summary>
        /// Get const value.
        /// </summary>
        /// <param name="define"></param>
        /// <returns></returns>
        private SnippetExpression GetConstValue(DefineDirective define)
        {
            return new SnippetExpression(define.Expression);
        }

        /// <summary>
        /// Return the expression of the given define.
        /// </summary>
        /// <param name="define"></param>
        /// <returns></returns>
        private Expression GetDefineExpression(DefineDirective define)
        {
            string expressionText = define.Expression;
            // A null result makes GetAvailability report the directive as unsupported.
            Expression defineExpression = SolriNex.Language.ParseExpression(expressionText);
            if (defineExpression != null)
                return defineExpression;

            return null;
        }

        /// <summary>
        /// Return the native type of the given primitive expression.
        /// </summary>
        /// <param name="primitiveExp"></param>
        /// <returns></returns>
        private TypeReferenceExpression GetPrimitiveNativeType(PrimitiveExpression primitiveExp)
        {
            // Handle the char type.
            if (primitiveExp.PrimitiveType == PrimitiveType.Char)
                return new TypeReferenceExpression("char");

            // Handle the string type.
            if (primitiveExp.PrimitiveType == PrimitiveType.String)
            {
                TypeReferenceExpression charTypeExp = new TypeReferenceExpression("char");

                // A string literal's const is an array built on char.
                return new TypeReferenceExpression(charTypeExp, 1);
            }

            // Primitive kinds other than char and string, such as numbers, use the same type-name
            // lookup as non-primitive expressions.
            string typeName = SolriNex.Refactoring.GetExpressionTypeName(primitiveExp);
            return new TypeReferenceExpression(typeName);
        }

        /// <summary>
        /// Replace the define with a const declaration.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="define"></param>
        private void UseConst(TextDocument document, DefineDirective define)
        {
            if (document == null || define == null)
                return;

            // The const text is built before the document is touched, so a generation failure
            // leaves the directive in place.
            string code = GenerateConstant(define);
            if (SolriNex.StrUtil.IsNullOrEmpty(code))
            {
                Log.SendErrorWithStackTrace("Can't generate const code.");
                return;
            }

            // Replace the define with the generated const.
            SourceRange range = define.Range.Clone();
            // Deleting first and then inserting at the copied start position puts the declaration
            // exactly where the directive began.
            document.DeleteText(range);
            document.InsertText(range.Start, code);
        }

        /// <summary>
        /// Apply the refactoring.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="define"></param>
        private void ApplyRefactoring(TextDocument document, DefineDirective define)
        {
            // Unlike UseConst, which returns silently on null input, this entry point logs which
            // input was missing.
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (define == null)
            {
                Log.SendErrorWithStackTrace("Active DefineDirective is null.");
                return;
            }

            UseConst(document, define);
        }
        #endregion

        #region Event Handlers
        private void rpUseConst_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Handled is true only for the "C/C++" language ID, so the provider is offered for no
            // other language.
            ea.Handled = (ea.LanguageID == "C/C++");
        }

        private void rpUseConst_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        private void rpUseConst_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // The directive is looked up again at apply time rather than carried over from the
            // availability check.
            DefineDirective define = SolriNex.Source.ActiveDefineDirective;
            ApplyRefactoring(ea.TextDocument, define);
        }
        #endregion

        #region Refactoring Preview
        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, DefineDirective define)
        {
            if (ea == null || define == null)
                return;

            string code = GenerateConstant(define);
            if (_PreviewWindow != null)
                _PreviewWindow.HidePreview();
            // The window is anchored at the top of _PreviewRange, so that field must be set before
            // this call. Any earlier window is hidden first so that only one is shown.
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(code);
            _PreviewWindow.ShowPreview();
        }

        private void rpUseConst_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            DefineDirective define = SolriNex.Source.ActiveDefineDirective;
            if (define == null)
                return;

            // Stored first because both InvalidatePreviews and CreatePreviewWindow read it.
            _PreviewRange = define.Range.Clone();

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Forces a repaint of the directive's area so the paint handler draws the
            // strike-through.
            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, define);
        }

        private void rpUseConst_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                // Removing a newly constructed delegate works because delegate equality compares
                // the target and the method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Invalidates before the range is cleared, because InvalidatePreviews returns early
            // once the range is empty. In the reverse order the strike-through would stay on
            // screen.
            InvalidatePreviews(ea);
            _PreviewRange = SourceRange.Empty;
        }

        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;

            int inflateWidth = ea.TextView.SpaceWidth * 2;
            int inflateHeight = ea.TextView.LineHeight;

            Rectangle invalidateRectangle = ea.TextView.GetRectangleFromRange(_PreviewRange);
            // Inflate grows each side. With SpaceWidth 7 and LineHeight 16, the rectangle widens
            // by 14 pixels on each side and grows by 16 pixels above and below.
            invalidateRectangle.Inflate(inflateWidth, inflateHeight);
            ea.TextView.Invalidate(invalidateRectangle);
        }

        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;

            // A new painter is made for each paint and disposed by the using block.
            using (StrikeThrough strikeThroughPainter = new StrikeThrough())
            {
                strikeThroughPainter.TextView = ea.TextView;
                strikeThroughPainter.FillColor = RefactorColors.StrikeThrough;
                strikeThroughPainter.Range = _PreviewRange;
                strikeThroughPainter.Paint(ea.Graphics);
            }
        }
        #endregion
    }
}
