/*
 * Decides whether a variable declaration can be offered conversion to an object initializer.
 * IsAvailable filters the element and the Visual Studio version, and IsValidVariableExpression
 * checks the declaration's own initializer. HasFollowedInitializers then walks the statements that
 * follow, testing each with IsValidAssignmentInitializer. That test rejects any assignment whose
 * right side refers back to the variable. The first sibling that fails can still qualify as a With
 * block through IsValidWithStatementInitializer. References to the variable come from the scope
 * resolve result when one is given, otherwise from a search of the enclosing member.
 */
using System;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Common;

namespace FensaRia {
    public class ConvertToInitializerHelper : ContentAvailabilityHelperBase {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
            IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
            if (variable == null)
                return false;

            // Object initializers arrived with VS2008, so older versions report the conversion as
            // unavailable.
            if (ParserServices.VSSettingsService.VersionLessThan(DevExpress.SolriNex.Core.VisualStudioVersion.VS2008))
                return false;

            bool hasInitalization;
            if (!IsValidVariableExpression(variable, out hasInitalization))
                return false;

            return HasFollowedInitializers(resolveResult, variable, hasInitalization);
        }

        /// <summary>
        /// Returns true for a single-level property assignment such as p.X = 1 on the variable
        /// itself. When the declaration had no initializer, it also returns true for p = new
        /// Point(), flagged through isInitialization. canNotUseInitializer is set only when the
        /// right side mentions the variable, as in p.Y = p.X.
        /// </summary>
        bool IsValidAssignmentInitializer(IElementCollection varReferences, IElement nextCodeSibling, IVariableDeclarationStatement activeVar, bool hasInitialization, out bool isInitialization, out bool canNotUseInitializer) {
            isInitialization = false;
            canNotUseInitializer = false;
            if (nextCodeSibling == null || activeVar == null)
                return false;
            IAssignmentStatement assignment = nextCodeSibling as IAssignmentStatement;
            if (assignment == null)
                return false;
            // Compound forms such as += cannot become initializer entries.
            if (assignment.AssignmentOperator != AssignmentOperatorType.Assignment)
                return false;
            IExpression left = assignment.LeftSide;
            if (left is IIndexerExpression)
                return false;
            IWithSource memberAccess = left as IWithSource;
            if (memberAccess == null)
                return false;

            IElement source = memberAccess.Source;
            // With no source, the left side itself is resolved, which covers the bare p = new T()
            // form.
            IElement sourceDeclaration = source == null ? ((IElement)left).GetDeclaration() : source.GetDeclaration();
            if (sourceDeclaration == null || sourceDeclaration.Name != activeVar.Name)
                return false;
            if (ExpressionHasActiveReferences(varReferences, assignment.Expression)) {
                canNotUseInitializer = true;
                return false;
            }
            // Inside a With block, any member access in that block whose parent carries the
            // assigned member's name rejects the statement.
            IWithStatement parentWithStatement = ((IElement)activeVar).GetParent(LanguageElementType.With) as IWithStatement;
            if (parentWithStatement != null) {
                if (HasMemberAccessWithTheSameName(parentWithStatement.CodeChildren, left.Name))
                    return false;
            }
            string name = activeVar.Name;
            IExpression memberAccessSource = memberAccess.Source;
            // Only a direct access like p.X qualifies; in p.Inner.X the source has a source of its
            // own, so it falls through to false.
            if (memberAccessSource != null && memberAccessSource.Name == name && (memberAccessSource as IWithSource).Source == null)
                return true;
            if (!hasInitialization && memberAccessSource == null && left.Name == name && assignment.Expression is IObjectCreationExpression) {
                isInitialization = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Searches recursively through both Children and CodeChildren, stopping the descent at
        /// each member access expression and testing that expression's parent name.
        /// </summary>
        bool HasMemberAccessWithTheSameName(IElementCollection elements, string propertyName) {
            if (elements == null)
                return false;
            for (int i = 0; i < elements.Count; i++) {
                IElement child = elements[i];
                if (child is IMemberAccessExpression) {
                    IElement parent = child.Parent;
                    if (parent != null && parent.Name == propertyName)
                        return true;
                } else {
                    if (HasMemberAccessWithTheSameName(child.Children, propertyName))
                        return true;
                    if (HasMemberAccessWithTheSameName(child.CodeChildren, propertyName))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A reference counts when it starts inside the expression's first name range or inside any
        /// descendant. For chained accesses it also counts inside the source expression, which is
        /// walked recursively.
        /// </summary>
        bool ExpressionHasActiveReferences(IElementCollection references, IExpression exp) {
            if (references == null || exp == null)
                return false;
            foreach (IElement element in references) {
                if (RangeContainsPoint(exp, element))
                    return true;
                if (ExpressionHasReference(exp.CodeChildren, element))
                    return true;
                if (exp is IWithSource) {
                    if (ExpressionHasActiveReferences(references, (exp as IWithSource).Source))
                        return true;
                }
            }
            return false;
        }
        bool RangeContainsPoint(IElement exp, IElement reference) {
            if (exp == null || reference == null)
                return false;
            // Only the start point of the reference's first name range is tested, not its full
            // extent.
            return exp.FirstNameRange.Contains(reference.FirstNameRange.Start);
        }
        bool ExpressionHasReference(IElementCollection children, IElement reference) {
            if (children == null || reference == null)
                return false;
            foreach (IElement child in children) {
                if (RangeContainsPoint(child, reference))
                    return true;
                if (ExpressionHasReference(child.Children, reference))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Accepts a With block over the variable whose code children are only comments, member
        /// assignments and method calls. At least one member assignment is required, so a block
        /// holding only calls gives false.
        /// </summary>
        bool IsValidWithStatementInitializer(IElement nextCodeSibling, IVariableDeclarationStatement activeVar) {
            if (nextCodeSibling == null || activeVar == null)
                return false;
            IWithStatement withStatement = nextCodeSibling as IWithStatement;
            if (withStatement == null)
                return false;
            IExpression exp = withStatement.Expression;
            if (exp == null)
                return false;
            if (exp.Name != activeVar.Name)
                return false;
            int analyzedCount = 0;
            IElementCollection children = withStatement.CodeChildren;
            for (int j = 0; j < children.Count; j++) {
                IElement child = children[j];
                if (child == null || child is Comment)
                    continue;
                if (child is IAssignmentStatement) {
                    IExpression left = (child as IAssignmentStatement).LeftSide;
                    if (left != null) {
                        if (left is IMemberAccessExpression || (left is IWithSource && (left as IWithSource).Source is IMemberAccessExpression)) {
                            analyzedCount++;
                            continue;
                        }
                    }
                }
                // Method calls are tolerated but not counted toward analyzedCount.
                if (child is IMethodCallStatement)
                    continue;
                return false;
            }
            return analyzedCount > 0;
        }
        bool IsValidVariableExpression(IVariableDeclarationStatement variable, out bool hasInitialization) {
            hasInitialization = false;
            if (variable == null)
                return false;
            IExpression exp = variable.Expression;
            // A declaration with no initializer stays valid, because a following p = new T()
            // statement may supply the creation.
            if (exp == null) {
                hasInitialization = false;
                return true;
            }
            hasInitialization = true;
            // Any other initializer, such as a method call result, makes the declaration
            // unsuitable.
            return exp is IObjectCreationExpression;
        }
        bool HasFollowedInitializers(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable, bool hasInitialization) {
            if (variable == null)
                return false;
            IElement nextCodeSibling = variable.NextSibling;
            if (variable is LanguageElement) {
                // A variable declared in a using statement's header is followed by the using body,
                // so scanning starts at that body's first node.
                if (variable.Parent is UsingStatement && ((LanguageElement)variable).IsDetailNode && ((LanguageElement)variable.Parent).NodeCount > 0) {
                    nextCodeSibling = (LanguageElement)((LanguageElement)variable.Parent).Nodes[0];
                }
            }
            IElementCollection varReferences = this.GetActiveVarReferences(resolveResult, variable);
            bool isInitializer;
            IElementCollection initializerSiblings = new IElementCollection();
            bool hasActiveReference;
            while (nextCodeSibling != null) {
                // For var p = new Point(); p.X = 1; p.Y = 2; Foo();, both assignments are
                // collected and the loop stops at Foo(). The p = new Point() form is accepted but
                // not collected, so it alone never makes the result true.
                if (this.IsValidAssignmentInitializer(varReferences, nextCodeSibling, variable, hasInitialization, out isInitializer, out hasActiveReference)) {
                    if(!isInitializer)
                        initializerSiblings.Add(nextCodeSibling);
                    nextCodeSibling = nextCodeSibling.NextSibling;
                } else {
                    if (this.IsValidWithStatementInitializer(nextCodeSibling, variable))
                        return true;
                    // A stopping statement that is an assignment reading the variable blocks the
                    // conversion even when earlier assignments were collected. Otherwise at least
                    // one collected property assignment is needed.
                    return !hasActiveReference && initializerSiblings.Count > 0;
                }
            }
            // The loop ran out of siblings, so every remaining statement was an accepted
            // assignment.
            return initializerSiblings.Count > 0;
        }
        IElementCollection GetActiveVarReferences(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) {
            if (variable == null)
                return IElementCollection.Empty;
            // Stays null when the resolve result yields no mapping; ExpressionHasActiveReferences
            // treats null as having no references.
            IElementCollection varReferences = null;
            if (resolveResult != null) {
                DeclarationReferencesMapping mapping = resolveResult.GetDeclarationReferencesMapping();
                if (mapping != null)
                    varReferences = mapping[variable];
            }
            else {
                IElement codeBlock = variable.ParentMember;
                varReferences = variable.FindAllReferences(codeBlock);
            }
            return varReferences;
        }
    }
}
