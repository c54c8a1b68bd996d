/*
 * Static helpers for inferring types around lambdas and anonymous methods. They sort expressions
 * into lambda or anonymous method, implicitly or explicitly typed, and collect declared parameter
 * types. Some helpers find the delegate behind a context type, either directly or inside
 * Expression<T>, and read that delegate's parameter and return types. Another activates a lambda
 * by putting supplied types on its parameters, and another infers the expression whose type is the
 * lambda's result. All resolution goes through ResolveExpression; overloads without a resolver use
 * ParserServices.SourceTreeResolver.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
    public sealed class TypeInferenceHelper {
        #region Constructors
        /// <summary>
        /// The private constructor prevents instances; every member is static.
        /// </summary>
        private TypeInferenceHelper() {
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Unwraps a LINQ expression tree type: for Expression&lt;Func&lt;int, bool&gt;&gt;, the
        /// first type parameter's activated type Func&lt;int, bool&gt; is resolved and returned
        /// when it is a delegate. Anything that is not Expression`1 gives null.
        /// </summary>
        private static IDelegateElement GetDelegateTypeFromExpression(ISourceTreeResolver resolver, ITypeElement contextType) {
            if (contextType == null) {
                return null;
            }

            if (contextType.Is(resolver, "System.Linq.Expressions.Expression`1")) {
                ITypeParameterCollection typeParameters = contextType.TypeParameters;
                if (typeParameters == null || typeParameters.Count == 0) {
                    return null;
                }

                ITypeParameter typeParameter = typeParameters[0];
                if (typeParameter == null) {
                    return null;
                }

                ITypeReferenceExpression actualType = typeParameter.ActivatedType;
                return GetDeclaration(resolver, actualType) as IDelegateElement;
            }
            return null;

        }
        /// <summary>
        /// Replaces both ref arguments. element becomes its common-type reduction, or null if that
        /// is not an expression. types becomes a new collection of the reduced entries, dropping
        /// any that do not reduce to a type reference, so it can come back shorter.
        /// </summary>
        private static void ReduceToCommonType(ref IExpression element, ref ITypeReferenceExpressionCollection types) {
            element = SourceModelUtils.ReduceToCommonType(element) as IExpression;

            if (types == null) {
                return;
            }

            ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
            int count = types.Count;
            for (int i = 0; i < count; ++i) {
                ITypeReferenceExpression expression = SourceModelUtils.ReduceToCommonType(types[i]) as ITypeReferenceExpression;
                if (expression != null) {
                    result.Add(expression);
                }
            }
            types = result;
        }
        #region GetLambdaExpression
        /// <summary>
        /// Returns the first child that is not null and not a parameter, which is the body x.Name
        /// in x =&gt; x.Name. If that child is not an expression, the result is null rather than a
        /// later child.
        /// </summary>
        private static IExpression GetLambdaExpression(IElementCollection children) {
            if (children == null) {
                return null;
            }

            int count = children.Count;
            for (int i = 0; i < count; ++i) {
                IElement element = children[i];
                if (element == null) {
                    continue;
                }
                if (element is IParameterElement) {
                    continue;
                }

                return element as IExpression;
            }

            return null;
        }

        /// <summary>
        /// Walks depth first in source order. It recurses only into children that are statements,
        /// so return statements nested inside non-statement children are not collected.
        /// </summary>
        private static void GetReturnStatements(IElementCollection result, IElementCollection children) {
            if (result == null || children == null) {
                return;
            }

            int count = children.Count;
            for (int i = 0; i < count; ++i) {
                IElement element = children[i];
                if (element is IReturnStatement) {
                    result.Add(element);
                }
                else if (element is IStatement) {
                    GetReturnStatements(result, element.Children);
                }
            }
        }

        // A lambda expression's body can contain
        // Expressions:
        // - x => x
        // - x => x.Name
        // Or a block of statements.
        // - x => { return ... }
        private static IExpression GetLambdaReturnExpression(IElementCollection children) {
            // This method looks for a return statement within a block of statements.

            IElementCollection returnStatements = new IElementCollection();
            GetReturnStatements(returnStatements, children);
            if (returnStatements.Count == 0) {
                return null;
            }

            // Only the first return found decides the result; later returns are ignored, so they
            // do not affect the inferred type.
            IReturnStatement returnStatement = returnStatements[0] as IReturnStatement;
            if (returnStatement == null) {
                return null;
            }

            return returnStatement.Expression;
        }
        #endregion
        #endregion
        #region Static Methods
        #region CreateTypeReference
        /// <summary>
        /// Builds an unqualified reference named after the type parameter, for example T. It is
        /// parented like the parameter so that it resolves in the same scope.
        /// </summary>
        public static ITypeReferenceExpression CreateTypeReference(ITypeParameter typeParameter) {
            if (typeParameter == null) {
                return null;
            }

            LiteTypeReferenceExpression typeRef = new LiteSimpleTypeReferenceExpression(typeParameter.Name);
            typeRef.SetParent(typeParameter.Parent);

            return typeRef;
        }
        #endregion
        /// <summary>
        /// Existing type references pass through unchanged. Type declarations are wrapped in a new
        /// reference parented like the declaration, and every other element gives null.
        /// </summary>
        public static ITypeReferenceExpression ConvertToTypeReference(IElement element) {
            if (element is ITypeReferenceExpression) {
                return (ITypeReferenceExpression)element;
            }

            if (element is ITypeElement) {
                ITypeReferenceExpression reference = LiteModelUtils.CreateTypeReference((ITypeElement)element);
                IElementModifier modifier = (IElementModifier)reference;
                modifier.SetParent(element.Parent);

                return reference;
            }
            return null;
        }
        #region ContainsTypeParameter
        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, ITypeParameter xj) {
            return ContainsTypeParameter(inputTypes, xj.Name);
        }
        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, ITypeReferenceExpression xj) {
            return ContainsTypeParameter(inputTypes, xj.Name);
        }
        /// <summary>
        /// True when any input type is a bare reference with this name, by the rule in
        /// IsTypeParameter; null or empty input gives false.
        /// </summary>
        public static bool ContainsTypeParameter(ITypeReferenceExpressionCollection inputTypes, string name) {
            if (inputTypes == null || inputTypes.Count == 0) {
                return false;
            }
            int count = inputTypes.Count;
            for (int i = 0; i < count; ++i) {
                ITypeReferenceExpression typeReference = inputTypes[i];

                if (IsTypeParameter(typeReference, name)) {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region IsTypeParameter
        public static bool IsTypeParameter(ITypeReferenceExpression outputType, ITypeParameter xi) {
            return IsTypeParameter(outputType, xi.Name);
        }
        public static bool IsTypeParameter(ITypeReferenceExpression outputType, ITypeReferenceExpression xi) {
            return IsTypeParameter(outputType, xi.Name);
        }
        public static bool IsTypeParameter(ITypeReferenceExpression outputType, string name) {
            if (outputType == null || name == null) {
                return false;
            }
            // Matches only unqualified references, with no Source, whose name equals the given one
            // exactly with case taken into account: T matches "T", but X.T does not.
            return (outputType.Source == null) && (outputType.Name == name);
        }
        #endregion
        #region IsLambdaExpression
        public static bool IsLambdaExpression(IExpression e) {
            return (e != null) && (e.ElementType == LanguageElementType.LambdaExpression);
        }
        #endregion
        #region IsImplicitlyTypedLambdaExpression
        /// <summary>
        /// GetParameterTypes skips implicitly typed parameters, so x =&gt; x gives no types and
        /// counts as implicit. A lambda with no parameters, () =&gt; 1, also gives zero types and
        /// so counts as implicitly typed here.
        /// </summary>
        public static bool IsImplicitlyTypedLambdaExpression(IExpression e) {
            if (e == null) {
                return false;
            }
            if (e.ElementType != LanguageElementType.LambdaExpression) {
                return false;
            }

            ITypeReferenceExpressionCollection parameterTypes;
            parameterTypes = GetLambdaArgumentTypes(e);
            return (parameterTypes == null) || (parameterTypes.Count == 0);
        }
        public static bool IsImplicitlyTypedParameter(IParameterElement parameter) {
            return (parameter != null) && (parameter.ElementType == LanguageElementType.LambdaImplicitlyTypedParam);
        }
        /// <summary>
        /// Null counts as implicit. Otherwise the reference must have no Source, an empty or null
        /// name and no TypeReferenceType. Any named or qualified reference is explicit.
        /// </summary>
        public static bool IsImplicitTypeReference(ITypeReferenceExpression type) {
            if (type != null) {
                return (type.Source == null) &&
                    ((type.Name == null) || (type.Name.Length == 0)) &&
                    (type.TypeReferenceType == TypeReferenceType.None);
            }
            return true;
        }
        #endregion
        #region IsExplicitlyTypedLambdaExpression
        /// <summary>
        /// For example, (int x) =&gt; x yields one parameter type, so it is explicitly typed.
        /// </summary>
        public static bool IsExplicitlyTypedLambdaExpression(IExpression e) {
            if (e == null) {
                return false;
            }
            return IsLambdaExpression(e) && !IsImplicitlyTypedLambdaExpression(e);
        }
        #endregion
        #region IsAnonymousMethod
        /// <summary>
        /// Lambdas are excluded explicitly, so a lambda that also implements
        /// IAnonymousMethodExpression is never treated as an anonymous method here.
        /// </summary>
        public static bool IsAnonymousMethod(IExpression e) {
            return (e as IAnonymousMethodExpression) != null && !IsLambdaExpression(e);
        }
        #endregion
        #region IsImplicitlyTypedAnonymousMethod
        /// <summary>
        /// Tests ElementType rather than the interface, the same way the lambda check does. A
        /// method with no declared parameter types counts as implicit.
        /// </summary>
        public static bool IsImplicitlyTypedAnonymousMethod(IExpression e) {
            if (e == null) {
                return false;
            }
            if (e.ElementType != LanguageElementType.AnonymousMethodExpression) {
                return false;
            }

            ITypeReferenceExpressionCollection parameterTypes;
            parameterTypes = GetAnonymousMethodArgumentTypes(e);
            return (parameterTypes == null) || (parameterTypes.Count == 0);
        }
        #endregion
        #region IsExplicitlyTypedAnonymousMethod
        public static bool IsExplicitlyTypedAnonymousMethod(IExpression e) {
            return IsAnonymousMethod(e) && !IsImplicitlyTypedAnonymousMethod(e);
        }
        #endregion
        /// <summary>
        /// Method groups are never recognized: false is returned for every input.
        /// </summary>
        public static bool IsMethodGroup(IExpression e) {
            return false;
        }
        #region IsReferenceType
        public static bool IsReferenceType(ITypeReferenceExpression ue) {
            return IsReferenceType(ParserServices.SourceTreeResolver, ue);
        }
        /// <summary>
        /// An unresolved type is treated as a reference type. Among resolved types, only
        /// enumerations and structs count as value types.
        /// </summary>
        public static bool IsReferenceType(ISourceTreeResolver resolver, ITypeReferenceExpression ue) {
            ITypeElement type = GetDeclaration(resolver, ue);
            if (type == null) {
                return true;
            }
            return !(type is IEnumerationElement) && !(type is IStructElement);
        }
        #endregion
        #region Lambda and Anonymous Method
        #region GetLambdaOrAnonymousMethodArgumentTypes
        /// <summary>
        /// The lambda check runs first, so a lambda never reaches the anonymous-method branch. Any
        /// other expression gives null.
        /// </summary>
        public static ITypeReferenceExpressionCollection GetLambdaOrAnonymousMethodArgumentTypes(IExpression e) {
            if (IsLambdaExpression(e)) {
                return GetLambdaArgumentTypes(e);
            }
            if (IsAnonymousMethod(e)) {
                return GetAnonymousMethodArgumentTypes(e);
            }
            return null;
        }
        #endregion
        #region Lambda
        #region GetLambdaArgumentTypes
        public static ITypeReferenceExpressionCollection GetLambdaArgumentTypes(IExpression e) {
            ILambdaExpression lambda = e as ILambdaExpression;
            if (lambda == null) {
                return null;
            }
            return GetParameterTypes(lambda.Parameters);
        }
        #endregion
        #region GetLambdaDelegate
        public static IDelegateElement GetLambdaDelegate(ITypeReferenceExpression context) {
            return GetLambdaDelegate(ParserServices.SourceTreeResolver, context);
        }
        /// <summary>
        /// A context that resolves directly to a delegate, such as Func&lt;int&gt;, is used as is.
        /// Otherwise the Expression&lt;T&gt; wrapper is tried, so Expression&lt;Func&lt;int&gt;&gt;
        /// also yields Func&lt;int&gt;.
        /// </summary>
        public static IDelegateElement GetLambdaDelegate(ISourceTreeResolver resolver, ITypeReferenceExpression context) {
            ITypeElement type = GetDeclaration(resolver, context);
            IDelegateElement del = type as IDelegateElement;
            if (del == null) {
                del = GetDelegateTypeFromExpression(resolver, type);
                if (del == null) {
                    return null;
                }
            }

            return del;
        }
        #endregion
        #region ActivateLambdaExpression
        public static IExpression ActivateLambdaExpression(IExpression e, ITypeReferenceExpressionCollection parameterTypes) {
            // The default clones the expression before any parameter types are set.
            return ActivateLambdaExpression(e, parameterTypes, true);
        }
        /// <summary>
        /// Order matters. The source is remembered before reduction; then the expression and the
        /// types are reduced. The expression is cloned if asked, with the clone kept under the
        /// original parent so it resolves in the same scope. Types are assigned by position and
        /// stop at the shorter list: with two parameters and one type, only the first parameter
        /// gets a type.
        /// </summary>
        public static IExpression ActivateLambdaExpression(IExpression e, ITypeReferenceExpressionCollection parameterTypes, bool cloneExpression) {
            if (e == null) {
                return null;
            }

            IExpression source = e;
            ReduceToCommonType(ref e, ref parameterTypes);
            IExpression activated = e;
            if (cloneExpression) {
                activated = e.Clone() as IExpression;
                ((IElementModifier)activated).SetParent(e.Parent);
            }

            // We've got to check if this is an anonymous method vs. lambda.
            IAnonymousMethodExpression anonExp = activated as IAnonymousMethodExpression;
            // An expression that is not an anonymous method expression after reduction cannot be
            // activated, so the result is null.
            if (anonExp == null) {
                return null;
            }
            IParameterElementCollection parameters = anonExp.Parameters;
            if (parameters == null || parameters.Count == 0) {
                // With no parameters there is nothing to assign, and the unreduced, uncloned input
                // is returned.
                return source;
            }

            // Assumes in-order matching.
            int typesCount = parameterTypes == null ? 0 : parameterTypes.Count;
            int paramsCount = parameters.Count;
            for (int i = 0; i < paramsCount; ++i) {
                if (i >= typesCount) {
                    break;
                }

                IParameterElement parameter = parameters[i];
                ITypeReferenceExpression original = parameterTypes[i];

                ITypeReferenceExpression copiedType = null;
                ITypeReferenceExpressionModifier modifier = original as ITypeReferenceExpressionModifier;
                if (modifier != null) {
                    // The parameter gets the result of CreateResolvePoint, not the supplied type
                    // itself. A type without the modifier interface, or a null result, leaves that
                    // parameter unchanged.
                    copiedType = modifier.CreateResolvePoint();
                }
                if (copiedType != null) {
                    parameter.SetType(copiedType);
                }
            }

            return activated;
        }
        #endregion
        #region InferLambdaOrAnonymousMethodReturnType
        #region InferLambdaOrAnonymousMethodReturnTypeExpression
        /// <summary>
        /// A block body wins: x =&gt; { return x.Name; } gives x.Name through its first return
        /// statement. An expression body has no return statements and falls back to the first
        /// non-parameter child, so x =&gt; x.Name also gives x.Name.
        /// </summary>
        public static IExpression InferLambdaOrAnonymousMethodReturnTypeExpression(IExpression e) {
            if (e == null) {
                return null;
            }
            IElementCollection children = e.Children;
            if (children == null || children.Count == 0) {
                return null;
            }
            IExpression lambdaExpression = GetLambdaReturnExpression(children);
            if (lambdaExpression == null) {
                lambdaExpression = GetLambdaExpression(children);
            }

            return lambdaExpression;
        }
        #endregion


        public static IElement InferLambdaOrAnonymousMethodReturnType(IExpression e) {
            return InferLambdaOrAnonymousMethodReturnType(ParserServices.SourceTreeResolver, e);
        }
        /// <summary>
        /// Resolves the inferred body expression; when no body expression is found, the result is
        /// null.
        /// </summary>
        public static IElement InferLambdaOrAnonymousMethodReturnType(ISourceTreeResolver resolver, IExpression e) {
            if (e == null) {
                return null;
            }
            IExpression lambdaExpression = InferLambdaOrAnonymousMethodReturnTypeExpression(e);
            if (lambdaExpression == null) {
                return null;
            }
            return ResolveExpressionType(resolver, lambdaExpression);
        }
        #endregion
        #endregion
        #region Anonymous Method
        #region GetAnonymousMethodArgumentTypes
        public static ITypeReferenceExpressionCollection GetAnonymousMethodArgumentTypes(IExpression e) {
            IAnonymousMethodExpression method = e as IAnonymousMethodExpression;
            if (method == null) {
                return null;
            }
            return GetParameterTypes(method.Parameters);
        }
        #endregion
        #endregion
        #endregion
        #region GetDelegateParameterTypes
        public static ITypeReferenceExpressionCollection GetDelegateParameterTypes(ITypeReferenceExpression t) {
            return GetDelegateParameterTypes(ParserServices.SourceTreeResolver, t);
        }
        /// <summary>
        /// Null when the context resolves to no delegate, directly or through Expression&lt;T&gt;.
        /// Otherwise it is the delegate's declared parameter types, with the same skipping rules as
        /// GetParameterTypes.
        /// </summary>
        public static ITypeReferenceExpressionCollection GetDelegateParameterTypes(ISourceTreeResolver resolver, ITypeReferenceExpression t) {
            if (t == null) {
                return null;
            }

            IDelegateElement del = GetLambdaDelegate(resolver, t);
            if (del == null) {
                return null;
            }

            return GetParameterTypes(del.Parameters);
        }
        #endregion
        #region GetDelegateReturnType
        public static ITypeReferenceExpression GetDelegateReturnType(ITypeReferenceExpression t) {
            return GetDelegateReturnType(ParserServices.SourceTreeResolver, t);
        }
        /// <summary>
        /// The delegate's Type is used as its return type; a non-delegate context gives null.
        /// </summary>
        public static ITypeReferenceExpression GetDelegateReturnType(ISourceTreeResolver resolver, ITypeReferenceExpression t) {
            if (t == null) {
                return null;
            }

            IDelegateElement del = GetLambdaDelegate(resolver, t);
            if (del == null) {
                return null;
            }

            return del.Type;
        }
        #endregion
        #region GetParameterTypes
        /// <summary>
        /// Null, implicitly typed and untyped parameters are skipped, so the result can be shorter
        /// than the parameter list and its positions need not line up with the parameters. A null
        /// list gives null, while an empty list gives an empty collection.
        /// </summary>
        public static ITypeReferenceExpressionCollection GetParameterTypes(IParameterElementCollection parameters) {
            if (parameters == null) {
                return null;
            }

            ITypeReferenceExpressionCollectionImpl types = new ITypeReferenceExpressionCollectionImpl();
            int count = parameters.Count;
            for (int i = 0; i < count; ++i) {
                IParameterElement parameter = parameters[i];
                if (parameter == null || IsImplicitlyTypedParameter(parameter) || parameter.Type == null) {
                    continue;
                }
                types.Add(parameter.Type);
            }

            return types;
        }
        #endregion
        #region GetDeclaration
        public static ITypeElement GetDeclaration(ITypeReferenceExpression reference) {
            return ResolveExpressionType(ParserServices.SourceTreeResolver, reference);
        }
        /// <summary>
        /// Gives the resolved element only when it is a type declaration; other results become
        /// null.
        /// </summary>
        public static ITypeElement GetDeclaration(ISourceTreeResolver resolver, ITypeReferenceExpression reference) {
            return ResolveExpressionType(resolver, reference);
        }
        #endregion
        #region ResolveExpression
        public static IElement ResolveExpression(IExpression expression) {
            return ResolveExpression(ParserServices.SourceTreeResolver, expression);
        }
        #endregion
        #region ResolveExpressionType
        public static ITypeElement ResolveExpressionType(IExpression expression) {
            return ResolveExpressionType(ParserServices.SourceTreeResolver, expression);
        }
        public static ITypeElement ResolveExpressionType(ISourceTreeResolver resolver, IExpression e) {
            return ResolveExpression(resolver, e) as ITypeElement;
        }
        #endregion
        /// <summary>
        /// A null resolver falls back to the global one. Nullable type references go through
        /// ResolveNullable, and a result that is not a type becomes null. Every other expression
        /// goes through the resolver's ResolveExpression.
        /// </summary>
        public static IElement ResolveExpression(ISourceTreeResolver resolver, IExpression expression) {
            if (resolver == null) {
                resolver = ParserServices.SourceTreeResolver;
            }

            if (expression == null) {
                return null;
            }

            ITypeReferenceExpression ue = expression as ITypeReferenceExpression;
            if (ue != null && ue.IsNullable) {
                return resolver.ResolveNullable(ue) as ITypeElement;
            }


            return resolver.ResolveExpression(expression);
        }
        #endregion
    }
}
