/*
 * Decides whether a call, element reference, member initializer or object creation refers to a
 * given method declaration; object creation counts only where the language allows it. CheckElement
 * first extracts the name-bearing reference and checks its name. It then asks the resolver for
 * candidate declarations, filtered by arguments where that is meaningful, and narrows ambiguous
 * candidates by the delegate type expected at the reference. It accepts if any candidate matches,
 * mapping definitions to prototypes where one side is a prototype. The static FilterByContext
 * helpers are public and can be used from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	public abstract class MemberWithParametersSearcher : SearcherBase {
		public MemberWithParametersSearcher(ISourceTreeResolver resolver) : base(resolver) { }
		private bool CompareDeclarations(IMemberElement first, IMemberElement second) {
			return CompareDeclarations(first, second, true);
		}
		/// <summary>
		/// When exactly one side is a method prototype, the other side is replaced by its prototype
		/// from the resolver. If no prototype is found, the two are compared directly.
		/// checkOverriden is passed on to DeclarationsMatch.
		/// </summary>
		private bool CompareDeclarations(IMemberElement first, IMemberElement second, bool checkOverriden) {
			if(first == null || second == null)
				return false;
			if(first is IMethodPrototypeElement && second is IMethodPrototypeElement)
				return DeclarationsMatch(first, second, checkOverriden);
            else if(first is IMethodPrototypeElement) {
                IMethodPrototypeElement prototype = Resolver.FindPrototype(second as IMethodElement);
                if(prototype != null)
                    return DeclarationsMatch(first, prototype, checkOverriden);
            } else if(second is IMethodPrototypeElement) {
                IMethodPrototypeElement prototype = Resolver.FindPrototype((IMethodElement)first);
                if(prototype != null)
                    return DeclarationsMatch(prototype, second, checkOverriden);
            }
			return DeclarationsMatch(first, second, checkOverriden);
		}
		private bool IsValidReference(IMemberElement element, IExpression reference) {
			if(element == null || reference == null)
				return false;
			IGenericElement generic = element as IGenericElement;
			if(generic != null && generic.IsGeneric)
				return IsValidGenericReference(element, reference);
			return NamesMatch(element, reference);
		}
        /// <summary>
        /// A reference that carries its own generic arguments gets the ordinary name check. A
        /// non-generic reference to a generic member calls NamesMatch with false as its third
        /// argument.
        /// </summary>
        private bool IsValidGenericReference(IMemberElement element, IExpression reference) {
            if(element == null || reference == null)
                return false;
            IGenericExpression genericReference = reference as IGenericExpression;
            if(genericReference != null && genericReference.IsGeneric)
                return NamesMatch(element, reference);
            return NamesMatch(element, reference, false);
        }
        /// <summary>
        /// An enclosing AddHandler takes precedence over an enclosing RemoveHandler.
        /// </summary>
        private static IHandlerStatement GetParentAddRemoveHandler(IElement start) {
            if(start == null)
                return null;
            IAddHandlerStatement add = start.GetParent(LanguageElementType.AddHandler) as IAddHandlerStatement;
            if(add != null)
                return add;
            IRemoveHandlerStatement remove = start.GetParent(LanguageElementType.RemoveHandler) as IRemoveHandlerStatement;
            if(remove != null)
                return remove;
            return null;
        }
        /// <summary>
        /// Resolves the event expression of the enclosing handler statement to its declaration and
        /// returns the declaration's type when it is a delegate. Any failed step gives null.
        /// </summary>
        private static IDelegateElement GetAddRemoveHandlerDelegate(ISourceTreeResolver resolver, IElement start) {
            IHandlerStatement handler = GetParentAddRemoveHandler(start);
            if(handler == null)
                return null;
            IElement declaration = resolver.FindFirstDeclaration(handler.Expression);
            if(declaration == null)
                return null;
            return resolver.ResolveElementType(declaration) as IDelegateElement;
        }
		/// <summary>
		/// Casts without a check, so declaration must be an IMemberElement.
		/// </summary>
		private bool IsPrivate(IElement declaration) {
			return ((IMemberElement)declaration).Visibility == MemberVisibility.Private;
		}
		private bool SupportsParenslessCalls() {
			if(ParserServices.LanguageService == null)
				return false;
			return ParserServices.LanguageService.SupportsParenslessCalls();
		}
		private bool InAspTag(IExpression expression) {
			return expression.Parent is LiteAspxFieldElement;
		}
		/// <summary>
		/// Argument filtering is skipped in several cases: for typeless languages, for implicit
		/// variable references, for the operand of AddressOf, and for expressions used as
		/// constructor arguments. A bare element reference is filtered only when the language
		/// supports parenless calls and the reference is outside an ASP tag. When filtering is
		/// skipped, CheckElement narrows candidates by context instead.
		/// </summary>
		private bool NeedToFilterByArguments(IExpression expression, IExpressionCollection arguments) {
			if(expression == null)
				return false;
			if(!ParserServices.LanguageService.SupportsTypes())
				return false;
			if(Resolver.IsImplicitVariableReference(expression))
				return false;
			IAddressOfExpression addressOf = expression.GetParent(LanguageElementType.AddressOfExpression) as IAddressOfExpression;
			if(addressOf != null && addressOf.Expression == expression)
				return false;
			IObjectCreationExpression objectCreation = expression.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
			if(objectCreation != null && objectCreation.Arguments.IndexOf(expression) >= 0)
				return false;
			if(expression is IElementReferenceExpression) {
				if(!SupportsParenslessCalls() || InAspTag(expression))
					return false;
			}
			return true;
		}
		protected bool IsValidReference(IElement element) {
			if(element is IMethodCallStatement
				|| element is IMethodCallExpression
				|| element is IElementReferenceExpression
				|| element is IMemberInitializerExpression) 
				return true;
			if(!(element is IObjectCreationExpression))
				return false;
			string languageID = ParserServices.LanguageService.GetLanguageID(element);
			return ParserServices.LanguageService.SupportsObjectCreationFromMethod(languageID);
		}
		/// <summary>
		/// Picks the expression to check: the element itself for references and initializers, the
		/// method reference in a call's source, or the created type of an object creation. It is
		/// returned only if its name fits the declaration.
		/// </summary>
		protected IExpression GetElementReference(IElement element, IElement declaration) {
			if(element == null || declaration == null)
				return null;
			IExpression reference = null;
			IMemberElement member = (IMemberElement)declaration;
			if(element is IElementReferenceExpression)
				reference = (IElementReferenceExpression)element;
			else if(element is IMemberInitializerExpression)
				reference = (IMemberInitializerExpression)element;
			else if(element is IMethodCallStatement || element is IMethodCallExpression)
				reference = ((IWithSource)element).Source as IMethodReferenceExpression;
			else if(element is IObjectCreationExpression)
				reference = ((IObjectCreationExpression)element).ObjectType;
			if(reference == null)
				return null;
			if(IsValidReference(member, reference))
				return reference;
			return null;
		}
		protected IExpressionCollection GetArguments(IElement element) {
			if(element == null)
				return null;
			if(element is IMethodCallStatement)
				return ((IMethodCallStatement)element).Arguments;
			if(element is IMethodCallExpression)
				return ((IMethodCallExpression)element).Arguments;
			return null;
		}
		/// <summary>
		/// If arguments were not used to filter and several candidates remain, FilterByContext
		/// narrows them. A match between the declaration and any one candidate is enough.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration) {
			if(!IsValidReference(element))
				return false;
			IExpression reference = GetElementReference(element, declaration);
			if(reference == null)
				return false;
			IExpressionCollection arguments = GetArguments(element);
			bool needToFilterByArguments = NeedToFilterByArguments(reference, arguments);
			IElementCollection declarations = Resolver.FindMethodDeclarations(reference, arguments, IsPrivate(declaration), needToFilterByArguments);
			if(declarations != null && declarations.Count > 1 && !needToFilterByArguments)
				declarations = FilterByContext(Resolver, reference, declarations);
			if(declarations == null || declarations.Count == 0)
				return false;
			for(int i = 0; i < declarations.Count; i++) {
				if(CompareDeclarations(declaration as IMemberElement, declarations[i] as IMemberElement, CheckOverriden))
					return true;
			}
			return false;
		}
		#region FilterByContext
		public static IElementCollection FilterByContext(IExpression start, IElementCollection elements) {
			return FilterByContext(ParserServices.SourceTreeResolver, start, elements);
		}
		/// <summary>
		/// Two stages. First, if start is one of the implements expressions of an explicit
		/// interface method, candidates whose parameter count differs are removed in place from the
		/// passed collection. So is a candidate if any of its parameter types has the same location
		/// as the enclosing method's parameter type at that position. Second, if delegate types are
		/// expected at start, only candidates matching one of them are returned, after generic
		/// candidates are activated with that delegate's parameter types. When no delegate is
		/// expected, the first-stage list is returned.
		/// </summary>
		public static IElementCollection FilterByContext(ISourceTreeResolver resolver, IExpression start, IElementCollection elements) {
			if(start == null || elements == null)
				return elements;
			IMethodElement parentMethod = start.Parent as IMethodElement;
			if(parentMethod != null && parentMethod.IsExplicitInterfaceMember && parentMethod.ImplementsExpressions != null && parentMethod.ImplementsExpressions.IndexOf(start) >= 0) {
				// Walking backwards keeps the remaining indices valid after RemoveAt.
				for(int i = elements.Count - 1; i >= 0; i--) {
					IMethodElement method = (IMethodElement)elements[i];
					if(method == null || method.ImplementsExpressions == null)
						continue;
					IParameterElementCollection parameters = method.Parameters;
					if(parentMethod.Parameters.Count != parameters.Count) {
						elements.RemoveAt(i);
						continue;
					}
					for(int j = 0; j < parameters.Count; j++) {
						ITypeReferenceExpression firstType = parameters[j].Type;
						ITypeReferenceExpression secondType = parentMethod.Parameters[j].Type;
						if(LiteModelUtils.LocationsAreEqual(firstType, secondType)) {
							elements.RemoveAt(i);
							break;
						}
					}
				}
			}
			IElementCollection delegates = FindAllDelegatesInContext(resolver, start);
			if(delegates == null || delegates.Count == 0)
				return elements;
			IElementCollection result = new IElementCollection();
			foreach(IElement e in delegates) {
				IDelegateElement delegateElement = e as IDelegateElement;
				if(delegateElement != null) {
					ITypeReferenceExpressionCollection types = TypeInferenceHelper.GetParameterTypes(delegateElement.Parameters);
					LiteExpressionCollection lambdaArguments = new LiteExpressionCollection();
					lambdaArguments.AddRange(types);
					Hashtable argumentTypes = ArgumentsHelper.ResolveArgumentTypes(resolver, lambdaArguments, false);
					elements = GenericElementActivator.ActivateMembersIfNeeded(resolver, elements, lambdaArguments, null, argumentTypes);
					ElementFilterBase delegateFilter = new MatchDelegateFilter(resolver, delegateElement);
					result.AddRange(delegateFilter.Apply(elements));
				}
			}
			return result;
		}
		public static IDelegateElement FindDelegateInContext(ISourceTreeResolver resolver, IExpression start) {
			IElementCollection delegates = FindAllDelegatesInContext(resolver, start);
			if(delegates == null || delegates.Count == 0)
				return null;
			return delegates[0] as IDelegateElement;
		}
		/// <summary>
		/// The event delegate of an enclosing AddHandler/RemoveHandler statement wins and is
		/// returned on its own. Otherwise, types are inferred from the context, taken from the
		/// AddressOf expression when start is its operand. Each inferred type that maps to a lambda
		/// delegate is kept. Null means no types were inferred; an empty collection means types
		/// were found but none of them was a delegate.
		/// </summary>
		public static IElementCollection FindAllDelegatesInContext(ISourceTreeResolver resolver, IExpression start) {
			if(resolver == null || start == null)
				return null;
			IElementCollection results = new IElementCollection();
			IDelegateElement result = GetAddRemoveHandlerDelegate(resolver, start);
			if(result != null) {
				results.Add(result);
				return results;
			}
			IExpression expression = start;
			if(start.Parent is IAddressOfExpression)
				expression = start.Parent as IExpression;
			LambdaExpressionInference expressionInference = new LambdaExpressionInference(resolver);
			ITypeReferenceExpressionCollection allTypes = expressionInference.GetAllTypesFromExpressionContext(expression);
			if(allTypes == null || allTypes.Count == 0)
				return null;
			foreach(ITypeReferenceExpression type in allTypes) {
				result = TypeInferenceHelper.GetLambdaDelegate(resolver, type);
				if(result != null)
					results.Add(result);
			}
			return results;
		}
		#endregion
	}
}
