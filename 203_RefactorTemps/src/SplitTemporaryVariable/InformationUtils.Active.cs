using System;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.SplitTemporaryVariable
{
    internal sealed partial class InformationUtils
    {
        /// <summary>
        /// The method or accessor whose body holds the element (or that the element is): the scope
        /// in which the variable's references and assignments are looked for.
        /// </summary>
        public static LanguageElement GetActiveMember(LanguageElement element)
        {
            if (element == null)
                return null;
            if (element is Method || element is Accessor)
                return element;
            return element.GetParentMethodOrAccessor();
        }

        /// <summary>
        /// Determines whether the caret is on the target of an assignment: the left side of an
        /// assignment statement or expression, or an out or ref argument.
        /// </summary>
        public static bool CaretIsOnAssignment(LanguageElement active, SourcePoint caret)
        {
            if (active == null)
                return false;
            LanguageElement assignment = GetParentAssignment(active);
            if (assignment is Assignment)
                return ((Assignment)assignment).LeftSide != null && ((Assignment)assignment).LeftSide.Range.Contains(caret);
            if (assignment is AssignmentExpression)
                return ((AssignmentExpression)assignment).LeftSide != null && ((AssignmentExpression)assignment).LeftSide.Range.Contains(caret);
            ArgumentDirectionExpression argument = assignment as ArgumentDirectionExpression;
            return argument != null && (argument.Direction == ArgumentDirection.Out || argument.Direction == ArgumentDirection.Ref)
                && argument.Range.Contains(caret);
        }
    }
}
