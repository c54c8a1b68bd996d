using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
    /// <summary>
    /// Finds the assignments of a variable in a member and tells which of them can start a new
    /// variable (split points).
    /// </summary>
    internal sealed class AssignmentQualifier
    {
        private AssignmentQualifier() { }

        /// <summary>
        /// The assignment that writes the reference: the assignment statement or expression whose
        /// left side it is, or the out or ref argument that passes it; else null.
        /// </summary>
        static LanguageElement GetAssignment(LanguageElement reference)
        {
            LanguageElement parent = reference.Parent;
            if (parent is Assignment)
            {
                Expression leftSide = ((Assignment)parent).LeftSide;
                return leftSide != null && leftSide.Range == reference.Range ? parent : null;
            }
            if (parent is AssignmentExpression)
            {
                Expression leftSide = ((AssignmentExpression)parent).LeftSide;
                return leftSide != null && leftSide.Range == reference.Range ? parent : null;
            }
            ArgumentDirectionExpression argument = parent as ArgumentDirectionExpression;
            if (argument != null && (argument.Direction == ArgumentDirection.Out || argument.Direction == ArgumentDirection.Ref))
                return argument;
            return null;
        }

        /// <summary>
        /// An AssignmentDescription for the initialized declaration and for each assignment among
        /// the references, in their order. An assignment is a split point when it gives the
        /// variable a value that does not read the old one (a ref argument and a compound or
        /// self-reading assignment read it); with considerReassignments every assignment is one.
        /// </summary>
        public static ArrayList GetAssignmentDescriptions(LanguageElement member, LanguageElement declaration, ArrayList references, bool considerReassignments)
        {
            ArrayList result = new ArrayList();
            if (member == null || declaration == null)
                return result;
            if (declaration is InitializedVariable)
                result.Add(new AssignmentDescription(declaration, true));
            if (references == null)
                return result;
            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i] as LanguageElement;
                if (reference == null || reference == declaration)
                    continue;
                LanguageElement assignment = GetAssignment(reference);
                if (assignment == null)
                    continue;
                bool readsOldValue;
                if (assignment is ArgumentDirectionExpression)
                    readsOldValue = ((ArgumentDirectionExpression)assignment).Direction == ArgumentDirection.Ref;
                else
                    readsOldValue = InformationUtils.IsReassignment(assignment, references);
                result.Add(new AssignmentDescription(assignment, considerReassignments || !readsOldValue));
            }
            return result;
        }
    }
}
