/*
 * Offers two refactorings that rewrite a type reference under the caret, either to its built-in
 * name or to its namespace-stripped system name. Each provider's handlers forward to shared
 * methods with a fixed ConvertToEnum value. IsAvailable resolves the base type reference and its
 * declaration, then compares the written text with the resolved names. ApplyRefactoring replaces
 * the reference's text. PreparePreview stores the replaced range in _PreviewRange, subscribes once
 * to foreground painting to strike the old text through, and opens a window showing the new name;
 * HidePreview undoes each of these steps.
 */
using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_ConvertTypes {
    public partial class ConvertTypesPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion


        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed, so the handler is added at
        /// most once and removed only if it was added.
        /// </summary>
        bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Set by CreatePreviewWindow and cleared by HidePreview.
        /// </summary>
        CodePreviewWindow _PreviewWindow;
        /// <summary>
        /// An empty range means no preview is active, and both InvalidatePreviews and the paint
        /// handler then do nothing.
        /// </summary>
        SourceRange _PreviewRange;

        /// <summary>
        /// Exact full-name match; these types are refused even when IsPrimitiveType accepts them,
        /// and null or empty input gives false.
        /// </summary>
        bool IsExclusionType(string fullName) {
            if (string.IsNullOrEmpty(fullName))
                return false;
            return
                fullName == "System.DateTime" ||
                fullName == "System.DBNull" ||
                fullName == "System.Void";
        }

        /// <summary>
        /// With a selection, it must equal the range of either the whole reference or its end
        /// element exactly; without one, the caret must lie inside either range.
        /// </summary>
        bool IsValidSelection(TypeReferenceExpression typeRef, TextViewSelection selection, SourcePoint caret) {
            if (typeRef == null || selection == null)
                return false;

            // C# qualifies partial types, so the first split is a TRE.
            // ex: int.MaxValue is split into two TREs, but MaxValue is the element we want
            TypeReferenceExpression qualifiedEnd = typeRef.GetEndElement() as TypeReferenceExpression;
            // Falls back to the reference itself when the end element is not a type reference.
            if (qualifiedEnd == null)
                qualifiedEnd = typeRef;

            SourceRange typeRange = typeRef.Range;
            SourceRange qualifiedEndRange = qualifiedEnd.Range;

            // if the selection exists, return true if the range is exact
            if (selection.Exists)
                return typeRange == selection.LogicalRange ||
                       qualifiedEndRange == selection.LogicalRange;

            // if no selection, return true if the caret is contained
            return
               qualifiedEndRange.Contains(caret) ||
               typeRange.Contains(caret);
        }

        /// <summary>
        /// Checks run from resolution through selection to the name comparisons, and any failure
        /// returns false. For BuiltInType, the written text must differ from the simple name. For
        /// example, if the simple name were "int" and the code read "Int32", the strings differ and
        /// the refactoring is offered. SystemType needs the opposite: the written text must already
        /// be the simple name, and the full name must differ from it.
        /// </summary>
        bool IsAvailable(CheckContentAvailabilityEventArgs ea, ConvertToEnum convertTo) {
            TypeReferenceExpression typeRef = GetBaseTypeReference(ea.Element);
            if (typeRef == null)
                return false;
            IElement declaration = GetDeclaration(typeRef);
            if (declaration == null)
                return false;
            if (!IsValidSelection(typeRef, ea.TextView.Selection, ea.Caret))
                return false;
            if (!PrimitiveTypeUtils.IsPrimitiveType(declaration.FullName))
                return false;
            if (IsExclusionType(declaration.FullName))
                return false;
            // handle int, which is a clr type that is not handled by the IsPrimitiveType above
            string simpleName = SolriNex.Language.GetSimpleTypeName(declaration.FullName);
            string typeString = SolriNex.Language.GenerateExpressionCode(typeRef);
            string strippedTypeName = SolriNex.Source.StripNamespace(typeString);
            if (convertTo == ConvertToEnum.BuiltInType) {
                // Compares both the written text and its namespace-stripped form, so "System.X"
                // and "X" both count as already written that way.
                if (simpleName == typeString || simpleName == strippedTypeName)
                    return false;
                if (SolriNex.Language.IsKeyword(typeString))
                    return false;
                if (typeRef is FunctionPointerTypeReference)
                    return false;
            } else {
                if (simpleName != typeString && simpleName != strippedTypeName)
                    return false;
                // If the written text already equals the type's namespace-stripped name,
                // converting would change nothing.
                string typeName = GetFullTypeName(typeRef);
                if (typeString == typeName)
                    return false;
                // In C++, projects with native compile options are excluded from this direction.
                if (SolriNex.Language.IsCPlusPlus) {
                    ProjectElement activeProject = SolriNex.Source.ActiveProject;
                    if (activeProject != null && activeProject.HasNativeCompileOptions)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string when nothing resolves, and ConvertType treats that as a no-op.
        /// </summary>
        string GetBuiltInTypeName(TypeReferenceExpression typeRef) {
            if (typeRef == null)
                return string.Empty;
            IElement declaration = GetDeclaration(typeRef);
            if (declaration == null)
                return string.Empty;
            return SolriNex.Language.GetSimpleTypeName(declaration.FullName);
        }

        IElement GetDeclaration(TypeReferenceExpression typeRef) {
            if (typeRef == null)
                return null;
            // Returns null when the reference does not resolve.
            return typeRef.Resolve(ParserServices.SourceTreeResolver);
        }

        /// <summary>
        /// Only an ITypeElement declaration gives a name; anything else gives an empty string. The
        /// global prefix is kept because stripGlobal is false.
        /// </summary>
        string GetFullTypeName(TypeReferenceExpression typeRef) {
            if (typeRef == null)
                return string.Empty;
            ITypeElement typeElement = GetDeclaration(typeRef) as ITypeElement;
            if (typeElement == null)
                return string.Empty;
            return SolriNex.Source.StripNamespace(typeElement, false /*stripGlobal*/);
        }

        /// <summary>
        /// Finds the type reference for the element, then walks from its end element up one level
        /// at a time. It stops at the first BaseTypeReference. If none is found, the reference
        /// first found is returned unchanged.
        /// </summary>
        TypeReferenceExpression GetBaseTypeReference(LanguageElement element) {
            if (element == null)
                return null;

            TypeReferenceExpression active = element as TypeReferenceExpression;
            if (active == null && SolriNex.Language.IsCPlusPlus) {
                // for C++, the active element is a MemberReferenceExpression
                // get all of the type reference expressions in the active type reference
                LanguageElementCollection typeReferenceNodes = SolriNex.Refactoring.FindAllLanguageElements(element, LanguageElementType.TypeReferenceExpression, true /*useOrCondition*/);
                if (typeReferenceNodes != null) {
                    // Uses the global caret position, not the caret carried by the event args.
                    SourcePoint caret = SolriNex.Caret.SourcePoint;
                    // The first descendant whose range contains the caret wins.
                    foreach (LanguageElement node in typeReferenceNodes) {
                        if (node.Range.Contains(caret)) {
                            active = node as TypeReferenceExpression;
                            break;
                        }
                    }
                }
            }
            if (active == null)
                return null;

            // navigate to the end only for the base type
            // don't navigate to the base type since the type could be qualified
            TypeReferenceExpression refType = active.GetEndElement() as TypeReferenceExpression;
            while (refType != null) {
                if (refType.TypeReferenceType == TypeReferenceType.BaseTypeReference) {
                    active = refType;
                    break;
                }
                // Moves one level up; the loop ends once the result is not a type reference.
                refType = refType.GetByLevel(refType.Level - 1) as TypeReferenceExpression;
            }

            return active;
        }

        /// <summary>
        /// The start point is captured before deletion so the new name goes where the old one
        /// began. An empty name returns before anything is deleted, so an unresolved type never
        /// erases text.
        /// </summary>
        void ConvertType(TextDocument document, SourceRange typeRange, string type) {
            if (document == null || string.IsNullOrEmpty(type))
                return;

            SourcePoint insertionPoint = typeRange.Start;
            document.DeleteText(typeRange);

            string module = TextCommands.Caret + type; //intentionally specify regular text caret, for text expansions
            SolriNex.TextExpansions.Insert(document, insertionPoint, module, false, true);
        }

        /// <summary>
        /// Replaces the whole range of the base type reference. A missing reference is logged with
        /// a stack trace and leaves the document untouched.
        /// </summary>
        void ApplyRefactoring(TextDocument document, LanguageElement active, ConvertToEnum convertTo) {
            TypeReferenceExpression typeRef = GetBaseTypeReference(active);
            if (typeRef == null) {
                Log.SendErrorWithStackTrace("Active TypeReferenceExpression is null.");
                return;
            }

            // get new type
            string type;
            if (convertTo == ConvertToEnum.BuiltInType)
                type = GetBuiltInTypeName(typeRef);
            else
                type = GetFullTypeName(typeRef);

            ConvertType(document, typeRef.Range, type);
        }

        /// <summary>
        /// Each provider's four handlers pass its fixed direction to the shared methods.
        /// </summary>
        private void rpConvertToBuiltInType_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea, ConvertToEnum.BuiltInType);
        }

        private void rpConvertToBuiltInType_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertToEnum.BuiltInType);
        }

        private void rpConvertToSystemType_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea, ConvertToEnum.SystemType);
        }

        private void rpConvertToSystemType_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertToEnum.SystemType);
        }

        private void rpConvertToBuiltInType_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, ConvertToEnum.BuiltInType);
        }

        private void rpConvertToBuiltInType_HidePreview(object sender, HideContentPreviewEventArgs ea) {
            HidePreview(ea);
        }

        private void rpConvertToSystemType_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            PreparePreview(ea, ConvertToEnum.SystemType);
        }

        private void rpConvertToSystemType_HidePreview(object sender, HideContentPreviewEventArgs ea) {
            HidePreview(ea);
        }

        void CreatePreviewWindow(TextView textView, string type)
        {
            // Reads _PreviewRange.Top, so _PreviewRange must be set before this is called.
            _PreviewWindow = new CodePreviewWindow(textView, _PreviewRange.Top);
            _PreviewWindow.AddCode(type);
            _PreviewWindow.ShowPreview();
        }

        /// <summary>
        /// Computes the same replacement text as ApplyRefactoring, so the preview matches what
        /// Apply will insert.
        /// </summary>
        void PreparePreview(PrepareContentPreviewEventArgs ea, ConvertToEnum convertTo) { 
            TypeReferenceExpression typeRef = GetBaseTypeReference(ea.Element);
            if (typeRef == null)
                return;

            string type;
            if (convertTo == ConvertToEnum.BuiltInType)
                type = GetBuiltInTypeName(typeRef);
            else
                type = GetFullTypeName(typeRef);

            // Keeps its own copy of the range rather than the element's instance.
            _PreviewRange = typeRef.Range.Clone();

            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
            }

            // Repaints the area around the new range so the strike-through appears.
            InvalidatePreviews(ea.TextView);

            CreatePreviewWindow(ea.TextView, type);
        }

        /// <summary>
        /// Closes the window, unsubscribes the paint handler, and repaints. The repaint must come
        /// before _PreviewRange is cleared, because InvalidatePreviews returns early on an empty
        /// range and the strike-through would stay on screen.
        /// </summary>
        void HidePreview(HideContentPreviewEventArgs ea) {
            
            // Hide any previous preview editor
            if (_PreviewWindow != null) {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
            }

            InvalidatePreviews(ea.TextView);
            _PreviewRange = SourceRange.Empty;
        }

        void InvalidatePreviews(TextView textView) {
            if (_PreviewRange.IsEmpty)
                return;
            // The rectangle grows on each side by two space widths and one line height. With a
            // space width of 7 and a line height of 16, it grows 28 pixels wider and 32 taller,
            // covering the strike-through's overdraw.
            int inflateWidth = textView.SpaceWidth * 2;
            int inflateHeight = textView.LineHeight;
            System.Drawing.Rectangle rect = textView.GetRectangleFromRange(_PreviewRange);
            rect.Inflate(inflateWidth, inflateHeight);
            textView.Invalidate(rect);
        }

        void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_PreviewRange.IsEmpty)
                return;
            // A new StrikeThrough is built and disposed on every paint, using the current view and
            // range.
            using (StrikeThrough strikeThrough = new StrikeThrough()) {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = _PreviewRange;
                strikeThrough.Paint(ea.Graphics);
            }
        }

        public ConvertTypesPlugIn() {
            // InitializeComponent creates the providers; LoadUserInterfaceText then sets text on
            // them, so reversing the order would touch null fields.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Overwrites the designer's display name, description and action hint with values from
            // the UI text classes.
            rpConvertToBuiltInType.DisplayName = DevExpress.Refactor.Core.UI.ConvertToBuiltInType.Name;
            rpConvertToBuiltInType.Description =  DevExpress.Refactor.Core.UI.ConvertToBuiltInType.Description;
            rpConvertToBuiltInType.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToBuiltInType.ActionHintText;

            rpConvertToSystemType.DisplayName = DevExpress.Refactor.Core.UI.ConvertToSystemType.Name;
            rpConvertToSystemType.Description =  DevExpress.Refactor.Core.UI.ConvertToSystemType.Description;
            rpConvertToSystemType.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToSystemType.ActionHintText;
        }
    }
}
