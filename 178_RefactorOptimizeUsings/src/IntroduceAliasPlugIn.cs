/*
 * Offers two refactorings that replace redundant qualifiers with a new file-scoped alias: one
 * limited to the scope around the caret and one covering the whole file. GetQualifierRanges both
 * returns the qualifier ranges and fills the shared NamespaceReferenceFullName and
 * SourceReferenceFullName fields, which alias naming, the duplicate-alias check and the alias
 * declaration then read. Applying a refactoring computes the ranges, names the alias, rewrites the
 * qualifiers, links the new identifiers, inserts the alias declaration and finally selects the
 * active reference. Previews store the ranges in PreviewRanges and strike them through from an
 * editor paint handler that is subscribed once and removed when the preview hides.
 */
namespace Refactor_OptimizeUsings
{
    #region Using directives.

    using System;
    using System.Collections;
    using System.Drawing;
    using DevExpress.SolriNex.Common;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Core.Replacement;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.ZenmeRix.Constants;
    using DevExpress.ZenmeRix.TextBuffers;
    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Core.UI;

    #endregion

    public class IntroduceAliasPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Suffix added to the short name to form the alias name, so a short name of "Forms"
        /// becomes "FormsAlias" before collisions are resolved.
        /// </summary>
        private const string STR_Alias = "Alias";

        private RefactoringProvider rpIntroduceAlias;
        private RefactoringProvider rpIntroduceAliasRA;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Filled from the qualifier helper on every GetQualifierRanges call and cleared by
        /// InitializeFields before each availability check. The namespace name is the alias source
        /// for namespace aliases, and the source name is the alias source for type aliases and the
        /// base of the alias name.
        /// </summary>
        private string NamespaceReferenceFullName;
        private string SourceReferenceFullName;
        /// <summary>
        /// True while Events_EditorPaintForeground is subscribed, so PreparePreview subscribes at
        /// most once and HidePreview unsubscribes only what was added.
        /// </summary>
        private bool HandlingEditorForegroundPaint = false;
        /// <summary>
        /// Ranges struck through during a preview; null means there is nothing to paint or
        /// invalidate.
        /// </summary>
        private ArrayList PreviewRanges = null;

        public IntroduceAliasPlugIn()
        {
            // Must run first, because LoadUserInterfaceText writes to the providers created here.
            InitializeComponent();

            // Load UI Text
            LoadUserInterfaceText();
        }

        #region User Interface
        /// <summary>
        ///  Use Resources ONLY!
        /// </summary>
        public void LoadUserInterfaceText()
        {
            // Menu Item
            rpIntroduceAlias.DisplayName = DevExpress.Refactor.Core.UI.IntroduceAlias.Name;

            // PlugIn Description
            rpIntroduceAlias.Description = DevExpress.Refactor.Core.UI.IntroduceAlias.Description;

            // Refactoring Hint while in code editor
            rpIntroduceAlias.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceAlias.ActionHintText;

            // Menu Item
            rpIntroduceAliasRA.DisplayName = IntroduceAliasReplaceAll.Name;

            // PlugIn Description
            rpIntroduceAliasRA.Description = IntroduceAliasReplaceAll.Description;

            // Refactoring Hint while in code editor
            rpIntroduceAliasRA.ActionHintText = IntroduceAliasReplaceAll.ActionHintText;
        }
        #endregion User Interface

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

