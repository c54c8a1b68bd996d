/*
 * Decides whether an element is a reference expression matching a template expression that can be
 * dropped as a redundant qualifier. `Apply` runs a chain of rejections: the element must be a
 * clean reference inside the given range, with the template's level and full signature. It must
 * not be inside `InitializeComponent`, qualify a keyword `Enum`/`Delegate`, form part of a
 * namespace name, or sit inside a type reference. When type resolution is on, `Apply` also
 * requires the scope range and may set `ShouldIntroduceAlias`, which callers read after filtering.
 * `Resolver` must be assigned before `Apply` meets an element whose parent is a reference
 * expression.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace Refactor_OptimizeUsings
{
    public class RedundantTypeQualifierFilter : ElementFilterBase
    {
        private ScopeReferencesResolver _Resolver;
        private ReferenceExpressionBase _Expr;
        private SourceRange _Range;
        private SourceRange _ScopeRange;
        /// <summary>
        /// Once set to true by `Apply`, this is never reset, so it reports whether any
        /// accepted-so-far element needed an alias.
        /// </summary>
        private bool _ShouldIntroduceAlias;
        private bool _ResolveTypes;
        private bool _AllowTypes;

        public RedundantTypeQualifierFilter(ReferenceExpressionBase expr, SourceRange range, SourceRange scopeRange, bool resolveTypes,
            bool allowTypes)
        {
            _Expr = expr;
            _Range = range;
            _AllowTypes = allowTypes;
            _ScopeRange = scopeRange;
            _ResolveTypes = resolveTypes;
            _ShouldIntroduceAlias = false;
        }

        /// <summary>
        /// An empty range means no restriction. Otherwise the whole reference range must lie within
        /// it, and a null reference fails.
        /// </summary>
        private bool IsInsideRange(ReferenceExpressionBase reference, SourceRange range)
        {
            if (range.IsEmpty)
                return true;
            return reference == null ? false : range.Contains(reference.Range);
        }

        public override bool Apply(IElement element)
        {
            if (element == null || !(element is ReferenceExpressionBase))
                return false;

            ReferenceExpressionBase expr = element as ReferenceExpressionBase;
            if (expr == null)
                return false;
            
            if (!QualifiedExpressionHelper.HasCleanReferences(expr))
                return false;

            if (!IsInsideRange(expr, _Range))
                return false;

            // When types are not allowed, only an expression that is the qualifier of its parent
            // passes. For example, in `A.B`, the `A` part passes.
            if (!_AllowTypes)
            {
                IHasQualifier hasQualifier = expr.Parent as IHasQualifier;
                if (hasQualifier == null || hasQualifier.Qualifier != expr)
                    return false;
            }

            // The level and full signature must both equal the template's, so only occurrences of
            // the same qualifier at the same depth match.
            if (expr.Level != _Expr.Level)
                return false;
            
            if (expr.FullSignature != _Expr.FullSignature)
                return false;
            
            // Qualifiers inside an `InitializeComponent` method are never accepted.
            Method parentMethod = expr.GetParentMethod();
            if (parentMethod != null)
            {
                if (parentMethod.IsInitializeComponent())
                    return false;
            }

            ReferenceExpressionBase parentExpression = expr.Parent as ReferenceExpressionBase;
            if (parentExpression != null)
            {
                ILanguageService languageService = ParserServices.LanguageService;
                string parentExpressionName = parentExpression.Name;
                if (languageService != null && languageService.IsKeyword(parentExpressionName))
                {
                    if (parentExpressionName == "Enum" || parentExpressionName == "Delegate")
                        return false;
                }

                // If the parent resolves to a namespace, this expression is only part of a longer
                // namespace name, so removing it alone is rejected.
                INamespaceElement parentNamespace = Resolver.GetDeclaration(parentExpression) as INamespaceElement;
                if (parentNamespace != null)
                    return false;
            }

            if (_ResolveTypes)
            {
                INamespaceElement typeNamespace = null;
                ITypeElement type = null;
                // The type is looked up by the parent expression's name. Without a parent
                // expression or a source service, no type is found and no alias decision is made.
                if (SolriNex.Source != null && parentExpression != null)
                    type = SolriNex.Source.FindType(parentExpression.Name);
                if (type != null)
                    typeNamespace = type.ParentNamespace;
                if (typeNamespace != null)
                {
                    string typeNamespaceSignature = typeNamespace.FullName;
                    string exprSignature = expr.FullSignature;
                    IProjectElement typeProject = type.Project;
                    
                    if (typeNamespaceSignature != exprSignature)
                    {
                        // An alias is not needed when the type's namespace ends with the qualifier
                        // and either starts with the type's project name or belongs to a
                        // referenced assembly. For example, namespace "P.X.Y" with qualifier "X.Y"
                        // in project "P" passes, so no alias is needed.
                        if (!(typeNamespaceSignature.EndsWith(exprSignature) &&
                            ((typeProject != null && typeNamespaceSignature.StartsWith(typeProject.Name)) ||
                            (typeProject == null && type.InReferencedAssembly))))
                        {
                            IElement declaration = expr.GetDeclaration();
                            // The alias flag is set only when the declaration and the type are in
                            // the same project, or when either project is unknown.
                            if (declaration == null || declaration.Project == null || typeProject == null || declaration.Project == typeProject)
                                _ShouldIntroduceAlias = true;
                        }
                    }
                }
               
                // The scope range is checked only when types are resolved. It is checked after the
                // alias decision, so the flag can be set even for an expression that is rejected
                // here.
                if (!IsInsideRange(expr, _ScopeRange))
                    return false;
            }
            // References inside a type reference are always rejected (those that qualify a type are its
            // chain, not inside it).
            if (QualifiedExpressionHelper.GetEndExpression(expr).GetParent(LanguageElementType.TypeReferenceExpression) != null)
                return false;

            return true;
        }

        public ScopeReferencesResolver Resolver
        {
            get { return _Resolver; }
            set { _Resolver = value; }
        }

        /// <summary>
        /// Read-only. Only `Apply` sets it.
        /// </summary>
        public bool ShouldIntroduceAlias
        {
            get { return _ShouldIntroduceAlias; }
        }
    }
}
