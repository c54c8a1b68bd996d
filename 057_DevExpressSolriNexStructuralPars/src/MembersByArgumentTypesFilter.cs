/*
 * Decides whether a member's parameter list can accept a fixed argument list. Apply hands the
 * parameters of any IWithParameters element to CompareParamTypes, which pairs each parameter with
 * an argument by position and signature key. Lambda arguments go through HasLambdaConversion,
 * which resolves the parameter's delegate type and then checks the lambda's parameters and its
 * inferred return type, recursing when the return value is itself a lambda. Other arguments are
 * checked against their pre-resolved types, with a fallback to the matching parameter of an
 * overridden or implemented member. MinMatchTable, CheckExtensionMethod, ArgumentCanBeUnresolved
 * and Mode change how the next Apply calls behave.
 */
using DevExpress.ZenmeRix.Common;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
    public class MembersByArgumentTypesFilter : ElementFilterBase {
        private ISourceTreeResolver _Resolver;
        private IExpressionCollection _Arguments;
        /// <summary>
        /// Maps each argument expression to its resolved type element; it is looked up with the
        /// original argument expression, not the unwrapped one.
        /// </summary>
        private Hashtable _ArgumentTypes;
        private TypeConversionMode _Mode;
        /// <summary>
        /// Maps an argument to a boxed bool; true makes the argument expression itself be passed on
        /// to HasParamConversion.
        /// </summary>
        private Hashtable _MinMatchTable;
        private bool _CheckExtensionMethod;
        /// <summary>
        /// When true, arguments whose type did not resolve are accepted without any conversion
        /// check.
        /// </summary>
        private bool _ArgumentCanBeUnresolved;

        public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments)
            : this(resolver, arguments, TypeConversionMode.ImplicitConversion) {
        }

        /// <summary>
        /// Activated lambdas are cached per (lambda, delegate) pair, so each pair is activated once
        /// per filter instance; a null activation result is cached and returned too.
        /// </summary>
        private LambaInfoCache _LambdaCache = new LambaInfoCache();
        private class LambaInfoCache : Dictionary<DevExpress.ZenmeRix.Common.Tuple<IAnonymousMethodExpression, IDelegateElement>, IAnonymousMethodExpression> {
        }

        public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, TypeConversionMode mode) {
            if (resolver == null)
                throw new ArgumentNullException("resolver");
            _Resolver = resolver;
            _Arguments = arguments;
            _ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(_Resolver, arguments);
            _Mode = mode;
        }
        /// <summary>
        /// Takes a precomputed type table instead of resolving one; with a null table
        /// CompareParamTypes accepts any non-null parameter list.
        /// </summary>
        public MembersByArgumentTypesFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, Hashtable argumentTypes, TypeConversionMode mode) {
            if (resolver == null)
                throw new ArgumentNullException("resolver");
            _Resolver = resolver;
            _Arguments = arguments;
            _ArgumentTypes = argumentTypes;
            _Mode = mode;
        }

        private IAnonymousMethodExpression ActivateLambda(IAnonymousMethodExpression lambda, IDelegateElement delegateElement, 
                                                          ITypeReferenceExpressionCollection types) {
            DevExpress.ZenmeRix.Common.Tuple<IAnonymousMethodExpression, IDelegateElement> key = DevExpress.ZenmeRix.Common.Tuple.New(lambda, delegateElement);
            if (_LambdaCache.ContainsKey(key))
                return _LambdaCache[key];
            IAnonymousMethodExpression result = TypeInferenceHelper.ActivateLambdaExpression(lambda, types) as IAnonymousMethodExpression;
            _LambdaCache.Add(key,result);
            return result;
        }

        private bool HasLambdaConversion(ISourceTreeResolver resolver, IParameterElement parameter, 
                                        IAnonymousMethodExpression lambda, TypeConversionMode mode) {
            // Discards the partial-match flag and goes through the public overload.
            bool partialMatch;
            return HasLambdaConversion(parameter, lambda, mode, out partialMatch);
        }

        private bool HasLambdaConversion(ISourceTreeResolver resolver, IDelegateElement delegateType, 
                                         IAnonymousMethodExpression lambda, TypeConversionMode mode, out bool partialMatch) {
            partialMatch = false;
            if (resolver == null || delegateType == null || lambda == null)
                return false;
            bool isTypedLambdaExpression = TypeInferenceHelper.IsImplicitlyTypedLambdaExpression(lambda);
            bool isAnonymousMethod = TypeInferenceHelper.IsImplicitlyTypedAnonymousMethod(lambda);
            IParameterElementCollection parameters = delegateType.Parameters;
            ITypeReferenceExpressionCollection types = TypeInferenceHelper.GetParameterTypes(parameters);
            ITypeReferenceExpression delegateReturnType = delegateType.Type;
            // Implicitly typed lambdas get parameter types from the delegate by activation before
            // being compared.
            if (isTypedLambdaExpression) 
                lambda = ActivateLambda(lambda, delegateType, types);
            // Implicitly typed anonymous methods skip the parameter comparison and only their
            // return type is checked.
            if (!isAnonymousMethod && !CheckLamdaParameters(resolver, parameters, lambda))
                return false;
            if (!CheckLambdaReturnType(resolver, delegateReturnType, lambda, mode, out partialMatch))
                return false;
            return true;
        }

        /// <summary>
        /// Parameter counts must match, and a null lambda parameter list counts as zero; types must
        /// be equal, not merely convertible. Example: delegate (int, string) against lambda (int x)
        /// gives 2 != 1, so false.
        /// </summary>
        private bool CheckLamdaParameters(ISourceTreeResolver resolver, IParameterElementCollection parameters, IAnonymousMethodExpression lambda) {
            if (resolver == null || parameters == null || lambda == null)
                return false;
            IParameterElementCollection lparameters = lambda.Parameters;
            int lcount = (lparameters == null ? 0 : lparameters.Count);
            int count = parameters.Count;
            if (count != lcount)
                return false;
            for (int i = 0; i < count; i++) {
                IParameterElement p = parameters[i];
                ITypeReferenceExpression ltype = lparameters[i].Type;
                if (!TypeComparer.TypesAreEqual(resolver, p.Type, ltype))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A null expression counts as usable; otherwise only assignments, increments, decrements,
        /// method calls and method references qualify.
        /// </summary>
        private bool CanBeUsedForVoidType(IExpression expr) {
            if (expr == null)
                return true;
            return expr is IAssignmentExpression || expr is IUnaryIncrementExpression || 
                   expr is IUnaryDecrementExpression || expr is IMethodCallExpression || 
                   expr is IMethodReferenceExpression; 
        }

        private bool CheckLambdaReturnType(ISourceTreeResolver resolver, ITypeReferenceExpression type, 
                                           IAnonymousMethodExpression lambda, TypeConversionMode mode, out bool partialMatch) {
            partialMatch = false;
            if (resolver == null || type == null || lambda == null)
                return false;
            IExpression inferredType = TypeInferenceHelper.InferLambdaOrAnonymousMethodReturnTypeExpression(lambda);
            // No inferred return expression means the lambda returns nothing, which fits only a
            // void delegate.
            if (inferredType == null)
                return type == null || ElementFilters.IsVoidTypeRef(type);
            // A lambda returning a lambda requires the target return type to resolve to a
            // delegate, and the check recurses with the same mode.
            if (inferredType is IAnonymousMethodExpression) {
                IAnonymousMethodExpression inferredTypeAsLambda = inferredType as IAnonymousMethodExpression;
                IDelegateElement delegateElement = TypeInferenceHelper.GetLambdaDelegate(resolver, type);
                if (delegateElement == null)
                    return false;
                return HasLambdaConversion(resolver, delegateElement, inferredTypeAsLambda, mode, out partialMatch);
            }
            IElement inferredTypeAsElement = TypeInferenceHelper.ResolveExpression(resolver, inferredType);
            // An inferred return expression that does not resolve is treated like no return value.
            if (inferredTypeAsElement == null)
                return type == null || ElementFilters.IsVoidTypeRef(type);
            if (TypeComparer.HasConversion(resolver, inferredTypeAsElement, type, mode))
                return true;
            // A value-returning body still fits a void delegate, but this case is reported through
            // partialMatch.
            if (type == null || ElementFilters.IsVoidTypeRef(type)) {
                partialMatch = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Strips any number of enclosing parentheses, for example ((x =&gt; x)) yields the lambda.
        /// </summary>
        private IExpression GetInnerExpression(IExpression expr) {
            if (expr == null)
                return null;
            Hashtable expressions = new Hashtable();
            return GetInnerExpression(expressions, expr);
        }

        private IExpression GetInnerExpression(Hashtable expressions, IExpression expr) {
            if (expr == null)
                return null;
            // The table holds the parenthesized nodes already visited, so a repeated node is
            // returned instead of recursing forever.
            if (expressions.ContainsKey(expr))
                return expr;
            IParenthesizedExpression fe = expr as IParenthesizedExpression;
            if (fe != null) {
                IExpression innerExpression = fe.Expression;
                // Empty parentheses are returned as they are.
                if (innerExpression == null)
                    return fe;
                else {
                    expressions.Add(fe, null);
                    return GetInnerExpression(expressions, innerExpression);
                }
            }
            return expr;
        }

        bool CanUseMinMatch(IExpression argument) {
            // A null table or a missing entry both mean the minimum-match rule is off for this
            // argument.
            if (argument == null || _MinMatchTable == null)
                return false;
            object minMatch = _MinMatchTable[argument];
            if (minMatch == null)
                return false;
            return (bool)minMatch;
        }

        private bool CompareParamTypes(IParameterElementCollection parameters, IExpressionCollection arguments, 
                                       Hashtable argumentTypes, TypeConversionMode mode) {
            if (parameters == null)
                return false;
            // A null type table means nothing can be checked, so every parameter list is accepted.
            if (argumentTypes == null)
                return true;
            if (SignatureHelper.IsParameterListEmpty(parameters)) {
                if (arguments == null || arguments.Count == 0)
                    return true;
            }
            // Only parameters drive the loop, so arguments that no parameter picks up are never
            // examined here.
            for (int index = 0; index < parameters.Count; index++) {
                IParameterElement parameter = parameters[index];
                if (parameter == null)
                    return false;
                // The first params array or optional parameter accepts everything after it
                // unchecked. Example: (int a, params object[] rest) with arguments (1, "x", 2)
                // checks only index 0, then returns true at index 1.
                if (parameter.IsParamArray || parameter.IsOptional)
                    return true;
                // The argument is looked up by both its position and this signature key.
                string key = LiteModelUtils.GetSignaturePart(parameter);
                IExpression argument = ArgumentsHelper.GetArgument(arguments, index, key, false);
                if (argument == null)
                    return false;
                TypeConversionMode static_mode = mode;
                // With CheckExtensionMethod set, the first parameter (the extension receiver)
                // always uses implicit conversion, whatever the requested mode.
                if (index == 0 && CheckExtensionMethod)
                    static_mode = TypeConversionMode.ImplicitConversion;
                // Parentheses are removed only to detect lambda arguments.
                IExpression innerArgument = GetInnerExpression(argument);
                IAnonymousMethodExpression lambdaExpression = innerArgument as IAnonymousMethodExpression;
                if (lambdaExpression != null) {
                    if (!HasLambdaConversion(_Resolver, parameter, lambdaExpression, static_mode))
                        return false;
                } else {
                    IElement argType = argumentTypes[argument] as IElement;
                    // A null argument type is still checked unless ArgumentCanBeUnresolved allows
                    // it to pass.
                    if (argType != null || !_ArgumentCanBeUnresolved) {
                        IExpression param = null;
                        if (CanUseMinMatch(argument))
                            param = argument;
                        // If the direct conversion fails, the parameter from the base or interface
                        // member gets a second chance.
                        if (!ArgumentsHelper.HasParamConversion(_Resolver, parameter, argType, param, static_mode) &&
                            !CompareParamFromBaseMember(static_mode, parameter, argType, param))
                            return false;
                    }
                }
            }
            return true;
        }

        private bool CompareParamFromBaseMember(TypeConversionMode mode, IParameterElement parameter, IElement type, IExpression argument) {
            // && binds tighter than ||, so this rejects a null type, a type with no parent, or a
            // parent that is neither a method nor a GenericModifier.
            if (type == null || type.Parent == null || !(type.Parent is IMethodElement) && !(type.Parent is GenericModifier))
                return false;
            IMethodElement method = type.ParentMethod;
            if (method == null)
                return false;
            bool isImplicitInterfaceMember = false;
            // A method that is not an override qualifies only as an interface member: explicit,
            // with Implements expressions, or found by LiteModelUtils.
            if (!method.IsOverride) {
                isImplicitInterfaceMember = method.IsExplicitInterfaceMember ||
                    method.ImplementsExpressions != null && method.ImplementsExpressions.Count > 0 ||
                    LiteModelUtils.IsInterfaceImplementedMember(method, _Resolver);
                if (!isImplicitInterfaceMember)
                    return false;
            }
            // Finds the position of the method parameter whose name equals the argument's name; a
            // null argument leaves it at -1 and the check fails.
            int path = -1;
            for (int i = 0; i < method.Parameters.Count; i++) {
                if (argument != null && method.Parameters[i].Name == argument.Name) {
                    path = i;
                    break;
                }
            }

            if (path < 0)
                return false;
            IMethodElement baseMethod = null;
            // Overrides use the resolver's base member. Interface members use the declaration of
            // the first Implements expression, so an implicit implementation without such
            // expressions ends with no base method and returns false.
            if (!isImplicitInterfaceMember)
                baseMethod = _Resolver.GetBaseMember(method) as IMethodElement;
            else if (method.ImplementsExpressions != null && method.ImplementsExpressions.Count > 0)
                baseMethod = _Resolver.GetDeclaration(method.ImplementsExpressions[0]) as IMethodElement;
            if (baseMethod == null || baseMethod.Parameters.Count < 0)
                return false;
            IParameterElement baseParameter = baseMethod.Parameters[path];
            if (baseParameter == null)
                return false;
            // The parameter is checked against the base parameter's type at the same position,
            // using the same mode and argument.
            return ArgumentsHelper.HasParamConversion(_Resolver, parameter, baseParameter.Type, argument, mode);
        }

        public override bool Apply(IElement element) {
            if (element == null)
                return false;
            // Only elements that carry a parameter list can match.
            if (!(element is IWithParameters))
                return false;
            IWithParameters method = (IWithParameters)element;
            // The current Mode is used, so setting Mode after construction affects later calls.
            return CompareParamTypes(method.Parameters, _Arguments, _ArgumentTypes, _Mode);
        }

        /// <summary>
        /// Resolves the parameter's type to a delegate; a parameter with no type, or a type that is
        /// not a delegate, gives false with partialMatch left false.
        /// </summary>
        public bool HasLambdaConversion(IParameterElement parameter, IAnonymousMethodExpression lambda, TypeConversionMode mode, out bool partialMatch) {
            partialMatch = false;
            if (_Resolver == null || parameter == null || lambda == null)
                return false;
            ITypeReferenceExpression type = parameter.Type;
            if (type == null)
                return false;
            IDelegateElement delegateType = TypeInferenceHelper.GetLambdaDelegate(_Resolver, type);
            if (delegateType == null)
                return false;
            return HasLambdaConversion(_Resolver, delegateType, lambda, mode, out partialMatch);
        }

        /// <summary>
        /// Set this before Apply; null turns the minimum-match rule off for every argument.
        /// </summary>
        public Hashtable MinMatchTable {
            get { return _MinMatchTable; }
            set { _MinMatchTable = value; }
        }

        /// <summary>
        /// Makes the first parameter always use implicit conversion.
        /// </summary>
        public bool CheckExtensionMethod {
            get { return _CheckExtensionMethod; }
            set { _CheckExtensionMethod = value; }
        }

        public TypeConversionMode Mode {
            get { return _Mode; }
            set { _Mode = value; }
        }

        public bool ArgumentCanBeUnresolved{ 
            get { return _ArgumentCanBeUnresolved; }  
            set { _ArgumentCanBeUnresolved = value; } 
        }
    }
    
}
