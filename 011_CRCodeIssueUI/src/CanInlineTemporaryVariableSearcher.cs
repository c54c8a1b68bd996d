/*
 * Hints that a local variable can be inlined when it is used once and its value is a primitive
 * expression. CheckCodeIssues resolves the scope once and passes the result down. GetIssueElements
 * enumerates variable declarations and runs CanInlineVariable on each. That method chains
 * declaration checks, reference lookup, value extraction and expression and reference checks, and
 * stops at the first failure. References come from the scope's declaration-to-references mapping
 * when resolved; otherwise they come from a search inside the parent member.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
    public partial class CanInlineTemporaryVariableSearcher : BaseCodeIssueSearcher
    {
        /// <summary>
        /// Returns true in two cases. The first is when the value expression reads a variable
        /// declared by a using statement and one of this variable's references lies outside that
        /// using. The second is when an assignment to a same-named element falls between the
        /// expression and the last reference.
        /// </summary>
        bool ExpressionReferencesAreReassigned(IExpression exp, IElementCollection references)
        {
            if (exp == null || references == null)
                return false;
            var expReferences = new List<IExpression>();
            CollectReferenceExpressions(expReferences, exp);
            // An expression with no collected references has nothing that could be reassigned.
            if (expReferences.Count == 0)
                return false;
            if (!AreValidExpressionReferences(expReferences, references))
                return true;
            var method = exp.ParentMethodOrAccessor;
            if (method == null)
                return false;
            // The last collection entry is treated as the furthest reference, so the scanned range
            // runs from the expression's start to that reference's start and assumes references
            // are in source order.
            int n = references.Count - 1;
            TextRange range = new TextRange(exp.FirstNameRange.Start, references[n].FirstNameRange.Start);
            return AssignmentExist(method.AllChildren, expReferences, range);
        }

        /// <summary>
        /// Fails when an expression reference resolves to a variable declared directly by a using
        /// statement and any of the declaration's references lies wholly outside that using.
        /// References to other declarations always pass.
        /// </summary>
        bool AreValidExpressionReferences(List<IExpression> expReferences, IElementCollection declReferences)
        {
            if (expReferences == null || declReferences == null)
                return false;
            foreach (IElement exp in expReferences)
            {
                IElement decl = exp.GetDeclaration(false);
                if (decl != null && decl.Parent is IUsingStatement)
                {
                    IUsingStatement us = decl.Parent as IUsingStatement;
                    TextPoint start = us.FirstRange.Start;
                    TextPoint end = us.FirstRange.End;
                    foreach (IElement e in declReferences)
                    {
                        SourceRange sr = e.FirstNameRange.ToSourceRange();
                        // A reference that touches the using's boundary counts as inside; only one
                        // ending before the start or starting after the end fails.
                        if (sr.End < (SourcePoint)start || sr.Start > (SourcePoint)end)
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the tree and only considers, and only descends into, elements whose name starts
        /// inside the range, so a child starting before the range is skipped with its descendants.
        /// An assignment matches when its left side's Name equals any expression reference's Name,
        /// by name alone and not by resolved declaration.
        /// </summary>
        bool AssignmentExist(IEnumerable<IElement> children, List<IExpression> expReferences, TextRange range)
        {
            if (children == null || expReferences == null || range.IsEmpty)
                return false;
            foreach (IElement child in children)
            {
                if (range.Contains(child.FirstNameRange.Start))
                {
                    if (child.ElementType == LanguageElementType.Assignment)
                    {
                        IExpression le = (child as IAssignmentStatement).LeftSide;
                        foreach (IExpression re in expReferences)
                        {
                            if (le.Name == re.Name)
                                return true;
                        }
                    }
                    if (AssignmentExist(child.AllChildren, expReferences, range))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The reference collection is taken to include the assigning write. With an initializer
        /// one reference must remain, as in int x = 5; F(x). Without one there must be exactly two,
        /// as in int x; x = 5; F(x), which are the assignment and the single use.
        /// </summary>
        bool DeclarationUsedOnce(IVariableDeclarationStatement variable, IElementCollection references)
        {
            if (variable == null || references == null)
                return false;
            if ((references.Count == 1) && (variable.Expression != null))
                return true;
            if ((references.Count == 2) && (variable.Expression == null))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the empty collection when the variable is outside any member or when the mapping
        /// or lookup yields nothing. When a resolve result exists, the member search is not used as
        /// a fallback.
        /// </summary>
        IElementCollection GetReferences(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable)
        {
            IMemberElement member = variable.ParentMember;
            if (member == null)
                return IElementCollection.Empty;
            IElementCollection elements = null;
            if (resolveResult != null)
            {
                DeclarationReferencesMapping declReferencesMapping = resolveResult.GetDeclarationReferencesMapping();
                if (declReferencesMapping != null)
                    elements = declReferencesMapping[variable];
            }
            else
                elements = variable.FindAllReferences(member);
            if (elements == null)
                return IElementCollection.Empty;
            return elements;
        }

        /// <summary>
        /// Uses the initializer if present; otherwise uses the right side of the assignment
        /// enclosing the first reference. Null, which makes CanInlineVariable reject the variable,
        /// comes back for compound operators such as +=, for an assignment whose parent is an if
        /// statement, and when no assignment encloses the first reference.
        /// </summary>
        IExpression GetVariableExpression(IVariableDeclarationStatement variable, IElementCollection references)
        {
            if (variable == null || references == null)
                return null;
            if (variable.Expression != null)
                return variable.Expression;
            if (references.Count > 0)
            {
                IElement element = references[0];
                IAssignmentStatement exp = element.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
                if (exp != null)
                {
                    if (exp.AssignmentOperator != AssignmentOperatorType.Assign)
                        return null;
                    if (exp.Parent is IIfStatement)
                        return null;
                    return exp.Expression;
                }
            }
            return null;
        }

        /// <summary>
        /// Only values the parser models as IPrimitiveExpression pass.
        /// </summary>
        bool HasSimpleExpression(IExpression expression)
        {
            return expression is IPrimitiveExpression;
        }

        /// <summary>
        /// An element is a detail node when it appears among its parent's Children but not among
        /// the parent's CodeChildren, compared by reference. A parentless element is never one.
        /// </summary>
        bool IsDetailNode(IElement element)
        {
            if (element == null)
                return false;
            IElement parent = element.Parent;
            if (parent == null)
                return false;
            IElementCollection details = new IElementCollection();
            foreach (IElement child in parent.Children)
            {
                bool found = false;
                foreach (IElement codeChild in parent.CodeChildren)
                {
                    if (child == codeChild)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    details.Add(child);
            }
            return details.Contains(element);
        }

        /// <summary>
        /// Rejects catch-clause variables, using-declaration variables, and variables that are
        /// detail nodes of their parent.
        /// </summary>
        bool IsValidDeclarationParent(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;
            IElement parent = variable.Parent;
            if (parent == null)
                return false;
            if (parent is ICatchStatement)
                return false;
            if (parent is IUsingDeclarationStatement)
                return false;
            if (IsDetailNode(variable))
                return false;
            return true;
        }

        bool IsValidDeclarationType(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;
            if (!variable.IsLocal)
                return false;
            if (variable.IsParameter)
                return false;
            if (variable.IsConst)
                return false;
            if (variable is ILetExpression)
                return false;
            if (variable is IQueryIdent)
                return false;
            return true;
        }

        /// <summary>
        /// Rejects assignment expressions, and anonymous methods when any reference is a method
        /// reference. It also rejects sources named Now when a checked reference is a detail node.
        /// In C++ it additionally rejects array initializers, and object creations whose references
        /// lie in a constructor initializer or factory call or outside an invariant region.
        /// </summary>
        bool IsValidExpression(IExpression exp, IElementCollection references)
        {
            if (exp == null || references == null)
                return false;
            if (exp is IAssignmentExpression)
                return false;
            if (exp is IAnonymousMethodExpression)
            {
                for (int i = 0; i < references.Count; i++)
                    if (references[i] is IMethodReferenceExpression)
                        return false;
            }
            if (exp is IWithSource)
            {
                // When the source is a method reference, its own source is taken instead before
                // the Now name test.
                IExpression se = (exp as IWithSource).Source;
                if (se is IMethodReferenceExpression)
                    se = (se as IMethodReferenceExpression).Source;
                if (se != null && se.Name == "Now")
                {
                    // With two references the first is the assigning write and is skipped. For
                    // example, {assignment, use} checks only index 1, while a single reference
                    // checks index 0.
                    int start = (references.Count == 2 ? 1 : 0);
                    for (int i = start; i < references.Count; i++)
                        if (IsDetailNode(references[i]))
                            return false;
                }
            }
            if (ParserServices.LanguageService.IsCPlusPlus)
            {
                if (exp is IArrayInitializerExpression)
                    return false;
                if (exp is IObjectCreationExpression)
                {
                    for (int i = 0; i < references.Count; i++)
                    {
                        IElement node = references[i];
                        if (node.GetParent(LanguageElementType.ConstructorInitializer) != null)
                            return false;
                        if (node.GetParent(LanguageElementType.FactoryMethodCallExpression) != null)
                            return false;
                        if (node.GetParent(LanguageElementType.InvariantRegion) == null)
                            return false;
                    }
                }
            }
            return true;
        }

        bool CanInlineVariable(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return false;
            if (!IsValidDeclarationType(variable))
                return false;
            if (!IsValidDeclarationParent(variable))
                return false;
            // References are fetched once and shared by the count, value, expression and reference
            // checks that follow.
            IElementCollection references = GetReferences(resolveResult, variable);
            if (!DeclarationUsedOnce(variable, references))
                return false;
            IExpression exp = GetVariableExpression(variable, references);
            if (exp == null)
                return false;
            if (!HasSimpleExpression(exp))
                return false;
            if (!IsValidExpression(exp, references))
                return false;
            if (!AreValidReferences(variable, exp, references))
                return false;
            return true;
        }

        IElementCollection GetIssueElements(ScopeResolveResult resolveResult, IElement scope)
        {
            IElementCollection all = new IElementCollection();
            if (scope == null)
                return all;
            IEnumerable<IElement> en = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(typeof(IVariableDeclarationStatement)));
            foreach (IElement element in en)
            {
                IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
                if ((variable != null) && CanInlineVariable(resolveResult, variable))
                    all.Add(variable);
            }
            return all;
        }

        public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea)
        {
            // Resolving once lets every candidate share the same mappings; a null result makes
            // GetReferences search within each parent member instead.
            ScopeResolveResult resolveResult = ea.ResolveScope();
            IElementCollection elements = GetIssueElements(resolveResult, ea.Scope);
            // Each hint covers only the variable's name, not the whole declaration.
            foreach (IElement element in elements)
                ea.AddHint((SourceRange)element.FirstNameRange, "Can inline temporary variable");
        }
    }
}
