/*
 * Reports whether an if statement qualifies, based on its own shape and on what executes right
 * after it. Structural filters come first: a condition, a non-empty body, no else, no enclosing
 * Block, and a delimited block in a parent statement. Outside a loop, the next statement found
 * within the member must be a return, be absent, or sit in a finally block. Inside a loop, the
 * language must have a continue statement and the next statement within the loop must be a
 * continue or absent. GetNextStatementToExecute finds that statement by climbing parents through
 * GetNextCodeSibling.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;


namespace FensaRia
{
    internal class ReplaceNestedConditional : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IIfStatement active = element as IIfStatement;
            if (active == null)
                return false;

            if (active.Condition == null)
                return false;

            // An element typed as a do or while loop is rejected even though it is seen as
            // IIfStatement.
            if (active.ElementType == LanguageElementType.DoStatement || active.ElementType == LanguageElementType.While)
                return false;

            if (active.CodeChildren.Count == 0)
                return false;

            if (active.HasElseStatement)
                return false;

            // Any enclosing Block element rules the if out.
            if (active.GetParent(LanguageElementType.Block) != null)
                return false;

            IStatement activeParentStatement = active.Parent as IStatement;
            // When the parent is a statement, it must use a delimited block.
            if (activeParentStatement != null && activeParentStatement.HasDelimitedBlock == false)
                return false;

            int statementsCount = GetStatementsCount(active);
            IStatement firstStatement = GetFirstStatement(active);
            // If AllChildren holds exactly one statement and it is a return or continue, the if is
            // rejected.
            if (statementsCount == 1)
            {
                if (firstStatement is IReturnStatement || firstStatement is IContinueStatement)
                    return false;
            }

            IElement parentLoop = GetParentLoop(active);
            if (parentLoop == null)
            {
                IElement scope = active.ParentMember;
                IElement nextToExecute = GetNextStatementToExecute(scope, active);
                if (nextToExecute != null)
                {
                    // A next statement whose parent is a finally block does not decide the result,
                    // and the if stays available. Otherwise only a following return qualifies, and
                    // with no next statement at all the if is also available.
                    if (nextToExecute.Parent is IFinallyStatement == false)
                        return nextToExecute is IReturnStatement;
                }
            }
            else
            {
                if (LanguageSupportsContinue(active) == false)
                    return false;

                // The search is bounded by the loop, so reaching the loop's end counts as nothing
                // left to execute.
                IElement nextToExecute = GetNextStatementToExecute(parentLoop, active);
                if (nextToExecute != null && nextToExecute is IContinueStatement == false)
                    return false;
            }

            return true;
        }

        private IStatement GetFirstStatement(IElement element)
        {
            if (element == null)
                return null;

            foreach (IElement child in element.AllChildren)
                if (child is IStatement)
                    return child as IStatement;

            return null;
        }

        /// <summary>
        /// Steps forward from element, taking the next entry in the parent's code children when
        /// element is neither first nor last there, and falling back to NextSibling otherwise. It
        /// keeps stepping past comments, catch and finally clauses. A Block result is replaced by
        /// its first statement when it has one.
        /// </summary>
        private IElement GetNextCodeSibling(IElement element)
        {
            if (element == null)
                return null;

            IElement current = element;

            do
            {
                IElement parent = current.Parent;
                if (parent == null)
                    return null;

                IElementCollection siblings = parent.CodeChildren;
                int index = siblings.IndexOf(current);

                if (index > 0 && index < siblings.Count - 1)
                {
                    index++;
                    current = siblings[index];
                }
                else
                {
                    current = current.NextSibling;
                }
            }
            while (current != null && (current is Comment || current is ICatchStatement || current is IFinallyStatement));

            if (current != null && current.ElementType == LanguageElementType.Block)
            {
                IElement firstStatement = GetFirstStatement(current);
                if (firstStatement != null)
                    current = firstStatement;
            }

            return current;
        }

        /// <summary>
        /// The loop the element stands in, within its member; null outside any loop.
        /// </summary>
        private IElement GetParentLoop(IElement element)
        {
            for (IElement parent = element.Parent; parent != null && !(parent is IMemberElement); parent = parent.Parent)
                if (parent is IForStatement || parent is IForEachStatement || parent is IWhileStatement || parent is IDoStatement)
                    return parent;
            return null;
        }

        /// <summary>
        /// When element has no next code sibling, climbs to its parent and tries again. Reaching
        /// scope, a method or the root gives null, meaning nothing executes after element within
        /// scope.
        /// </summary>
        private IElement GetNextStatementToExecute(IElement scope, IElement element)
        {
            if (scope == null || element == null)
                return null;

            IElement current = element;

            IElement nextCodeSibling = GetNextCodeSibling(current);
            while (nextCodeSibling == null)
            {
                IElement parent = current.Parent;
                if (parent == null || parent == scope || parent is IMethodElement)
                    return null;

                nextCodeSibling = GetNextCodeSibling(parent);
                current = parent;
            }

            IElement result = nextCodeSibling;

            return result;
        }

        private int GetStatementsCount(IElement element)
        {
            int count = 0;
            if (element == null)
                return count;

            foreach (IElement child in element.AllChildren)
            {
                if (child is IStatement)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// The language counts as supporting continue when its language ID yields non-empty
        /// continue statement text.
        /// </summary>
        private bool LanguageSupportsContinue(IElement element)
        {
            if (element == null)
                return false;

            string language = SolriNex.Language.GetLanguageID(element);
            string statement = SolriNex.Language.GetContinueStatement(language);

            return statement != null && statement.Length > 0;
        }
    }
}
