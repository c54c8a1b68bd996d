/*
 * Offers a C/C++ refactoring that replaces the macro under the caret with its expansion. The
 * availability check finds the caret's macro in the file's macro table and caches that macro's
 * range, expansion text, element and document in fields. The preview handlers read those fields to
 * strike through the macro and show the expansion in a popup, and Apply deletes the range and
 * inserts the expansion. CheckAvailability must succeed before preview or Apply, because those
 * steps use the cached state and not their own arguments.
 */
using System;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.SolriNex.UserControls;
using System.Collections;

namespace Refactor_InlineMacro
{
    public class Refactor_InlineMacroPlugIn : StandardPlugIn
    {
        public Refactor_InlineMacroPlugIn()
        {
            InitializeComponent();
        }

        #region InitializePlugIn override
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion

        #region FinalizePlugIn override
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
		#endregion

        private RefactoringProvider rpInlineMacro;
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            #region Component Designer generated code
            components = new System.ComponentModel.Container();
            rpInlineMacro = new RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(rpInlineMacro)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpInlineMacro
            // 
            rpInlineMacro.ActionHintText = "";
            rpInlineMacro.AutoActivate = true;
            rpInlineMacro.AutoUndo = true;
            rpInlineMacro.Description = "Replaces this macro with its definition.";
            rpInlineMacro.ProviderName = "Inline Macro";
            rpInlineMacro.Register = true;
            rpInlineMacro.CheckAvailability += new CheckAvailabilityEventHandler(rpInlineMacro_CheckAvailability);
            rpInlineMacro.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpInlineMacro_PreparePreview);
            rpInlineMacro.HidePreview += new HideRefactoringPreviewEventHandler(rpInlineMacro_HidePreview);
            rpInlineMacro.LanguageSupported += new LanguageSupportedEventHandler(rpInlineMacro_LanguageSupported);
            rpInlineMacro.Apply += new ApplyRefactoringEventHandler(rpInlineMacro_Apply);
            ((System.ComponentModel.ISupportInitialize)(rpInlineMacro)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            #endregion
        }
        bool _PreviewIsActive;
        /// <summary>
        /// Full range of the macro under the caret. InsideMacro sets it, and GetMacroText, the
        /// painting code and ExecuteRefactoring read it.
        /// </summary>
        private SourceRange _MacroRange = SourceRange.Empty;
        private SourceRange _PreviewRange = SourceRange.Empty;
        private CodePreviewWindow _CodePreviewWindow;
        string _MacroExpansion = string.Empty;
        LanguageElement _Element;
        TextDocument _Document;


        /// <summary>
        /// Takes the first macro-table key range that contains the caret. As side effects it stores
        /// that macro's full range and its expansion in fields, so later calls work on this macro.
        /// </summary>
        private bool InsideMacro(LanguageElement element, TextDocument document, SourcePoint caretPoint)
        {
            if (element == null)
                return false;

            if (!(element is SourceFile) &&
                element.FileNode == null)
            {
                return false;
            }

            SourceFile file = null;

            if (element is SourceFile) 
                file = element as SourceFile;
            else
                file = element.FileNode;

            MacroInfoCollection macroRanges = file.MacroRanges;
            IDictionaryEnumerator iEnum = macroRanges.GetEnumerator();
            iEnum.Reset();
            // A file with no recorded macros can't have the caret inside one.
            if (macroRanges == null ||
                macroRanges.Count == 0) 
                return false;

            // Iterate to determine whether any of the macros contains the selection.
            while (iEnum.MoveNext())
            {
                // Keys are the ranges where macros appear, and each value's MacroInfo carries the
                // full range that is replaced and painted.
                SourceRange range = (SourceRange)iEnum.Key;
                if (range.Contains(caretPoint))
                {
                    MacroInfo info = file.MacroRanges[range];
                    _MacroRange = info.MacroFullRange;

                    if (_MacroRange.IsEmpty)
                        return false;

                    // This must come after _MacroRange is assigned, because GetMacroText expands
                    // whatever range that field holds.
                    _MacroExpansion = GetMacroText(document, element);
                    if (_MacroExpansion == null)
                        return false;

                    return true;
                }
            }

            return false;
        }

        private bool GetAvailability(LanguageElement element, TextDocument document, SourcePoint caretPosition)
        {
            return InsideMacro(element, document, caretPosition);
        }



