/*
 * Decides whether a chain of + or concatenation operators can be rewritten as a string format
 * call. IsAvailable first rejects a chain that directly initializes a const field.
 * CanApplyStringFormat then flattens the chain into operands with GetBinaryExpressionChildren and
 * validates each one through AreValidChildren, IsValidExpressionType and IsValidParent, counting
 * string and char literals as it goes. Finally, it rejects chains placed under an element
 * reference, inside an interface, or already within String.Format arguments.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using FensaRia;
using DevExpress.SolriNex.UserControls;

namespace FensaRia
{
    public partial class UseStringFormatHelper : ContentAvailabilityHelperBase
    {
        /// <summary>
        /// Shorthand for ParserServices.SourceTreeResolver, used when resolving operand types in
        /// the Basic-specific branch of GetBinaryExpressionChildren.
        /// </summary>
        private ISourceTreeResolver Resolver
        {
            get
            {
                return ParserServices.SourceTreeResolver;
            }
        }

        const string STR_SystemString = "System.String";
        /// <summary>
        /// Both names are compared against resolved FullName values; the Int32 one detects numeric
        /// additions in Basic code.
        /// </summary>
        const string STR_SystemInt32 = "System.Int32";

        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IBinaryOperatorExpression binaryExp = element as IBinaryOperatorExpression;
            if (binaryExp == null)
                return false;

            // Only the immediate parent is inspected, so a const field whose initializer is
            // exactly this chain is refused.
            IFieldElement field = binaryExp.Parent as IFieldElement;
            if (field != null && field.IsConst) //can't have non-constant expressions for constants...
                return false;

            return CanApplyStringFormat(binaryExp);
        }

        /// <summary>
        /// Runs every non-null operand through IsValidExpressionType and IsValidParent and fails on
        /// the first rejection. The string-literal tally is written to stringTypesCount only on
        /// success, so a failure leaves it at 0. Null entries are skipped, not rejected.
        /// </summary>
        private bool AreValidChildren(List<IExpression> children, out int stringTypesCount)
        {
            stringTypesCount = 0;
            if (children == null || children.Count == 0)
                return false;

            int currentStringTypesCount = 0;
            for (int i = 0; i < children.Count; i++)
            {
                IExpression child = children[i];
                if (child == null)
                    continue;

                if (!IsValidExpressionType(child, ref currentStringTypesCount))
                    return false;

                if (!IsValidParent(child))
                    return false;
            }
            stringTypesCount = currentStringTypesCount;
            return true;
        }

        private bool CanApplyStringFormat(IBinaryOperatorExpression binaryExp)
        {
            if (binaryExp == null)
                return false;

            if (!IsValidBinaryOperator(binaryExp, false))
                return false;

            List<IExpression> children = GetBinaryExpressionChildren(binaryExp);
            if (children == null)
                return false;

            // At least three operands are required, so "a" + b, which flattens to two operands, is
            // refused.
            if (children.Count < 3)
                return false;

            int stringTypesCount;
            // For example, "Name: " + name + "!" gives three operands with two string literals and
            // passes the next two checks. "a" + "b" + "c" has a count of 3, equal to the operand
            // count, and fails. x + y + z has no literals and fails on a count of 0.
            if (!AreValidChildren(children, out stringTypesCount))
                return false;

            if (children.Count == stringTypesCount)//all sub expressions are primitives.
                return false;

            if (stringTypesCount == 0)//there are no string sub expressions
                return false;

            // Any enclosing element reference expression or interface, at whatever depth, blocks
            // availability.
            if (binaryExp.GetParent(LanguageElementType.ElementReferenceExpression) != null)
                return false;

            if (binaryExp.GetParent(LanguageElementType.Interface) != null)
                return false;

            // This walk runs last and stops at the enclosing member, so a chain passed as a
            // String.Format argument in the same member is not offered again.
            if (IsAlreadyInsideStringFormatCall(binaryExp))
                return false;

            return true;
        }

        /// <summary>
        /// Whether the chain already stands in the arguments of a String.Format call, within its
        /// member.
        /// </summary>
        private bool IsAlreadyInsideStringFormatCall(IBinaryOperatorExpression binaryExp)
        {
            for (IElement parent = binaryExp.Parent; parent != null && !(parent is IMemberElement); parent = parent.Parent)
            {
                if (!(parent is IMethodCallExpression) && !(parent is IMethodCallStatement) || parent.Name != "Format")
                    continue;
                // For String.Format(...), the call's Source is the method reference, and that
                // reference's Source is the qualifier. Its name is matched against String ignoring
                // case, so string.Format also counts.
                IWithSource called = ((IWithSource)parent).Source as IWithSource;
                IExpression source = called == null ? null : called.Source;
                if (source != null && string.Compare(source.Name, "String", StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Flattens a tree of Add or Concat operators into its leaf operands in Children order,
        /// recursing into nested Add or Concat nodes. A node with no children becomes its own
        /// single operand, and a null input gives an empty list.
        /// </summary>
        private List<IExpression> GetBinaryExpressionChildren(IBinaryOperatorExpression exp)
        {
            List<IExpression> result = new List<IExpression>();
            if (exp == null)
                return result;

            if (exp.Children.Count == 0 || exp == null)
            {
                result.Add(exp);
                return result;
            }

            for (int i = 0; i < exp.Children.Count; i++)
            {
                IExpression child = exp.Children[i] as IExpression;
                if (child == null)
                    continue;

                if (child is IBinaryOperatorExpression)
                {
                    IBinaryOperatorExpression infixChild = (IBinaryOperatorExpression)child;
                    // A nested operator of another kind, such as a * b, is kept whole as one
                    // operand rather than split.
                    if (infixChild.BinaryOperator != BinaryOperatorType.Add && infixChild.BinaryOperator != BinaryOperatorType.Concat)
                    {
                        result.Add(child);
                        continue;
                    }

                    // In Basic code, a nested + whose two sides both resolve to System.Int32 is a
                    // numeric sum, so it is added as one operand and the loop stops without
                    // examining later children of this node.
                    if (ParserServices.LanguageService.IsBasic && infixChild.Name == "+")
                    {
                        IExpression leftChildExp = infixChild.LeftSide;
                        IExpression rightChildExp = infixChild.RightSide;

                        IElement leftChild = leftChildExp.Resolve(Resolver);
                        IElement rightChild = rightChildExp.Resolve(Resolver);
                        if (leftChild != null && rightChild != null && leftChild.FullName == STR_SystemInt32 && rightChild.FullName == STR_SystemInt32)
                        {
                            result.Add(child);
                            break;
                        }
                    }

                    result.AddRange(GetBinaryExpressionChildren((IBinaryOperatorExpression)child));
                }
                else
                {
                    result.Add(child);
                }
            }

            return result;
        }

        private bool IsValidAssignmentType(IBinaryOperatorExpression exp)
        {
            if (exp == null)
                return false;

           IElement assignment = exp.GetParent(LanguageElementType.Assignment);
            if (assignment != null)
            {
                IElementReferenceExpression reference = ((IAssignmentStatement)assignment).LeftSide as IElementReferenceExpression;
                return IsValidExpressionType(reference, false);//no reference = no understanding
            }

            assignment = exp.GetParent(LanguageElementType.LocalElementReferenceExpression);
            if (assignment is IVariableDeclarationStatement)
            {
                ITypeReferenceExpression typeOf = ((IVariableDeclarationStatement)assignment).Type;
                if (typeOf != null)
                {
                    typeOf = typeOf.GetElementType();
                    return IsValidExpressionType(typeOf, false);
                }
            }

            assignment = exp.GetParent(LanguageElementType.MethodCallExpression);
            if (assignment != null)
            {
                IMemberElement member = exp.ParentMember;
                if (member is IHasType)
                {
                    ITypeReferenceExpression typeOf = ((IHasType)member).Type;
                    if (typeOf != null)
                    {
                        typeOf = typeOf.GetElementType();
                        return IsValidExpressionType(typeOf, false);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Only Add and Concat operators qualify when checkOtherBinaryTypes is false, which is how
        /// CanApplyStringFormat calls it.
        /// </summary>
        private bool IsValidBinaryOperator(IBinaryOperatorExpression exp, bool checkOtherBinaryTypes)
        {
            if (exp == null)
                return false;

            BinaryOperatorType type = exp.BinaryOperator;
            if (type == BinaryOperatorType.Add || type == BinaryOperatorType.Concat)
                return true;

            if (checkOtherBinaryTypes)
            {
                IExpression leftChild = exp.LeftSide;
                IExpression rightChild = exp.RightSide;
                if ((leftChild == null) || (rightChild == null))
                    return false;

                ITypeElement leftType = leftChild.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                ITypeElement rightType = rightChild.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if ((leftType != null) || (leftType.FullName == STR_SystemString))
                    return false;

                if ((rightType != null) || (rightType.FullName == STR_SystemString))
                    return false;

                return true;
            }

            return false;
        }

        private bool IsValidExpressionType(IExpression exp, bool defaultResult)
        {
            int stringTypeReferencesCount = 0;
            return IsValidExpressionType(exp, ref stringTypeReferencesCount, defaultResult);
        }

        /// <summary>
        /// Convenience overload that keeps the running literal count and treats non-literal
        /// expressions as valid.
        /// </summary>
        private bool IsValidExpressionType(IExpression exp, ref int stringTypeReferencesCount)
        {
            return IsValidExpressionType(exp, ref stringTypeReferencesCount, true);
        }

        /// <summary>
        /// Null is invalid. A string or char literal increments the count and is valid, while any
        /// other literal, such as 42 or true, is invalid. Every non-literal expression returns
        /// defaultResult without being counted.
        /// </summary>
        private bool IsValidExpressionType(IExpression exp, ref int stringTypeReferencesCount, bool defaultResult)
        {
            if (exp == null)
                return false;

            if (exp is IPrimitiveExpression)
            {
                IPrimitiveExpression primExp = (IPrimitiveExpression)exp;
                if (primExp.PrimitiveType == PrimitiveType.String ||
                    primExp.PrimitiveType == PrimitiveType.Char)
                    stringTypeReferencesCount++;
                else
                    return false;
            }

            return defaultResult;
        }

        /// <summary>
        /// Rejects an operand whose direct parent is missing, is a type element, or is a member
        /// access expression; any other parent is accepted.
        /// </summary>
        private bool IsValidParent(IElement element)
        {
            if (element == null)
                return false;

            IElement parent = element.Parent;
            if (parent == null)
                return false;

            if ((parent is ITypeElement) || (parent is IMemberAccessExpression)) return false;

            return true;
        }
    }
}
