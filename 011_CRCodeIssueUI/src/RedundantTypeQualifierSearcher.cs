/*
 * Finds namespace qualifiers in front of references in a source file and reports them as warnings.
 * CheckCodeIssues walks the outermost qualified expressions, and GetSource descends each Source
 * chain to the first part that resolves to a namespace. GetQualifierRange then turns that part
 * into the range to report. The constructor flag picks the mode. When set, only qualifiers equal
 * to a namespace imported by the file are reported, after an ambiguity check. When clear, every
 * non-alias namespace qualifier is reported as removable.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public class RedundantTypeQualifierSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// Caps each walk along a Source chain at 100 steps.
        /// </summary>
        const int MAX_TRIES = 100;
        private bool _CheckForExistingUsings;

        public RedundantTypeQualifierSearcher(bool checkForExistingUsings)
        {
            _CheckForExistingUsings = checkForExistingUsings;
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            // Only whole source files are checked, because ElementHasIssue reads the file's using
            // list.
            ISourceFile scope = ea.Scope as ISourceFile;
            if (scope == null)
                return;
            ElementTypeFilter filter = new ElementTypeFilter(typeof(IExpression));
            IEnumerable<IElement> eEnum = SourceModelUtils.GetElementEnumerator(scope, filter);
            foreach (IElement element in eEnum)
            {
                if (ElementIsAppropriate(element))
                {
                    // The scope is resolved per appropriate element. The result supplies the
                    // resolver and the reference-to-declaration mapping used by the issue tests.
                    ScopeResolveResult resolved = ea.ResolveScope();
                    TextRange issueRange;
                    if (ElementHasIssue(scope, resolved, element, out issueRange))
                        ea.AddIssue(IssueType, issueRange, IssueMessage);
                }
            }
        }

        private bool ElementIsAppropriate(IElement element)
        {
            IWithSource expr = element as IWithSource;
            if (expr == null)
                return false;
            // Only the outermost expression of a qualified chain is checked. Inner parts whose
            // parent expression also has a source are skipped (a call statement is no expression:
            // its called reference is the outermost), so one chain yields at most one issue.
            if ((expr.Source == null) || (element.Parent is IWithSource && element.Parent is IExpression))
                return false;
            // Code inside conditional-define blocks and inside InitializeComponent methods is left
            // alone.
            if (element.GetParent(LanguageElementType.ConditionalDefineStatement) != null)
                return false;
            IMethodElement method = element.GetParent(LanguageElementType.MethodElement) as IMethodElement;
            if ((method != null) && (method.IsInitializeComponent()))
                return false;
            return true;
        }

        private bool ElementHasIssue(ISourceFile scope, ScopeResolveResult resolveResult, IElement element, out TextRange issueRange)
        {
            issueRange = TextRange.Empty;
            IExpression reference = element as IExpression;
            IReferenceExpression source = GetSource(resolveResult, reference);
            if (source == null)
                return false;
            if (_CheckForExistingUsings)
            {
                if (WillIntroduceAmbiguity(resolveResult, source))
                    return false;
                // The qualifier's full signature must equal one of the file's using namespaces
                // exactly. Qualifier System.IO is reported when System.IO is imported, but not
                // when only System is.
                string found = source.FullSignature;
                foreach (string usingNamespace in scope.UsingList.Values)
                {
                    if (usingNamespace == found)
                    {
                        issueRange = GetQualifierRange(source);
                        return true;
                    }
                }
            }
            else
            {
                // Without the using check, any namespace qualifier that does not resolve to an
                // alias declaration is reported.
                if (SourceIsAlias(resolveResult.Resolver, source))
                    return false;
                issueRange = GetQualifierRange(source);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Alias resolution is switched on only for this lookup and restored in finally. The shared
        /// resolver's option thus keeps its prior value even if the lookup throws.
        /// </summary>
        private bool SourceIsAlias(ISourceTreeResolver resolver, IReferenceExpression source)
        {
            if (resolver == null)
                return false;
            bool aliasResolveState = resolver.Options.ResolveAliases;
            resolver.Options.ResolveAliases = true;
            try
            {
                IAliasDeclaration aliasDeclaration = resolver.FindFirstDeclaration(source) as IAliasDeclaration;
                if (aliasDeclaration != null)
                    return true;
            }
            finally
            {
                resolver.Options.ResolveAliases = aliasResolveState;
            }
            return false;
        }

        /// <summary>
        /// Resolves the type named by the reference that follows the qualifier and compares its
        /// namespace with the qualifier text; equal names mean no ambiguity. Otherwise ambiguity is
        /// reported if any of these hold: the namespace does not end with the qualifier; with a
        /// project, it does not start with the project name; without a project, the type is not
        /// from a referenced assembly. The exception is a qualifier that maps to an element in a
        /// project different from the type's. With namespace App.Core.Util, qualifier Core.Util and
        /// project App, nothing is reported.
        /// </summary>
        private bool WillIntroduceAmbiguity(ScopeResolveResult resolveResult, IReferenceExpression source)
        {
            if ((resolveResult == null) || (source == null))
                return false;
            ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
            if (mapping == null)
                return false;
            IReferenceExpression namespaceReference = source.Parent as IReferenceExpression;
            if (namespaceReference == null)
                return false;
            ITypeElement foundType = ParserServices.SourceTreeResolver.ResolveType(source, namespaceReference.Name) as ITypeElement;
            if (foundType == null)
                return false;
            INamespaceElement foundNamespace = foundType.ParentNamespace;
            if (foundNamespace == null)
                return false;
            string nsFullName = foundNamespace.FullName;
            string rrpFullName = source.FullSignature;
            IProjectElement project = foundType.Project;
            if (nsFullName != rrpFullName)
            {
                if ((nsFullName.EndsWith(rrpFullName) == false) ||
                    (((project == null) || (nsFullName.StartsWith(project.Name) == false)) &&
                     ((project != null) || (foundType.InReferencedAssembly == false))))
                {
                    IElement aliasElement = mapping[source];
                    if ((aliasElement == null) || (aliasElement.Project == null) ||
                        (project == null) || (aliasElement.Project == project))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null unless QualifiedExpressionHelper.HasCleanReferences holds. The scope's
        /// reference-declaration mapping is consulted first, and only when it has no entry is the
        /// expression resolved directly. A mapped element that is not a namespace therefore yields
        /// null without that fallback.
        /// </summary>
        private INamespaceElement GetNamespace(ScopeResolveResult resolveResult, IReferenceExpression expr)
        {
            if (expr == null)
                return null;
            if (QualifiedExpressionHelper.HasCleanReferences(expr) == false)
                return null;
            IElement element = null;
            if (resolveResult != null)
            {
                ReferenceDeclarationMapping map = resolveResult.GetReferenceDeclarationMapping();
                if (map != null)
                    element = map[expr];
            }
            if (element != null)
                return element as INamespaceElement;
            return expr.Resolve(ParserServices.SourceTreeResolver) as INamespaceElement;
        }

        /// <summary>
        /// The range runs from the start of the innermost part of the qualifier chain to the start
        /// of the parent reference's first name range. For System.IO.File, that is from the start
        /// of System to the start of File's name.
        /// </summary>
        private TextRange GetQualifierRange(IReferenceExpression source)
        {
            IExpression start = GetStartExpression(source);
            IElement parent = source.Parent;
            if ((source == null) || (start == null) || (parent == null))
                return TextRange.Empty;
            return new TextRange(start.FirstNameRange.Start, parent.FirstNameRange.Start);
        }

        /// <summary>
        /// Follows Source links to the end of the chain and returns the last expression reached,
        /// such as System for System.IO, stopping after MAX_TRIES steps.
        /// </summary>
        private IExpression GetStartExpression(IReferenceExpression source)
        {
            IWithSource currentExpr = source;
            if (currentExpr == null)
                return null;
            IExpression found = null;
            for (int ticket = 0; ticket < MAX_TRIES; ticket++)
            {
                found = currentExpr as IExpression;
                currentExpr = currentExpr.Source as IWithSource;
                if (currentExpr == null)
                    break;
            }
            return found;
        }

        /// <summary>
        /// Tests the reference and then each Source below it, stopping at the first that resolves
        /// to a namespace. For System.IO.File, File resolves to a type, so System.IO is found. The
        /// result is null when nothing resolves within MAX_TRIES steps.
        /// </summary>
        private IReferenceExpression GetSource(ScopeResolveResult resolveResult, IExpression reference)
        {   //Note: We can have a reference with only one child (no source)
            if (reference == null)
                return null;
            IReferenceExpression found = null;
            IWithSource testNode = reference as IWithSource;
            for (int ticket = 0; ticket < MAX_TRIES; ticket++)
            {
                INamespaceElement namespaceElement = GetNamespace(resolveResult, testNode as IReferenceExpression);
                if (namespaceElement != null)
                {
                    found = testNode as IReferenceExpression;
                    break;
                }
                testNode = testNode.Source as IWithSource;
                if (testNode == null)
                    break;
            }
            // A reference that is a namespace itself (a using directive's) qualifies nothing.
            return found == reference ? null : found;
        }

        private CodeIssueType IssueType
        {
            get
            {
                return CodeIssueType.Warning;
            }
        }

        /// <summary>
        /// The message follows the mode: "Redundant type qualifier" when usings are checked, "Can
        /// remove type qualifier" otherwise.
        /// </summary>
        private string IssueMessage
        {
            get
            {
                if (_CheckForExistingUsings == false)
                    return "Can remove type qualifier";
                return "Redundant type qualifier";
            }
        }
    }
}