        /// <summary>
        /// Returns an empty string, not null, when there is no element or file node, so a caller's
        /// null check only catches a null from GetMacroExpansion.
        /// </summary>
        private string GetMacroText(TextDocument document, LanguageElement element)
        {
            if (element == null)
                return string.Empty;

            SourceFile sourceFile = null;
            if (element is SourceFile)
                sourceFile = element as SourceFile;
            else
            {
                if (element.FileNode == null)
                    return string.Empty;
                sourceFile = element.FileNode;
            }

            string expansion = SolriNex.Language.GetMacroExpansion(sourceFile, document, _MacroRange);

            return expansion;
        }

        /// <summary>
        /// Checks the cached state again before editing, since Apply gets no element or document of
        /// its own.
        /// </summary>
        private void ExecuteRefactoring()
        {
            if (_Document == null ||
                _Element == null)
                return;

            if ((!(_Element is SourceFile) && _Element.FileNode == null) ||
                _MacroRange.IsEmpty)
                return;


            if (_MacroExpansion != null)
            {
                // Deleting first and then inserting at the old start puts the expansion exactly
                // where the macro text was.
                _Document.DeleteText(_MacroRange);
                SourceRange insertedRange = _Document.InsertText(_MacroRange.Start, _MacroExpansion);
                // Only the inserted text is formatted, so the rest of the document keeps its
                // layout.
                _Document.Format(insertedRange);
            }
        }


        private SourceRange GetRepaintRange()
        {
            return _MacroRange;
        }


        /// <summary>
        /// Turns on anti-aliasing only for the strike-through and restores the previous mode in
        /// finally, so a throwing paint doesn't change how the rest of the editor is drawn.
        /// </summary>
        private void PaintRange(TextView view, SourceRange range)
        {
            if (view == null || range.IsEmpty)
                return;

            SmoothingMode oldSM = view.Graphics.SmoothingMode;
            view.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            try
            {
                using (StrikeThrough strikeThrough = new StrikeThrough())
                {
                    strikeThrough.TextView = view;
                    strikeThrough.Range    = range;
                    strikeThrough.Paint(view.Graphics);
                }
            }
            finally
            {
                view.Graphics.SmoothingMode = oldSM;
            }
        }

        private void PaintPreview(TextView view)
        {
            SourceRange paintRange = GetRepaintRange();
            if (paintRange.IsEmpty)
                return;

            PaintRange(view, paintRange);
        }

        /// <summary>
        /// Anchors the popup at the start of the macro range and fills it with a freshly computed
        /// expansion.
        /// </summary>
        private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea)
        {
            SourceRange paintRange = GetRepaintRange();
            string previewText = GetMacroText(_Document, _Element);
        
            if (paintRange.IsEmpty ||
                previewText == null)
                return;

            int lineCount = SolriNex.StrUtil.CountLines(previewText);

            SourcePoint codePreviewWindowPosition = paintRange.Start;
            _CodePreviewWindow = new CodePreviewWindow(ea.TextView, codePreviewWindowPosition);
            _CodePreviewWindow.AddHighlightedCode(previewText);

            _CodePreviewWindow.ShowPreview();
        }

        /// <summary>
        /// The field is cleared in finally, so a failed hide leaves no stale window, and a second
        /// call returns early.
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

        #region EventHandlers

        private void rpInlineMacro_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only the C/C++ language is claimed.
            ea.Handled = ea.LanguageID == "C/C++";
        }

        /// <summary>
        /// Element and document are cached only when the refactoring is available. Otherwise the
        /// values from an earlier successful check stay in place.
        /// </summary>
        private void rpInlineMacro_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            if (GetAvailability(ea.Element, ea.TextDocument, ea.Caret))
            {
                _Element = ea.Element;
                _Document = ea.TextDocument;
                ea.Availability = RefactoringAvailability.Available;
            }
        }

        private void rpInlineMacro_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ExecuteRefactoring();
        }

        /// <summary>
        /// The range is kept in _PreviewRange so HidePreview invalidates the same region it
        /// painted. Subscribing before Invalidate means the repaint it triggers already reaches
        /// PaintPreview.
        /// </summary>
        private void rpInlineMacro_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            _PreviewRange = GetRepaintRange();
            if (_PreviewRange.IsEmpty)
                return;

            _PreviewIsActive = true;
            EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            ea.TextView.Invalidate(_PreviewRange);
            CreateCodePreviewWindow(ea);
        }

        private void rpInlineMacro_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            _PreviewIsActive = false;
            // Removing a new delegate instance works because delegate removal matches on target
            // and method.
            EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            HideCodePreviewWindow();

            if (!_PreviewRange.IsEmpty)             
                ea.TextView.Invalidate(_PreviewRange);
        }

        /// <summary>
        /// The flag stops painting in case a paint event arrives after the preview has been hidden.
        /// </summary>
        void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewIsActive)
                PaintPreview(ea.TextView);
        }
        #endregion
    }
}
