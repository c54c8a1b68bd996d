/*
 * Renames methods together with their overriding and overridden counterparts.
 * GetNearestDeclaration maps the active element to a method or property declaration: it either
 * takes the element itself or resolves a reference expression. GetDeclaration then climbs from an
 * override or virtual member to its base member. Related declarations are collected in one of two
 * ways. With cascade rename on, a shared CascadeMemberSearcher is used, and its result is cached
 * in static fields. Otherwise a subclass-supplied searcher is used. RenameMethodRefactoring builds
 * the final ranges in this order: declaration name, related declarations, then references when
 * cascade rename is off. Its IsAvailable excludes method kinds that cannot be renamed.
 */
using System.Collections;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using Core = DevExpress.SolriNex.Core;

namespace Refactor_Renaming {
    public abstract class RenameMemberWithParametersRefactoring : BaseRenameRefactoring {
        /// <summary>
        /// Static, so one cascade searcher is shared by every instance and every subclass. It is
        /// created lazily on the first read of CascadeSearcher.
        /// </summary>
        static CascadeMemberSearcher _CascadeSearcher;
        /// <summary>
        /// Supplies the searcher for overridden declarations used when cascade rename is off. It
        /// gets a fresh resolver built with default options.
        /// </summary>
        protected abstract SearcherBase CreateSearcher(SourceTreeResolver resolver);
        protected CascadeMemberSearcher CascadeSearcher {
            get {
                if (_CascadeSearcher == null)
                    _CascadeSearcher = new CascadeMemberSearcher();
                return _CascadeSearcher; 
            }
        }
        protected bool UseCascadeRename { 
            get {
                return RenamePlugIn.Options.UseCascadeRename;
            }
        }
        /// <summary>
        /// Members that are neither override nor virtual are returned as found, and so are
        /// non-members and null. A virtual member is also returned as found when the language
        /// checks the base virtual modifier. Every other case asks a fresh resolver for the base
        /// member and falls back to the found declaration when there is none. For example, an
        /// override of a virtual method A.M found in class B resolves to whatever GetBaseMember
        /// returns for it, such as A.M.
        /// </summary>
        protected LanguageElement GetDeclaration(LanguageElement element) {
            LanguageElement foundDeclaration = GetNearestDeclaration(element);
            if (foundDeclaration == null || !(foundDeclaration is IMemberElement))
                return foundDeclaration;
            ILanguageService language = ParserServices.LanguageService;
            bool checkVirtualModifier = language.CheckBaseMemberVirtualModifier();
            IMemberElement member = (IMemberElement)foundDeclaration;
            if (!member.IsOverride && !member.IsVirtual)
                return foundDeclaration;
            if (checkVirtualModifier && member.IsVirtual)
                return foundDeclaration;

            SourceTreeResolverOptions options = new SourceTreeResolverOptions();
            SourceTreeResolver resolver = new SourceTreeResolver(options);
            IMemberElement baseMember = resolver.GetBaseMember(member);
            if (baseMember == null)
                return foundDeclaration;
            return LanguageElementRestorer.ConvertToLanguageElement(baseMember);
        }
        /// <summary>
        /// Cache of the last cascade search. It is keyed on the declaration and the scope by
        /// reference identity, and it is shared across all instances because the fields are static.
        /// </summary>
        private static LanguageElement _LastDeclaration;
        private static LanguageElement _LastScope;
        private static IMemberElement[] _LastFounded;
        /// <summary>
        /// The search is redone when the declaration or scope differs from the cached ones, or when
        /// the last result was null. An empty result is cached and returns at once. Explicit
        /// interface members are skipped entirely. The declaration's own name range is left to the
        /// caller, but references are added for every remaining member, the declaration included.
        /// </summary>
        void AddCascade(FileSourceRangeCollection coll, LanguageElement declaration, LanguageElement scope, bool isPreview) {
            if (_LastDeclaration != declaration || _LastFounded == null || _LastScope != scope) {
                _LastFounded = CascadeSearcher.FindMembers(declaration as IMemberElement, scope);
                _LastScope = scope;
                _LastDeclaration = declaration;
            }
            if (_LastFounded == null || _LastFounded.Length == 0)
                return;
            int count = _LastFounded.Length;
            for (int i = 0; i < count; i++) {
                IMemberElement item = _LastFounded[i];
                if (item.IsExplicitInterfaceMember)
                    continue;
                if (item != declaration)
                    AddDeclarationNameRange(coll, item, scope, isPreview);
                AddReferenceRanges(coll, item, scope, isPreview);
            }
        }
        /// <summary>
        /// Does nothing if any argument is null. In the non-cascade path, only the declaration name
        /// ranges of the elements the searcher finds are added; their references are not added
        /// here.
        /// </summary>
        protected void AddOverridenDeclarations(FileSourceRangeCollection coll, LanguageElement declaration, LanguageElement scope, bool isPreview) {
            if (coll == null || declaration == null || scope == null)
                return;
            if (UseCascadeRename) {
                AddCascade(coll, declaration, scope, isPreview);
                return;
            }

            SourceTreeResolverOptions options = new SourceTreeResolverOptions();
            SourceTreeResolver resolver = new SourceTreeResolver(options);
            SearcherBase searcher = CreateSearcher(resolver);
            searcher.Viewer = GetVisualizer(isPreview);
            IElementCollection elements = searcher.Search(scope, declaration);
            if (elements == null || elements.Count == 0)
                return;
            int count = elements.Count;
            for (int i = 0; i < count; i++) {
                IElement element = elements[i];
                AddDeclarationNameRange(coll, element, scope, isPreview);
            }
        }
        /// <summary>
        /// Method, property and delegate declarations are returned as they are. The listed
        /// reference expressions are resolved. An implicit returned-value variable maps to its
        /// parent method, and a resolved Method or Property is returned. A plain variable, or any
        /// other resolution, falls through to null. For other element types, an HtmlAttribute is
        /// resolved through its Value text, and anything else gives null.
        /// </summary>
        protected LanguageElement GetNearestDeclaration(LanguageElement element) {
            if (element == null)
                return null;
            switch (element.ElementType) {
                case LanguageElementType.Method :
                case LanguageElementType.Property :
                case LanguageElementType.Delegate :
                    return element;
                case LanguageElementType.ElementReferenceExpression :
                case LanguageElementType.MethodReferenceExpression :
                case LanguageElementType.MethodCallExpression :
                case LanguageElementType.IndexerReferenceExpression :
                case LanguageElementType.QualifiedMethodReference :
                case LanguageElementType.TypeReferenceDotExpression : {
                    SourceTreeResolverOptions options = new SourceTreeResolverOptions();
                    SourceTreeResolver resolver = new SourceTreeResolver(options);
                    IElement declaration = resolver.FindFirstElementDeclaration(element);
                    if (declaration is IMethodElement || declaration is IPropertyElement || declaration is IBaseVariable) {
                        LanguageElement langElement = LanguageElementRestorer.ConvertToLanguageElement(declaration);
                        if (langElement is Variable) {
                            Variable variable = (Variable)langElement;
                            if (variable.IsImplicit && variable.IsReturnedValue) { // v, Method.ReturnType 
                                return variable.GetParentMethod();
                            }
                        }
                        if (langElement is Method) {
                            return (Method)langElement;
                        }
                        if (langElement is Property) {
                            return (Property)langElement;
                        }
                    }
                }
                    break;
            }
            HtmlAttribute htmlAttribute = element as HtmlAttribute;
            if (htmlAttribute != null) {
                IElement htmlElement = Core.SolriNex.Source.GetDeclaration(element, htmlAttribute.Value);
                if (htmlElement != null)
                    return LanguageElementRestorer.ConvertToLanguageElement(htmlElement);
            }
            return null;
        }
        
    }

