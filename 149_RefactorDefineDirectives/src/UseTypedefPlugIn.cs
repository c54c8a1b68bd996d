/*
 * Replaces a C/C++ #define whose value is a built-in type name with a typedef declaration. The
 * refactoring provider is created and wired in InitializeComponent. The availability check tests
 * the raw define text, and the apply step deletes the directive and inserts the formatted typedef
 * at its start. The preview events share _PreviewRange and _HandlingEditorForegroundPaint:
 * PreparePreview sets them and shows the proposed code, the paint handler strikes through the old
 * directive, and HidePreview resets them.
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
    /// Converts macros that declare an alias for a type into a typedef declaration.
    /// </summary>
    public class UseTypedefPlugIn : StandardPlugIn
    {
        private RefactoringProvider rpUseTypedef;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// True while EventNexus_EditorPaintForeground is attached to the editor paint event, which
        /// keeps it from being attached twice or detached when absent.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        private CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// Range of the directive being previewed, or empty when no preview is shown. Invalidation
        /// and painting do nothing while it is empty.
        /// </summary>
        private SourceRange _PreviewRange;

        public UseTypedefPlugIn()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since it overwrites the display text set there on
            // rpUseTypedef.
            LoadUserInterfaceText();
        }

        #region UserInterfaceText
        public void LoadUserInterfaceText()
        {
            rpUseTypedef.DisplayName = UI.UseTypedef.Name;
            rpUseTypedef.Description = UI.UseTypedef.Description;
            rpUseTypedef.ActionHintText = UI.UseTypedef.Name;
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
            this.rpUseTypedef = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpUseTypedef)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpUseTypedef
			// 
			this.rpUseTypedef.ActionHintText = "$Use typedef";
			this.rpUseTypedef.AutoActivate = true;
			this.rpUseTypedef.AutoUndo = true;
			this.rpUseTypedef.Description = "$Converts macros that declare an alias for a type into a typedef declaration.";
			this.rpUseTypedef.ProviderName = "Use typedef";
			this.rpUseTypedef.Register = true;
			this.rpUseTypedef.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseTypedef_CheckAvailability);
			this.rpUseTypedef.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseTypedef_Apply);
			this.rpUseTypedef.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseTypedef_PreparePreview);
			this.rpUseTypedef.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpUseTypedef_HidePreview);
			this.rpUseTypedef.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpUseTypedef_LanguageSupported);
			((System.ComponentModel.ISupportInitialize)(this.rpUseTypedef)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns None at the first failing check, so Available needs every condition to hold.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            DefineDirective define = SolriNex.Source.ActiveDefineDirective;
            if (define == null)
                return RefactoringAvailability.None;

            if (ea.TextView.Selection.Exists)
                return RefactoringAvailability.None;

            // Check whether the define expression is a built-in type.
            string defineExpression = define.Expression;
            // The raw expression text is checked as a type name without being parsed as an
            // expression first.
            if (!SolriNex.Language.IsBuiltInType(defineExpression, "C/C++"))
                return RefactoringAvailability.None;

            // Check whether the caret is on the define name.
            SourceRange range = new SourceRange(define.Range.Start, define.NameRange.End);
            // The span covers the directive from its start to the end of its name. For "#define
            // BYTE unsigned char", the caret on "#define" or "BYTE" qualifies, but on "unsigned"
            // it does not.
            if (!range.Contains(ea.Caret))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Stringify a define directive into a typedef.
        /// </summary>
        /// <param name="define"></param>
        /// <example>
        /// Input: #define DWORD unsigned int
        /// Output: typedef unsigned int DWORD;
        /// </example>
        private string GenerateTypedef(DefineDirective define)
        {
            // Plain formatting: "#define BYTE unsigned char" yields "typedef unsigned char BYTE;",
            // with both parts copied verbatim and a semicolon appended.
            return String.Format("typedef {0} {1};", define.Expression, define.Name);
        }

        /// <summary>
        /// Replace the define with a typedef declaration.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="define"></param>
        private void UseTypedef(TextDocument document, DefineDirective define)
        {
            if (document == null || define == null)
                return;

            // The typedef text is built before the document is changed, so a failure leaves the
            // directive untouched.
            string code = GenerateTypedef(define);
            if (SolriNex.StrUtil.IsNullOrEmpty(code))
            {
                Log.SendErrorWithStackTrace("Can't generate typedef code.");
                return;
            }

            // Replace the define with the generated typedef.
            SourceRange range = define.Range.Clone();
            // Deleting and then inserting at the copied start position puts the typedef where the
            // directive began.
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
            // Logs which input was missing, whereas UseTypedef returns silently on null input.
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

            UseTypedef(document, define);
        }
        #endregion

        #region Event Handlers
        private void rpUseTypedef_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = (ea.LanguageID == "C/C++");
        }

        private void rpUseTypedef_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        private void rpUseTypedef_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // The directive is fetched again at apply time, not carried over from the availability
            // check.
            DefineDirective define = SolriNex.Source.ActiveDefineDirective;
            ApplyRefactoring(ea.TextDocument, define);
        }
        #endregion

        #region Refactoring Preview
        private void CreatePreviewWindow(PrepareRefactoringPreviewEventArgs ea, DefineDirective define)
        {
            if (ea == null || define == null)
                return;

            string code = GenerateTypedef(define);
            if (_PreviewWindow != null)
                _PreviewWindow.HidePreview();
            // Anchored at the top of _PreviewRange, so that field must be set before this call. A
            // previous window is hidden first.
            _PreviewWindow = new CodePreviewWindow(ea.TextView, _PreviewRange.Top);
            _PreviewWindow.AddCode(code);
            _PreviewWindow.ShowPreview();
        }

        private void rpUseTypedef_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            DefineDirective define = SolriNex.Source.ActiveDefineDirective;
            if (define == null)
                return;

            // Set first because InvalidatePreviews and CreatePreviewWindow both read it.
            _PreviewRange = define.Range.Clone();

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Forces a repaint of the directive's area so the strike-through appears.
            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, define);
        }

        private void rpUseTypedef_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                // A newly constructed delegate removes the earlier one because delegate equality
                // compares the target and the method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Must run before the range is cleared, because InvalidatePreviews returns early on an
            // empty range and the strike-through would stay visible.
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
            // With SpaceWidth 7 and LineHeight 16, the rectangle widens by 14 pixels on each side
            // and grows by 16 pixels above and below.
            invalidateRectangle.Inflate(inflateWidth, inflateHeight);
            ea.TextView.Invalidate(invalidateRectangle);
        }

        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRange.IsEmpty)
                return;

            // A painter is created for each paint and disposed when the using block ends.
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
