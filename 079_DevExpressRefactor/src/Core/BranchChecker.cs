/*
 * Decides whether the two branches of a condition each yield a boolean literal, and whether their
 * syntax trees match apart from the values of those literals. BranchIsValid accepts a branch whose
 * element is a boolean literal expression, a return of one, or an assignment of one.
 * StructuresAreEqual walks both element trees in step with SourceTreeEnumerator. It compares
 * element type, detail and child node counts, and either names or primitive values, and it lets
 * boolean literal values differ. GetInvertedBoolArgumentNumbers gathers the boolean literals of
 * each branch in tree order and reports the positions where their values disagree. Every member is
 * static and no state is shared.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using System.Windows.Forms;

namespace DevExpress.Refactor.Core {
    class BranchChecker {
        /// <summary>
        /// Accepts a branch whose element is a MethodCall with exactly one argument, and that
        /// argument must be a boolean literal.
        /// </summary>
        static bool IsValidMethodCall(ConditionBranch branch) {
            if (branch.Element == null || !(branch.Element is MethodCall))
                return false;
            MethodCall methodCall = (MethodCall)branch.Element;
            if (methodCall.Arguments.Count != 1)
                return false;
            Expression arg = methodCall.Arguments[0];
            return (arg is PrimitiveExpression) && ((PrimitiveExpression)arg).IsBooleanLiteral;
        }
        /// <summary>
        /// Same test as IsValidMethodCall, but for a MethodCallExpression element.
        /// </summary>
        static bool IsValidMethodCallExpression(ConditionBranch branch) {
            if (branch.Element == null || !(branch.Element is MethodCallExpression))
                return false;
            MethodCallExpression methodCall = (MethodCallExpression)branch.Element;
            if (methodCall.Arguments.Count != 1)
                return false;
            Expression arg = methodCall.Arguments[0];
            return (arg is PrimitiveExpression) && ((PrimitiveExpression)arg).IsBooleanLiteral;
        }
        /// <summary>
        /// Accepts only an element that is itself a boolean literal.
        /// </summary>
        static bool IsValidExpression(ConditionBranch branch) {
            if (branch.Element == null || !(branch.Element is Expression))
                return false;
            Expression expression = (Expression)branch.Element;
            return (expression is PrimitiveExpression) && ((PrimitiveExpression)expression).IsBooleanLiteral;
        }
        /// <summary>
        /// Accepts an assignment whose right-hand side is a boolean literal; the assigned target is
        /// not checked here.
        /// </summary>
        static bool IsValidAssignment(ConditionBranch branch) {
            if (branch.Element == null || !(branch.Element is Assignment))
                return false;
            Assignment assignment = (Assignment)branch.Element;
            return assignment.Expression != null && (assignment.Expression is PrimitiveExpression) && ((PrimitiveExpression)assignment.Expression).IsBooleanLiteral;
        }
        /// <summary>
        /// Accepts a return whose value is a boolean literal; a bare return with no expression
        /// fails.
        /// </summary>
        static bool IsValidReturnStatement(ConditionBranch branch) {
            if (branch.Element == null || !(branch.Element is Return))
                return false;
            Return returnStatement = (Return)branch.Element;
            return returnStatement.Expression != null && (returnStatement.Expression is PrimitiveExpression) && ((PrimitiveExpression)returnStatement.Expression).IsBooleanLiteral;
        }
        static bool StructuresAreEqual(SourceTreeEnumerator first, SourceTreeEnumerator second) {
            if (first == null || second == null)
                return false;
            // The enumerators visit the two trees in the same order, so each pass compares
            // elements at matching positions.
            while (first.MoveNext() && second.MoveNext()) {
                LanguageElement firstElement = (first.Current as LanguageElement);
                LanguageElement secondElement = (second.Current as LanguageElement);
                if (firstElement == null || secondElement == null)
                    return false;
                if (firstElement.ElementType != secondElement.ElementType ||
                    firstElement.DetailNodeCount != secondElement.DetailNodeCount ||
                    firstElement.NodeCount != secondElement.NodeCount)
                    return false;
                // Primitives must have the same primitive type. Values must match unless both are
                // boolean literals, so true and false at the same spot still count as equal
                // structure.
                if ((firstElement is PrimitiveExpression) && (secondElement is PrimitiveExpression)) {
                    PrimitiveExpression firstPrimitive = (PrimitiveExpression)firstElement;
                    PrimitiveExpression secondPrimitive = (PrimitiveExpression)secondElement;
                    if ((firstPrimitive.PrimitiveType != secondPrimitive.PrimitiveType) ||
                        (!firstPrimitive.IsBooleanLiteral && !object.Equals(firstPrimitive.PrimitiveValue, secondPrimitive.PrimitiveValue)))
                        return false;
                }
                else if (firstElement.Name != secondElement.Name)
                    return false;
            }
            // Because && short-circuits, second is not advanced in the pass where first runs out.
            // This line asks each enumerator for one more element and rejects the pair when only
            // one of them reports more.
            if (first.MoveNext() != second.MoveNext())
                return false;
            return true;
        }
        public static bool BranchIsValid(ConditionBranch branch) {
            return branch != null && (
                IsValidExpression(branch) ||
                IsValidReturnStatement(branch) ||
                IsValidAssignment(branch)
                );
        }
        /// <summary>
        /// Both branches must pass BranchIsValid; a null branch fails.
        /// </summary>
        public static bool BranchesAreValid(ConditionBranch first, ConditionBranch second) {
            return BranchIsValid(first) && BranchIsValid(second);
        }
        public static bool StructuresAreEqual(ConditionBranch first, ConditionBranch second) {
            if (first == null || second == null || first.Element == null || second.Element == null)
                return false;
            SourceTreeEnumerator firstIterator = new SourceTreeEnumerator(first.Element);
            SourceTreeEnumerator secondIterator = new SourceTreeEnumerator(second.Element);
            return StructuresAreEqual(firstIterator, secondIterator);
        }
        /// <summary>
        /// Consumes the enumerator and keeps the boolean literals in visit order. An element with
        /// no boolean literals gives an empty collection.
        /// </summary>
        public static LanguageElementCollection GetBoolArguments(SourceTreeEnumerator visitor) {
            LanguageElementCollection boolArguments = new LanguageElementCollection();
            while (visitor.MoveNext()) {
                PrimitiveExpression expression = visitor.Current as PrimitiveExpression;
                if (expression != null && expression.IsBooleanLiteral)
                    boolArguments.Add(expression);
            }
            return boolArguments;
        }
        /// <summary>
        /// Indexes count boolean literals only, not all nodes. For example, literals true,false
        /// against false,false give [0]. When the counts differ, only the first Math.Min(count)
        /// pairs are compared.
        /// </summary>
        public static ArrayList GetInvertedBoolArgumentNumbers(ConditionBranch first, ConditionBranch second) {
            ArrayList result = new ArrayList();
            if (first == null || second == null || first.Element == null || second.Element == null)
                return result;
            LanguageElementCollection firstBoolArguments = GetBoolArguments(new SourceTreeEnumerator(first.Element));
            LanguageElementCollection secondBoolArguments = GetBoolArguments(new SourceTreeEnumerator(second.Element));
            int count = Math.Min(firstBoolArguments.Count, secondBoolArguments.Count);
            for (int i = 0; i < count; i++) {
                // The cast assumes that a boolean literal's PrimitiveValue holds a bool.
                bool firstArgValue = (bool)((PrimitiveExpression)firstBoolArguments[i]).PrimitiveValue;
                bool secondArgValue = (bool)((PrimitiveExpression)secondBoolArguments[i]).PrimitiveValue;
                if (firstArgValue != secondArgValue) {
                    result.Add(i);
                }
            }
            return result;
        }
        /// <summary>
        /// True when at least one paired boolean literal differs between the branches.
        /// </summary>
        public static bool HasInvertedBoolArgumentNumbers(ConditionBranch first, ConditionBranch second) {
            ArrayList result = GetInvertedBoolArgumentNumbers(first, second);
            return result != null && result.Count > 0;
        }
    }
}
