/*
 * Finds code issues by walking the element tree of a checked scope and reporting a range and
 * message for each element that breaks a rule. BaseEnumerableCodeIssueSearcher fixes the flow.
 * CheckCodeIssues resolves the scope and enumerates the elements that match the subclass's type
 * filter. It keeps those that pass ElementIsAppropriate and then ElementHasIssue, and adds one
 * issue per range from GetIssueRanges. The intermediate bases for namespaces, members and yield
 * statements do the type cast and hand off to narrower virtual hooks, while the concrete searchers
 * supply the rule and the message. ConstructorCannotCallItselfSearcher skips this pipeline and
 * collects and reports its matches itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.ComponentModel;

namespace CR_CodeIssueUI {
    /// <summary>
    /// Subclasses must supply the element filter, both predicates and the message. IssueType, the
    /// ranges and CleanUp have defaults: an Error at the element's first name, and no cleanup.
    /// </summary>
    public abstract class BaseEnumerableCodeIssueSearcher : BaseCodeIssueSearcher {
        protected abstract ElementTypeFilter GetElementTypeFilter();
        protected abstract bool ElementIsAppropriate(IElement element);
        protected abstract bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element);
        protected abstract string IssueMessage { get; }

        /// <summary>
        /// Yields matching elements lazily, and gives an empty sequence when there is no scope or
        /// the subclass returns no filter. The resolver's enumerator is used when the scope
        /// resolved, and SourceModelUtils is the fallback when ResolveScope gave null.
        /// </summary>
        IEnumerable<IElement> GetIssueElements(ScopeResolveResult resolveResult, IElement scope) {
            if (scope == null)
                yield break;

            ElementTypeFilter typeFilter = GetElementTypeFilter();
            if (typeFilter == null)
                yield break;

            IEnumerable<IElement> elements = (resolveResult != null) ? resolveResult.GetElementEnumerator(scope, typeFilter) : 
                SourceModelUtils.GetElementEnumerator(scope, typeFilter);

            // ElementIsAppropriate runs first and short-circuits, so ElementHasIssue only sees
            // elements that passed the type cast it relies on. Each element is handed on as soon as
            // it is found, so GetIssueRanges reads what ElementHasIssue kept for that same element.
            foreach (IElement element in elements)
                if (ElementIsAppropriate(element) && ElementHasIssue(resolveResult, element))
                    yield return element;
        }
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
            // The scope is resolved once, and that same result is passed to every ElementHasIssue
            // call for this check.
            ScopeResolveResult resolveResult = ea.ResolveScope();
            IEnumerable<IElement> issueElements = GetIssueElements(resolveResult, ea.Scope);
            foreach (IElement element in issueElements) {
                // One element can produce several issues when a subclass overrides GetIssueRanges,
                // and each of them gets the same IssueType and IssueMessage.
                foreach (TextRange range in GetIssueRanges(element))
                    ea.AddIssue(IssueType, range, IssueMessage);
            }
            // CleanUp runs once, after the last element has been reported, and does not run if
            // anything above throws.
            CleanUp();
        }

        /// <summary>
        /// The default yields a single range taken from GetIssueRange, so a subclass that needs
        /// only one range can override GetIssueRange instead.
        /// </summary>
        protected virtual IEnumerable<TextRange> GetIssueRanges(IElement element) {
            yield return GetIssueRange(element);
        }
        protected virtual TextRange GetIssueRange (IElement element) {
            return element.FirstNameRange;
        }
        protected virtual void CleanUp(){}
        protected virtual DevExpress.SolriNex.Core.CodeIssueType IssueType {
            get { return DevExpress.SolriNex.Core.CodeIssueType.Error; }
        }
    }
    /// <summary>
    /// Matches namespace elements. Because NamespaceHasIssue returns false by default, a subclass
    /// that does not override it reports nothing.
    /// </summary>
    public abstract class BaseNamespaceCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
        protected override ElementTypeFilter GetElementTypeFilter() {
            return new ElementTypeFilter(LanguageElementType.Namespace);
        }
        protected override bool ElementIsAppropriate(IElement element) {
            INamespaceElement nsp = element as INamespaceElement;
            if (nsp == null)
                return false;
            return NamespaceIsAppropriate(nsp);
        }
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
            return NamespaceHasIssue(element as INamespaceElement);
        }
        protected virtual bool NamespaceIsAppropriate(INamespaceElement nsp) { return true; }
        protected virtual bool NamespaceHasIssue(INamespaceElement nsp) { return false; }
    }
    /// <summary>
    /// The filter matches types too, because they are member elements, and the locals and
    /// parameters, variables of the element model. ElementIsAppropriate drops them so only true
    /// members are checked.
    /// </summary>
    public abstract class BaseMembersCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
        protected override ElementTypeFilter GetElementTypeFilter() {
            return new ElementTypeFilter(typeof(IMemberElement));
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element) {
            IMemberElement member = element as IMemberElement;
            if (member == null)
                return false;
            if (member is ITypeElement)
                return false;
            IBaseVariable variable = member as IBaseVariable;
            // A variable that is not local is kept and checked like any other member.
            if (variable != null && variable.IsLocal)
                return false;
            return MemberIsAppropriate(member);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
            return MemberHasIssue(element as IMemberElement);
        }

        protected virtual bool MemberIsAppropriate(IMemberElement member) { return true; }
        protected virtual bool MemberHasIssue(IMemberElement member) { return false; }
    }
    /// <summary>
    /// Narrows members to those declared abstract, so subclasses only need to supply
    /// MemberHasIssue.
    /// </summary>
    public abstract class BaseAbstractMembersCodeIssueSearcher : BaseMembersCodeIssueSearcher {
        protected override bool MemberIsAppropriate(IMemberElement member) {
            return member.IsAbstract;
        }
    }

    public class AbstractMemberCannotBeInNonabstractClassSearcher : BaseAbstractMembersCodeIssueSearcher {
        /// <summary>
        /// For example, an abstract method inside a class not marked abstract is reported at the
        /// method's name. An abstract member with no parent type is never reported.
        /// </summary>
        protected override bool MemberHasIssue(IMemberElement member) {
            ITypeElement parentType = member.ParentType;
            if (parentType == null)
                return false;
            return !parentType.IsAbstract;
        }

        protected override string IssueMessage {
            get { return "Abstract member cannot be declared in nonabstract class"; }
        }
    }
    /// <summary>
    /// Matches yield statements. YieldHasIssue defaults to false, so each concrete searcher
    /// supplies the actual rule.
    /// </summary>
    public abstract class BaseYieldStatementCodeIssueSearcher : BaseEnumerableCodeIssueSearcher {
        protected override ElementTypeFilter GetElementTypeFilter() {
            return new ElementTypeFilter(typeof(IYieldStatement));
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementIsAppropriate(IElement element) {
            IYieldStatement yieldStatement = element as IYieldStatement;
            if (yieldStatement == null)
                return false;
            return YieldIsAppropriate(yieldStatement);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
            return YieldHasIssue(element as IYieldStatement);
        }
        protected virtual bool YieldIsAppropriate(IYieldStatement yieldStatement) { return true; }
        protected virtual bool YieldHasIssue(IYieldStatement yieldStatement) { return false; }
    }

    /// <summary>
    /// Flags local declarations for which the named content provider is available, and reports them
    /// as potential errors rather than errors.
    /// </summary>
    public class CanCombineInitializationAndDeclarationSearcher : BaseEnumerableCodeIssueSearcher {
        protected override ElementTypeFilter GetElementTypeFilter() {
            return new ElementTypeFilter(typeof(IVariableDeclarationStatement));
        }
        protected override bool ElementIsAppropriate(IElement element) {
            IVariableDeclarationStatement variableDeclaration = element as IVariableDeclarationStatement;
            if (variableDeclaration == null)
                return false;
            // Only locals qualify, and parameters are excluded even when they report as local.
            if (!variableDeclaration.IsLocal)
                return false;
            if (variableDeclaration is IParameterElement)
                return false;
            return true;
        }
        protected override bool ElementHasIssue(ScopeResolveResult resolveResult, IElement element) {
            // The named provider alone decides whether there is an issue; this searcher adds no
            // check of its own.
            return ParserServices.ContentService.IsAvailable("Can combine initialization with declaration", resolveResult, element, false);
        }

        /// <summary>
        /// Points the issue at the variable name on the left of the assignment that could be
        /// merged. For int x; x = 5; the range covers the x before the = sign. If no such
        /// assignment is found, it falls back to the declaration's first name.
        /// </summary>
        protected override TextRange GetIssueRange(IElement element) {
            IVariableDeclarationStatement variableDeclaration = element as IVariableDeclarationStatement;
            if (variableDeclaration != null) {
                IAssignmentStatement assignment = GetAssignmentStatement(variableDeclaration);
                if (assignment != null)
                    return assignment.LeftSide.FirstNameRange;
            }
            return base.GetIssueRange(element);
        }
        protected override CodeIssueType IssueType {
            get {
                return DevExpress.SolriNex.Core.CodeIssueType.PotentialError;
            }
        }
        protected override string IssueMessage {
            get { return "Can combine initialization with declaration"; }
        }

        IAssignmentStatement GetAssignmentStatement(IVariableDeclarationStatement variable) {
            if (variable == null)
                return null;

            // References are searched only within the declaring member, and only the first one is
            // used. If that first reference is not inside an assignment, the as cast yields null
            // and the caller falls back.
            IElementCollection references = variable.FindAllReferences(variable.ParentMember);
            if (references == null || references.Count == 0)
                return null;

            return references[0].GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
        }
    }
    public class CannotYieldInTheBodyOfACatchClauseSearcher : BaseYieldStatementCodeIssueSearcher {
        /// <summary>
        /// Only yield return is reported, because yield break is excluded. For example, yield
        /// return 1; inside catch { } is reported, while yield break; in the same place is not.
        /// </summary>
        protected override bool YieldHasIssue(IYieldStatement yieldStatement) {
            if (yieldStatement == null)
                return false;
            if (yieldStatement is IYieldBreakStatement)
                return false;

            return yieldStatement.GetParent(LanguageElementType.Catch) != null;
        }

        protected override string IssueMessage {
            get { return "Cannot yield in the body of a catch clause"; }
        }
    }
    public class CannotYieldInTheBodyOfAFinallyClauseSearcher : BaseYieldStatementCodeIssueSearcher {
        protected override bool YieldHasIssue(IYieldStatement yieldStatement) {
            // Unlike the catch and try checks, yield break is not excluded here, so both yield
            // forms inside a finally are reported.
            return yieldStatement.GetParent(LanguageElementType.Finally) != null;
        }

        protected override string IssueMessage {
            get { return "Cannot yield in the body of a finally clause"; }
        }
    }
    public class CannotYieldInTheBodyOfATryBlockWithACatchClauseSearcher : BaseYieldStatementCodeIssueSearcher {
        protected override bool YieldHasIssue(IYieldStatement yieldStatement) {
            if (yieldStatement == null)
                return false;
            if (yieldStatement is IYieldBreakStatement)
                return false;

            // Only the try returned by GetParent is checked, and only its immediate next sibling.
            // So try { yield return x; } catch { } is reported, while a try followed directly by
            // finally is not.
            ITryStatement tryStatement = yieldStatement.GetParent(LanguageElementType.Try) as ITryStatement;
            if (tryStatement == null)
                return false;
            return tryStatement.NextSibling is ICatchStatement;
        }

        protected override string IssueMessage {
            get { return "Cannot yield in the body of a try block with a catch clause"; }
        }
    }
    /// <summary>
    /// Reports a constructor whose this(...) initializer resolves back to the same constructor. It
    /// scans on its own instead of using the enumerable pipeline, reports through AddError, and
    /// never resolves the scope.
    /// </summary>
    public class ConstructorCannotCallItselfSearcher : BaseCodeIssueSearcher {
        bool ConstructorCallItSelf(IConstructorInitializerElement initializer) {
            if (initializer == null)
                return false;
            IMethodElement parentMethod = initializer.ParentMethod;
            if (parentMethod == null)
                return false;
            if (!parentMethod.IsConstructor)
                return false;
            IExpressionCollection arguments = initializer.Arguments;
            IParameterElementCollection parameters = parentMethod.Parameters;
            if (arguments == null || parameters == null)
                return false;
            // The count comparison is a cheap early exit before the declaration is resolved:
            // this(a) in a two-parameter constructor cannot target that constructor.
            if (arguments.Count != parameters.Count)
                return false;
            
            // For example, A(int x) : this(x) resolves to A(int) itself, so DeclarationsMatch is
            // true and the issue is raised. A(int x) : this(x.ToString()) resolves to a different
            // constructor and is not reported.
            IElement declaration = initializer.GetDeclaration(false);
            if (declaration == null)
                return false;
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            return SourceModelUtils.DeclarationsMatch(resolver, parentMethod, declaration);

        }

        /// <summary>
        /// Collects matches eagerly into a new collection, which is empty when there is no scope.
        /// The Target check skips base(...) initializers.
        /// </summary>
        IElementCollection GetIssueElements(IElement scope) {
            IElementCollection result = new IElementCollection();
            if (scope == null)
                return result;

            IEnumerable<IElement> inits = SourceModelUtils.GetElementEnumerator(scope, 
                new ElementTypeFilter(typeof(IConstructorInitializerElement)));

            foreach (IElement element in inits) {
                IConstructorInitializerElement initializer = element as IConstructorInitializerElement;
                if(initializer != null && initializer.Target == InitializerTarget.This && ConstructorCallItSelf(initializer))
                    result.Add(initializer);
            }

            return result;
        }
        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
            IElementCollection issueElements = GetIssueElements(ea.Scope);

            // Each match is reported at the initializer's first name range.
            foreach (IElement element in issueElements)
                    ea.AddError(element.FirstNameRange, "Constructor cannot call itself");
        }
    }
}
