/*
 * Holds the working state for inferring the type arguments of one generic call. This state is a
 * table of type variables, each with its bounds, fixed or unfixed state and fixed type, plus maps
 * from each argument expression to its resolved type and to the parameter or synthetic type it
 * binds to. Type variables come from a member's type parameters or, when no member is given, from
 * one synthetic variable per argument. Callers add bounds with AddToBounds, split unfixed
 * variables into independent and dependent groups using the delegate input/output dependency
 * rules, fix them, and finally read results through GetInferenceTypes. The lookup caches are never
 * cleared.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.SolriNex.StructuralParser {

  /// <summary>
  /// After construction the argument maps stay as built. What changes later is the bounds and state
  /// inside each TypeVariableContext, the lazily built TypeVariables list and the lookup caches.
  /// </summary>
  public class TypeInferenceContext {
    /// <summary>
    /// Null is allowed here; the Resolver property then falls back to the parser's global resolver.
    /// </summary>
    private ISourceTreeResolver _Resolver;
    /// <summary>
    /// The keys of _TypeVariablesContext, captured once on the first use of TypeVariables.
    /// </summary>
    private StringCollection _TypeVariables;
    /// <summary>
    /// Maps a type variable name to its TypeVariableContext. It is null for a non-generic member or
    /// null arguments, and the property then supplies an empty table.
    /// </summary>
    private Hashtable _TypeVariablesContext;
    /// <summary>
    /// Maps an argument expression to its resolved type element, read by GetExpressionType.
    /// </summary>
    private Hashtable _ArgumentTypes;
    /// <summary>
    /// Maps an argument expression to the IParameterElement it binds to; arguments that match no
    /// parameter have no entry.
    /// </summary>
    private Hashtable _ArgumentParameterMap;
    /// <summary>
    /// Filled only by the argument-only constructor: maps an argument expression to a type
    /// reference named after its synthetic variable (X0, X1, ...).
    /// </summary>
    private Hashtable _ArgumentParameterTypeMap;
    private bool _InferenceStepFailed;
    /// <summary>
    /// Maps a type reference to the delegate GetLambdaDelegate found for it, null results included,
    /// so failed lookups are not repeated.
    /// </summary>
    private Hashtable _DeclarationsCache;
    /// <summary>
    /// Maps a type reference to its declaration element, filled by both GetDeclaration and
    /// GetTypeReference.
    /// </summary>
    private Hashtable _RefTypeHash;
    /// <summary>
    /// Maps an element to a type reference, used by GetTypeReference only when the resolver offers
    /// no resolving cache.
    /// </summary>
    private Hashtable _TypeRefHash;

    /// <summary>
    /// Builds inference over a member's own type parameters. Argument types are resolved here, and
    /// each argument is paired with the parameter it binds to, by name or by position.
    /// </summary>
    public TypeInferenceContext(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments) {
      _Resolver = resolver;

      ITypeParameterCollection typeParameters = GetTypeParameters(member);
      _TypeVariablesContext = GetTypeInferenceContext(typeParameters);
      // Goes through the Resolver property rather than the field, so a null resolver is replaced
      // before argument types are resolved.
      _ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(Resolver, arguments, false);
      _ArgumentParameterMap = GetArgumentParameterMap(member, arguments);
      _DeclarationsCache = new Hashtable();
      _RefTypeHash = new Hashtable();
      _TypeRefHash = new Hashtable();
    }

    /// <summary>
    /// Same as the first constructor, but takes argument types already resolved by the caller; a
    /// null table becomes an empty one on first access.
    /// </summary>
    public TypeInferenceContext(ISourceTreeResolver resolver, IMemberElement member, IExpressionCollection arguments, Hashtable argumentTypes) {
      _Resolver = resolver;

      ITypeParameterCollection typeParameters = GetTypeParameters(member);
      _TypeVariablesContext = GetTypeInferenceContext(typeParameters);
      _ArgumentTypes = argumentTypes;
      _ArgumentParameterMap = GetArgumentParameterMap(member, arguments);
      _DeclarationsCache = new Hashtable();
      _RefTypeHash = new Hashtable();
      _TypeRefHash = new Hashtable();
    }

    /// <summary>
    /// Builds inference without a member: each argument i gets its own synthetic type variable
    /// named X&lt;i&gt;, marked IsExpression, and its parameter type is a reference to that
    /// variable. No parameter map is built, so GetParameterForArgument returns null for every
    /// argument.
    /// </summary>
    public TypeInferenceContext(ISourceTreeResolver resolver, IExpressionCollection arguments) {
      _Resolver = resolver;
      _TypeVariablesContext = GetTypeInferenceContext(arguments);
      _ArgumentTypes = ArgumentsHelper.ResolveArgumentTypes(Resolver, arguments);
      _ArgumentParameterTypeMap = GetArgumentParameterTypeMap(arguments);
      _DeclarationsCache = new Hashtable();
      _RefTypeHash = new Hashtable();
      _TypeRefHash = new Hashtable();
    }

    /// <summary>
    /// A non-generic member yields null, which leaves the context with no type variables.
    /// </summary>
    private ITypeParameterCollection GetTypeParameters(IMemberElement member) {
      IGenericElement generic = member as IGenericElement;
      if (generic == null)
        return null;
      return generic.TypeParameters;
    }

    /// <summary>
    /// Example: 2 gives "X2".
    /// </summary>
    private string GetTypeVariableName(int i) {
      return "X" + i.ToString();
    }

    /// <summary>
    /// Creates one variable per argument position; with three arguments the keys are X0, X1 and X2.
    /// </summary>
    private Hashtable GetTypeInferenceContext(IExpressionCollection arguments) {
      if (arguments == null)
        return null;
      Hashtable typeVariablesContext = new Hashtable();
      int count = arguments.Count;
      for (int i = 0; i < count; i++) {
        string name = GetTypeVariableName(i);
        TypeVariableContext context = new TypeVariableContext(name);
        context.IsExpression = true;
        typeVariablesContext.Add(name, context);
      }
      return typeVariablesContext;
    }

    /// <summary>
    /// Keys each variable by the parameter's Name; Hashtable.Add throws if two type parameters
    /// share a name.
    /// </summary>
    private Hashtable GetTypeInferenceContext(ITypeParameterCollection typeParameters) {
      if (typeParameters == null)
        return null;
      Hashtable typeVariablesContext = new Hashtable();
      foreach (ITypeParameter parameter in typeParameters) {
        TypeVariableContext context = new TypeVariableContext(parameter);
        typeVariablesContext.Add(parameter.Name, context);
      }
      return typeVariablesContext;
    }

    /// <summary>
    /// Returns an empty map, never null, when the member, its parameter list or the arguments are
    /// missing.
    /// </summary>
    private Hashtable GetArgumentParameterMap(IMemberElement member, IExpressionCollection arguments) {

      Hashtable result = new Hashtable();

      if (member == null)
        return result;

      IWithParameters withParameters = member as IWithParameters;
      if (withParameters == null)
        return result;

      if (arguments == null)
        return result;

      int count = arguments.Count;

      for (int i = 0; i < count; i++) {
        IExpression argument = arguments[i];
        IParameterElement parameter = GetParameterForArgument(member, argument, i);
        // Keyed by the expression object itself, so later lookups must pass the same argument
        // instances; Hashtable.Add throws if one instance appears twice.
        if (parameter != null)
          result.Add(argument, parameter);
      }

      return result;
    }

    private Hashtable GetArgumentParameterTypeMap(IExpressionCollection arguments) {
      if (arguments == null)
        return null;

      Hashtable result = new Hashtable();

      int count = arguments.Count;

      for (int i = 0; i < count; i++) {
        IExpression argument = arguments[i];
        ITypeReferenceExpression argumentParameterType = new TypeReferenceExpression(GetTypeVariableName(i));
        result.Add(argument, argumentParameterType);
      }

      return result;
    }

    /// <summary>
    /// A named argument (an attribute initializer with a left side) is matched by name. Every other
    /// argument, including a named one without a left side, falls back to its position i.
    /// </summary>
    private IParameterElement GetParameterForArgument(IMemberElement member, IExpression e, int i) {

      if (member == null || e == null)
        return null;

      IAttributeVariableInitializer attributeVariableInitializer = e as IAttributeVariableInitializer;
      if (attributeVariableInitializer != null) {
        if (attributeVariableInitializer.LeftSide != null) {
          string parameterName = attributeVariableInitializer.LeftSide.Name;
          return GetNamedParameter(member, parameterName);
        }
      }

      return GetPositionalParameter(member, i);

    }

    /// <summary>
    /// Name matching ignores case when the language service reports the member's language as
    /// case-insensitive, and the first matching parameter wins.
    /// </summary>
    private IParameterElement GetNamedParameter(IMemberElement member, string name) {

      if (member == null || name == null || name.Length == 0)
        return null;

      IWithParameters withParameters = member as IWithParameters;
      if (withParameters == null)
        return null;

      ILanguageService service = ParserServices.LanguageService;
      bool isCaseSensitive = service.IsLanguageCaseSensitive(member);

      IParameterElementCollection parameters = withParameters.Parameters;
      int count = parameters.Count;
      for (int i = 0; i < count; i++) {
        IParameterElement parameter = parameters[i];
        if (String.Compare(parameter.Name, name, !isCaseSensitive) == 0)
          return parameter;
      }
      return null;
    }

    /// <summary>
    /// An index past the last parameter maps to that last parameter only when it is a param array.
    /// Example: with parameters (a, params b) and four arguments, index 1 gives b directly and
    /// index 3 is clamped to 1, also giving b. With a plain last parameter, index 3 gives null.
    /// </summary>
    private IParameterElement GetPositionalParameter(IMemberElement member, int i) {

      if (member == null || i < 0)
        return null;

      IWithParameters withParameters = member as IWithParameters;
      if (withParameters == null)
        return null;

      IParameterElementCollection parameters = withParameters.Parameters;
      int parametersCount = parameters.Count;

      if (parametersCount == 0)
        return null;

      if (i >= parametersCount) {
        i = parametersCount - 1;
        IParameterElement parameter = parameters[i];
        if (!parameter.IsParamArray)
          return null;
        return parameter;
      }

      return parameters[i];

    }

    /// <summary>
    /// Returns null for a name that is not a type variable of this context.
    /// </summary>
    private TypeVariableContext GetTypeVariableContext(string name) {
      if (!TypeVariablesContext.ContainsKey(name))
        return null;
      return TypeVariablesContext[name] as TypeVariableContext;
    }

    /// <summary>
    /// Asks the reference whether it names a type parameter of the generic element that encloses
    /// it, as found by GetParentGeneric.
    /// </summary>
    private bool IsTypeParameter(ITypeReferenceExpression x) {
      if (x == null)
        return false;
      return x.IsTypeParameter(GetParentGeneric(x));
    }

    /// <summary>
    /// Starts from the element's resolve point when it has one, then takes the enclosing member, or
    /// the enclosing type if there is no member. Returns null when that parent is missing or not
    /// generic.
    /// </summary>
    private IGenericElement GetParentGeneric(IElement element) {

      if (element == null)
        return null;

      IHasResolvePoint hasResolvePoint = element as IHasResolvePoint;

      if (hasResolvePoint != null) {
        IElement resolvePoint = hasResolvePoint.ResolvePoint;
        if (resolvePoint != null)
          element = resolvePoint;
      }

      IElement parentElement = element.ParentMember;

      if (parentElement == null)
        parentElement = element.ParentType;

      if (parentElement == null)
        return null;

      return parentElement as IGenericElement;
    }

    /// <summary>
    /// The order follows Hashtable enumeration, which is not tied to declaration order.
    /// </summary>
    private StringCollection GetTypeVariables() {
      StringCollection result = new StringCollection();
      foreach (DictionaryEntry entry in TypeVariablesContext)
        result.Add(entry.Key as string);
      return result;
    }

    /// <summary>
    /// Replaces each type with what GetTypeParameterBounds returns: a type variable with bounds
    /// contributes all of them, anything else contributes itself. Example: [X0, S], where X0 has
    /// bounds {A, B}, gives [A, B, S].
    /// </summary>
    private void AddBoundsToTypes(ITypeReferenceExpressionCollectionImpl result, ITypeReferenceExpressionCollection bounds) {
      if (result == null || bounds == null)
        return;
      int count = bounds.Count;
      for (int i = 0; i < count; i++) {
        ITypeReferenceExpression bound = bounds[i];
        IElementCollection bounds2 = GetTypeParameterBounds(bound);
        if (bounds2 != null)
          AddBoundsToTypes(result, bounds2);
      }
    }

    /// <summary>
    /// Copies only the type-reference entries; other elements are skipped.
    /// </summary>
    private void AddBoundsToTypes(ITypeReferenceExpressionCollectionImpl result, IElementCollection bounds) {
      if (result == null || bounds == null)
        return;
      int count = bounds.Count;
      for (int i = 0; i < count; i++) {
        ITypeReferenceExpression reference = bounds[i] as ITypeReferenceExpression;
        if (reference != null)
          result.Add(reference);
      }
    }

    /// <summary>
    /// Keeps a candidate only if TypeComparer.HasImplicitConversion holds for every bound, with the
    /// bound passed first and the candidate second. Removal walks backwards so RemoveAt does not
    /// shift the indexes still to be visited.
    /// </summary>
    private void RemoveFixCandidates(IElementCollection candidates, IElementCollection bounds) {
      if (candidates == null || bounds == null)
        return;
      int count1 = bounds.Count;
      for (int bound = 0; bound < count1; bound++) {
        IElement bound2 = bounds[bound];
        // Re-read on each pass because earlier bounds may already have removed candidates.
        int index = candidates.Count;

        for (int i = index - 1; i >= 0; i--) {
          IElement candidate = candidates[i];
          if (!TypeComparer.HasImplicitConversion(Resolver, bound2, candidate))
            candidates.RemoveAt(i);
        }
      }

    }

    /// <summary>
    /// Keeps a candidate when HasImplicitConversion from it to every candidate after it in the list
    /// holds. The last candidate has none after it and is always kept. Example: for [A, B, C],
    /// where A converts to B and C but B does not convert to C, the result is [A, C].
    /// </summary>
    private IElementCollection FindFixCoveringElement(IElementCollection candidates) {
      if (candidates == null)
        return null;

      IElementCollection result = new IElementCollection();
      int count = candidates.Count;

      for (int i = 0; i < count; i++) {
        IElement candidate1 = candidates[i];
        bool flag = true;
        for (int j = i + 1; j < count; j++) {
          if (!TypeComparer.HasImplicitConversion(Resolver, candidate1, candidates[j])) {
            flag = false;
            break;
          }
        }
        if (flag) {
          result.Add(candidate1);
        }
      }
      return result;
    }

    /// <summary>
    /// Removes each element that TypesAreEqual matches with an earlier one, keeping the first
    /// occurrence. Example: [A, B, A2], with A2 equal to A, becomes [A, B]. Walking from the end
    /// means a removed index is never revisited.
    /// </summary>
    private void RemoveDuplicateTypes(IElementCollection elements) {
      if (elements == null)
        return;

      int count = elements.Count;

      for (int i = count - 1; i > 0; i--) {
        IElement element = elements[i];
        for (int j = i - 1; j >= 0; j--) {
          IElement element2 = elements[j];
          if (TypeComparer.TypesAreEqual(Resolver, element, element2)) {
            elements.RemoveAt(i);
            break;
          }
        }
      }
    }

    /// <summary>
    /// A variable counts as independent when HasDependence reports no type variable, itself
    /// included, depending on it.
    /// </summary>
    private bool IsIndependent(IExpressionCollection arguments, string typeParameter) {
      StringCollection typeVariables = TypeVariables;
      int count = typeVariables.Count;
      for (int i = 0; i < count; i++) {
        string xj = typeVariables[i];
        if (HasDependence(arguments, typeParameter, xj))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Returns true when xj depends on xi, either directly or through a chain of direct
    /// dependences.
    /// </summary>
    private bool HasDependence(IExpressionCollection arguments, string xi, string xj) {

      // 4.41.1
      // A type parameter xj depends directly on a type parameter xi if for some argument Ek with type Tk there is an implicit conversion from Ek to a delegate type Dk
      // where xj occurs in an input type of Dk and xi occurs in an output type of Dk

      if (HasDirectDependence(arguments, xi, xj))
        return true;

      // 4.41.2
      // A type parameter xj depends on a type parameter xi if xj depends directly on xi or if xj depends directly on a type parameter xk
      // and xk depends on xi. Thus "depends on" is the transitive but not reflexive closure of "depends directly on".

      StringCollection visited = new StringCollection();
      // Seeding visited with xj stops a chain from looping back to its start.
      visited.Add(xj);
      StringCollection typeVariables = TypeVariables;
      int count = typeVariables.Count;
      for (int i = 0; i < count; i++) {
        string xk = typeVariables[i];
        // A direct dependence of xj on xk continues the chain from xk.
        if (HasDirectDependence(arguments, xk, xj)) {
          if (HasDependence(arguments, xi, xk, visited))
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Recursive step of the closure: reports whether xj depends on xi, skipping variables already
    /// visited so that cyclic dependences end instead of recursing forever. Example: for xi X0 and
    /// xj X1, where X1 depends directly on X2 and X2 on X0, the outer search reaches X2, and this
    /// call finds X2's direct dependence on X0.
    /// </summary>
    private bool HasDependence(IExpressionCollection arguments, string xi, string xj, StringCollection visited) {
      if (HasDirectDependence(arguments, xi, xj))
        return true;
      if (xj == null || visited.Contains(xj))
        return false;
      visited.Add(xj);
      StringCollection typeVariables = TypeVariables;
      int count = typeVariables.Count;
      for (int i = 0; i < count; i++) {
        string xk = typeVariables[i];
        if (HasDirectDependence(arguments, xk, xj) && HasDependence(arguments, xi, xk, visited))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Tests each argument: xj must appear among the input types of the argument's parameter type,
    /// and xi among its output types. Example: a lambda passed to a parameter whose delegate takes
    /// X0 and returns X1 makes HasDirectDependence(arguments, "X1", "X0") true.
    /// </summary>
    private bool HasDirectDependence(IExpressionCollection arguments, string xi, string xj) {

      if (xi == null || xj == null || arguments == null)
        return false;

      int count = arguments.Count;

      for (int i = 0; i < count; i++) {
        IExpression e = arguments[i];
        ITypeReferenceExpression t = GetParameterTypeForArgument(e);
        ITypeReferenceExpressionCollection types1 = GetInputTypes(e, t);
        ITypeReferenceExpressionCollection types2 = GetOutputTypes(e, t);
        if (TypeInferenceHelper.ContainsTypeParameter(types1, xj) && TypeInferenceHelper.ContainsTypeParameter(types2, xi))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Reports whether the given variable depends on any type variable.
    /// </summary>
    private bool HasDependsOnTypeParameter(IExpressionCollection arguments, string typeParameter) {
      StringCollection typeVariables = TypeVariables;
      int count = typeVariables.Count;
      for (int i = 0; i < count; i++) {
        string xi = typeVariables[i];
        if (HasDependence(arguments, xi, typeParameter))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Falls back lazily to ParserServices.SourceTreeResolver when no resolver was supplied.
    /// </summary>
    private ISourceTreeResolver Resolver {
      get {
        if (_Resolver == null)
          _Resolver = ParserServices.SourceTreeResolver;
        return _Resolver;
      }
    }

    /// <summary>
    /// This property and the three below it replace a null table with an empty one on first access,
    /// so lookups and enumeration need no null checks.
    /// </summary>
    private Hashtable TypeVariablesContext {
      get {
        if (_TypeVariablesContext == null)
          _TypeVariablesContext = new Hashtable();
        return _TypeVariablesContext;
      }
    }

    private Hashtable ArgumentTypes {
      get {
        if (_ArgumentTypes == null)
          _ArgumentTypes = new Hashtable();
        return _ArgumentTypes;
      }
    }

    private Hashtable ArgumentParameterTypeMap {
      get {
        if (_ArgumentParameterTypeMap == null)
          _ArgumentParameterTypeMap = new Hashtable();
        return _ArgumentParameterTypeMap;
      }
    }

    private Hashtable ArgumentParameterMap {
      get {
        if (_ArgumentParameterMap == null)
          _ArgumentParameterMap = new Hashtable();
        return _ArgumentParameterMap;
      }
    }

    public TypeVariableContext GetTypeVariableContext(ITypeParameter x) {
      if (x != null)
        return GetTypeVariableContext(x.Name);
      return null;
    }

    /// <summary>
    /// Matches the reference by name alone, whether or not it really denotes a type parameter;
    /// IsUnfixedTypeParameter adds that check.
    /// </summary>
    public TypeVariableContext GetTypeVariableContext(ITypeReferenceExpression x) {
      if (x != null)
        return GetTypeVariableContext(x.Name);
      return null;
    }

    /// <summary>
    /// C# Language Specification 7.0 - 4.41.4 The inferred types
    /// </summary>
    public Hashtable GetInferenceTypes() {

      // Maps each fixed variable's name to its fixed element; unfixed variables are left out, so
      // the table may hold fewer entries than TypeVariables.
      Hashtable result = new Hashtable();

      foreach (DictionaryEntry entry in TypeVariablesContext) {
        TypeVariableContext context = entry.Value as TypeVariableContext;
        if (context.State == TypeVariableState.Fixed)
          result.Add(entry.Key, context.FixedElement);
      }
      return result;
    }

    /// <summary>
    /// Builds the type-argument list for a generic element, one entry per type parameter in
    /// parameter order. Each entry is the variable's fixed type, else its first bound, else the
    /// parameter's activated type, else a reference made from the parameter itself. Returns null
    /// for a non-generic element, or when an entry is still named after its own variable context.
    /// </summary>
    public ITypeReferenceExpressionCollection GetInferenceTypes(IGenericElement generic) {
      if (generic == null)
        return null;
      ITypeParameterCollection typeParameters = generic.TypeParameters;
      if (typeParameters == null || typeParameters.Count == 0)
        return null;
      ITypeReferenceExpression type = null;
      IHasType hasType = generic as IHasType;
      if (hasType != null)
        type = hasType.Type;
      ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
      int count = typeParameters.Count;
      for (int i = 0; i < count; i++) {
        ITypeParameter typeParameter = typeParameters[i];
        ITypeReferenceExpression x = typeParameter.ActivatedType;
        // flag is true when the generic's declared type has the same name as the activated type.
        // In that case an entry still named after the variable is accepted.
        bool flag = x != null && type != null && type.Name == x.Name;
        TypeVariableContext context = null;
        if (x != null)
          context = GetTypeVariableContext(x);
        else
          context = GetTypeVariableContext(typeParameter);
        ITypeReferenceExpression argument = null;
        if (context != null) {
          if (context.FixedElement != null)
            argument = context.FixedElement as ITypeReferenceExpression;
          else if (context.HasNonEmptyBounds)
            argument = context.Bounds[0] as ITypeReferenceExpression;
        }
        if (argument == null)
          argument = x;
        if (argument == null)
          argument = TypeInferenceHelper.CreateTypeReference(typeParameter);
        if (argument == null)
          return null;
        // Example: when T is fixed to a type named S the entry is S, but a fallback reference
        // carrying the context's own name makes the whole result null.
        if (!flag && argument != null && context != null && argument.Name == context.Name)
          return null;
        if (argument != null)
          result.Add(argument);
      }
      return result;
    }

    /// <summary>
    /// Returns null for an argument that was not resolved, since the Hashtable indexer yields null
    /// for a missing key.
    /// </summary>
    public IElement GetExpressionType(IExpression e) {

      if (e == null)
        return null;

      return ArgumentTypes[e] as IElement;
    }

    /// <summary>
    /// Prefers the declared type of the bound parameter. For arguments without one it uses the
    /// synthetic X&lt;i&gt; reference from the argument-only constructor, or null.
    /// </summary>
    public ITypeReferenceExpression GetParameterTypeForArgument(IExpression e) {

      if (e == null)
        return null;

      IParameterElement parameter = ArgumentParameterMap[e] as IParameterElement;
      if (parameter != null)
        return parameter.Type;

      return ArgumentParameterTypeMap[e] as ITypeReferenceExpression;
    }

    public bool IsUnfixedTypeParameter(ITypeParameter x) {
      if (x == null)
        return false;
      TypeVariableContext context = GetTypeVariableContext(x);
      if (context == null)
        return false;
      return context.State == TypeVariableState.UnFixed;
    }

    /// <summary>
    /// A synthetic expression variable is judged by state alone. A named reference must also
    /// resolve as a type parameter of its enclosing generic, so a type that merely shares a
    /// variable's name is not treated as unfixed.
    /// </summary>
    public bool IsUnfixedTypeParameter(ITypeReferenceExpression x) {
      TypeVariableContext context = GetTypeVariableContext(x);
      if (context == null)
        return false;
      if (context.IsExpression)
        return context.State == TypeVariableState.UnFixed;
      if (!IsTypeParameter(x))
        return false;
      return context.State == TypeVariableState.UnFixed;
    }

    /// <summary>
    /// Called by GetUnfixedTypeVariables with names taken from TypeVariables.
    /// </summary>
    public bool IsUnfixedTypeParameter(string name) {
      if (name == null)
        return false;
      TypeVariableContext context = GetTypeVariableContext(name);
      if (context == null)
        return false;
      return context.State == TypeVariableState.UnFixed;
    }

    /// <summary>
    /// A type whose declaration cannot be found counts as a reference type; only enums and structs
    /// count as value types.
    /// </summary>
    public bool IsReferenceType(ITypeReferenceExpression t) {
      ITypeElement d = GetDeclaration(t);
      if (d == null)
        return true;
      return !(d is IEnumerationElement) && !(d is IStructElement);
    }

    /// <summary>
    /// Ignores v when it names no type variable. Bounds are appended without checking for
    /// duplicates.
    /// </summary>
    public void AddToBounds(ITypeReferenceExpression v, ITypeReferenceExpression u) {
      TypeVariableContext context = GetTypeVariableContext(v);
      if (context == null)
        return;
      context.Bounds.Add(u);
    }

    /// <summary>
    /// Returns a collection holding t itself when t has a Source, names no type variable, or names
    /// one with no bounds; otherwise it returns the variable's Bounds. Never returns null.
    /// </summary>
    public IElementCollection GetTypeParameterBounds(ITypeReferenceExpression t) {

      IElementCollection bounds = new IElementCollection();
      if (t == null)
        return bounds;

      if (t.Source != null) {
        bounds.Add(t);
        return bounds;
      }

      TypeVariableContext context = GetTypeVariableContext(t);
      if (context == null) {
        bounds.Add(t);
        return bounds;
      }

      IElementCollection contextBounds = context.Bounds;
      if (contextBounds == null || contextBounds.Count == 0) {
        bounds.Add(t);
        return bounds;
      }

      return context.Bounds;
    }

    /// <summary>
    /// Returns null for null or empty input rather than an empty collection.
    /// </summary>
    public ITypeReferenceExpressionCollection AddBounds(ITypeReferenceExpressionCollection types) {
      if (types != null && types.Count > 0) {
        ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
        AddBoundsToTypes(result, types);
        return result;
      }
      return null;
    }

    /// <summary>
    /// Same as the overload above, over an element collection: keeps its type-reference entries, or
    /// returns null if it is empty.
    /// </summary>
    public ITypeReferenceExpressionCollection AddBounds(IElementCollection bounds) {
      if (bounds != null && bounds.Count > 0) {
        ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
        AddBoundsToTypes(result, bounds);
        return result;
      }
      return null;
    }

    public bool HasNonEmptyBounds(ITypeParameter typeParameter) {
      if (typeParameter == null)
        return false;
      TypeVariableContext context = GetTypeVariableContext(typeParameter);
      if (context == null)
        return false;
      return context.HasNonEmptyBounds;
    }

    /// <summary>
    /// Returns false for a null or unknown name.
    /// </summary>
    public bool HasNonEmptyBounds(string typeParameter) {
      if (typeParameter == null)
        return false;
      TypeVariableContext context = GetTypeVariableContext(typeParameter);
      if (context == null)
        return false;
      return context.HasNonEmptyBounds;
    }

    /// <summary>
    /// x must name a type variable of this context, since its context is used without a null check.
    /// The bounds become the candidates, and any candidate that some bound fails
    /// HasImplicitConversion against is removed. Candidates convertible to all later ones are kept
    /// and duplicates are merged. The variable is fixed only if exactly one type remains; on
    /// failure its state is left unchanged.
    /// </summary>
    public bool FixTypeVariable(string x) {

      TypeVariableContext context = GetTypeVariableContext(x);
      IElementCollection candidates = new IElementCollection();
      IElementCollection bounds = context.Bounds;
      candidates.AddRange(bounds);
      RemoveFixCandidates(candidates, bounds);
      IElementCollection fixedTypes = FindFixCoveringElement(candidates);
      RemoveDuplicateTypes(fixedTypes);
      // Example: no bounds leaves zero types, and two unequal survivors leave two; both cases fail
      // here.
      if (fixedTypes == null || fixedTypes.Count != 1)
        return false;

      IElement element = fixedTypes[0];
      context.State = TypeVariableState.Fixed;
      context.FixedElement = element;

      return true;
    }

    /// <summary>
    /// Fixes the variables in list order and stops at the first failure, leaving earlier ones
    /// fixed. Null entries are skipped, and a null or empty list returns false.
    /// </summary>
    public bool FixTypeVariables(StringCollection typeVariables) {
      if (typeVariables == null || typeVariables.Count == 0)
        return false;
      int count = typeVariables.Count;
      for (int i = 0; i < count; i++) {
        string x = typeVariables[i];
        if (x != null) {
          if (!FixTypeVariable(x))
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Keeps the order of TypeVariables.
    /// </summary>
    public StringCollection GetUnfixedTypeVariables() {
      StringCollection typeVariables = TypeVariables;
      StringCollection result = new StringCollection();
      int count = typeVariables.Count;
      for (int i = 0; i < count; i++) {
        string x = typeVariables[i];
        if (IsUnfixedTypeParameter(x))
          result.Add(x);
      }
      return result;
    }

    /// <summary>
    /// Moves every independent variable out of unfixedTypeVariables into the result, so the
    /// caller's list is modified. Walking backwards keeps RemoveAt from skipping entries, and the
    /// result comes out in reverse order.
    /// </summary>
    public StringCollection GetIndependentTypeVariables(IExpressionCollection arguments, StringCollection unfixedTypeVariables) {
      StringCollection result = new StringCollection();
      StringCollection typeVariables = TypeVariables;
      int count = unfixedTypeVariables.Count;
      for (int i = count - 1; i >= 0; i--) {
        string typeParameter = unfixedTypeVariables[i];
        if (IsIndependent(arguments, typeParameter)) {
          result.Add(typeParameter);
          unfixedTypeVariables.RemoveAt(i);
        }
      }
      return result;
    }

    /// <summary>
    /// Uses the same moving pattern for variables that already have bounds and on which another
    /// variable depends. Dependent variables without bounds stay in the caller's list.
    /// </summary>
    public StringCollection GetDependentTypeVariables(IExpressionCollection arguments, StringCollection unfixedTypeVariables) {
      StringCollection result = new StringCollection();
      StringCollection typeVariables = TypeVariables;
      int count = unfixedTypeVariables.Count;
      for (int i = count - 1; i >= 0; i--) {
        string typeParameter = unfixedTypeVariables[i];
        if (HasNonEmptyBounds(typeParameter) && !IsIndependent(arguments, typeParameter)) {
          result.Add(typeParameter);
          unfixedTypeVariables.RemoveAt(i);
        }
      }
      return result;
    }

    /// <summary>
    /// e is not used. Input types come only from the delegate behind t, and are null when t
    /// resolves to no delegate.
    /// </summary>
    public ITypeReferenceExpressionCollection GetInputTypes(IExpression e, ITypeReferenceExpression t) {
      // 14.5.3.2 Input types
      return GetDelegateParameterTypes(t);
    }

    /// <summary>
    /// Only lambdas, anonymous methods and method groups get output types, namely the delegate's
    /// return type when there is one. Other arguments yield null.
    /// </summary>
    public ITypeReferenceExpressionCollection GetOutputTypes(IExpression e, ITypeReferenceExpression t) {
      // 14.5.3.3 Output types
      if (TypeInferenceHelper.IsLambdaExpression(e) || TypeInferenceHelper.IsAnonymousMethod(e) || TypeInferenceHelper.IsMethodGroup(e)) {
        ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
        ITypeReferenceExpression returnType = GetDelegateReturnType(t);
        if (returnType != null)
          result.Add(returnType);
        return result;
      }
      return null;
    }

    /// <summary>
    /// Results, including null, are cached per type reference, because ContainsKey is true even for
    /// a null value. Repeated input and output queries during dependence checks therefore resolve
    /// each type only once.
    /// </summary>
    public IDelegateElement GetLambdaDelegate(ITypeReferenceExpression t) {

      if (t == null)
        return null;

      if (_DeclarationsCache.ContainsKey(t))
        return _DeclarationsCache[t] as IDelegateElement;

      IDelegateElement d = TypeInferenceHelper.GetLambdaDelegate(Resolver, t);
      _DeclarationsCache.Add(t, d);

      return d;
    }

    public ITypeReferenceExpressionCollection GetDelegateParameterTypes(ITypeReferenceExpression t) {

      if (t == null)
        return null;

      IDelegateElement du = GetLambdaDelegate(t);
      if (du == null)
        return null;

      return TypeInferenceHelper.GetParameterTypes(du.Parameters);
    }

    public ITypeReferenceExpression GetDelegateReturnType(ITypeReferenceExpression t) {

      if (t == null)
        return null;

      IDelegateElement du = GetLambdaDelegate(t);
      if (du == null)
        return null;

      return du.Type;
    }

    /// <summary>
    /// This cache is shared with GetTypeReference, which records the element for each reference it
    /// hands out; null declarations are cached too.
    /// </summary>
    public ITypeElement GetDeclaration(ITypeReferenceExpression reference) {

      if (reference == null)
        return null;

      if (_RefTypeHash.ContainsKey(reference))
        return _RefTypeHash[reference] as ITypeElement;

      ITypeElement declaration = TypeInferenceHelper.GetDeclaration(Resolver, reference);

      _RefTypeHash.Add(reference, declaration);

      return declaration;

    }

    /// <summary>
    /// Converts an element to a type reference, reusing an earlier one for the same element when
    /// one is recorded.
    /// </summary>
    public ITypeReferenceExpression GetTypeReference(IElement type) {

      if (type == null)
        return null;

      ITypeReferenceExpression result = null;

      // When the resolver has a resolving cache, the reference is stored there in both directions
      // so other resolving code can reuse it. Otherwise the local _TypeRefHash serves.
      IResolvingCache resolvingCache = Resolver.GetResolvingCache();
      if (resolvingCache != null) {
        if (resolvingCache.ContainsTypeRef(type)) {
          result = resolvingCache.GetTypeRef(type);
          // Indexer assignment is used rather than Add, because the reference may already be
          // recorded.
          _RefTypeHash[result] = type;
          return result;
        }
        result = TypeInferenceHelper.ConvertToTypeReference(type);
        resolvingCache.AddTypeRef(type, result);
        resolvingCache.AddResolvedElement(result, type);
      }
      else {
        if (_TypeRefHash.ContainsKey(type))
          return _TypeRefHash[type] as ITypeReferenceExpression;
        result = TypeInferenceHelper.ConvertToTypeReference(type);
        _TypeRefHash.Add(type, result);
      }

      // Lets GetDeclaration map this reference straight back to the element without a lookup.
      _RefTypeHash[result] = type;

      return result;
    }

    /// <summary>
    /// Returns null for arguments with no bound parameter, which includes every argument under the
    /// argument-only constructor.
    /// </summary>
    public IParameterElement GetParameterForArgument(IExpression e) {
      if (e == null)
        return null;

      return ArgumentParameterMap[e] as IParameterElement;
    }

    /// <summary>
    /// Built once on first access and then cached, so the variables present at that moment are the
    /// ones all dependence and fixing loops iterate.
    /// </summary>
    public StringCollection TypeVariables {
      get {
        if (_TypeVariables == null)
          _TypeVariables = GetTypeVariables();
        return _TypeVariables;
      }
    }

    /// <summary>
    /// Only stored here; nothing in this class reads it.
    /// </summary>
    public bool InferenceStepFailed {
      get { return _InferenceStepFailed; }
      set { _InferenceStepFailed = value; }
    }

  }

  /// <summary>
  /// Typed list over NodeList that this class returns wherever an
  /// ITypeReferenceExpressionCollection is expected.
  /// </summary>
  class ITypeReferenceExpressionCollectionImpl : NodeList, ITypeReferenceExpressionCollection {
    /// <summary>
    /// Returns this type, so lists NodeList creates through CreateInstance keep the typed
    /// interface.
    /// </summary>
    protected override NodeList CreateInstance() {
      return new ITypeReferenceExpressionCollectionImpl();
    }

    int ITypeReferenceExpressionCollection.IndexOf(ITypeReferenceExpression t) {
      return IndexOf(t);
    }

    /// <summary>
    /// Nodes that are not type references read as null.
    /// </summary>
    ITypeReferenceExpression ITypeReferenceExpressionCollection.this[int index] {
      get { return this[index] as ITypeReferenceExpression; }
    }
  }
}
