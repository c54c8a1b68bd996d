/*
 * Infers generic type arguments for a member call, or a common type for a list of expressions, by
 * collecting bounds in a TypeInferenceContext and then fixing them. The public InferTypes
 * overloads build a context and pass it to the private InferTypes. That method runs FirstPhase
 * once over the arguments, then calls SecondPhase, which repeatedly fixes type variables and
 * re-runs output inference. Exact and lower-bound inference recurse through arrays, pointers and
 * the type arguments of constructed types, and record bounds through AddToBounds. The steps share
 * the context's InferenceStepFailed flag, which a failing step sets.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
namespace DevExpress.SolriNex.StructuralParser {
  public class TypeInference {
    /// <summary>
    /// Compared case-insensitively against FullName in IsArrayInterface, so these names match
    /// regardless of letter case; the backtick suffix marks a type with one generic parameter.
    /// </summary>
    const string STR_ListPath       = "system.collections.generic.IList`1";
    const string STR_CollectionPath = "system.collections.generic.ICollection`1";
    const string STR_EnumerablePath = "system.collections.generic.IEnumerable`1";
    /// <summary>
    /// Filled on first use by the Resolver property; the resolver overload of InferTypes overwrites
    /// it, and the new value stays in use for later calls on this instance.
    /// </summary>
    ISourceTreeResolver _Resolver = null;
    /// <summary>
    /// Caps the recursion of SecondPhase: iteration is checked before it is incremented, so calls
    /// with iteration 0 through 2000 do work and the call with 2001 returns false.
    /// </summary>
    int _MaxIterations = 2000;
    public TypeInference() {}
    /// <summary>
    /// Depth-first search through type and, recursively, its base types for an element whose
    /// FullName equals that of typeToFind. It returns the element found in the hierarchy rather
    /// than typeToFind, so a match keeps the type arguments that type's hierarchy supplies. Returns
    /// null when either input is null or nothing matches.
    /// </summary>
    ITypeElement FindInBaseTypes(ISourceTreeResolver resolver, ITypeElement type, ITypeElement typeToFind) {
      if(type == null || typeToFind == null) {
        return null;
      }
      if(type.FullName == typeToFind.FullName) {
        return type;
      }
      ITypeElement[] baseTypes = type.GetBaseTypes(resolver);
      if(baseTypes == null) {
        return null;
      }
      int n = baseTypes.Length;
      for(int i = 0; i < n; i++) {
        ITypeElement baseType = FindInBaseTypes(resolver, baseTypes[i], typeToFind);
        if(baseType != null) {
          return baseType;
        }
      }
      return null;
    }
    /// <summary>
    /// Checks that vd and ud can take part in exact inference: the names match and both have
    /// parameter lists of the same length, or neither has one. Each position where both sides are
    /// fixed and non-null must agree. LowerBoundInference calls this, and a false result marks the
    /// step as failed.
    /// </summary>
    bool CanApplyExactInference(TypeInferenceContext context, ITypeElement vd, ITypeElement ud) {
      if(!LiteModelUtils.NamesMatch(vd, ud)) {
        return false;
      }
      ITypeParameterCollection vdParams = vd.TypeParameters;
      ITypeParameterCollection udParams = ud.TypeParameters;
      if(vdParams == null && udParams == null) {
        return true;
      }
      if(vdParams == null || udParams == null) {
        return false;
      }
      if(vdParams.Count != udParams.Count) {
        return false;
      }
      int n = vdParams.Count;
      for(int i = 0; i < n; i++) {
        ITypeReferenceExpression vdParam = vdParams[i].ActivatedType;
        ITypeReferenceExpression udParam = udParams[i].ActivatedType;
        // A position where either side is still an unfixed type parameter is skipped, because it
        // is a target for inference, not a constraint.
        if(!context.IsUnfixedTypeParameter(vdParam) && !context.IsUnfixedTypeParameter(udParam)) {
          // Compare types
          if(vdParam != null && udParam != null) {
            if(udParam.IsArrayType && vdParam.IsArrayType) {
              // Compare types if vd and ud are arrays
              udParam = InvertArray(udParam);
              vdParam = InvertArray(vdParam);
              // After inversion only the ranks reported by ArrayRanksAreSame are compared here.
              if(!ArrayRanksAreSame(vdParam, udParam)) {
                return false;
              }
            } else {
              ITypeElement vdParamType = context.GetDeclaration(vdParam);
              ITypeElement udParamType = context.GetDeclaration(udParam);
              if(vdParamType == null || udParamType == null) {
                return false;
              }
              // Non-generic argument types are compared with TypeComparer; generic ones only by
              // FullName, so different type arguments of the same generic type pass this check.
              if(vdParamType.TypeParameters == null || vdParamType.TypeParameters.Count == 0) {
                if(!TypeComparer.TypesAreEqual(Resolver, vdParamType, udParamType)) {
                  return false;
                }
              } else {
                if(vdParamType.FullName != udParamType.FullName) {
                  return false;
                }
              }
            }
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Clones source and applies each rank in list order, each call working on the result of the
    /// previous one. The clone gets source's parent. A null or empty rank list returns source
    /// itself rather than a clone.
    /// </summary>
    ITypeReferenceExpression CreateArrayReference(ITypeReferenceExpression source, ArrayList ranks) {
      if(source == null || ranks == null || ranks.Count == 0) {
        return source;
      }
      ITypeReferenceExpression arrayReference = source.Clone() as ITypeReferenceExpression;
      int n = ranks.Count;
      for(int i = 0; i < n; i++) {
        arrayReference = arrayReference.CreateArrayReference((int)ranks[i]);
      }
      ((IElementModifier)arrayReference).SetParent(source.Parent);
      return arrayReference;
    }
    bool IsArrayInterface(TypeInferenceContext context, ITypeReferenceExpression reference) {
      IElement element = context.GetDeclaration(reference);
      if(element == null) {
        return false;
      }
      string fullName = element.FullName;
      return string.Compare(fullName, STR_ListPath, true) == 0 || string.Compare(fullName, STR_CollectionPath, true) == 0 || string.Compare(fullName, STR_EnumerablePath, true) == 0;
    }
    bool IsPointer(ITypeReferenceExpression reference) {
      return reference.TypeReferenceType == TypeReferenceType.Pointer || reference.TypeReferenceType == TypeReferenceType.Reference;
    }
    bool ArePointers(ITypeReferenceExpression first, ITypeReferenceExpression second) {
      if(first == null || second == null) {
        return false;
      }
      return IsPointer(first) && IsPointer(second);
    }
    bool ArrayRanksAreSame(ITypeReferenceExpression first, ITypeReferenceExpression second) {
      if(first == null || second == null) {
        return false;
      }
      if(!first.IsArrayType && !second.IsArrayType) {
        return true;
      }
      if(!first.IsArrayType || !second.IsArrayType) {
        return false;
      }
      if(first.Rank != second.Rank) {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Only jagged arrays are rebuilt; plain arrays and non-arrays come back unchanged. The ranks
    /// are collected from the outside in, down to the first non-array element, and then passed to
    /// CreateArrayReference. For example, ranks [2, 1] over int are reapplied as rank 2 and then
    /// rank 1 on int.
    /// </summary>
    ITypeReferenceExpression InvertArray(ITypeReferenceExpression reference) {
      if(reference == null || reference.BaseType == null || !reference.BaseType.IsArrayType) {
        return reference;
      }
      ArrayList ranks = new ArrayList();
      ITypeReferenceExpression current = reference;
      while(current != null && current.IsArrayType) {
        ranks.Add(current.Rank);
        current = current.BaseType;
      }
      return CreateArrayReference(current, ranks);
    }
    /// <summary>
    /// Strips array levels from both references until their element types are reached, updating
    /// both refs. Callers pass the parameter-side type as source. If neither is an array, nothing
    /// changes and the result is true. Otherwise the result is true only if the reduced source is
    /// non-null and not an array.
    /// </summary>
    bool ReduceArrays(TypeInferenceContext context, ref ITypeReferenceExpression source, ref ITypeReferenceExpression type) {
      if(source == null || type == null) {
        return false;
      }
      if(!source.IsArrayType && !type.IsArrayType) {
        return true;
      }
      source = InvertArray(source);
      type = InvertArray(type);
      if(source == null || type == null) {
        return false;
      }
      // Example: source IEnumerable<T>, type U[]. The ranks differ, but type is an array and
      // source is an array interface, so type becomes U and source becomes T. Neither is an array
      // on the next pass, so the loop breaks and the result is true.
      while(source != null && type != null) {
        if(source.IsArrayType || type.IsArrayType) {
          if(ArrayRanksAreSame(source, type)) {
            source = source.BaseType;
            type = type.BaseType;
          } else if(type.IsArrayType && IsArrayInterface(context, source)) {
            // U1 is an array type: Mirror the array assignment compatibility rule 
            // by reducing both the argument and parameter types and assuming U[] -> SIList<V> or U[] -> SICollection<V>
            // There is an inference V for which V = U and V[] -> S<V> or V[] -> SC<V>, V[] -> SI<V>
            type = type.BaseType;
            if(source.TypeArguments == null || source.TypeArguments.Count == 0) {
              return false;
            }
            source = source.TypeArguments[0];
          } else {
            break;
          }
        } else {
          break;
        }
      }
      return source != null && !source.IsArrayType;
    }
    /// <summary>
    /// Runs one inference step per argument, pairing it with its parameter type. It stops at the
    /// first argument with no parameter, at the first failed step, or after a params parameter. So
    /// only the first argument matched to a params array takes part, and it uses the array's
    /// element type.
    /// </summary>
    void FirstPhase(TypeInferenceContext context, IExpressionCollection arguments) {
      if(context == null || arguments == null) {
        return;
      }
      int n = arguments.Count;
      for(int i = 0; i < n; i++) {
        context.InferenceStepFailed = false;
        try {
          IExpression expr = arguments[i];
          IParameterElement parameter = context.GetParameterForArgument(expr);
          ITypeReferenceExpression parameterType = context.GetParameterTypeForArgument(expr);
          if(parameter == null && parameterType == null) {
            break;
          }
          if(parameter != null && parameter.IsParamArray && parameterType.IsArrayType) {
            parameterType = parameterType.BaseType;
          }
          if(TypeInferenceHelper.IsExplicitlyTypedLambdaExpression(expr) || TypeInferenceHelper.IsExplicitlyTypedAnonymousMethod(expr) || TypeInferenceHelper.IsMethodGroup(expr)) {
            ExplicitTypeInference(context, expr, parameterType);
          } else {
            OutputTypeInference(context, expr, parameterType);
          }
          if(context.InferenceStepFailed) {
            break;
          }
          if(parameter != null && parameter.IsParamArray) {
            break;
          }
        } finally {
          // Clearing the flag here means it is false on exit, even on an exception, so FirstPhase
          // failures do not reach SecondPhase or the result.
          context.InferenceStepFailed = false;
        }
      }
    }
    /// <summary>
    /// Each round fixes the independent unfixed variables if there are any, otherwise the dependent
    /// ones. It fails if fixing fails, if unfixed variables remain that neither query returns, or
    /// once the iteration cap is passed. Success is decided from the unfixed list read at the top
    /// of this call.
    /// </summary>
    bool SecondPhase(TypeInferenceContext context, IExpressionCollection arguments, int iteration) {
      if(iteration > _MaxIterations) {
        return false;
      }
      ++iteration;
      StringCollection unfixedTypeVariables = context.GetUnfixedTypeVariables();
      StringCollection independentVariables = context.GetIndependentTypeVariables(arguments, unfixedTypeVariables);
      if(independentVariables != null && independentVariables.Count > 0) {
        if(!context.FixTypeVariables(independentVariables)) {
          return false;
        }
      } else {
        StringCollection dependentVariables = context.GetDependentTypeVariables(arguments, unfixedTypeVariables);
        if(dependentVariables != null && dependentVariables.Count > 0) {
          if(!context.FixTypeVariables(dependentVariables)) {
            return false;
          }
        }
        // This indicates that only dependent type parameters exist, but inferably-dependent
        // type parameters have not been fixed.
        else if(unfixedTypeVariables.Count > 0) {
          return false;
        }
      }
      if(unfixedTypeVariables.Count == 0) {
        return true;
      }
      // New bounds may now be derivable from arguments whose outputs depend on variables just
      // fixed, so output inference runs again before the next round.
      SecondPhaseOutputInference(context, arguments);
      return SecondPhase(context, arguments, iteration);
    }
    /// <summary>
    /// For each argument, every output type that is an unfixed type parameter not among that
    /// argument's input types triggers OutputTypeInference for the whole argument. An argument with
    /// several such outputs is therefore inferred once per output.
    /// </summary>
    void SecondPhaseOutputInference(TypeInferenceContext context, IExpressionCollection arguments) {
      int n = arguments.Count;
      for(int i = 0; i < n; i++) {
        IExpression arg = arguments[i];
        ITypeReferenceExpression paramType = context.GetParameterTypeForArgument(arg);
        ITypeReferenceExpressionCollection inputTypes = context.GetInputTypes(arg, paramType);
        ITypeReferenceExpressionCollection outputTypes = context.GetOutputTypes(arg, paramType);
        if(outputTypes != null && outputTypes.Count > 0) {
          int m = outputTypes.Count;
          for(int j = 0; j < m; j++) {
            if(context.IsUnfixedTypeParameter(outputTypes[j]) && !TypeInferenceHelper.ContainsTypeParameter(inputTypes, outputTypes[j])) {
              OutputTypeInference(context, arg, paramType);
            }
          }
        }
      }
    }
    /// <summary>
    /// Pairs the declared lambda or method parameter types with the delegate's parameter types for
    /// exact inference. The collection overload skips this when the counts differ or either list is
    /// empty. Then it adds the inferred return expression type as a lower bound of the delegate
    /// return type.
    /// </summary>
    void ExplicitTypeInference(TypeInferenceContext context, IExpression e, ITypeReferenceExpression t) {
      ITypeReferenceExpressionCollection argTypes = TypeInferenceHelper.GetLambdaOrAnonymousMethodArgumentTypes(e);
      ITypeReferenceExpressionCollection pTypes = context.GetDelegateParameterTypes(t);
      ExactInference(context, argTypes, pTypes);
      ITypeReferenceExpression pReturn = context.GetDelegateReturnType(t);
      IElement pExpression = InferReturnType(context, e, t);
      if(pExpression != null) {
        LowerBoundInference(context, context.GetTypeReference(pExpression), pReturn);
      }
    }
    /// <summary>
    /// Returns true only for an IAnonymousMethodExpression whose parameters are all typed, or that
    /// has none; any other expression, including null, gives false.
    /// </summary>
    bool CanInferReturnTypeForOutputInference(IExpression e) {
      IAnonymousMethodExpression ame = e as IAnonymousMethodExpression;
      if(ame == null) {
        return false;
      }
      IParameterElementCollection parameters = ame.Parameters;
      if(parameters == null || parameters.Count == 0) {
        return true;
      }
      int n = parameters.Count;
      for(int i = 0; i < n; i++) {
        IParameterElement pe = parameters[i];
        if(pe == null || pe.Type == null) {
          return false;
        }
      }
      return true;
    }
    /// <summary>
    /// For lambdas and anonymous methods, it first gives the expression parameter types from the
    /// delegate constructed with the types inferred so far. Only if every parameter then has a type
    /// does it infer the return type as a lower bound of the delegate return type. Other
    /// expressions give their own type as a lower bound of t.
    /// </summary>
    void OutputTypeInference(TypeInferenceContext context, IExpression e, ITypeReferenceExpression t) {
      if(TypeInferenceHelper.IsLambdaExpression(e) || TypeInferenceHelper.IsAnonymousMethod(e)) {
        ITypeReferenceExpression pReturn = context.GetDelegateReturnType(t);
        // The result can be null when the delegate or current inference types are unavailable;
        // CanInferReturnTypeForOutputInference then returns false and this argument adds no bound.
        e = ActivateLambdaExpression(context, e, t);
        IElement pExpression = null;
        if(CanInferReturnTypeForOutputInference(e)) {
          pExpression = InferReturnType(context, e, t);
        }
        if(pExpression != null) {
          LowerBoundInference(context, context.GetTypeReference(pExpression), pReturn);
        }
      } else {
        IElement pExpression = InferReturnType(context, e, t);
        if(pExpression != null) {
          LowerBoundInference(context, context.GetTypeReference(pExpression), t);
        }
      }
    }
    /// <summary>
    /// An unfixed v takes u as a bound. When both are arrays they are reduced to element types and
    /// inferred again, and a failed reduction marks the step as failed. Otherwise the type
    /// arguments of their declarations are paired up.
    /// </summary>
    void ExactInference(TypeInferenceContext context, ITypeReferenceExpression u, ITypeReferenceExpression v) {
      if(context.IsUnfixedTypeParameter(v)) {
        context.AddToBounds(v, u);
        return;
      }
      ITypeReferenceExpression U = u;
      ITypeReferenceExpression V = v;
      if(U.IsArrayType && V.IsArrayType) {
        if(ReduceArrays(context, ref V, ref U)) {
          ExactInference(context, U, V);
        } else {
          context.InferenceStepFailed = true;
        }
        return;
      }
      ITypeElement Dynamic_UType = context.GetDeclaration(U);
      ITypeElement Dynamic_VType = context.GetDeclaration(V);
      ExactInferenceConstructedTypes(context, Dynamic_UType, Dynamic_VType);
    }
    void ExactInference(TypeInferenceContext context, ITypeReferenceExpressionCollection u, ITypeReferenceExpressionCollection v) {
      if(u == null || u.Count == 0 || v == null || v.Count == 0 || u.Count != v.Count) {
        return;
      }
      int n = u.Count;
      for(int i = 0; i < n; i++) {
        ExactInference(context, u[i], v[i]);
      }
    }
    /// <summary>
    /// Requires both elements to be generic with equal parameter counts, then runs exact inference
    /// position by position. Names are not compared here; LowerBoundInference checks them
    /// beforehand through CanApplyExactInference.
    /// </summary>
    void ExactInferenceConstructedTypes(TypeInferenceContext context, IGenericElement u, IGenericElement v) {
      if(u == null || v == null) {
        return;
      }
      if(!u.IsGeneric || !v.IsGeneric) {
        return;
      }
      ITypeParameterCollection uTypeParameters = u.TypeParameters;
      ITypeParameterCollection vTypeParameters = v.TypeParameters;
      if(uTypeParameters.Count != vTypeParameters.Count) {
        return;
      }
      int n = uTypeParameters.Count;
      for(int i = 0; i < n; i++) {
        ITypeParameter p = uTypeParameters[i];
        ITypeParameter q = vTypeParameters[i];
        ExactInference(context, p.ActivatedType, q.ActivatedType);
      }
    }
    bool CanApplyArrayInference(TypeInferenceContext context, ITypeReferenceExpression u, ITypeReferenceExpression v) {
      if(context == null || u == null || v == null) {
        return false;
      }
      // True for array to array, or for an array u against a generic IList, ICollection or
      // IEnumerable v.
      return (u.IsArrayType  && v.IsArrayType) || (u.IsArrayType && IsArrayInterface(context, v));
    }
    /// <summary>
    /// An unfixed v takes u as a lower bound. Array shapes reduce to element types; a
    /// reference-type element keeps lower-bound inference, any other element needs exact inference.
    /// Pointer or reference shapes recurse on their base types. Otherwise v's declaration is looked
    /// up among u's base types. For example, a u of List&lt;int&gt; can match a v of
    /// IEnumerable&lt;T&gt;, and exact inference then adds int as a bound of T.
    /// </summary>
    void LowerBoundInference(TypeInferenceContext context, ITypeReferenceExpression u, ITypeReferenceExpression v) {
      if(context.IsUnfixedTypeParameter(v)) {
        context.AddToBounds(v, u);
        return;
      }
      if(CanApplyArrayInference(context, u, v)) {
        ITypeReferenceExpression _U = u;
        ITypeReferenceExpression _V = v;
        if(ReduceArrays(context, ref _V, ref _U)) {
          if(context.IsReferenceType(_U)) {
            LowerBoundInference(context, _U, _V);
          } else {
            ExactInference(context, _U, _V);
          }
        } else {
          context.InferenceStepFailed = true;
        }
        return;
      }
      if(ArePointers(u, v)) {
        LowerBoundInference(context, u.BaseType, v.BaseType);
        return;
      }
      ITypeElement Dynamic_UType = context.GetDeclaration(u);
      ITypeElement Dynamic_VType = context.GetDeclaration(v);
      Dynamic_UType = FindInBaseTypes(Resolver, Dynamic_UType, Dynamic_VType);
      // No base type of u matches v: no bound is added, but the step is not marked as failed
      // either.
      if(Dynamic_UType == null) {
        return;
      }
      if(!CanApplyExactInference(context, Dynamic_VType, Dynamic_UType)) {
        context.InferenceStepFailed = true;
        return;
      }
      ExactInferenceConstructedTypes(context, Dynamic_UType, Dynamic_VType);
    }
    /// <summary>
    /// For lambdas and anonymous methods this resolves the type of the inferred return expression;
    /// a nested lambda or anonymous method gives null, so no bound is added. Other expressions use
    /// the context's expression type.
    /// </summary>
    IElement InferReturnType(TypeInferenceContext context, IExpression e, ITypeReferenceExpression t) {
      if(TypeInferenceHelper.IsLambdaExpression(e) || TypeInferenceHelper.IsAnonymousMethod(e)) {
        IExpression returnExpression = TypeInferenceHelper.InferLambdaOrAnonymousMethodReturnTypeExpression(e);
        if(TypeInferenceHelper.IsLambdaExpression(returnExpression) || TypeInferenceHelper.IsAnonymousMethod(returnExpression)) {
          return null;
        }
        return TypeInferenceHelper.ResolveExpressionType(Resolver, returnExpression);
      }
      return context.GetExpressionType(e);
    }
    /// <summary>
    /// Builds the delegate for t with the currently inferred types, starting from the generic
    /// template when the delegate is already activated. It then creates the lambda with that
    /// delegate's parameter types. Any missing step returns null.
    /// </summary>
    IExpression ActivateLambdaExpression(TypeInferenceContext context, IExpression e, ITypeReferenceExpression t) {
      IDelegateElement de = context.GetLambdaDelegate(t);
      if(de == null) {
        return null;
      }
      ITypeReferenceExpressionCollection argTypes = context.GetInferenceTypes(de);
      if(argTypes == null) {
        return null;
      }
      if(de.IsActivatedGeneric) {
        de = de.GenericTemplate as IDelegateElement;
      }
      IDelegateElement activatedDelegate = GenericElementActivator.ActivateGenericElementIfNeeded(de, argTypes) as IDelegateElement;
      if(activatedDelegate == null) {
        return null;
      }
      ITypeReferenceExpressionCollection parameterTypes =  TypeInferenceHelper.GetParameterTypes(activatedDelegate.Parameters);
      return TypeInferenceHelper.ActivateLambdaExpression(e, parameterTypes);
    }
    /// <summary>
    /// The phases run only when the context has type variables; otherwise the result is true and
    /// holds whatever types the context reports. The returned flag comes from SecondPhase alone.
    /// </summary>
    TypeInferenceResult InferTypes(TypeInferenceContext context, IExpressionCollection expressions) {
      if(context == null) {
        return null;
      }
      StringCollection typeVariables = context.TypeVariables;
      bool inferenceRetult = true;
      if(typeVariables != null && typeVariables.Count > 0) {
        FirstPhase(context, expressions);
        inferenceRetult = SecondPhase(context, expressions, 0);
      }
      TypeInferenceResult result = new TypeInferenceResult();
      result.InferenceResult = inferenceRetult;
      result.Types = context.GetInferenceTypes();
      return result;
    }
    ISourceTreeResolver Resolver {
      get { 
        if(_Resolver == null) {
          _Resolver = ParserServices.SourceTreeResolver;
        }
        return _Resolver;
      }
    }
    public TypeInferenceResult InferTypes(IMemberElement member, IExpressionCollection arguments) {
      if(member == null) {
        return null;
      }
      TypeInferenceContext context = new TypeInferenceContext(Resolver, member, arguments);
      return InferTypes(context, arguments);
    }
    /// <summary>
    /// argumentTypes is passed through to the context. The given resolver replaces the cached one
    /// for this and all later calls on the instance.
    /// </summary>
    public TypeInferenceResult InferTypes(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments, Hashtable argumentTypes) {
      if(member == null) {
        return null;
      }
      _Resolver = resolver;
      TypeInferenceContext context = new TypeInferenceContext(Resolver, member, arguments, argumentTypes);
      return InferTypes(context, arguments);
    }
    /// <summary>
    /// Builds a context from the expressions alone and returns the first inferred type reference,
    /// or null. InferenceResult is not consulted.
    /// </summary>
    public ITypeReferenceExpression InferBestCommonType(IExpressionCollection expressions) {
      if(expressions == null || expressions.Count == 0) {
        return null;
      }
      TypeInferenceContext context = new TypeInferenceContext(Resolver, expressions);
      TypeInferenceResult result = InferTypes(context, expressions);
      ITypeReferenceExpressionCollection types = result.GetTypeReferences();
      if(types != null && types.Count > 0) {
        return types[0];
      }
      return null;
    }
  }
}
