/*
 * Finds runs of sibling If statements that match each other, and turns a selection or a range into
 * such a run. It also simplifies expressions. Two Ifs match when StatementsAreEqual finds the same
 * comment-free generated text for their child nodes and for their else parts. To make that text,
 * it clones each If and strips comments from the copy. The public search methods walk
 * PreviousCodeSibling and NextCodeSibling links and stop at the first sibling that fails this
 * test. GetSimplifiedExpressionIfNeeded stands apart from the search: it keeps a simplified
 * expression only when it has as many method calls and references as the input.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_CombineConditionals
{
    public class ConditionalsHelper
    {
        /// <summary>
        /// Visits the list from the last index down because ClearComments can remove a Comment from
        /// this very list. Walking forward would shift the next node into the removed slot and skip
        /// it.
        /// </summary>
        private static void ClearCommentsFromList(NodeList nodes)
        {
            if (nodes == null)
                return;
            int count = nodes.Count;
            for (int i = count - 1; i >= 0; i--)
                ConditionalsHelper.ClearComments(nodes[i] as LanguageElement);
        }

        /// <summary>
        /// Removes a Comment from its parent, as a detail node or a normal node according to its
        /// flag, and from its target element's Comments collection. Any other element is searched
        /// recursively, detail nodes first and then child nodes. A comment with no parent is left
        /// in place.
        /// </summary>
        private static void ClearComments(LanguageElement element)
        {
            if (element == null)
                return;
            if (element is Comment)
            {
                Comment comment = (Comment)element;

                LanguageElement parent = comment.Parent;
                if (parent == null)
                    return;
                if (comment.IsDetailNode)
                    parent.RemoveDetailNode(comment);
                else
                    parent.RemoveNode(comment);

                if (comment.TargetNode is CodeElement && ((CodeElement)comment.TargetNode).Comments != null
                    && ((CodeElement)comment.TargetNode).Comments.Contains(comment))
                    ((CodeElement)comment.TargetNode).Comments.Remove(comment);
            }
            else
            {
                ClearCommentsFromList(element.DetailNodes);
                ClearCommentsFromList(element.Nodes);
            }

        }
        /// <summary>
        /// Returns the generated code of the element's child nodes only, from a clone, so stripping
        /// comments never alters the live tree. An element with no children yields an empty string,
        /// so two empty Ifs compare equal.
        /// </summary>
        private static string GenerateNodes(LanguageElement element, bool includeComments)
        {
            if (element == null || element.NodeCount == 0)
                return string.Empty;
            LanguageElement clone = element.Clone() as LanguageElement;
            if (clone == null)
                return string.Empty;
            // Wraps the clone's children in an ElementList so they are generated together without
            // the element that owned them.
            ElementList snippetContainer = new ElementList(clone.Nodes, true);
            if (!includeComments)
                ConditionalsHelper.ClearCommentsFromList(snippetContainer.Nodes);
            return SolriNex.Language.GenerateElement(snippetContainer);
        }

        /// <summary>
        /// Two Ifs match when their comment-free body text matches, both have or both lack an else
        /// part, and the else bodies' text matches. Null on either side never matches.
        /// </summary>
        private static bool StatementsAreEqual(If first, If second)
        {
            if (first == null || second == null)
                return false;

            bool include = false;
            string firstStatement = GenerateNodes(first, include);
            string secondStatement = GenerateNodes(second, include);
            if (firstStatement != secondStatement)
                return false;

            bool firstHasElse = (first.ElseStatement != null);
            bool secondHasElse = (second.ElseStatement != null);
            if (firstHasElse != secondHasElse)
                return false;

            string firstElseStatement = (first.ElseStatement != null ? GenerateNodes(first.ElseStatement, include) : string.Empty);
            string secondElseStatement = (second.ElseStatement != null ? GenerateNodes(second.ElseStatement, include) : string.Empty);

            return ((firstStatement == secondStatement) &&
                    (firstElseStatement == secondElseStatement));
        }

        private static LanguageElement[] GetTopLevelNodes(LanguageElement[] elements)
        {
            return SourceModelUtils.GetTopLevelNodes(elements);
        }

        /// <summary>
        /// Walks the elements in order, skipping support elements such as comments, and collects
        /// Ifs that match the first If found. The first non-If or mismatching If stops the walk and
        /// clears allStatementsAreEqual, but the Ifs gathered so far are still returned. Example:
        /// If A, comment, If A2 (matching A), return statement gives [A, A2] with the flag false.
        /// </summary>
        private static If[] FilterEqualIfStatements(LanguageElement[] elements, out bool allStatementsAreEqual)
        {
            allStatementsAreEqual = true;
            if (elements == null)
                return null;
            ArrayList equalIfStatements = new ArrayList();
            If activeIf = null;
            for (int i = 0, lenElements = elements.Length; i < lenElements; i++)
            {
                LanguageElement element = elements[i];
                /* Skip all support elements, like comments. */
                if (element is SupportElement)
                    continue;

                if (!(element is If))
                {
                    allStatementsAreEqual = false;
                    break;
                }
                if (activeIf == null)
                {
                    activeIf = element as If;
                    equalIfStatements.Add(element);
                    continue;
                }
                if (ConditionalsHelper.StatementsAreEqual(activeIf, element as If))
                    equalIfStatements.Add(element);
                else
                {
                    allStatementsAreEqual = false;
                    break;
                }
            }
            return (If[])equalIfStatements.ToArray(typeof(If));
        }

        /// <summary>
        /// Returns the node at the point if it is a statement, otherwise its nearest enclosing
        /// statement or variable cast to Statement. An empty point or no node gives null.
        /// </summary>
        private static Statement GetStatement(SourcePoint point)
        {
            if (point.IsEmpty)
                return null;
            LanguageElement node = SolriNex.Source.GetNodeAt(point);
            if (node == null)
                return null;
            if (node is Statement)
                return (Statement)node;
            return node.GetParentStatementOrVariable() as Statement;
        }

        /// <summary>
        /// Climbs backwards from the given If while the earlier sibling If matches the current one.
        /// An Else sibling is stepped over to reach the If before it. Returns the earliest If of
        /// that run, or the argument itself when no matching If precedes it. Example: matching
        /// siblings A, B, C called with C returns A. A null argument returns null.
        /// </summary>
        public static If GetTopEqualConditional(If conditional)
        {
            If previousIf;
            for (If parentConditional = conditional; parentConditional != null; parentConditional = previousIf)
            {
                LanguageElement previousElement = parentConditional.PreviousCodeSibling;
                previousIf = previousElement as If;
                if (previousElement != null && previousElement is Else)
                    previousIf = previousElement.PreviousCodeSibling as If;
                if (previousIf == null || !ConditionalsHelper.StatementsAreEqual(parentConditional, previousIf))
                    return parentConditional;
            }
            return null;
        }

        /// <summary>
        /// Returns the run containing the given If, starting from its topmost member and moving
        /// forward, stepping over Else siblings. Each later If is compared with the argument, not
        /// with its neighbour, and the first non-If or non-matching sibling ends the run.
        /// </summary>
        public static If[] GetSiblingEqualConditionals(If conditional)
        {
            if (conditional == null)
                return null;
            ArrayList result = new ArrayList();
            If current = GetTopEqualConditional(conditional);
            result.Add(current);
            while (current != null)
            {
                LanguageElement next = current.NextCodeSibling;
                if (next != null && next is Else)
                    current = next.NextCodeSibling as If;
                else
                    current = next as If;
                if (current == null || !ConditionalsHelper.StatementsAreEqual(current, conditional))
                    break;
                result.Add(current);
            }
            return (If[])result.ToArray(typeof(If));
        }

        /// <summary>
        /// Collects the matching Ifs directly before the argument, inserting each at the front so
        /// the array reads in source order. This search does not step over an Else, and the
        /// argument itself is left out.
        /// </summary>
        public static If[] GetPreviousEqualConditionals(If conditional)
        {
            ArrayList resultList = new ArrayList();
            If parentConditional = conditional;
            while (parentConditional != null)
            {
                parentConditional = parentConditional.PreviousCodeSibling as If;
                if (parentConditional == null || !ConditionalsHelper.StatementsAreEqual(parentConditional, conditional))
                    break;
                resultList.Insert(0, parentConditional);
            }
            return (If[])resultList.ToArray(typeof(If));
        }

        /// <summary>
        /// Null or empty gives false; a single If gives true; otherwise every If must match the
        /// first.
        /// </summary>
        public static bool ConditionsAreEqual(If[] conditionals)
        {
            if (conditionals == null || conditionals.Length == 0)
                return false;
            If activeConditional = conditionals[0];
            for (int i = 1, lenConditionals = conditionals.Length; i < lenConditionals; i++)
            {
                if (!ConditionalsHelper.StatementsAreEqual(activeConditional, conditionals[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs FilterEqualIfStatements over the top-level nodes of the editor selection. With
        /// nothing selected it returns null and the flag stays false.
        /// </summary>
        public static If[] FilterEqualIfStatementsForSelection(out bool allStatementsAreEqual)
        {
            allStatementsAreEqual = false;
            LanguageElement[] selectedNodes = SolriNex.Source.GetSelectedNodes();
            return (selectedNodes == null || selectedNodes.Length == 0 ? null
                : ConditionalsHelper.FilterEqualIfStatements(ConditionalsHelper.GetTopLevelNodes(selectedNodes), out allStatementsAreEqual));
        }

        /// <summary>
        /// The first selected node is the start when it is an If; otherwise the If at the start of
        /// the logical range is looked up.
        /// </summary>
        public static If[] GetEqualConditonsInSelection(TextViewSelection selection)
        {
            if (selection == null)
                return null;
            If ifParent = SolriNex.Source.FirstSelectedNode as If;
            SourceRange selectRange = selection.Range.LogicalRange;
            if (ifParent == null)
                return ConditionalsHelper.GetEqualConditionsInRange(selectRange);
            else
                return ConditionalsHelper.GetEqualConditionsInRange(selectRange, ifParent);
        }

        public static If[] GetEqualConditionsInRange(SourceRange range)
        {
            if (range.IsEmpty)
                return null;
            If startConditional = GetStatement(range.Start) as If;
            if (startConditional == null)
                return null;
            return ConditionalsHelper.GetEqualConditionsInRange(range, startConditional);
        }

        /// <summary>
        /// Walks forward from startCondition until a sibling begins at or after the range end,
        /// adding each If that lies wholly inside the range. A sibling before the end that is not
        /// an If, or does not match startCondition, makes the whole call return null, so the result
        /// is all-or-nothing.
        /// </summary>
        private static If[] GetEqualConditionsInRange(SourceRange range, If startCondition)
        {
            ArrayList ifStatementsOut = new ArrayList();
            If ifOut;
            for (If ifStatementIn = startCondition; ifStatementIn != null; ifStatementIn = ifOut)
            {
                if (range.Contains(ifStatementIn.Range))
                    ifStatementsOut.Add(ifStatementIn);
                LanguageElement nextCandidate = ifStatementIn.NextCodeSibling;
                if (nextCandidate == null || nextCandidate.Range.Start >= range.End)
                    break;
                else
                {
                    ifOut = nextCandidate as If;
                    if (ifOut == null || !ConditionalsHelper.StatementsAreEqual(startCondition, ifOut))
                        return null;
                }
            }
            return (If[])ifStatementsOut.ToArray(typeof(If));
        }

        /// <summary>
        /// Counts method call and method reference expressions among all sub-expressions; null
        /// counts as zero.
        /// </summary>
        private static int GetMethodCallsCount(Expression element)
        {
            int count = 0;
            if (element == null)
                return count;
            foreach (LanguageElement language in element.AllExpressions)
            {
                if (language is MethodCallExpression || language is MethodReferenceExpression)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Keeps the original when simplifying changes the number of method calls or references, so
        /// calls in the condition are neither added nor dropped. Example: 2 calls before and 1
        /// after returns the input unchanged.
        /// </summary>
        public static Expression GetSimplifiedExpressionIfNeeded(Expression lCurrentExpression)
        {
            int methodCallsCount1 = ConditionalsHelper.GetMethodCallsCount(lCurrentExpression);
            Expression scriptExpression = lCurrentExpression.Simplify();
            int methodCallsCount2 = ConditionalsHelper.GetMethodCallsCount(scriptExpression);
            if (methodCallsCount1 != methodCallsCount2)
                return lCurrentExpression;
            return scriptExpression;
        }
    }
}