        #region InitializeComponent
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpIntroduceAlias = new DevExpress.Refactor.Core.RefactoringProvider(components);
            rpIntroduceAliasRA = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(rpIntroduceAlias)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(rpIntroduceAliasRA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpIntroduceAlias
            // 
            this.rpIntroduceAlias.ActionHintText = "$Introduce Alias";
            this.rpIntroduceAlias.AutoActivate = true;
            this.rpIntroduceAlias.AutoUndo = true;
            this.rpIntroduceAlias.Description = "$Introduces a new file-scoped alias for the current type or namespace name and r" +
                "eplaces it with the newly-created alias.";
            this.rpIntroduceAlias.ProviderName = "Introduce Alias";
            this.rpIntroduceAlias.Register = true;
            this.rpIntroduceAlias.SupportsAsyncMode = true;
            this.rpIntroduceAlias.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceAlias_Apply);
            this.rpIntroduceAlias.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpIntroduceAlias_HidePreview);
            this.rpIntroduceAlias.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceAlias_CheckAvailability);
            this.rpIntroduceAlias.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceAlias_PreparePreview);
            // 
            // rpIntroduceAliasRA
            // 
            this.rpIntroduceAliasRA.ActionHintText = "$Introduce Alias";
            this.rpIntroduceAliasRA.AutoActivate = true;
            this.rpIntroduceAliasRA.AutoUndo = true;
            this.rpIntroduceAliasRA.Description = "$Introduces a new file-scoped alias for the current type or namespace name and r" +
                "eplaces it with the newly-created alias.";
            this.rpIntroduceAliasRA.ProviderName = "Introduce Alias (replace all)";
            this.rpIntroduceAliasRA.Register = true;
            this.rpIntroduceAliasRA.SupportsAsyncMode = true;
            this.rpIntroduceAliasRA.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceAliasRA_Apply);
            this.rpIntroduceAliasRA.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpIntroduceAliasRA_HidePreview);
            this.rpIntroduceAliasRA.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceAliasRA_CheckAvailability);
            this.rpIntroduceAliasRA.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceAliasRA_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(rpIntroduceAlias)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(rpIntroduceAliasRA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Refactorings
        /// <summary>
        /// Shared by both providers. It clears the cached names before they are recomputed and
        /// refuses whenever text is selected; removeAll selects the whole-file scope.
        /// </summary>
        private RefactoringAvailability GetCommonAvailability(CheckAvailabilityEventArgs ea, bool removeAll)
        {
            InitializeFields();

            if (ea.SelectionExists)
                return RefactoringAvailability.None;

            return GetAvailability(ea, removeAll);
        }

        /// <summary>
        /// The refactoring is available only when all of these hold: there is an element, it is not
        /// inside a using directive, at least one redundant qualifier exists, and no existing alias
        /// has a Name equal to the namespace name together with an AliasName equal to the source
        /// name.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, bool replaceAll)
        {
            LanguageElement active = ea.Element;
            if (active == null)
                return RefactoringAvailability.None;

            UsingStatement parentUsing = active.GetParent(LanguageElementType.UsingStatement) as UsingStatement;
            if (parentUsing != null)
                return RefactoringAvailability.None;

            // Also refreshes the two name fields that the alias lookup on the next lines depends
            // on.
            SourceRange[] ranges = GetQualifierRanges(active, ea.TextViewRange, replaceAll, true, false, false);
            if (ranges == null || ranges.Length == 0)
                return RefactoringAvailability.None;

            NamespaceReference aliasReference = FindAliasNamespaceReference(NamespaceReferenceFullName);
            if (aliasReference != null && aliasReference.AliasName == SourceReferenceFullName)
                return RefactoringAvailability.None;

            // The submenu item names "Namespace" and "Type" are what AllowTypes later checks. In
            // C++ no items are added, so AllowTypes returns false there and a namespace alias is
            // used.
            if (!SolriNex.Language.IsCPlusPlus)
            {
                ea.AddSubMenuItem("Namespace", "Namespace alias", DevExpress.Refactor.Core.UI.IntroduceAlias.NamespaceAliasHintText);
                ea.AddSubMenuItem("Type", "Type alias", DevExpress.Refactor.Core.UI.IntroduceAlias.TypeAliasHintText);
            }

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Returns the first qualifier range that overlaps the element, so the final selection
        /// lands on a replaced qualifier. It falls back to the element's own range when nothing
        /// overlaps or there are no ranges.
        /// </summary>
        private SourceRange CorrectActiveRange(SourceRange activeRange, SourceRange[] ranges)
        {
            if (ranges == null || ranges.Length == 0)
                return activeRange;

            foreach (SourceRange range in ranges)
                if (range.Intersects(activeRange))
                    return range;

            return activeRange;
        }

        /// <summary>
        /// Builds the alias declaration in the current language, pointing at the full type name for
        /// a type alias or the namespace name otherwise, and inserts it where GetAliasPoint
        /// decides. It does nothing when the document or file is missing or the alias name is
        /// empty.
        /// </summary>
        private void DeclareAliasReference(TextDocument document, SourceFile file, string aliasName, bool allowTypes)
        {
            if (document == null || file == null || SolriNex.StrUtil.IsNullOrEmpty(aliasName))
                return;

            string sourceName = allowTypes ? SourceReferenceFullName : NamespaceReferenceFullName;
            NamespaceReference aliasReference = new NamespaceReference(aliasName, sourceName);

            string aliasCode = SolriNex.Language.GenerateElement(aliasReference);
            SourcePoint point = GetAliasPoint(file, ref aliasCode);

            SolriNex.TextExpansions.Insert(document, point, aliasCode, false, true);
        }

        /// <summary>
        /// Searches every namespace reference in the active file for an alias whose Name matches,
        /// returning null if none does.
        /// </summary>
        private NamespaceReference FindAliasNamespaceReference(string namespaceName)
        {
            LanguageElement active = SolriNex.Source.ActiveFileNode;
            LanguageElementCollection references = SolriNex.Refactoring.FindAllNamespaceReferences(active, true);

            foreach (NamespaceReference reference in references)
                if (reference.IsAlias && reference.Name == namespaceName)
                    return reference;

            return null;
        }

        /// <summary>
        /// Chooses the insertion point for the alias. It walks the file's top-level nodes and
        /// remembers the last namespace reference in the first run of references, ending the run at
        /// the first node after a reference that is neither a reference nor a comment.
        /// </summary>
        private SourcePoint GetAliasPoint(SourceFile file, ref string aliasCode)
        {
            SourcePoint result = new SourcePoint(1, 1);
            if (file == null)
                return result;

            NamespaceReference currentReference = null;
            for (int i = 0; i < file.NodeCount; i++)
            {
                LanguageElement child = file.Nodes[i] as LanguageElement;
                if (child is NamespaceReference)
                    currentReference = (NamespaceReference) child;
                else
                {
                    // Comments inside a run of references do not end it. Non-comment nodes that
                    // come before the first reference are skipped.
                    if ((child is Comment) == false)
                        if (currentReference != null)
                            break;
                }
            }

            if (currentReference != null)
            {
                // The declaration goes at the end of the last reference, so it gets a leading line
                // break and loses its trailing one, which puts it on its own line directly below
                // the existing references.
                aliasCode = "\r\n" + aliasCode;
                aliasCode = SolriNex.StrUtil.RemoveLastLineTerminator(aliasCode);
                result = currentReference.Range.End;
            }
            else
            {
                // With no references, the declaration goes at the start of the first node when
                // include directives exist, and otherwise at (1,1).
                if (file.IncludeDirectiveList != null && file.IncludeDirectiveList.Count > 0)
                {
                    LanguageElement child = file.Nodes[0] as LanguageElement;
                    result = child.Range.Start;
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one replacement per qualifier range. A namespace alias also gets the language's
        /// type access operator appended; for example, with "." as the operator the text becomes
        /// "FormsAlias.". SelectActiveReference later trims that same length.
        /// </summary>
        private FileChangeCollection GetFileChangeCollection(SourceRange[] ranges, string filePath, string aliasName, bool allowTypes)
        {
            FileChangeCollection result = new FileChangeCollection();
            if (ranges == null || ranges.Length == 0 || SolriNex.StrUtil.IsNullOrEmpty(filePath) || SolriNex.StrUtil.IsNullOrEmpty(aliasName))
                return result;

            string value = aliasName + (allowTypes ? string.Empty : SolriNex.Language.TypeAccessOperator);
            for (int i = 0; i < ranges.Length; i++)
                result.Add(new FileChange(filePath, ranges[i], value));

            return result;
        }

        /// <summary>
        /// Works out the scope, asks the helper for the redundant qualifiers in it, and stores the
        /// helper's namespace and source names in the shared fields. Any caller reading those
        /// fields must call this first.
        /// </summary>
        private SourceRange[] GetQualifierRanges(LanguageElement active, SourceRange textViewRange, bool replaceAll, bool onlyOne, bool resolveTypes, bool allowTypes)
        {
            LanguageElement referencesScope = GetReferencesScope(active, replaceAll);

            RedundantTypeQualifierHelper helper = new RedundantTypeQualifierHelper();
            SourceRange[] qualifiers = helper.GetRedundantQualifiers(referencesScope, textViewRange, active as Expression, onlyOne, resolveTypes, allowTypes);

            NamespaceReferenceFullName = helper.NamespaceReference;
            SourceReferenceFullName = helper.SourceReference;

            return qualifiers;
        }

        /// <summary>
        /// For the whole-file mode this is the file node. Otherwise it tries, in order: the
        /// enclosing statement or variable, the parenting statement, an enclosing parameter, and
        /// the parenting statement's parent.
        /// </summary>
        private LanguageElement GetReferencesScope(LanguageElement active, bool removeAll)
        {
            LanguageElement result = active;
            if (active == null)
                return result;

            if (removeAll)
                return active.FileNode;

            result = active.GetParentStatementOrVariable();

            if (result == null)
                result = active.GetParentParentingStatement();

            if (result == null)
            {
                Param activeParam = active.GetParent(LanguageElementType.Parameter) as Param;
                if (activeParam != null)
                    result = activeParam;
                else
                    result = active.GetParentingStatementParent();
            }

            if (result == null)
            {
                result = active;
                // As a last resort, climbs to the topmost ancestor in an unbroken chain of
                // expressions. If the element's parent is not an expression, the element itself is
                // the scope.
                while (active.Parent is Expression)
                {
                    result = active.Parent;
                    active = result;
                }
            }

            return result;
        }

        /// <summary>
        /// Reuses a buffer that is already open, otherwise opens one; the result can still be null,
        /// and the caller checks for that.
        /// </summary>
        private ITextBuffer GetTextBuffer(string fileName)
        {
            ITextBuffer buffer = SolriNex.TextBuffers[fileName];
            if (buffer == null)
                buffer = SolriNex.TextBuffers.Open(fileName);

            return buffer;
        }

        /// <summary>
        /// Takes the text after the last operator. For "System.Windows.Forms" with ".", the last
        /// delimiter is at 14 and the length is 20-14-1=5, giving "Forms". "FormsAlias" is then
        /// made unique within the file and wrapped by TextCommands.MultiLink.
        /// </summary>
        private string GetUniqueAliasName(SourceFile file)
        {
            string delimiter = SolriNex.Language.TypeAccessOperator;
            string name = SourceReferenceFullName;

            int lastDelimiterPosition = name.LastIndexOf(delimiter);
            string shortName;
            if (lastDelimiterPosition < 0)
                shortName = name;
            else
            {
                int nameLength = name.Length;
                int delimiterLength = delimiter.Length;
                int length = nameLength - lastDelimiterPosition - delimiterLength;

                shortName = SolriNex.StrUtil.RightString(name, length);
            }

            string aliasName = NameCollision.GetUniqueNameInsideScope(file, shortName + STR_Alias);
            return TextCommands.MultiLink(aliasName);
        }

        /// <summary>
        /// SetupLinkedIdentifiers reads the returned per-file entries, expecting each one's Data to
        /// hold the SourceRange[] of replacements.
        /// </summary>
        private FileSourceRangeCollection ReplaceQualifiers(FileChangeCollection changes)
        {
            return SolriNex.File.ApplyChanges(changes, false);
        }

        /// <summary>
        /// For a namespace alias the end is pulled back by the operator length, which leaves the
        /// trailing operator out of the selection. The range must still be bound when this runs, so
        /// that its positions reflect the edits.
        /// </summary>
        private void SelectActiveReference(SourceRange activeRange, bool allowTypes)
        {
            SourcePoint pt = activeRange.End;
            int length = allowTypes ? 0 : SolriNex.Language.TypeAccessOperator.Length;
            SourcePoint newEnd = new SourcePoint(pt.Line, pt.Offset - length);

            SolriNex.TextViews.Active.Selection.Set(newEnd, activeRange.Start);
        }

        /// <summary>
        /// Registers each replacement range in each changed file as a linked identifier, using the
        /// text currently in that range. Files whose buffer cannot be obtained are skipped.
        /// </summary>
        private void SetupLinkedIdentifiers(FileSourceRangeCollection ranges)
        {
            if (ranges == null)
                return;

            foreach (FileSourceRange fileRange in ranges)
            {
                string fileName = fileRange.File.Name;
                ITextBuffer buffer = GetTextBuffer(fileName);
                if (buffer == null)
                    continue;

                SourceRange[] replacementRanges = fileRange.Data as SourceRange[];
                if (replacementRanges != null)
                    foreach (SourceRange range in replacementRanges)
                    {
                        string text = buffer.GetText(range);
                        SolriNex.LinkedIdentifiers.AddMultiLink(buffer, range, text);
                    }
            }
        }

        /// <summary>
        /// The order of steps matters here. Computing the ranges refreshes the name fields used for
        /// naming and the declaration. The qualifiers are replaced before the declaration is
        /// inserted, because inserting it near the top first would shift the lines of the ranges
        /// computed earlier.
        /// </summary>
        private void IntroduceAlias(TextDocument document, SourceRange textViewRange, LanguageElement element, bool replaceAll, bool allowTypes)
        {
            SourceFile file = element.FileNode;
            SourceRange activeSourceRange = element.Range;

            try
            {
                SourceRange[] redundantTypeQualifiers = GetQualifierRanges(element, textViewRange, replaceAll, false, false, allowTypes);
                activeSourceRange = CorrectActiveRange(activeSourceRange, redundantTypeQualifiers);

                // Binding lets the range follow the replacements and the inserted declaration, so
                // the final selection uses up-to-date positions. The finally block releases the
                // binding even if a step throws.
                activeSourceRange.BindToCode(document);

                string aliasName = GetUniqueAliasName(file);
                FileChangeCollection replacementChanges = GetFileChangeCollection(redundantTypeQualifiers, file.Name, aliasName, allowTypes);

                SetupLinkedIdentifiers(ReplaceQualifiers(replacementChanges));
                DeclareAliasReference(document, file, aliasName, allowTypes);

                SelectActiveReference(activeSourceRange, allowTypes);
            }
            finally
            {
                activeSourceRange.RemoveAllBindings();
            }
        }

        /// <summary>
        /// Logs and exits when the arguments lack a document, an element or a file node. The
        /// linked-identifier group is closed in finally so that it is not left open if the
        /// refactoring throws.
        /// </summary>
        private void ApplyRefactoring(ApplyRefactoringEventArgs ea, bool replaceAll, bool allowTypes)
        {
            if (ea == null ||
                ea.TextDocument == null ||
                ea.Element == null ||
                ea.Element.FileNode == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Invalid ApplyRefactoringEventArgs");
                return;
            }

            IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                IntroduceAlias(ea.TextDocument, ea.TextViewRange, ea.Element, replaceAll, allowTypes);
            }
            finally
            {
                group.Close();
            }
        }
        #endregion

        private void InitializeFields()
        {
            NamespaceReferenceFullName = null;
            SourceReferenceFullName = null;
        }

        #region rpIntroduceAlias_CheckAvailability
        private void rpIntroduceAlias_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetCommonAvailability(ea, false);
        }
        #endregion

        #region rpIntroduceAlias_Apply
        private void rpIntroduceAlias_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, false, AllowTypes(ea));
        }
        #endregion

        #region rpIntroduceAliasRA_CheckAvailability
        private void rpIntroduceAliasRA_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetCommonAvailability(ea, true);
        }
        #endregion

        #region rpIntroduceAliasRA_Apply
        private void rpIntroduceAliasRA_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, true, AllowTypes(ea));
        }
        #endregion

        /// <summary>
        /// True only when the "Type" submenu item was chosen; no choice or "Namespace" means a
        /// namespace alias.
        /// </summary>
        private bool AllowTypes(PrepareRefactoringPreviewEventArgs ea)
        {
            return ea.SelectedSubMenuItem != null && ea.SelectedSubMenuItem.Name == "Type";
        }

        private bool AllowTypes(ApplyRefactoringEventArgs ea)
        {
            return ea.SelectedSubMenuItem != null && ea.SelectedSubMenuItem.Name == "Type";
        }

        /// <summary>
        /// Replaces any earlier preview ranges only when qualifiers are found; with none, it
        /// returns before subscribing or invalidating.
        /// </summary>
        private void PreparePreview(PrepareRefactoringPreviewEventArgs ea, bool replaceAll)
        {
            SourceRange[] ranges = GetQualifierRanges(ea.Element, ea.TextViewRange, replaceAll, true, false, AllowTypes(ea));
            if (ranges == null || ranges.Length == 0)
                return;
            PreviewRanges = new ArrayList();
            PreviewRanges.AddRange(ranges);

            // Subscribes once, however many times a preview is prepared.
            if (HandlingEditorForegroundPaint == false)
            {
                HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(Events_EditorPaintForeground);
            }

            InvalidatePreviews(ea);
        }

        private void HidePreview(HideRefactoringPreviewEventArgs ea)
        {
            if (HandlingEditorForegroundPaint)
            {
                HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(Events_EditorPaintForeground);
            }

            // The old areas are invalidated while PreviewRanges is still set, so they repaint
            // without the strike-through. Clearing it afterwards also makes the paint handler draw
            // nothing.
            InvalidatePreviews(ea);
            PreviewRanges = null;
        }

        #region rpIntroduceAlias_PreparePreview
        private void rpIntroduceAlias_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea, false);
        }
        #endregion

        #region rpIntroduceAlias_HidePreview
        private void rpIntroduceAlias_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }
        #endregion

        #region rpIntroduceAliasRA_PreparePreview
        private void rpIntroduceAliasRA_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea, true);
        }
        #endregion

        #region rpIntroduceAliasRA_HidePreview
        private void rpIntroduceAliasRA_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }
        #endregion

        /// <summary>
        /// Inflate grows each side, so with a 7-pixel space and 16-pixel lines each rectangle gains
        /// 14 pixels left and right and 16 above and below. This keeps the repainted area wider
        /// than the text range itself.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (PreviewRanges == null)
                return;

            int horizontalInflation = ea.TextView.SpaceWidth * 2;
            int verticalInflation = ea.TextView.LineHeight;
            for (int i = 0; i < PreviewRanges.Count; i++)
            {
                SourceRange r = (SourceRange)PreviewRanges[i];
                Rectangle rect = ea.TextView.GetRectangleFromRange(r);
                rect.Inflate(horizontalInflation, verticalInflation);
                ea.TextView.Invalidate(rect);
            }
        }

        /// <summary>
        /// Draws the strike-through over every preview range with a single painter, which is
        /// disposed after the loop.
        /// </summary>
        private void Events_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (PreviewRanges == null)
                return;

            using (StrikeThrough painter = new StrikeThrough())
            {
                painter.TextView = ea.TextView;
                painter.FillColor = RefactorColors.StrikeThrough;

                for (int i = 0; i < PreviewRanges.Count; ++i)
                {
                    SourceRange range = (SourceRange)PreviewRanges[i];
                    painter.Range = range;
                    painter.Paint(ea.Graphics);
                }
            }
        }
    }
}
