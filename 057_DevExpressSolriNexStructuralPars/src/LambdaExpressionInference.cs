/*
 * Infers the types around a lambda or anonymous method from where it sits in the syntax tree.
 * Resolve first asks GetTypeFromExpressionContext for a context type. That method tries an
 * initializer or assignment, then a return statement, then a type cast, then the arguments of a
 * call, and it stops at the first of these that yields something. Resolve then maps the context
 * type to a delegate through TypeInferenceHelper and pairs the delegate's parameter types, by
 * position, with the lambda's parameter names in a LambdaInferenceResult. Resolving a return
 * statement inside an enclosing lambda calls Resolve again on that outer lambda.
 * ExpressionCacheInfo separately pairs a type reference from a referenced assembly with a
 * signature string.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Instances come only from GetMetaDataTypeRef, which passes a non-null type reference and
	/// true, so IsMetaDataTypeRef is true for every instance built there.
	/// </summary>
	internal class ExpressionCacheInfo
	{
		private IExpression _Expression;
		private ITypeReferenceExpression _TypeRef;
		private string _FullSignature;
		private bool _IsMetaDataTypeRef;
		private ExpressionCacheInfo(IExpression expression, ITypeReferenceExpression typeRef, bool inReferencedAssembly)
		{
			_Expression = expression;
			_TypeRef = typeRef;
			// The flag is set only when a type reference exists and it comes from a referenced
			// assembly; only then does the signature get an assembly prefix.
			_IsMetaDataTypeRef = typeRef == null ? false : inReferencedAssembly;
			string assemblyName = string.Empty;
			if(_IsMetaDataTypeRef)
				assemblyName = GetAssemblyName(typeRef);
			LiteMetaDataQualifiedTypeReferenceExpression literefType = typeRef as LiteMetaDataQualifiedTypeReferenceExpression;
			// Lite metadata references already carry a full signature; any other reference has its
			// signature part computed by LiteModelUtils. The stored signature is the assembly
			// cookie text followed by that part.
			string signaturePart = literefType == null ? LiteModelUtils.GetSignaturePart(typeRef) : literefType.FullSignature;
			_FullSignature = assemblyName + signaturePart;
		}	
		private string GetAssemblyName(ITypeReferenceExpression typeRef)
		{
			// A reference without an assembly cookie contributes an empty prefix, so the signature
			// is just the signature part.
			if(typeRef is IHasTypeAssemblyCookie)
				return ((IHasTypeAssemblyCookie)typeRef).TypeAssemblyCookie.ToString();
			return string.Empty;
		}
		/// <summary>
		/// Returns null both for expressions outside referenced assemblies and for expressions that
		/// are not type references.
		/// </summary>
		public static ExpressionCacheInfo GetMetaDataTypeRef(IExpression expression)
		{
			bool inReferencedAssembly = expression.InReferencedAssembly;
			if(!inReferencedAssembly)
				return null;
			ITypeReferenceExpression typeRef = expression as ITypeReferenceExpression;
			if(typeRef == null)
				return null;
			return new ExpressionCacheInfo(expression, typeRef, inReferencedAssembly);
		}
		public IExpression Expression { get { return _Expression; } }
		public ITypeReferenceExpression TypeRef { get { return _TypeRef; } }
		public string FullSignature
		{
			get { return _FullSignature; }
			set { _FullSignature = value; }
		}
		public bool IsMetaDataTypeRef { get { return _IsMetaDataTypeRef; } }
		/// <summary>
		/// Recomputed from the type reference on each read, so it is not affected by assignments to
		/// FullSignature.
		/// </summary>
		public string AssemblyName { get { return GetAssemblyName(_TypeRef); } }
	}
	public class LambdaExpressionInference
	{
		/// <summary>
		/// May be null here; the Resolver property fills it in on first use.
		/// </summary>
		private ISourceTreeResolver _Resolver;
		public LambdaExpressionInference() : this(null) { }
		public LambdaExpressionInference(ISourceTreeResolver resolver)
		{
			_Resolver = resolver;
		}
		/// <summary>
		/// Climbs past any wrapping parentheses. For f((x =&gt; x)), child becomes the outer
		/// parenthesized expression and the call is returned. Callers compare child by reference
		/// with initializers, cast targets and arguments, which hold the outermost wrapper.
		/// </summary>
		private IElement GetExpressionTopParent(IExpression expression, out IElement child)
		{
			child = null;
			if(expression == null)
				return null;
			child = expression;
			IElement parent = expression.Parent;
			while(parent is IParenthesizedExpression)
			{
				child = parent;
				parent = parent.Parent;
			}
			return parent;
		}
		/// <summary>
		/// Returns the nearest ancestor that passes the type filter, or null at the root. The
		/// history table stops the walk if an element is reached twice, so a cyclic parent chain
		/// cannot loop forever.
		/// </summary>
		private IElement GetParent(IElement element, params Type[] types)
		{
			if(element == null)
				return null;
			ElementTypeFilter filter = new ElementTypeFilter(types);
			Hashtable history = new Hashtable();
			IElement parent = element.Parent;
			while(parent != null)
			{
				if(history.ContainsKey(parent))
					break;
				if(filter.Apply(parent))
					return parent;
				history.Add(parent, parent);
				parent = parent.Parent;
			}
			return null;
		}
		private IElementCollection GetDeclarations(IElement element)
		{
			if(element == null)
				return null;
			return Resolver.FindAllElementDeclarations(element);
		}
		private IElement GetDeclaration(IElement element)
		{
			if(element == null)
				return null;
			ISourceTreeResolver resolver = Resolver;
			return resolver.FindFirstElementDeclaration(element);
		}
		/// <summary>
		/// The expression, unwrapped from parentheses, must be the initializer or right-hand side
		/// itself and not merely nested inside one. For assignments, the left side's declaration
		/// supplies the declared type. Member initializers are resolved through their own
		/// declaration, with no identity check.
		/// </summary>
		private ITypeReferenceExpression GetInitializationContext(IExpression expression)
		{
			if(expression == null)
				return null;
			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);
			if(parent is IFieldElement)
			{
				IFieldElement field = parent as IFieldElement;
				if(ReferenceEquals(field.Expression, child))
					return field.Type;
			}
			if(parent is IEventElement)
			{
				IEventElement evnt = parent as IEventElement;
				if(ReferenceEquals(evnt.Initializer, child))
					return evnt.Type;
			}
			if(parent is IVariableDeclarationStatement)
			{
				IVariableDeclarationStatement decl = parent as IVariableDeclarationStatement;
				if(ReferenceEquals(decl.Expression, child))
					return decl.Type;
			}
			if(parent is IAssignmentStatement)
			{
				IAssignmentStatement assignment = parent as IAssignmentStatement;
				if(ReferenceEquals(assignment.Expression, child))
				{
					IExpression leftSide = assignment.LeftSide;
					IElement element = GetDeclaration(leftSide);
					IHasType hasType = element as IHasType;
					if(hasType != null)
						return hasType.Type;
				}
			}
			if(parent is IMemberInitializerExpression)
			{
				IElement element = GetDeclaration(parent as IMemberInitializerExpression);
				IHasType hasType = element as IHasType;
				if(hasType != null)
					return hasType.Type;
			}
			return null;
		}
		/// <summary>
		/// Uses the direct parent, so a parenthesized return value is not matched here. A return
		/// inside an anonymous method takes that method's inferred return type by resolving it
		/// recursively; otherwise it takes the type of the enclosing member. An expression whose
		/// parent is a lambda, as in an expression body, also gets the lambda's return type.
		/// </summary>
		private ITypeReferenceExpression GetReturnContext(IExpression expression)
		{
			IReturnStatement returnStatement = expression.Parent as IReturnStatement;
			if(returnStatement != null)
			{
				if(ReferenceEquals(returnStatement.Expression, expression))
				{
					IAnonymousMethodExpression parentAnonymousMethod = GetParent(returnStatement, typeof(IAnonymousMethodExpression)) as IAnonymousMethodExpression;
					if(parentAnonymousMethod != null)
					{
						LambdaInferenceResult result = Resolve(parentAnonymousMethod);
						if(result == null)
							return null;
						return result.LambdaReturnType;
					}
					IMemberElement parent = returnStatement.ParentMember;
					IHasType hasType = parent as IHasType;
					if(hasType != null)
						return hasType.Type;
				}
			}
			IAnonymousMethodExpression lambda = expression.Parent as IAnonymousMethodExpression;
			if(lambda != null)
			{
				LambdaInferenceResult result = Resolve(lambda);
				if(result == null)
					return null;
				return result.LambdaReturnType;
			}
			return null;
		}
		/// <summary>
		/// Only matches when the expression, unwrapped from parentheses, is the operand being cast;
		/// the cast's type then becomes the context.
		/// </summary>
		private ITypeReferenceExpression GetTypeCastContext(IExpression expression)
		{
			if(expression == null)
				return null;
			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);
			ITypeCastExpression cast = parent as ITypeCastExpression;
			if(cast == null)
				return null;
			if(!ReferenceEquals(cast.Target, child))
				return null;
			return cast.TypeReference;
		}
		/// <summary>
		/// Only fields and local declarations are considered. Their resolved type element is what
		/// replaces the member in GetTypeFromCallContext, so calling a delegate variable takes its
		/// parameters from the delegate declaration.
		/// </summary>
		private ITypeElement GetDelegateTypeFromVariable(IElement declaration)
		{
			if(declaration == null)
				return null;
			if(!(declaration is IFieldElement) && !(declaration is IVariableDeclarationStatement))
				return null;
			ISourceTreeResolver resolver = Resolver;
			IFieldElement field = declaration as IFieldElement;
			if(field != null)
				return resolver.ResolveElementType(field) as ITypeElement;
			IVariableDeclarationStatement variable = declaration as IVariableDeclarationStatement;
			if(variable != null)
				return resolver.ResolveElementType(variable) as ITypeElement;
			return null;
		}
		/// <summary>
		/// A call target either is the method reference itself or exposes one through its Source.
		/// </summary>
		private IMethodReferenceExpression GetMethodReference(IElement element)
		{
			IMethodReferenceExpression result = element as IMethodReferenceExpression;
			if(result != null)
				return result;
			IWithSource withSource = element as IWithSource;
			if(withSource == null)
				return null;
			return withSource.Source as IMethodReferenceExpression;
		}
		/// <summary>
		/// Collects one candidate type per declaration (for example, each overload) that has a
		/// parameter matching the expression's argument position. Returns null when nothing is
		/// declared, but may return an empty collection when no declaration matches.
		/// </summary>
		private ITypeReferenceExpressionCollection GetTypeFromCallContext(IElement element, IExpressionCollection arguments, IExpression expression)
		{
			if(element == null || expression == null || arguments == null)
				return null;
			LiteTypeReferenceExpressionCollection types = new LiteTypeReferenceExpressionCollection();
			IElementCollection declarations = GetDeclarations(element);
			if(declarations == null || declarations.Count == 0)
				return null;
			foreach(IElement decl in declarations)
			{
				if(decl == null)
					continue;
				IMemberElement member = decl as IMemberElement;
				//if it's delegate field we can handle lambda assigned to it
				if(member is IDelegateElement)
				{
					// For new D(lambda), the created delegate type itself is the context.
					IObjectCreationExpression objectCreation = element as IObjectCreationExpression;
					if(objectCreation != null)
					{
						types.Add(objectCreation.ObjectType);
					}
				}
				ITypeElement lambdaTypeElem = GetDelegateTypeFromVariable(member);
				if(lambdaTypeElem != null)
					member = lambdaTypeElem;
				IMethodElement metBase = member as IMethodElement;
				IExpressionCollection callArguments = arguments;
				if(metBase != null && metBase.IsExtensionMethod())
				{// IEnumerable's Where has extender param
					// we need to make it into List<int>.Where(null, /*myLambda*/)
					LiteExpressionCollection handledArgs = new LiteExpressionCollection();
					IMethodReferenceExpression methRef = GetMethodReference(element);
					if (methRef != null && methRef.Source != null)
					{
						// The placeholder is added only when the call has a receiver, so positions
						// line up with the extension method's this parameter. For list.Where(x =>
						// x > 0), the arguments [lambda] become [placeholder, lambda], and the
						// lambda at index 1 matches the predicate parameter.
						LitePrimitiveExpression source = new LitePrimitiveExpression(PrimitiveType.Undefined);
						handledArgs.Add(source);
					}
					if (arguments != null)
						handledArgs.AddRange(arguments);
					
					// The widened list is used for this declaration only, so every overload starts
					// from the original call arguments.
					callArguments = handledArgs;
				}
				TypeInferenceContext typeContext = new TypeInferenceContext(Resolver, member, callArguments);
				// Looks up the declared parameter type at the position the expression holds in the
				// call arguments.
				ITypeReferenceExpression type = typeContext.GetParameterTypeForArgument(expression);
				if(type == null)
				{
					//maybe we are visiting the MemberInitializerContext or FieldInitializerContext of a delegate parameter
					IElement child;
					// The argument list holds the outermost parenthesized wrapper, so the lookup
					// is retried with that wrapper.
					GetExpressionTopParent(expression, out child);
					type = typeContext.GetParameterTypeForArgument(child as IExpression);
				}
				if(type != null)
					types.Add(type);
			}
			return types;
		}
		private ITypeReferenceExpressionCollection GetExpressionCallContext(IExpression expression)
		{
			if(expression == null)
				return null;
			IElement child;
			IElement parent = GetExpressionTopParent(expression, out child);
			// Indexers and object creations are treated like calls, since their arguments also
			// bind to declared parameters.
			IMethodCallExpression expr = parent as IMethodCallExpression;
			if(expr != null)
				return GetTypeFromCallContext(expr, expr.Arguments, expression);
			IMethodCallStatement stat = parent as IMethodCallStatement;
			if(stat != null)
				return GetTypeFromCallContext(stat, stat.Arguments, expression);
			IObjectCreationExpression objectCreate = parent as IObjectCreationExpression;
			if(objectCreate != null)
				return GetTypeFromCallContext(objectCreate, objectCreate.Arguments, expression);
			IIndexerExpression indexer = parent as IIndexerExpression;
			if(indexer != null)
				return GetTypeFromCallContext(indexer, indexer.Arguments, expression);
			return null;
		}
		/// <summary>
		/// Pairs parameters with types by position. Lambda parameters beyond the supplied types get
		/// null, and a repeated name keeps its first entry. Example: delegate types (int, string)
		/// with lambda (a, b, c) give a→int, b→string, c→null.
		/// </summary>
		private LambdaInferenceResult GetLambdaTypeBindingResult(ITypeReferenceExpression lambdaType, ITypeReferenceExpression returnType, ITypeReferenceExpressionCollection parameterTypes, IAnonymousMethodExpression lambda)
		{
			LambdaInferenceResult result = new LambdaInferenceResult();
			if(returnType != null)
				result.LambdaReturnType = returnType;
			if(lambdaType != null)
				result.LambdaType = lambdaType;
			if(parameterTypes == null)
				return result;
			IParameterElementCollection parameters = lambda.Parameters;
			if(parameters == null)
				return result;
			Hashtable map = result.LambdaParameters;
			int typesCount = parameterTypes.Count;
			for(int i = 0, count = parameters.Count; i < count; i++)
			{
				ITypeReferenceExpression parameterType = null;
				IParameterElement parameter = parameters[i];
				if(i < typesCount)
					parameterType = parameterTypes[i];
				if(map != null && !map.ContainsKey(parameter.Name))
					map.Add(parameter.Name, parameterType);
			}
			return result;
		}
		private LambdaInferenceResult GetLambdaTypeBindingResult(ITypeReferenceExpression context, IAnonymousMethodExpression lambda)
		{
			// A context that is null or does not map to a delegate yields an empty result: both
			// types are null and the parameter map is empty.
			IDelegateElement elem = TypeInferenceHelper.GetLambdaDelegate(Resolver, context);

			if(elem == null)
				return new LambdaInferenceResult();
			ITypeReferenceExpressionCollection parameterTypes = TypeInferenceHelper.GetParameterTypes(elem.Parameters);
			ITypeReferenceExpression returnType = elem.Type;
			return GetLambdaTypeBindingResult(context, returnType, parameterTypes, lambda);
		}
		/// <summary>
		/// Use this method to resolve what does it mean <p>YourVariable = (x) => {/* your code */};</p>, 
		/// but basically it gives you the context where the lambda appears.
		/// </summary>
		/// <param name="lambda">The lambda element, <p>YourVariable = (x) => {/* your code */};</p></param>
		/// <returns>A instance of a object that implements ITypeReferenceExpression, this instance represents the lambda.
		/// If it is impossible, then it returns null</returns>
		public LambdaInferenceResult Resolve(IAnonymousMethodExpression lambda)
		{
			//first we need to get the type where this expression resides
			ITypeReferenceExpression context = GetTypeFromExpressionContext(lambda);
			//after we need to bind <lambda parameters & return type> to the context
			return GetLambdaTypeBindingResult(context, lambda);
		}
		/// <summary>
		/// Get the first valid context type of the expression, it will never return more than one type.
		/// </summary>
		/// <param name="expression">An expression to search for the context type</param>
		/// <returns>It will always return the first valid context type. If one cannot be found it returns null.</returns>
		public ITypeReferenceExpression GetTypeFromExpressionContext(IExpression expression)
		{
			// When the call context finds several overloads, this returns the type from the first
			// matching declaration.
			ITypeReferenceExpressionCollection types = GetAllTypesFromExpressionContext(expression);
			if(types == null || types.Count == 0)
				return null;
			return types[0];
		}
		/// <summary>
		/// The first three contexts return a single-element collection. Only the call context can
		/// return several types, an empty collection or null.
		/// </summary>
		public ITypeReferenceExpressionCollection GetAllTypesFromExpressionContext(IExpression expression)
		{
			if(expression == null)
				return null;
			LiteTypeReferenceExpressionCollection types = new LiteTypeReferenceExpressionCollection();
			ITypeReferenceExpression type = GetInitializationContext(expression);
			if(type != null)
			{
				types.Add(type);
				return types;
			}
			type = GetReturnContext(expression);
			if(type != null)
			{
				types.Add(type);
				return types;
			}
			type = GetTypeCastContext(expression);
			if(type != null)
			{
				types.Add(type);
				return types;
			}
			return GetExpressionCallContext(expression);
		}
		private ISourceTreeResolver Resolver
		{
			get
			{
				// Falls back to the shared resolver once and keeps it for later calls.
				if(_Resolver == null)
					_Resolver = ParserServices.SourceTreeResolver;
				return _Resolver;
			}
		}
	}
	/// <summary>
	/// The parameter map is keyed by lambda parameter name, and its values may be null when no type
	/// was found for a position.
	/// </summary>
	public class LambdaInferenceResult
	{
		private Hashtable _LambdaParameters;
		private ITypeReferenceExpression _LambdaReturnType;
		private ITypeReferenceExpression _LambdaType;
		public LambdaInferenceResult()
		{
			// The map is always allocated so callers can read it without a null check; the two
			// type properties stay null until set.
			_LambdaParameters = new Hashtable();
		}
		public ITypeReferenceExpression LambdaType
		{
			get { return _LambdaType; }
			set { _LambdaType = value; }
		}
		public ITypeReferenceExpression LambdaReturnType
		{
			get { return _LambdaReturnType; }
			set { _LambdaReturnType = value; }
		}
		public Hashtable LambdaParameters
		{
			get { return _LambdaParameters; }
		}
	}
}
