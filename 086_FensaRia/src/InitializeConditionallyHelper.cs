/*
 * Reports whether an active local declaration or assignment is followed, within its enclosing
 * statement or member, by an if statement with no else whose single statement is a plain
 * assignment to the same target. IsAvailable applies three checks in order. GetConditionStatement
 * must find such an if through GetActiveElementScope, IsAppropriateCondition and IsValidCondition.
 * The target must not be an out parameter with a return in between. It must also not be referenced
 * between the two. When a ScopeResolveResult is given, its reference and declaration mappings are
 * used; otherwise declarations and references are looked up on the elements directly, and
 * positions are compared through FirstNameRange points.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;


namespace FensaRia
{
    internal class InitializeConditionallyHelper : ContentAvailabilityHelperBase
    {
        /// <summary>
        /// Availability is exactly the result of CanRemoveRedundantAssignment.
        /// </summary>
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            return CanRemoveRedundantAssignment(resolveResult, element);
        }

        private bool CanRemoveRedundantAssignment(ScopeResolveResult resolveResult, IElement active)
        {
            if (active == null)
                return false;

            // The matching if is found first because both later checks measure positions between
            // the active element and that if.
            IIfStatement condition = GetConditionStatement(resolveResult, active);
            if (condition == null)
                return false;

            // Rejects an out-parameter assignment when a return statement of the member starts
            // between it and the if.
            if (IsOutParameterInitialization(resolveResult, active, condition))
                return false;

            // Any use of the target after the active element and before the if also blocks
            // availability.
            if (IsReferencedBeforeCondition(resolveResult, active, condition))
                return false;

            return true;
        }

        /// <summary>
        /// Only assignments can qualify, so a local declaration always yields false here. The left
        /// side is resolved through the reference mapping when a ScopeResolveResult exists,
        /// otherwise through GetDeclaration. An unresolved target, or one that is not a parameter,
        /// yields false.
        /// </summary>
        private bool IsOutParameterInitialization(ScopeResolveResult resolveResult, IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            IAssignmentStatement assignmentStatement = active as IAssignmentStatement;
            if (assignmentStatement == null)
                return false;

            IElement declaration = null;
            if (resolveResult != null)
            {
                ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
                if (mapping != null)
                    declaration = mapping[assignmentStatement.LeftSide];
            }
            else
            {
                declaration = assignmentStatement.LeftSide.GetDeclaration(false);
            }

            if (declaration == null)
                return false;

            IParameterElement paramElement = declaration as IParameterElement;
            if (paramElement == null)
                return false;

            if (paramElement.Direction != ArgumentDirection.Out)
                return false;

            // For an out parameter the answer depends only on whether a return lies between the
            // two elements.
            return HasReturnStatementsBetweenActiveAndCondition(active, condition);
        }

        private bool HasReturnStatementsBetweenActiveAndCondition(IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            IElement scope = active.ParentMember;
            ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.Return);
            System.Collections.IEnumerable enumerator = DevExpress.SolriNex.StructuralParser.SourceModelUtils.GetElementEnumerator(scope, filter);
            TextPoint start = active.FirstNameRange.End;
            TextPoint end = condition.FirstNameRange.Start;
            foreach (IElement element in enumerator)
            {
                IReturnStatement returnStatement = element as IReturnStatement;
                if (returnStatement != null)
                {
                    TextPoint returnStart = returnStatement.FirstNameRange.Start;
                    if (returnStart.CompareTo((SourcePoint)start) > 0 && returnStart.CompareTo((SourcePoint)end) < 0)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the references of active from the declaration-references mapping, or from
        /// FindAllReferences within scope when no ScopeResolveResult is given. Active is either a
        /// local declaration or the declaration resolved from an assignment. Reports whether any
        /// reference begins inside the if's condition expression, and a null or empty collection
        /// means false.
        /// </summary>
        private bool ConditionHasActiveReferences(ScopeResolveResult resolveResult, IElement scope, IElement active, IIfStatement condition)
        {
            if (scope == null || active == null || condition == null)
                return false;

            IElementCollection activeReferences = null;
            if (resolveResult != null)
            {
                DeclarationReferencesMapping mapping = resolveResult.GetDeclarationReferencesMapping();
                if (mapping != null)
                    activeReferences = mapping[active];
            }
            else
            {
                activeReferences = active.FindAllReferences(scope);
            }

            if (activeReferences == null || activeReferences.Count == 0)
                return false;

            IExpression condExpression = condition.Condition;
            foreach (IElement element in activeReferences)
            {
                TextPoint start = element.FirstNameRange.Start;
                if (ExpressionRangeContainsPoint(condExpression, start))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tests containment in layers: the expression's own first name range, then each argument
        /// of a call-like expression, then each expression along its Source chain, and finally a
        /// recursive search through its expression children. A point inside any of these returns
        /// true at once.
        /// </summary>
        private bool ExpressionRangeContainsPoint(IExpression exp, TextPoint point)
        {
            if (exp == null)
                return false;

            TextRange range = exp.FirstNameRange;
            if (range.Contains(point))
                return true;

            IWithArguments iarAction = exp as IWithArguments;
            if (iarAction != null)
            {
                IExpressionCollection args = iarAction.Args;
                if (args != null)
                {
                    foreach (IExpression arg in args)
                    {
                        TextRange argRange = arg.FirstNameRange;
                        if (argRange.Contains(point))
                            return true;
                    }
                }
            }

            IWithSource withSource = exp as IWithSource;
            if (withSource != null)
            {
                IExpression src = withSource.Source;
                // Follows Source links outward: for a.b.c it checks a.b and then a, stopping at an
                // element with no Source or one that is not IWithSource.
                while (src != null)
                {
                    if (src.FirstNameRange.Contains(point))
                        return true;

                    withSource = src as IWithSource;
                    if (withSource == null)
                        break;

                    src = withSource.Source;
                }
            }

            // Only children that are expressions are searched; other kinds of child are skipped.
            IElementCollection col = exp.Children;
            foreach (IElement child in col)
            {
                IExpression c = child as IExpression;
                if (c != null && ExpressionRangeContainsPoint(c, point))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gives the name the if's assignment target must match: the declared name for a
        /// declaration, or the name of the left side for an assignment.
        /// </summary>
        private string GetActiveElementName(IElement active)
        {
            if (active == null)
                return string.Empty;

            if (active is ILocalDeclaration)
                return active.Name;
            else if (active is IAssignmentStatement)
                return (active as IAssignmentStatement).LeftSide.Name;
            else
                return string.Empty;
        }

        /// <summary>
        /// References of a local declaration are searched within its enclosing statement or member.
        /// For an assignment, the resolved declaration's references are searched in the whole
        /// parent member. Returns null when the target can't be resolved or active is neither kind.
        /// </summary>
        private IElementCollection GetActiveElementReferences(ScopeResolveResult resolveResult, IElement active)
        {
            IElement scope = GetActiveElementScope(active);

            if (active is ILocalDeclaration)
                return active.FindAllReferences(scope);
            else if (active is IAssignmentStatement)
            {
                IElement declaration = GetAssignmentDeclaration(resolveResult, active);
                if (declaration != null)
                    return declaration.FindAllReferences(active.ParentMember);
            }

            return null;
        }

        /// <summary>
        /// Climbs from the parent to the nearest ancestor that is a statement or a member, which
        /// becomes the region searched for the if. Returns null if no such ancestor exists.
        /// </summary>
        private IElement GetActiveElementScope(IElement active)
        {
            if (active == null)
                return null;

            IElement current = active.Parent;
            while (current != null)
            {
                IStatement currStatement = current as IStatement;
                if (currStatement != null)
                    break;

                IMemberElement currMember = current as IMemberElement;
                if (currMember != null)
                    break;

                current = current.Parent;
            }

            return current;
        }

        /// <summary>
        /// Uses the reference mapping when a ScopeResolveResult supplies one, returning its lookup
        /// result without fallback. GetDeclaration is used only when there is no resolve result or
        /// no mapping.
        /// </summary>
        private IElement GetAssignmentDeclaration(ScopeResolveResult resolveResult, IElement active)
        {
            IAssignmentStatement assignmentStatement = active as IAssignmentStatement;
            if (assignmentStatement == null)
                return null;

            IExpression leftSide = assignmentStatement.LeftSide;
            if (leftSide == null)
                return null;

            if (resolveResult != null)
            {
                ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
                if (mapping != null)
                    return mapping[leftSide];
            }

            return leftSide.GetDeclaration(false);
        }

        /// <summary>
        /// Builds a new collection of the code children without Comment elements, so counts and
        /// index 0 refer to code and not to comments.
        /// </summary>
        private IElementCollection GetElementCodeNodes(IElement element)
        {
            IElementCollection codeElements = new IElementCollection();
            if (element == null)
                return codeElements;

            IElementCollection all = element.CodeChildren;
            foreach (IElement iChild in all)
            {
                if (iChild is Comment)
                    continue;
                codeElements.Add(iChild);
            }

            return codeElements;
        }

        /// <summary>
        /// A field assignment pairs only with an if that is its immediate next sibling. Any other
        /// target takes the first if, among the scope's code children after active, that passes
        /// IsAppropriateCondition; earlier ifs that fail the test are skipped and do not end the
        /// search.
        /// </summary>
        private IIfStatement GetConditionStatement(ScopeResolveResult resolveResult, IElement active)
        {
            if (active == null)
                return null;

            IElement scope = GetActiveElementScope(active);
            if (scope == null)
                return null;

            if (IsFieldReferenceAssignment(resolveResult, scope, active))
            {
                IIfStatement ifNextSibling = active.NextSibling as IIfStatement;
                if (IsAppropriateCondition(resolveResult, active, ifNextSibling))
                    return ifNextSibling;

                return null;
            }

            IElementCollection scopeCodeElements = scope.CodeChildren;
            int startingIndex = scopeCodeElements.IndexOf(active) + 1;

            for (int i = startingIndex; i < scopeCodeElements.Count; i++)
            {
                IIfStatement nextIf = scopeCodeElements[i] as IIfStatement;
                if (nextIf != null && IsAppropriateCondition(resolveResult, active, nextIf))
                    return nextIf;
            }

            return null;
        }

        /// <summary>
        /// On top of IsValidCondition, requires the if's single statement to be a plain '='
        /// assignment, so compound forms such as += fail. Its left side must carry the active
        /// element's name, and then qualifiers are compared.
        /// </summary>
        private bool IsAppropriateCondition(ScopeResolveResult resolveResult, IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            if (IsValidCondition(resolveResult, active, condition) == false)
                return false;

            IElementCollection codeElements = GetElementCodeNodes(condition);
            // Index 0 exists because IsValidCondition has already required exactly one code node.
            IAssignmentStatement assignment = codeElements[0] as IAssignmentStatement;
            if (assignment == null)
                return false;

            // only check for assignment statement
            if (assignment.AssignmentOperator != AssignmentOperatorType.Assignment)
                return false;

            // check left side
            string elementName = GetActiveElementName(active);
            IExpression condLeftSide = assignment.LeftSide;
            if (condLeftSide == null || condLeftSide.Name != elementName)
                return false;

            // check name qualifier
            if (active is IAssignmentStatement)
            {
                IExpression activeLeftSide = (active as IAssignmentStatement).LeftSide;
                // Both left sides must pass CodeHelper.CheckQualifiers before the indexer and
                // member-access rules below apply.
                if (CodeHelper.CheckQualifiers(condLeftSide as IWithSource, activeLeftSide as IWithSource) == false)
                    return false;

                // An indexer target such as arr[i] is decided entirely by
                // CodeHelper.CheckIndexerExpressions. Otherwise an indexer or method call anywhere
                // in the Source chain rejects the pair, and so does any member access in it.
                if (activeLeftSide is IIndexerExpression)
                    return CodeHelper.CheckIndexerExpressions(activeLeftSide as IIndexerExpression, condLeftSide as IIndexerExpression);
                else if (HasIndexerExpression(activeLeftSide))
                    return false;
                else if (HasTopMemberAccessSource(activeLeftSide))
                    return false;
            }
            else if (active is ILocalDeclaration)
            {
                // A declared local is only matched by a target with no Source, so a qualified
                // target such as obj.x is rejected.
                if (condLeftSide is IWithSource && (condLeftSide as IWithSource).Source != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// An expression that is itself an indexer gives false, since IsAppropriateCondition
        /// handles that case first. Otherwise returns true if any expression in the Source chain is
        /// an indexer or a method call, as in list[i].Name or GetItems()[0].Value.
        /// </summary>
        private bool HasIndexerExpression(IExpression exp)
        {
            if (exp == null)
                return false;

            if (exp is IIndexerExpression)
                return false;

            IWithSource withSource = exp as IWithSource;
            while (withSource != null)
            {
                IExpression source = withSource.Source;

                if (source is IIndexerExpression)
                    return true;

                if (source is IMethodCallExpression)
                    return true;

                withSource = source as IWithSource;
            }

            return false;
        }

        /// <summary>
        /// True when any expression along the Source chain is a member access expression.
        /// </summary>
        private bool HasTopMemberAccessSource(IExpression activeLeftSide)
        {
            IWithSource withSource = activeLeftSide as IWithSource;
            while (withSource != null)
            {
                IExpression source = withSource.Source;
                if (source is IMemberAccessExpression)
                    return true;

                withSource = source as IWithSource;
            }

            return false;
        }

        /// <summary>
        /// True only for an Assignment element whose resolved declaration is a field element with
        /// IsField set. This narrows GetConditionStatement to the immediate next sibling.
        /// </summary>
        private bool IsFieldReferenceAssignment(ScopeResolveResult resolveResult, IElement scope, IElement active)
        {
            if (active == null)
                return false;

            if (active.ElementType != LanguageElementType.Assignment)
                return false;

            IElement declaration = GetAssignmentDeclaration(resolveResult, active);
            if (declaration is IFieldElement == false)
                return false;

            return (declaration as IFieldElement).IsField;
        }

        /// <summary>
        /// A reference counts only if it starts strictly after the end of active's first name range
        /// and strictly before the if's start. References inside or after the if are ignored.
        /// </summary>
        private bool IsReferencedBeforeCondition(ScopeResolveResult resolveResult, IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            IElementCollection references = GetActiveElementReferences(resolveResult, active);
            if (references == null || references.Count == 0)
                return false;

            SourcePoint activeEnd = (SourcePoint)active.FirstNameRange.End;
            SourcePoint condStart = (SourcePoint)condition.FirstNameRange.Start;

            foreach (IElement reference in references)
            {
                SourcePoint referenceStart = reference.FirstNameRange.ToSourceRange().Start;
                if (referenceStart < condStart && referenceStart > activeEnd)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts an if that has a condition, no else branch and exactly one non-comment code
        /// node, and whose condition does not reference the target.
        /// </summary>
        private bool IsValidCondition(ScopeResolveResult resolveResult, IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            if (condition.Condition == null)
                return false;

            if (condition.HasElseStatement)
                return false;

            // condition code
            if (GetElementCodeNodes(condition).Count != 1)
                return false;

            // For a declaration, references are searched across its parent member.
            if (active is ILocalDeclaration && ConditionHasActiveReferences(resolveResult, active.ParentMember, active, condition))
                return false;

            if (active is IAssignmentStatement)
            {
                IExpression leftSide = (active as IAssignmentStatement).LeftSide;
                // The assignment target is resolved here with GetDeclaration alone, and the
                // references of that declaration are then looked for inside the condition.
                IElement activeDeclaration = (leftSide as IElement).GetDeclaration(false);

                if (ConditionHasActiveReferences(resolveResult, active.ParentMember, activeDeclaration, condition))
                    return false;
            }

            return true;
        }
    }
}
