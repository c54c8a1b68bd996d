/*
 * Links every occurrence of the symbol at the caret, across files, as navigation fields and then
 * moves the caret to the next or previous one. The action handlers call LinkIdentifiers or
 * LinkMembers. These resolve a declaration from the caret, choose a search scope and gather name
 * ranges into a FileSourceRangeCollection: the declaration, its prototype or implementations,
 * methods found by the overridden-method search, and references. The collection goes to a new
 * multi-document linked-identifier container. Stepping then runs the host's NavFieldNext or
 * NavFieldPrevious command. Two option flags are loaded at initialization and reloaded on option
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Localization;
using VisualizerType = DevExpress.SolriNex.Common.Processing.VisualizerType;

namespace CR_NextReference
{
    /// <summary>
    /// Registers five actions and one hint; the two virtual-member actions are created disabled and
    /// hidden from users.
    /// </summary>
    public class NextReferencePlugIn : StandardPlugIn
    {

        #region options
        /// <summary>
        /// When true, actNext does nothing and leaves the command unhandled if the caret sits
        /// exactly at the start of a field's name.
        /// </summary>
        private bool _CheckStartOfFieldDeclarations = true;
        /// <summary>
        /// When true, reference searches receive a primary progress visualizer; otherwise null is
        /// passed to the searcher.
        /// </summary>
        private bool _VisualizeReferenceSearch = true;
        #endregion

        public NextReferencePlugIn()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the looked-up text overwrites the
            // designer-assigned descriptions and hint text.
            LoadUserInterfaceText();
        }

        #region User interface strings
        private void LoadUserInterfaceText()
        {
            actNext.Description = Loc.GetString(400, "Highlights the next reference.");
            actPrev.Description = Loc.GetString(401, "Highlights the previous reference.");
            actVirtualNext.Description = Loc.GetString(402, "Highlights the next member that overrides or declares the same member signature.");
            actVirtualPrev.Description = Loc.GetString(403, "Highlights the previous member that overrides or declares the same member signature.");
            actHighlightReferences.Description = Loc.GetString(404, "Highlights all references to the active element.");
            ahHighlightReferences.Text = Loc.GetString(405, "Highlight References");
        }
        #endregion

        #region Initialize and Finalize
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // Options are read only after base initialization; until then both flags keep their
            // initial value of true.
            LoadOptions();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region SolriNex Component
        /// <summary>
        /// Binds each action to its ActionName and Execute handler and wires OptionsChanged so
        /// edits on the options page reach the fields; the property assignments sit between
        /// BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NextReferencePlugIn));
            this.actNext = new DevExpress.SolriNex.Core.Action(this.components);
            this.actPrev = new DevExpress.SolriNex.Core.Action(this.components);
            this.actVirtualNext = new DevExpress.SolriNex.Core.Action(this.components);
            this.actVirtualPrev = new DevExpress.SolriNex.Core.Action(this.components);
            this.actHighlightReferences = new DevExpress.SolriNex.Core.Action(this.components);
            this.ahHighlightReferences = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            ((ISupportInitialize)(this.actNext)).BeginInit();
            ((ISupportInitialize)(this.actPrev)).BeginInit();
            ((ISupportInitialize)(this.actVirtualNext)).BeginInit();
            ((ISupportInitialize)(this.actVirtualPrev)).BeginInit();
            ((ISupportInitialize)(this.actHighlightReferences)).BeginInit();
            ((ISupportInitialize)(this.ahHighlightReferences)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // actNext
            // 
            this.actNext.ActionName = "ReferenceNext";
            this.actNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actNext.Description = "Highlights the next reference.";
            this.actNext.Image = ((Bitmap)(resources.GetObject("actNext.Image")));
            this.actNext.ImageBackColor = Color.FromArgb(0, 254, 0);
            this.actNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actNext_Execute);
            // 
            // actPrev
            // 
            this.actPrev.ActionName = "ReferencePrevious";
            this.actPrev.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actPrev.Description = "Highlights the previous reference.";
            this.actPrev.Image = ((Bitmap)(resources.GetObject("actPrev.Image")));
            this.actPrev.ImageBackColor = Color.FromArgb(0, 254, 0);
            this.actPrev.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actPrev_Execute);
            // 
            // actVirtualNext
            // 
            this.actVirtualNext.ActionName = "VirtualNext";
            this.actVirtualNext.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actVirtualNext.Description = "Highlights the next member that overrides or declares the same member signature." +
                "";
            this.actVirtualNext.Enabled = false;
            this.actVirtualNext.Image = ((Bitmap)(resources.GetObject("actVirtualNext.Image")));
            this.actVirtualNext.ImageBackColor = Color.FromArgb(0, 254, 0);
            this.actVirtualNext.VisibleToUsers = false;
            this.actVirtualNext.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actVirtualNext_Execute);
            // 
            // actVirtualPrev
            // 
            this.actVirtualPrev.ActionName = "VirtualPrevious";
            this.actVirtualPrev.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actVirtualPrev.Description = "Highlights the previous member that overrides or declares the same member signat" +
                "ure.";
            this.actVirtualPrev.Enabled = false;
            this.actVirtualPrev.Image = ((Bitmap)(resources.GetObject("actVirtualPrev.Image")));
            this.actVirtualPrev.ImageBackColor = Color.FromArgb(0, 254, 0);
            this.actVirtualPrev.VisibleToUsers = false;
            this.actVirtualPrev.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actVirtualPrev_Execute);
            // 
            // actHighlightReferences
            // 
            this.actHighlightReferences.ActionName = "HighlightReferences";
            this.actHighlightReferences.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actHighlightReferences.Description = "Highlights all references to the active element.";
            this.actHighlightReferences.Image = ((Bitmap)(resources.GetObject("actHighlightReferences.Image")));
            this.actHighlightReferences.ImageBackColor = Color.FromArgb(0, 254, 0);
            this.actHighlightReferences.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actHighlightReferences_Execute);
            // 
            // ahHighlightReferences
            // 
            this.ahHighlightReferences.Color = Color.DarkGray;
            this.ahHighlightReferences.Feature = "HighlightReferences";
            this.ahHighlightReferences.OptionsPath = null;
            this.ahHighlightReferences.ResetDisplayCountOnStartup = false;
            this.ahHighlightReferences.Text = "Highlight References";
            // 
            // NextReferencePlugIn
            // 
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.NextReferencePlugIn_OptionsChanged);
            ((ISupportInitialize)(this.actNext)).EndInit();
            ((ISupportInitialize)(this.actPrev)).EndInit();
            ((ISupportInitialize)(this.actVirtualNext)).EndInit();
            ((ISupportInitialize)(this.actVirtualPrev)).EndInit();
            ((ISupportInitialize)(this.actHighlightReferences)).EndInit();
            ((ISupportInitialize)(this.ahHighlightReferences)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region private fields
        private DevExpress.SolriNex.Core.Action actNext;
        private DevExpress.SolriNex.Core.Action actPrev;
        private DevExpress.SolriNex.Core.Action actVirtualNext;
        private DevExpress.SolriNex.Core.Action actVirtualPrev;
        private DevExpress.SolriNex.Core.Action actHighlightReferences;
        private ActionHint ahHighlightReferences;
        private IContainer components;
        #endregion

        /// <summary>
        /// Copies both flags from a loaded options object; reached only through LoadOptions.
        /// </summary>
        private void TransferOptionsToFields(NextReferenceOptions options)
        {
            _CheckStartOfFieldDeclarations = options.CheckStartOfFieldDeclarations;
            _VisualizeReferenceSearch = options.VisualizeReferenceSearch;
        }

        private void LoadOptions()
        {
            NextReferenceOptions options = OptNextReference.LoadOptions();
            TransferOptionsToFields(options);
        }

        /// <summary>
        /// Installs the ranges as linked navigation fields in a fresh multi-document container and
        /// invalidates the document so they are redrawn. Returns false, doing nothing, for a null
        /// document or null or empty ranges, which tells callers not to step.
        /// </summary>
        private bool AddNavFields(TextDocument document, FileSourceRangeCollection fileRanges)
        {
            if (document == null || fileRanges == null || fileRanges.Count == 0)
                return false;
            IMultiDocumentLinkedIdentifierContainter container = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
            container.AddNavFields(fileRanges);
            SolriNex.LinkedIdentifiers.Invalidate(document);
            return true;
        }

        /// <summary>
        /// For a GenericModifier, returns its parent so the declaration lookup starts from the
        /// element that owns the modifier; other elements pass through unchanged.
        /// </summary>
        private LanguageElement GetGenericParentIfNeeded(LanguageElement element)
        {
            if (element == null)
                return null;
            if (element is GenericModifier)
                return element.Parent;
            return element;
        }

        /// <summary>
        /// Swaps a parsed LanguageElement for whatever its project finds under the same full name.
        /// Returns null when that element has no project, and returns inputs that are not
        /// LanguageElements unchanged.
        /// </summary>
        private IElement GetDeclarationFromProjectCache(IElement declaration)
        {
            if (declaration == null)
                return null;
            LanguageElement element = declaration as LanguageElement;
            if (element != null)
            {
                IProjectElement project = declaration.Project;
                if (project == null)
                    return null;
                return project.FindElementByFullName(declaration.FullName);
            }
            return declaration;
        }

        /// <summary>
        /// Like the single-argument overload, but the project comes from the caret element, and a
        /// missing project returns the declaration as is instead of null. A null element gives
        /// null.
        /// </summary>
        private IElement GetDeclarationFromProjectCache(LanguageElement element, IElement declaration)
        {
            if (element == null)
                return null;
            LanguageElement languageElement = declaration as LanguageElement;
            if (languageElement != null)
            {
                ProjectElement project = element.Project;
                if (project == null)
                    return declaration;
                return project.FindElementByFullName(declaration.FullName);
            }
            return declaration;
        }

        /// <summary>
        /// Returns the #define directive at the caret in the active source file, or null when there
        /// is no active source file or text view.
        /// </summary>
        private DefineDirective FindDefineDirective()
        {
            SourceFile file = SolriNex.Source.ActiveFileNode as SourceFile;
            TextView view = SolriNex.TextViews.Active;
            if (file == null || view == null)
                return null;
            return SolriNex.Source.GetDefineDirectiveDeclaration(file, view.Caret.SourcePoint);
        }

        /// <summary>
        /// Runs a lite reference search for the declaration within the scope and appends each
        /// reference's name range. The last argument tells AddNameRanges whether the declaration is
        /// a DefineDirective.
        /// </summary>
        private void AddReferences(FileSourceRangeCollection coll, IElement declaration, IElement scope)
        {
            ReferenceSearcher searcher = new ReferenceSearcher(SolriNex.Language);
            DevExpress.SolriNex.Common.Processing.IProgressVisualizer visualizer = null;
            if (_VisualizeReferenceSearch)
                visualizer = SolriNex.ProgressService.GetProgressVisualizer(VisualizerType.Primary, true, true);
            IElementCollection references = searcher.FindLiteReferences(scope, declaration, 0, visualizer);
            // A null result adds nothing, leaving the collection as it was.
            if (references != null)
                ElementUtils.AddNameRanges(coll, references, declaration is DefineDirective);
        }

        /// <summary>
        /// For a method prototype, appends the name ranges of the implementations the searcher
        /// finds within the scope.
        /// </summary>
        private void AddImplementationNameRange(FileSourceRangeCollection coll,
            IMethodPrototypeElement declaration, IElement scope)
        {
            SourceTreeResolver resolver = new SourceTreeResolver();
            MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);
            IElementCollection implements = searcher.Search(scope, declaration);
            ElementUtils.AddNameRanges(coll, implements, declaration is DefineDirective);
        }

        /// <summary>
        /// For a method implementation, appends its prototype's name range when one is resolved;
        /// null inputs or no prototype add nothing.
        /// </summary>
        private void AddPrototypeNameRange(FileSourceRangeCollection coll, IMethodElement declaration)
        {
            if (coll == null || declaration == null)
                return;
            SourceTreeResolver resolver = new SourceTreeResolver();
            IMethodPrototypeElement prototype = resolver.FindPrototype(declaration);
            if (prototype == null)
                return;
            ElementUtils.AddNameRanges(coll, prototype, declaration is DefineDirective);
        }

        /// <summary>
        /// Scans the active document's file node for the first namespace reference that is an alias
        /// with exactly this name, or returns null.
        /// </summary>
        private NamespaceReference FindAlias(string aliasName)
        {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            if (document == null || document.FileNode == null)
                return null;
            LanguageElement fileNode = document.FileNode;
            ElementEnumerable elements = new ElementEnumerable(fileNode, typeof(NamespaceReference), true);
            IEnumerator enumerator = elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                NamespaceReference reference = enumerator.Current as NamespaceReference;
                if (reference != null && reference.IsAlias && reference.AliasName == aliasName)
                    return reference;
            }
            return null;
        }

        /// <summary>
        /// Adds the declaration's own name range, then its counterpart: a prototype brings in its
        /// implementations, an implementation brings in its prototype. An alias declaration is
        /// first replaced by the matching alias namespace reference of the active file; if none
        /// matches, nothing is added.
        /// </summary>
        private void AddDeclarationNameRange(FileSourceRangeCollection coll, IElement declaration, IElement scope)
        {
            if (coll == null || declaration == null)
                return;
            if (declaration is IAliasDeclaration)
            {
                declaration = FindAlias(((IAliasDeclaration)declaration).AliasName);
                if (declaration == null)
                    return;
            }
            ElementUtils.AddNameRanges(coll, declaration, declaration is DefineDirective);
            if (declaration is IMethodPrototypeElement)
                AddImplementationNameRange(coll,(IMethodPrototypeElement) declaration, scope);
            else if (declaration is IMethodElement)
                AddPrototypeNameRange(coll, (IMethodElement)declaration);
        }

        /// <summary>
        /// Only for methods and method prototypes, adds each declaration the
        /// OverridenMethodSearcher returns. Each goes through AddDeclarationNameRange, so its
        /// prototype or implementations come along too. Null arguments, other declaration kinds or
        /// an empty search add nothing.
        /// </summary>
        private void AddOverridenDeclarations(FileSourceRangeCollection coll, IElement declaration, IElement scope)
        {
            if (coll == null || declaration == null || scope == null)
                return;
            if (!(declaration is IMethodElement) && !(declaration is IMethodPrototypeElement))
                return;
            SourceTreeResolverOptions options = new SourceTreeResolverOptions();
            SourceTreeResolver resolver = new SourceTreeResolver(options);
            OverridenMethodSearcher searcher = new OverridenMethodSearcher(resolver);
            IElementCollection overridenDeclarations = searcher.Search(scope, declaration);
            if (overridenDeclarations == null || overridenDeclarations.Count == 0)
                return;
            int addedCount = overridenDeclarations.Count;
            // The count is read once; AddDeclarationNameRange writes only to the collection, not
            // to this search result.
            for (int i = 0; i < addedCount; i++)
            {
                IElement element = overridenDeclarations[i];
                AddDeclarationNameRange(coll, element, scope);
            }
        }

        /// <summary>
        /// Starts from the member's base declaration and adds it plus its override-related
        /// declarations. Null inputs give null, but a missing base declaration gives an empty
        /// collection, which AddNavFields treats as nothing to link.
        /// </summary>
        private FileSourceRangeCollection GetOverridenMemberRanges(LanguageElement scope, Member member)
        {
            if (scope == null || member == null)
                return null;
            FileSourceRangeCollection coll = new FileSourceRangeCollection();
            IMemberElement declaration = ElementUtils.GetBaseMemberDeclaration(member);
            if (declaration == null)
                return coll;
            AddDeclarationNameRange(coll, declaration, scope);
            AddOverridenDeclarations(coll, declaration, scope);
            return coll;
        }

        /// <summary>
        /// Uses the active member and searches the whole solution; returns null when there is no
        /// active member or it has no solution.
        /// </summary>
        private FileSourceRangeCollection GetOverridenMemberRanges()
        {
            Member member = SolriNex.Source.ActiveMember as Member;
            if (member == null || member.Solution == null)
                return null;
            SolutionElement solution = member.Solution;
            return GetOverridenMemberRanges(solution, member);
        }

        private bool SupportsHeaderFiles()
        {
            return SolriNex.Language.IsCPlusPlus;
        }

        /// <summary>
        /// Private members may be searched within their parent type only; lambda expressions are
        /// excluded even when private. Example: a private field gives true, a public method gives
        /// false.
        /// </summary>
        private bool CanUseLocalScope(IMemberElement member)
        {
            if (member == null)
                return false;
            if (member.ElementType == LanguageElementType.LambdaExpression)
                return false;
            return member.Visibility == MemberVisibility.Private;
        }

        /// <summary>
        /// Narrows the reference search. Local variables, but not fields, search their parent
        /// member. Under C++ every other declaration searches the solution. Private non-lambda
        /// members search their parent type, preferring the project's copy of it. Everything else
        /// searches the solution. Example: a private method Bar in class Foo is searched only
        /// within Foo.
        /// </summary>
        private IElement GetScope(SolutionElement solution, IElement declaration)
        {
            if (solution == null || declaration == null)
                return null;

            IVariableDeclarationStatement variable = declaration as IVariableDeclarationStatement;
            if (variable != null && !(variable is IFieldElement))
                return declaration.ParentMember;

            if (SupportsHeaderFiles())
                return solution;

            IMemberElement member = declaration as IMemberElement;
            if (member != null)
            {
                if (CanUseLocalScope(member))
                {
                    IElement parentType = member.ParentType;
                    IElement declarationFromCache = GetDeclarationFromProjectCache(parentType);
                    if (declarationFromCache != null)
                        return declarationFromCache;
                    return parentType;
                } 
            }
            return solution;
        }

        /// <summary>
        /// Collects ranges in a fixed sequence: the declaration with its prototype or
        /// implementations, the override-related declarations, then the references. Null inputs or
        /// a null scope give null.
        /// </summary>
        private FileSourceRangeCollection GetFileRanges(SolutionElement solution, IElement declaration)
        {
            if (solution == null || declaration == null)
                return null;
            // Any exception during the searches is caught and turned into null, so the caller
            // links nothing.
            try
            {
                FileSourceRangeCollection coll = new FileSourceRangeCollection();
                IElement scope = GetScope(solution, declaration);
                if (scope == null)
                    return null;
                AddDeclarationNameRange(coll, declaration, scope);
                AddOverridenDeclarations(coll, declaration, scope);
                AddReferences(coll, declaration, scope);
                return coll;
            }
            catch 
            { 
                return null;
            }
        }

        private FileSourceRangeCollection GetFileRanges()
        {
            // Reparses first so the element under the caret and its ranges match the current text.
            SolriNex.Source.ParseIfTextChanged();
            LanguageElement languageElement = SolriNex.Source.CodeActive;
            if (languageElement == null || languageElement.Solution == null)
                return null;
            // Class operator methods are not handled; the action links nothing for them.
            Method method = languageElement as Method;
            if (method != null && method.IsClassOperator)
                return null;

            // A #define directive at the caret takes precedence over the element under the caret.
            IElement declaration = FindDefineDirective();
            if (declaration == null)
            {
                LanguageElement element = GetGenericParentIfNeeded(languageElement);
                if (element == null)
                    return null;
                declaration = ElementUtils.GetDeclaration(element);
                if (declaration != null)
                {
                    // When the cache lookup returns null, the resolved declaration is kept.
                    IElement declaractionFromCache = GetDeclarationFromProjectCache(languageElement, declaration);
                    if (declaractionFromCache != null)
                        declaration = declaractionFromCache;
                }
            }
            if (declaration == null)
                return null;
            return GetFileRanges(languageElement.Solution, declaration);
        }

        /// <summary>
        /// True only when the active member is a field and a non-empty caret point equals the start
        /// of the field's name range; no view gives false.
        /// </summary>
        private bool InStartOfField()
        {
            Variable variable = SolriNex.Source.ActiveMember as Variable;
            if (variable == null || !variable.IsField)
                return false;
            TextView view = SolriNex.TextViews.Active;
            if (view == null)
                return false;
            SourcePoint point = view.Caret.SourcePoint;
            if (point.IsEmpty)
                return false;
            return point == variable.NameRange.Start;
        }

        /// <summary>
        /// Builds ranges for the symbol at the caret and installs them as navigation fields; false
        /// means nothing was linked and no step should follow.
        /// </summary>
        private bool LinkIdentifiers()
        {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            FileSourceRangeCollection fileRanges = GetFileRanges();
            if (document == null || fileRanges == null || fileRanges.Count == 0)
                return false;
            
            IMultiDocumentLinkedIdentifierContainter container = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
            container.AddNavFields(fileRanges);
            SolriNex.LinkedIdentifiers.Invalidate(document);
            return true;
        }

        /// <summary>
        /// Same pattern as LinkIdentifiers, but the ranges come from the active member's base
        /// declaration and its override-related declarations.
        /// </summary>
        private bool LinkMembers()
        {
            TextDocument document = SolriNex.Documents.ActiveTextDocument;
            FileSourceRangeCollection fileRanges = GetOverridenMemberRanges();
            return AddNavFields(document, fileRanges);
        }

        /// <summary>
        /// Steps among the installed fields through the host command, so it only has an effect
        /// after a successful link.
        /// </summary>
        private void SelectNext()
        {
            SolriNex.Command.Execute("NavFieldNext");
        }

        private void SelectPrevious()
        {
            SolriNex.Command.Execute("NavFieldPrevious");
        }

        /// <summary>
        /// Relinks on every invocation, then steps forward.
        /// </summary>
        private void actNext_Execute(ExecuteEventArgs ea)
        {
            // With the option on and the caret at the start of a field name, the command is marked
            // unhandled and nothing is linked.
            if (_CheckStartOfFieldDeclarations && InStartOfField())
            {
                ea.Handled = false;
                return;
            }
            if (LinkIdentifiers())
                SelectNext();
        }

        /// <summary>
        /// Unlike actNext, no start-of-field check is made.
        /// </summary>
        private void actPrev_Execute(ExecuteEventArgs ea)
        {
            if (LinkIdentifiers())
                SelectPrevious();
        }

        private void actVirtualNext_Execute(ExecuteEventArgs ea)
        {
            if (LinkMembers())
                SelectNext();
        }

        private void actVirtualPrev_Execute(ExecuteEventArgs ea)
        {
            if (LinkMembers())
                SelectPrevious();
        }

        /// <summary>
        /// Links and highlights only; the caret is not moved.
        /// </summary>
        private void actHighlightReferences_Execute(ExecuteEventArgs ea)
        {
            LinkIdentifiers();
        }

        /// <summary>
        /// Reloads only when the changed pages include this plug-in's options page.
        /// </summary>
        private void NextReferencePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptNextReference)))
                LoadOptions();
        }
    }
}
