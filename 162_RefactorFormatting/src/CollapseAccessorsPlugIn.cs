/*
 * Offers two editor refactorings, Collapse Getter and Collapse Setter, which rewrite a multi-line
 * property accessor with a one-statement body onto a single line. Each provider's four events go
 * to small handlers that call shared helpers with the accessor type: CheckAvailability decides
 * whether to offer the action, and ApplyRefactoring swaps the accessor text. For previews, the
 * plug-in keeps the accessor's range in a field that the foreground-paint handler reads to strike
 * through the old code, while a preview window shows the collapsed text. AccessorHelper is a
 * static utility class that builds the collapsed text, tests accessor shape and caret position,
 * and replaces the text in the document.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;

namespace Refactor_Formatting
{
    /// <summary>
    /// Plug-in hosting both refactoring providers; getter and setter differ only in the
    /// LanguageElementType passed to the shared helpers.
    /// </summary>
    public class CollapseAccessorsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Both providers are created in InitializeComponent and owned by the components container,
        /// so they are null until it runs.
        /// </summary>
        private RefactoringProvider rpCollapseGetter;
        private RefactoringProvider rpCollapseSetter;
        private IContainer components = null;
        /// <summary>
        /// InitializeComponent must run before LoadUserInterfaceText, which writes to providers
        /// that don't exist until InitializeComponent creates them.
        /// </summary>
        public CollapseAccessorsPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Overwrites the literal texts assigned in InitializeComponent with the UI resource
        /// values; ActionHintText reuses the Name value, not a separate hint.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpCollapseGetter.DisplayName = DevExpress.Refactor.Core.UI.CollapseGetter.Name;
            rpCollapseGetter.Description = DevExpress.Refactor.Core.UI.CollapseGetter.Description;
            rpCollapseGetter.ActionHintText = DevExpress.Refactor.Core.UI.CollapseGetter.Name;
            rpCollapseSetter.DisplayName = DevExpress.Refactor.Core.UI.CollapseSetter.Name;
            rpCollapseSetter.Description = DevExpress.Refactor.Core.UI.CollapseSetter.Description;
            rpCollapseSetter.ActionHintText = DevExpress.Refactor.Core.UI.CollapseSetter.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Creates the two providers inside BeginInit/EndInit brackets and wires each provider's
        /// CheckAvailability, PreparePreview, HidePreview and Apply events to its own handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpCollapseGetter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpCollapseSetter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseGetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseSetter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            this.rpCollapseGetter.ActionHintText = "$Collapse Getter";
            this.rpCollapseGetter.AutoActivate = true;
            this.rpCollapseGetter.AutoUndo = true;
            this.rpCollapseGetter.Description = "$Collapses simple getter code onto a single line.";
            this.rpCollapseGetter.ProviderName = "Collapse Getter";
            this.rpCollapseGetter.Register = true;
            this.rpCollapseGetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCollapseGetter_CheckAvailability);
            this.rpCollapseGetter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCollapseGetter_PreparePreview);
            this.rpCollapseGetter.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCollapseGetter_HidePreview);
            this.rpCollapseGetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCollapseGetter_Apply);

            this.rpCollapseSetter.ActionHintText = "$Collapse Setter";
            this.rpCollapseSetter.AutoActivate = true;
            this.rpCollapseSetter.AutoUndo = true;
            this.rpCollapseSetter.Description = "$Collapses simple setter code onto a single line.";
            this.rpCollapseSetter.ProviderName = "Collapse Setter";
            this.rpCollapseSetter.Register = true;
            this.rpCollapseSetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCollapseSetter_CheckAvailability);
            this.rpCollapseSetter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCollapseSetter_PreparePreview);
            this.rpCollapseSetter.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCollapseSetter_HidePreview);
            this.rpCollapseSetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCollapseSetter_Apply);

            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseGetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseSetter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #region Helpers

        /// <summary>
        /// Sets Availability only when every test passes, in order: the language is not Basic, an
        /// accessor of the requested type is found, it spans more than one line, its body passes
        /// ContainsSingleNode, and the selection or caret is valid. Otherwise Availability is left
        /// untouched. Example: a getter laid out as get, {, return x;, } over four lines, with the
        /// caret on "get", passes every test.
        /// </summary>
        private void CheckAvailability(DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea, LanguageElementType accessorType)
        {
            if (SolriNex.Language.IsBasic)
                return;
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element, accessorType);
            if (accessor == null)
                return;
            if (!AccessorHelper.IsMultiLineAccessor(accessor))
                return;
            if (!AccessorHelper.ContainsSingleNode(accessor))
                return;
            if (AccessorHelper.IsValidAccessorSelection(accessor, ea.TextView.Selection, ea.Caret))
                ea.Availability = DevExpress.SolriNex.Core.RefactoringAvailability.Available;
        }

        /// <summary>
        /// Looks up the accessor again from the event's element and logs an error instead of
        /// throwing if none is found. The collapsed text then replaces the accessor through the
        /// overload that also formats.
        /// </summary>
        private void ApplyRefactoring(DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea, LanguageElementType accessorType)
        {
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element, accessorType);
            if (accessor == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Accessor is null.");
                return;
            }

            string collapsedAccessor = AccessorHelper.CollapseAccessor(accessor);
            AccessorHelper.ReplaceAccessorCode(ea.TextDocument, accessor, collapsedAccessor);
        }
        #endregion //Helpers

        private void rpCollapseGetter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            CheckAvailability(ea, LanguageElementType.PropertyAccessorGet);
        }

        private void rpCollapseGetter_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, LanguageElementType.PropertyAccessorGet);
        }

        private void rpCollapseSetter_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
        {
            CheckAvailability(ea, LanguageElementType.PropertyAccessorSet);
        }

        private void rpCollapseSetter_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, LanguageElementType.PropertyAccessorSet);
        }

        #region Previewing

        /// <summary>
        /// Shared preview state: the flag keeps the paint handler from being subscribed twice, and
        /// an empty _AccessorRange means nothing is struck through or invalidated.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        private CodePreviewWindow _PreviewWindow;
        private SourceRange _AccessorRange;

        private void rpCollapseGetter_PreparePreview(object sender, DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea, LanguageElementType.PropertyAccessorGet);
        }

        private void rpCollapseGetter_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }

        private void rpCollapseSetter_PreparePreview(object sender, DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea, LanguageElementType.PropertyAccessorSet);
        }

        private void rpCollapseSetter_HidePreview(object sender, DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }

        /// <summary>
        /// Reads _AccessorRange to place the window, so PreparePreview must store the range before
        /// calling this.
        /// </summary>
        private void CreatePreviewWindow(DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea, Accessor accessor)
        {
            if (ea == null || accessor == null)
                return;

            string newExpression = AccessorHelper.CollapseAccessor(accessor);

            _PreviewWindow = new CodePreviewWindow(ea.TextView, _AccessorRange.Top);
            _PreviewWindow.AddCode(newExpression);
            _PreviewWindow.ShowPreview();
        }

        /// <summary>
        /// The range is stored first because both the paint handler and InvalidatePreviews read it.
        /// The subscription is added only when the flag is clear, so repeated previews don't stack
        /// handlers.
        /// </summary>
        private void PreparePreview(DevExpress.Refactor.Core.PrepareRefactoringPreviewEventArgs ea, LanguageElementType accessorType)
        {
            Accessor accessor = AccessorHelper.GetActiveAccessor(ea.Element, accessorType);
            if (accessor == null)
                return;

            _AccessorRange = accessor.Range.Clone();

            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            // Repaints the accessor's area so the strike-through drawn by the paint handler
            // appears before the window opens.
            InvalidatePreviews(ea);
            CreatePreviewWindow(ea, accessor);
        }

        /// <summary>
        /// Reverses PreparePreview. Invalidation must come before the range is cleared, since
        /// InvalidatePreviews returns at once on an empty range and the old strike-through would
        /// stay on screen.
        /// </summary>
        private void HidePreview(DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewWindow != null)
            {
                _PreviewWindow.HidePreview();
                _PreviewWindow = null;
            }

            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                // Removing works with a new delegate instance because delegate equality compares
                // target and method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
            _AccessorRange = SourceRange.Empty;
        }

        /// <summary>
        /// Rectangle.Inflate grows each side, so the area widens by four space widths in all and
        /// grows by two line heights. Example: SpaceWidth 7 and LineHeight 15 add 14 px left and
        /// right and 15 px above and below.
        /// </summary>
        private void InvalidatePreviews(DevExpress.Refactor.Core.RefactoringPreviewEventArgs ea)
        {
            if (_AccessorRange.IsEmpty)
                return;

            int spaceWidth = ea.TextView.SpaceWidth * 2;
            int lineHeight = ea.TextView.LineHeight;
            Rectangle rectangle = ea.TextView.GetRectangleFromRange(_AccessorRange);
            rectangle.Inflate(spaceWidth, lineHeight);
            ea.TextView.Invalidate(rectangle);
        }

        /// <summary>
        /// Runs on every editor foreground paint while subscribed and strikes through the stored
        /// range; the StrikeThrough painter is disposed after each paint.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_AccessorRange.IsEmpty)
                return;

            using (StrikeThrough s = new StrikeThrough())
            {
                s.TextView = ea.TextView;
                s.FillColor = DevExpress.Refactor.Core.RefactorColors.StrikeThrough;
                s.Range = _AccessorRange;
                s.Paint(ea.Graphics);
            }
        }

        #endregion //Previewing
    }

    /// <summary>
    /// Stateless helpers shared by the collapse code; the private constructor keeps the class from
    /// being instantiated.
    /// </summary>
    public sealed class AccessorHelper
    {
        private AccessorHelper()
        {
            // This is a static class.
        }

        /// <summary>
        /// Generates source for the element and drops the final line terminator, so collapsing does
        /// not end in a trailing delimiter.
        /// </summary>
        private static string GetElementCode(LanguageElement element)
        {
            string sourceText = SolriNex.Language.GenerateElement(element);
            return SolriNex.StrUtil.RemoveLastLineTerminator(sourceText);
        }

        /// <summary>
        /// False for null, abstract, explicit interface or auto-implemented properties; the
        /// Accessor overload checks its parent property.
        /// </summary>
        public static bool AreValidPropertyAttributes(Accessor accessor)
        {
            if (accessor == null)
                return false;

            return AreValidPropertyAttributes(accessor.GetParentProperty());
        }

        public static bool AreValidPropertyAttributes(Property property)
        {
            if (property == null)
                return false;

            if (property.IsAbstract)
                return false;

            if (property.IsExplicitInterfaceMember)
                return false;

            if (property.IsAutoImplemented)
                return false;
            return true;
        }

        /// <summary>
        /// Replaces each line break when collapsing; Basic needs " : " to separate statements on
        /// one line, while C# only needs a space.
        /// </summary>
        private static string StatementDelimiter
        {
            get
            {
                if (SolriNex.Language.IsBasic)
                    return " : ";
                return " ";
            }
        }
        /// <summary>
        /// Works on generated code from a clone. Each CRLF becomes the delimiter, tabs become
        /// spaces, then runs of spaces shrink to one. Example in C#: "get\r\n{\r\n\treturn x;\r\n}"
        /// becomes "get { return x; }". Only "\r\n" pairs are replaced, so a bare "\n" is kept.
        /// </summary>
        public static string CollapseAccessor(Accessor accessor)
        {
            if (accessor == null)
                return String.Empty;
            Accessor memberClone = (Accessor)accessor.Clone();
            string accessorCode = GetElementCode(memberClone);
            accessorCode = accessorCode.Replace("\r\n", StatementDelimiter);
            accessorCode = accessorCode.Replace("\t", " ");
            string collapsedAccessor = String.Empty;
            bool lastCharWasSpace = false;
            // lastCharWasSpace carries over between characters, so only the first space in a run
            // is appended.
            for (int i = 0; i < accessorCode.Length; i++)
            {
                char currentChar = accessorCode[i];
                if (currentChar == ' ')
                {
                    if (lastCharWasSpace)
                        continue;
                    lastCharWasSpace = true;
                }
                else
                    lastCharWasSpace = false;

                collapsedAccessor += currentChar;
            }
            return collapsedAccessor;
        }

        public static bool ContainsSingleNode(LanguageElement element)
        {
            if (element == null)
                return false;

            if (IncludesCompilerDirectives(element))
                return false;

            if (element.NodeCount < 1)
                return element.ElementType == LanguageElementType.PropertyAccessorSet;

            if (element.NodeCount == 1)
            {
                if (element.ElementType == LanguageElementType.PropertyAccessorGet)
                    return ContainsSingleNode(element, LanguageElementType.Return) ||
                        ContainsSingleNode(element, LanguageElementType.Throw);
                return element.Nodes[0] is Statement;
            }

            int firstLine = 0;
            foreach (LanguageElement node in element.Nodes)
            {
                // Zero marks "not yet set", so the start line is taken from the first node.
                if (firstLine == 0)
                    firstLine = node.StartLine;

                if (firstLine != node.EndLine)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Scans the directives of the current source for any whose range lies inside the element's
        /// range; a null collection counts as none.
        /// </summary>
        private static bool IncludesCompilerDirectives(LanguageElement element)
        {
            if (element == null)
                return false;

            CompilerDirectiveCollection compilerDirectives = SolriNex.Source.CompilerDirectives;
            if (compilerDirectives == null)
                return false;

            SourceRange elementRange = element.Range;
            foreach (CompilerDirective compilerDirective in compilerDirectives)
            {
                if (elementRange.Contains(compilerDirective.Range))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Checks only the first node's type and indexes Nodes[0] directly, so callers must ensure
        /// at least one node exists.
        /// </summary>
        public static bool ContainsSingleNode(LanguageElement element, LanguageElementType nodeType)
        {
            if (element == null)
                return false;

            LanguageElement node = element.Nodes[0] as LanguageElement;
            return node != null && node.ElementType == nodeType;
        }

        /// <summary>
        /// For a one-node accessor, rebuilds the body as a snippet holding the node's code plus
        /// CRLF, marked with TextCommands.Caret before a Throw or Return and
        /// TextCommands.BlockAnchor after a Throw. Accessors with any other node count are
        /// generated unchanged.
        /// </summary>
        public static string ExpandAccessor(Accessor accessor)
        {
            if (accessor == null)
                return String.Empty;

            Accessor memberClone = (Accessor)accessor.Clone();
            if (memberClone.NodeCount == 1)
            {
                LanguageElement element = memberClone.Nodes[0] as LanguageElement;
                string code = GetElementCode(element);
                if (element is Throw)
                    code = TextCommands.Caret + code + TextCommands.BlockAnchor;
                else if (element is Return)
                    code = TextCommands.Caret + code;
                memberClone.RemoveAllNodes();
                memberClone.AddNode(new SnippetCodeElement(code + "\r\n"));
            }

            return GetElementCode(memberClone);
        }

        /// <summary>
        /// When the active element is itself an accessor, it must match the type and parents are
        /// not searched. Example: with the setter active and a getter type requested, the result is
        /// null; from a statement inside a getter, the enclosing getter is returned.
        /// </summary>
        public static Accessor GetActiveAccessor(LanguageElement active, LanguageElementType accessorType)
        {
            if (active == null)
                return null;

            Accessor accessor = active as Accessor;
            if (accessor == null)
                return active.GetParent(accessorType) as Accessor;

            if (accessor.ElementType == accessorType)
                return accessor;
            return null;
        }

        /// <summary>
        /// Returns the element itself when it is a Property, else the nearest enclosing Property,
        /// else null.
        /// </summary>
        public static Property GetActiveProperty(LanguageElement active)
        {
            if (active == null)
                return null;

            Property property = active as Property;
            if (property == null)
                property = active.GetParent(LanguageElementType.Property) as Property;

            return property;
        }

        /// <summary>
        /// Compares only start and end lines, so an accessor on one line gives false; false on null
        /// as well.
        /// </summary>
        public static bool IsMultiLineAccessor(Accessor accessor)
        {
            if (accessor == null)
                return false;
            return !(accessor.StartLine == accessor.EndLine);
        }

        /// <summary>
        /// The opposite of IsMultiLineAccessor for non-null input; both return false for null.
        /// </summary>
        public static bool IsSingleLineAccessor(Accessor accessor)
        {
            if (accessor == null)
                return false;
            return accessor.StartLine == accessor.EndLine;
        }

        /// <summary>
        /// With a selection, only an exact match of the whole accessor range counts. Without one,
        /// the caret must be in the signature, the block start or the block end, or at the start of
        /// a getter's first node.
        /// </summary>
        public static bool IsValidAccessorSelection(Accessor accessor, TextViewSelection selection, SourcePoint caret)
        {
            // Do nothing if there isn't an active accessor
            if (accessor == null || selection == null)
                return false;

            // Is range selection
            if (selection.Exists)
            {
                if (accessor.Range == selection.LogicalRange)
                    return true;
            }
            else
            {
                // accessor signature is from start of accessor till the end of its name is selected
                SourceRange signatureRange = new SourceRange(accessor.Range.Start, accessor.NameRange.End);
                if (signatureRange.Contains(caret))
                    return true;

                // Block Start is selected
                SourceRange blockStart = accessor.BlockStart;
                if (!blockStart.IsEmpty && blockStart.Contains(caret))
                    return true;

                // Block End is Selected
                SourceRange blockEnd = accessor.BlockEnd;
                if (!blockEnd.IsEmpty && blockEnd.Contains(caret))
                    return true;

                // Support for allowing refactoring Accessors without code blocks to operate when the caret 
                // follows the implicit 'get/set'
                if (accessor.ElementType == LanguageElementType.PropertyAccessorGet && accessor.NodeCount > 0
                        && ((LanguageElement)accessor.Nodes[0]).Range.Start == caret)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Collapse needs a multi-line accessor and Expand a single-line one; any other operation
        /// gives false.
        /// </summary>
        public static bool IsValidAccessorHeight(Accessor accessor, AccessorOperation operation)
        {
            switch (operation)
            {
                case AccessorOperation.Collapse:
                    return IsMultiLineAccessor(accessor);
                case AccessorOperation.Expand:
                    return IsSingleLineAccessor(accessor);
            }

            return false;
        }

        /// <summary>
        /// Unlike AreValidPropertyAttributes, rejects properties declared directly in an Interface
        /// and does not test explicit or auto-implemented members.
        /// </summary>
        public static bool IsValidProperty(LanguageElement active)
        {
            if (active == null)
                return false;

            Property property = GetActiveProperty(active);
            if (property == null)
                return false;

            // Property is Abstract
            if (property.IsAbstract)
                return false;

            // Property is an interface Property
            if (property.Parent is Interface)
                return false;

            return true;

        }
        /// <summary>
        /// A selection must match the whole property or its name exactly; a caret must be in the
        /// property's start word or right after the name.
        /// </summary>
        public static bool IsValidPropertySelection(Property property, TextViewSelection selection, SourcePoint caret)
        {
            // Do nothing if there isn't an active property
            if (property == null || selection == null)
                return false;

            SourceRange nameRange = property.NameRange;

            // Ok if Property or Property name range is selected
            if (selection.Exists)
            {
                if (property.Range == selection.LogicalRange)
                    return true;
                if (nameRange == selection.LogicalRange)
                    return true;
            }
            else
            {
                if (SolriNex.Source.GetStartWordRange(property).Contains(caret))
                    return true;
                // Ok if the caret is at the end of the property name
                if (nameRange.End == caret)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Formats the inserted code by default.
        /// </summary>
        public static void ReplaceAccessorCode(TextDocument document, LanguageElement accessor, string newCode)
        {
            ReplaceAccessorCode(document, accessor, newCode, true);
        }

        /// <summary>
        /// Logs and returns without changes if the document, the accessor or the code is missing.
        /// The range is captured as a clone before deletion, and its start becomes the insertion
        /// point. Only the newly inserted range is formatted.
        /// </summary>
        public static void ReplaceAccessorCode(TextDocument document, LanguageElement accessor, string newCode, bool format)
        {
            if (document == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (accessor == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Accessor is null.");
                return;
            }
            if (SolriNex.StrUtil.IsNullOrEmpty(newCode))
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Can't replace Accessor -- code is null or empty.");
                return;
            }

            SourceRange accessorRange = accessor.Range.Clone();
            document.DeleteText(accessorRange);
            SourceRange newCodeRange = SolriNex.TextExpansions.Insert(document, accessorRange.Start, newCode);
            if (format)
                document.Format(newCodeRange);
        }
    }
}