    public class RenameMethodRefactoring : RenameMemberWithParametersRefactoring {
        /// <summary>
        /// Used only on the non-cascade path of AddOverridenDeclarations.
        /// </summary>
        protected override SearcherBase CreateSearcher(SourceTreeResolver resolver) {
            return new OverridenMethodSearcher(resolver);
            
        }
        /// <summary>
        /// Only methods qualify here. A resolved property or delegate becomes null through the
        /// Method cast.
        /// </summary>
        protected override LanguageElement GetDeclaration(DevExpress.Refactor.Core.RefactoringContext context, bool isPreview) {
            return GetDeclaration(context.CodeActive) as Method;
        }
        /// <summary>
        /// The reference search is rooted at the declaration's parent rather than at the scope that
        /// is passed in. It stops early when the collection or the declaration is null.
        /// </summary>
        protected override void AddActiveFileReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
            if (coll == null || declaration == null)
                return;

            ReferenceSearcher searcher = new ReferenceSearcher();
            IElementCollection references = searcher.FindLiteReferences(declaration.Parent as LanguageElement, declaration, 0, GetVisualizer(isPreview));
            AddRanges(coll, references);
        }
        /// <summary>
        /// Looks for delegate creation expressions in the method's parent that use the method's
        /// name. A range is added only for creations with exactly one argument that is an
        /// ElementReferenceExpression, and the range is that argument's name. Null arguments throw
        /// ArgumentNullException.
        /// </summary>
        void AddDelegateRanges(FileSourceRangeCollection coll, Method method) {
            if (method == null)
                throw new System.ArgumentNullException("method");
            if (coll == null)
                throw new System.ArgumentNullException("list");

            ArrayList objectCreations = Core.SolriNex.Refactoring.FindAllDelegateCreationExpressions(method.Parent, method.Name);
            for (int i = 0; i < objectCreations.Count; i++) {
                ObjectCreationExpression objectCreation = objectCreations[i] as ObjectCreationExpression;
                if (objectCreation != null && objectCreation.Arguments.Count == 1 && objectCreation.Arguments[0] is ElementReferenceExpression) {
                    ElementReferenceExpression reference = objectCreation.Arguments[0] as ElementReferenceExpression;
                    FileSourceRange range = GetNameRange(reference);
                    coll.Add(range);
                }
            }
        }
        /// <summary>
        /// The active element comes from GetActiveElement and is resolved through GetDeclaration,
        /// so a caret on an override renames starting from its base method. References are added
        /// separately only when cascade rename is off, because AddCascade already adds references
        /// for every cascaded member, the declaration included.
        /// </summary>
        protected override FileSourceRangeCollection GetRangesToRename(DevExpress.Refactor.Core.RefactoringContext context, bool isPreview) {
            FileSourceRangeCollection coll = new FileSourceRangeCollection();
            LanguageElement scope = GetRenameScope(context, isPreview);
            LanguageElement activeElement = GetActiveElement(context);
            Method declaration = GetDeclaration(activeElement) as Method;
            if (scope == null || declaration == null)
                return coll;
            AddDeclarationNameRange(coll, declaration, scope, isPreview);
            AddOverridenDeclarations(coll, declaration, scope, isPreview);
            if (!UseCascadeRename) // use reference searcher
                AddReferenceRanges(coll, declaration, scope, isPreview);
            return coll;
        }

