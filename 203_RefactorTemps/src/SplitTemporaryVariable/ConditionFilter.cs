using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
    /// <summary>
    /// Keeps the new variable inside the branch of the condition that holds the active assignment:
    /// after the branch the variable may hold the value of either path, so the references there
    /// keep the old variable.
    /// </summary>
    internal sealed class ConditionFilter
    {
        private ConditionFilter() { }

        /// <summary>
        /// The branch that holds the element: the if or else, the case, or the conditional
        /// expression, the nearest one within the member; null outside a condition.
        /// </summary>
        static LanguageElement GetBranch(LanguageElement element)
        {
            for (LanguageElement current = element; current != null; current = current.Parent)
            {
                if (current is Method || current is Accessor)
                    return null;
                if (current is If || current is Else || current is Case || current is ConditionalExpression)
                    return current;
            }
            return null;
        }

        /// <summary>
        /// Turns off the replacement of the references after the branch that holds the active
        /// assignment. inConditionExpression tells whether the assignment is part of a condition
        /// itself (of an if's condition or of a conditional expression).
        /// </summary>
        public static void Execute(LanguageElement activeAssignment, LanguageElement declaration, ArrayList assignmentDescriptions, ArrayList referenceDescriptions, out bool inConditionExpression)
        {
            inConditionExpression = false;
            if (activeAssignment == null || referenceDescriptions == null)
                return;
            LanguageElement branch = GetBranch(activeAssignment.Parent);
            if (branch == null)
                return;
            inConditionExpression = branch is ConditionalExpression || branch.HasInDetails(activeAssignment);
            SourcePoint branchEnd = branch.Range.End;
            for (int index = 0; index < referenceDescriptions.Count; index++)
            {
                ReferenceDescription item = referenceDescriptions[index] as ReferenceDescription;
                if (item == null || item.Reference == null)
                    continue;
                if (item.Reference.Range.Start >= branchEnd)
                    item.MakeReplacement = false;
            }
        }
    }
}
