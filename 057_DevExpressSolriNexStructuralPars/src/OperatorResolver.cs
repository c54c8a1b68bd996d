/*
 * Resolves the type produced by an overloaded unary or binary operator. The public entry points
 * turn the operator expression into an OperatorType and return null when it is None. The operand
 * types and operand expressions go into parallel arrays. For each operand type, GetOperators looks
 * up members under the language's overload name for that operator and arity, keeps only class
 * operators, and lets the shared resolver narrow them by the argument expressions. Results from
 * all types are merged with duplicates dropped, and the element type of the first candidate is
 * resolved and returned.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser {
    internal class OperatorResolver {
        /// <summary>
        /// The one resolver used for member lookup, overload filtering and resolving the chosen
        /// operator's element type; the constructor requires it to be non-null.
        /// </summary>
        private SourceTreeResolver _Resolver;

        public OperatorResolver(SourceTreeResolver resolver) {
            if (resolver == null) {
                throw new ArgumentNullException("resolver");
            }

            _Resolver = resolver;
        }

        #region Private methods
        /// <summary>
        /// checkedOperators is shared across every type in one lookup. An operator found through
        /// both the left and the right type, as when both operands have the same type, is added
        /// only once, at its first position.
        /// </summary>
        private void AddOperators(IElementCollection result, IElementCollection operators, Hashtable checkedOperators) {
            if (result == null || operators == null) {
                return;
            }
            foreach (IElement element in operators) {
                if (!checkedOperators.ContainsKey(element)) {
                    result.Add(element);
                    checkedOperators.Add(element, element);
                }
            }
        }
        /// <summary>
        /// Collects candidates in the order of types, then each type's own order. Returns an empty
        /// collection rather than null when no type contributes any, which is why callers test
        /// Count as well.
        /// </summary>
        private IElementCollection GetOperators(IElement[] types, OperatorType op, IExpressionCollection arguments) {
            if (types == null || types.Length == 0) {
                return null;
            }
            IElementCollection foundOperators = new IElementCollection();
            Hashtable checkedOperators = new Hashtable();
            foreach (IElement type in types) {
                IElementCollection operators = GetOperators(type, op, arguments);
                if (operators != null) {
                    AddOperators(foundOperators, operators, checkedOperators);
                }
            }

            return foundOperators;
        }
        /// <summary>
        /// Turns an empty result into null, so the caller only has to test for null.
        /// </summary>
        private IElementCollection GetOperators(IElement type, OperatorType op, IExpressionCollection arguments) {
            if (type == null || arguments == null) {
                return null;
            }

            IElementCollection result = GetOperatorsFromType(type, op, arguments);
            if (result != null && result.Count > 0) {
                return result;
            }
            return null;
        }
        private IElementCollection GetOperatorsFromType(IElement type, OperatorType op, IExpressionCollection arguments) {
            if (type == null || arguments == null) {
                return null;
            }

            ILanguageService langService = ParserServices.LanguageService;
            // The name depends on the argument count as well as the operator: a unary call passes
            // one argument and a binary call passes two.
            string operatorName = langService.GetOverloadableOperatorName(op, arguments.Count);

            ITypeElement typeElement = type as ITypeElement;
            if (typeElement == null) {
                return null;
            }

            ISourceTreeResolver resolver = _Resolver;

            // A null member collection means the name was not found, and the type has no operators
            // to offer.
            IMemberElementCollection members = typeElement.FindMembers(resolver, operatorName);
            if (members == null) {
                return null;
            }
            IElementCollection operators;
            {
                Predicate<IElement> predicate;
                // Keeps only members marked as class operators, so other members with the same
                // name are dropped.
                predicate = delegate(IElement element) {
                    if (element == null) {
                        return false;
                    }
                    IMethodElement method = element as IMethodElement;
                    return method.IsClassOperator;
                };
                PredicateElementFilter filter;
                filter = new PredicateElementFilter(predicate);
                operators = ElementCollector.Filter(members, filter);
            }

            // The resolver picks the overloads that fit the argument expressions; this is the
            // result for this type.
            return _Resolver.FilterMembers(operators, arguments);
        }
        #endregion
        #region ResolveOperator
        private IElement ResolveOperator(IElement type, OperatorType op, IExpression arg) {
            // Wraps the single operand so the unary and binary cases share one array-based path.
            IElement[] types = new IElement[] { type };
            IExpression[] args = new IExpression[] { arg };
            return ResolveOperator(types, op, args);
        }
        private IElement ResolveOperator(IElement leftType, IElement rightType, OperatorType op, IExpression left, IExpression right) {
            IElement[] types = new IElement[] { leftType, rightType };
            IExpression[] args = new IExpression[] { left, right };
            return ResolveOperator(types, op, args);
        }
        /// <summary>
        /// Null args become an empty argument list. GetOperators then asks for the operator name
        /// with an arity of zero.
        /// </summary>
        private IElement ResolveOperator(IElement[] types, OperatorType op, IExpression[] args) {
            if (types == null) {
                return null;
            }
            LiteExpressionCollection arguments = new LiteExpressionCollection();
            if (args != null) {
                arguments.AddRange(args);
            }
            IElementCollection operators = GetOperators(types, op, arguments);
            if (operators == null || operators.Count == 0) {
                return null;
            }
            // No ranking between candidates: the first one in type order, left operand before
            // right, decides the result.
            IElement result = operators[0];

            // Callers get the resolved element type of the chosen operator, not the operator
            // declaration.
            return _Resolver.ResolveElementType(result);
        }
        #endregion
        public IElement ResolveUnaryOperator(IUnaryOperatorExpression unary, IElement type) {
            if (unary == null) {
                return null;
            }
            // None marks an operator that cannot be overloaded, so there is nothing to resolve.
            OperatorType operatorType = UnaryOperatorExpression.GetOverloadableOperatorType(unary.UnaryOperator);
            if (operatorType == OperatorType.None) {
                return null;
            }
            return ResolveOperator(type, operatorType, unary.Expression);
        }
        public IElement ResolveBinaryOperator(IBinaryOperatorExpression binary, IElement leftType, IElement rightType) {
            if (binary == null) {
                return null;
            }
            // The binary operator is mapped the same way. Both operand types are then searched,
            // left before right.
            OperatorType operatorType = BinaryOperatorExpression.GetOverloadableOperatorType(binary.BinaryOperator);
            if (operatorType == OperatorType.None) {
                return null;
            }
            return ResolveOperator(leftType, rightType, operatorType, binary.LeftSide, binary.RightSide);
        }
    }
}
