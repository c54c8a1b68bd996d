/*
 * Typed list of simplification rules that also runs them until nothing changes. In each pass,
 * Apply sends the current expression through every enabled rule in list order. Each rule receives
 * the previous rule's result, and every replacement is given the parent of the expression it
 * replaces. Passes repeat until a whole pass reports no rule applied, or until a pass cap is
 * reached. Apply and ApplyRecursively differ only in whether each rule's Apply or its
 * ApplyRecursively is called.
 */
using System.Collections.Generic;

using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Engine
{
    public class SimplificationRuleCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Cap on passes in Apply: the loop ends after the 5001st pass even if rules keep reporting
        /// changes.
        /// </summary>
        private const int INT_InfiniteLoopCount = 5000;

        public int Add(SimplificationRule aSimplificationRule)
        {
            return (List.Add(aSimplificationRule));
        }

        /// <summary>
        /// Linear scan comparing with ==; returns -1 when the rule is absent.
        /// </summary>
        public int IndexOf(SimplificationRule aSimplificationRule)
        {
            for (int counter = 0; counter < List.Count; counter++)
            {
                if (this[counter] == aSimplificationRule)
                {
                    return counter;
                }
            }
            return -1;
        }

        public void Insert(int index, SimplificationRule aSimplificationRule)
        {
            List.Insert(index, aSimplificationRule);
        }

        public void Remove(SimplificationRule aSimplificationRule)
        {
            List.Remove(aSimplificationRule);
        }

        /// <summary>
        /// Returns the stored entry that matches the argument with ==, or null; Contains builds on
        /// this result.
        /// </summary>
        public SimplificationRule Find(SimplificationRule aSimplificationRule)
        {
            foreach(SimplificationRule rule in this)
            {
                if (rule == aSimplificationRule)
                    return rule;
            }

            return null;
        }

        public bool Contains(SimplificationRule aSimplificationRule)
        {
            return (Find(aSimplificationRule) != null);
        }

        public Expression Apply(Expression expression)
        {
            return Apply(expression, false);
        }
        public Expression ApplyRecursively(Expression expression)
        {
            return Apply(expression, true);
        }
        public Expression Apply(Expression expression, bool recursively)
        {
            // An empty collection or a null expression returns the input unchanged.
            if (Count == 0 || expression == null)
                return expression;

            Expression result = expression;
            bool done = false;
            int infiniteLoopRestriction = 0;

            while (!done)
            {
                int count = 0;

                for (int counter = 0; counter < Count; counter++)
                {
                    SimplificationRule rule = this[counter];

                    if (rule.Enabled)
                    {
                        bool applied;
                        Expression applyResult;
                        if (!recursively)
                            applyResult = rule.Apply(result, out applied);
                        else
                            applyResult = rule.ApplyRecursively(result, out applied);

                        // A rule may return null or the same instance; only a new, non-null
                        // expression replaces the current result.
                        if ((result != applyResult) && (applyResult != null))
                        {
                            // Save the parent
                            LanguageElement element = result.Parent;

                            result = applyResult;
                            result.SetParent(element);
                        }

                        // The count comes from the applied flag, not from whether the result
                        // changed, so a rule that reports applied while returning the same
                        // expression keeps the loop going.
                        if (applied)
                            count++;
                    }
                }

                infiniteLoopRestriction++;

                // For example, if two rules apply in pass 1, count is 2 and another pass runs; if
                // none apply in pass 2, count is 0 and the loop stops.
                if (count == 0)
                {
                    done = true;
                }

                if (infiniteLoopRestriction > INT_InfiniteLoopCount)
                {
                    done = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The cast succeeds only if every stored item is a SimplificationRule; the typed Add,
        /// Insert and setter keep that true.
        /// </summary>
        public SimplificationRule this[int index]
        {
            get
            {
                return (SimplificationRule)List[index];
            }

            set
            {
                List[index] = value;
            }
        }
    }

}