        protected override SourceRange GetRangeToSelect(RefactoringContext context) {
            LanguageElement activeElement = GetActiveElement(context);
            return GetRangeToSelectForActiveNode(activeElement);
        }
        /// <summary>
        /// nearDecl is the method under the caret before any base climbing. The checks on it reject
        /// the main procedure, constructors, static constructors and destructors, extern methods
        /// outside C/C++, explicit interface members and operators. methodToRename must also
        /// resolve to a Method.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context) {
            if (IsInMacro(context)) return false;
            LanguageElement element = GetActiveElement(context);
            if (!ActiveNodeContainsRange(element, context.SelectionRange)) return false;

            Method nearDecl = GetNearestDeclaration(element) as Method;
            if (nearDecl == null) return false;
            if (nearDecl.IsMainProcedure()) return false;
            Method methodToRename = GetDeclaration(element) as Method;
            if (methodToRename == null) return false;
            MethodTypeEnum methodType = nearDecl.MethodType;
            if (nearDecl == null ||
                methodType == MethodTypeEnum.Constructor ||
                methodType == MethodTypeEnum.StaticConstructor ||
                methodType == MethodTypeEnum.Destructor)
                return false;

            if (nearDecl.IsExtern && !SolriNex.Language.IsCPlusPlus)
                return false;
            if (IsExplicitInterfaceMember(nearDecl))
                return false;
            if (nearDecl.IsClassOperator)
                return false;
            // Stores the visibility as a side effect. UseVS05Rename reads it, so its value
            // reflects the most recent IsAvailable call that got this far, including the check on
            // the next line.
            _MemberVisibility = nearDecl.Visibility;
            if (UseVS05Rename && !VsRenameCommand.IsAvailable)
                return false;

            // With cascade rename, a method that CascadeSearcher reports as lying in a referenced
            // assembly is not offered. The check uses the preview scope.
            if (UseCascadeRename) {
                IMemberElement decl = nearDecl;
                LanguageElement scope = GetRenameScope(context, true);
                if (CascadeSearcher.InReferencedAssembly(decl, scope))
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Also lists the HTML/XML, HTML and CSS identifiers. For those, GetNearestDeclaration can
        /// resolve an HtmlAttribute through its value.
        /// </summary>
        public override bool LanguageSupported(string languageID) {
            return languageID == "CSharp" || languageID == "C/C++" || languageID == "Basic" || languageID == "HTML/XML" || languageID == "HTML" || languageID == "CSS";
        }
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
        /// <summary>
        /// Written only in IsAvailable and read only by UseVS05Rename.
        /// </summary>
        private MemberVisibility _MemberVisibility;
        /// <summary>
        /// Private methods never take the UseVS05Rename path, even when the base class enables it.
        /// </summary>
        public override bool UseVS05Rename {
            get { return base.UseVS05Rename && _MemberVisibility != MemberVisibility.Private; }
        }
        public override string Name {
            get { return "Rename Method"; }
        }

    }
}
