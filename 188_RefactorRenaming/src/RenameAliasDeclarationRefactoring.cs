/*
 * Renames a using-alias inside the current file. GetAliasDeclaration resolves the active code
 * element to its alias declaration by briefly turning on alias resolution in the shared resolver.
 * GetRangesToRename then adds two kinds of ranges: the alias name taken from the
 * NamespaceReference that owns the alias expression, and the alias references that the base class
 * finds within the file node that GetRenameScope returns. AddSolutionReferenceRanges narrows the
 * reference search to the innermost block or source file around the alias expression. IsAvailable
 * needs a resolvable alias and a selection inside the element name.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.Options;

namespace Refactor_Renaming {
    public class RenameAliasDeclarationRefactoring : BaseRenameRefactoring {
        /// <summary>
        /// The caller's scope is replaced by a scope computed from the alias expression. The loop
        /// walks up the parents until it reaches the first IHasBlock or ISourceFile. If the walk
        /// finds no such ancestor, it ends with scope set to null, and that null is passed to
        /// FindLiteReferences.
        /// </summary>
        protected override void AddSolutionReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
            ReferenceSearcher searcher = new ReferenceSearcher();
            // For alias declaration inside "using (namespace declaration; ...)" the scope of reference search always should be 
            // a statement expression, but not an enclosed block.
            if (declaration is IAliasDeclaration)
                scope = ((IAliasDeclaration)declaration).Expression;
            while (scope != null && !(scope is IHasBlock || scope is ISourceFile))
                scope = scope.Parent;

            IElementCollection references = searcher.FindLiteReferences(scope, declaration, 0, GetVisualizer(isPreview));
            AddRanges(coll, references);
        }
        
        /// <summary>
        /// Returns null for a null element, and also when the first declaration the resolver finds
        /// is not an IAliasDeclaration.
        /// </summary>
        private IAliasDeclaration GetAliasDeclaration(LanguageElement element) {
            if (element == null)
                return null;
            SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
            // The resolver comes from ParserServices and is shared. Its ResolveAliases option is
            // saved here and put back in the finally block, even if the lookup throws. Without
            // that restore, every later user of the resolver would keep resolving aliases.
            bool initialResolveAliases = resolver.Options.ResolveAliases;
            resolver.Options.ResolveAliases = true;
            try {
                return resolver.FindFirstElementDeclaration(element) as IAliasDeclaration;
            } finally {
                resolver.Options.ResolveAliases = initialResolveAliases;
            }
        }
        /// <summary>
        /// Returns null when the active element does not resolve to an alias, so nothing is offered
        /// for renaming.
        /// </summary>
        protected override LanguageElement GetDeclaration(DevExpress.Refactor.Core.RefactoringContext context, bool isPreview) {
            IAliasDeclaration declaration = GetAliasDeclaration(context.CodeActive);
            if (declaration == null)
                return null;
            return declaration.ToLanguageElement();
        }
        /// <summary>
        /// Adds at most one range: the alias name range from the owning NamespaceReference, in that
        /// reference's file. It adds nothing when FindAlias returns null.
        /// </summary>
        private void AddAliasRange(DevExpress.Refactor.Core.RefactoringContext context, 
            FileSourceRangeCollection coll, IAliasDeclaration alias) {
            NamespaceReference aliasNsp = FindAlias(context, alias);
            if (aliasNsp == null)
                return;
            SourceRange sourceRange = aliasNsp.AliasNameRange;
            FileSourceRange range = new FileSourceRange(aliasNsp.FileNode, sourceRange);
            coll.Add(range);
        }

        /// <summary>
        /// The alias expression's direct parent is expected to be the NamespaceReference that
        /// declares the alias. Any null in the context, the alias, its expression or that parent
        /// gives null, and so does a parent of any other kind.
        /// </summary>
        private NamespaceReference FindAlias(DevExpress.Refactor.Core.RefactoringContext context, IAliasDeclaration alias) {
            if (context == null || alias == null || alias.Expression == null || alias.Expression.Parent == null)
                return null;
            IElement parent = alias.Expression.Parent;
            LanguageElement tmpLE = parent.ToLanguageElement();
            return tmpLE as NamespaceReference;
        }
        /// <summary>
        /// The rename is limited to the file that holds the active element. A missing context or
        /// active element gives null, and GetRangesToRename then returns an empty collection.
        /// </summary>
        protected override LanguageElement GetRenameScope(RefactoringContext context, bool isPreview) {
            if (context == null || context.CodeActive == null)
                return null;
            return context.CodeActive.FileNode;
        }
        /// <summary>
        /// Always returns a collection, never null; it is empty when there is no scope or no alias.
        /// The alias name range is added first, then the references found within the file scope.
        /// </summary>
        protected override FileSourceRangeCollection GetRangesToRename(DevExpress.Refactor.Core.RefactoringContext context, bool isPreview) {
            FileSourceRangeCollection coll = new FileSourceRangeCollection();
            LanguageElement scope = GetRenameScope(context, isPreview); // For alias scope should be current file
            IAliasDeclaration declaration = GetAliasDeclaration(context.CodeActive);
            if (scope == null || declaration == null) return coll;
            AddAliasRange(context, coll, declaration);
            AddReferenceRanges(coll, declaration, scope, isPreview);
            return coll;
        }

        /// <summary>
        /// Besides resolving to an alias, the caret selection must lie within the element's name.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context) {
            if (IsInMacro(context)) return false;
            IAliasDeclaration declaration = GetAliasDeclaration(context.CodeActive);
            if (declaration == null)
                return false;
            return context.CodeElementNameContainsSelection;
        }

        public override bool LanguageSupported(string languageID) {
            return languageID == "CSharp" || languageID == "Basic";
        }
        /// <summary>
        /// Caption and Description both switch between the SymbolicRename and Rename UI strings,
        /// based on UseVS05Rename.
        /// </summary>
        public override string Caption {
            get {
                if (UseVS05Rename)
                    return DevExpress.Refactor.Core.UI.SymbolicRename.Name;
                return DevExpress.Refactor.Core.UI.Rename.Name;
            }
        }
        public override string Description {
            get {
                if (UseVS05Rename)
                    return DevExpress.Refactor.Core.UI.SymbolicRename.Description;
                return DevExpress.Refactor.Core.UI.Rename.Description;
            }
        }
        public override string Name {
            get { return "Rename Alias"; }
        }
    }
}
