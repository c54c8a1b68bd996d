/*
 * Finds uses of a constructor in several call shapes: object creation, this or base constructor
 * initializers, plain valid references, short-initialize expressions under a typed parent, and
 * method-reference calls without new in languages that support root members. For each shape the
 * resolver finds the constructors that fit the call's arguments, and the candidate is accepted
 * when any of them matches the target. CheckElement tries short-initialize first, then filters by
 * shape and IsConstructor, then tries creation or initializer, and last the call-without-new path.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	public class ObjectCreationSearcher : MemberWithParametersSearcher
	{
		public ObjectCreationSearcher(ISourceTreeResolver resolver) : base(resolver)
		{
		}
		/// <summary>
		/// The declaration must be a method, and the element one of the four call shapes that the
		/// later checks understand.
		/// </summary>
		private bool CheckElementType(IElement element, IElement declaration)
		{
			return (declaration is IMethodElement)
				&& ((element is IObjectCreationExpression) ||
				(element is IConstructorInitializerElement) ||
				(IsValidReference(element)) ||
				IsConstructorCallWithoutNew(element));
		}
		/// <summary>
		/// When the language service does not support root members, method references are never
		/// taken as constructor calls.
		/// </summary>
		private bool IsConstructorCallWithoutNew(IElement element)
		{
			if(element == null)
				return false;
			ILanguageService service = ParserServices.LanguageService;
			if(!service.SupportsRootMembers())
				return false;
			return element is IMethodReferenceExpression;
		}
		/// <summary>
		/// Returns on the first candidate overload that matches the declaration; a null or empty
		/// collection gives false.
		/// </summary>
		private bool CheckDeclarations(IElement declaration, IElementCollection declarations)
		{
			if(declarations == null || declarations.Count == 0)
				return false;
			int count = declarations.Count;
			for(int i = 0; i < count; i ++)
			{
				if(DeclarationsMatch(declaration, declarations[i]))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Only initializers that target the base class or the same class, and whose expression is
		/// not an element reference expression, are accepted.
		/// </summary>
		private bool IsThisOrBaseInitializer(IConstructorInitializerElement initializer)
		{
			if(initializer == null)
				return false;
			if((initializer.Target != InitializerTarget.Ancestor) && (initializer.Target != InitializerTarget.ThisClass))
				return false;
			return (!(initializer.Expression is IElementReferenceExpression));
		}
		private bool CheckObjectCreationOrConstructorInitializer(IElement element, IElement declaration)
		{
            IObjectCreationExpression objectCreation =
                element as IObjectCreationExpression;
            IConstructorInitializerElement initilizer =
                element as IConstructorInitializerElement;
			IExpressionCollection arguments = null;
			if (objectCreation != null)
				arguments = objectCreation.Arguments;
			else if (initilizer != null)
				arguments = initilizer.Arguments;
			// Constructor lookup runs with SearchInAssemblies off; the caller's value is put back
			// in finally, even on an exception.
			bool searchInAssemblies = Resolver.Options.SearchInAssemblies;
			Resolver.Options.SearchInAssemblies = false;
			try
			{
				IElementCollection declarations = null;
				if (objectCreation != null)
				{
					declarations = Resolver.FindConstructors(objectCreation, arguments);
				} 
				else if (initilizer != null && IsThisOrBaseInitializer(initilizer))
				{
					declarations = Resolver.FindConstructors(initilizer, arguments);
				} 
				else if (IsValidReference(element))
				{
					return base.CheckElement(element, declaration);
				}
				// An initializer rejected by IsThisOrBaseInitializer leaves declarations null, so
				// this returns false.
				return CheckDeclarations(declaration, declarations);
			}
			finally
			{
				Resolver.Options.SearchInAssemblies = searchInAssemblies;
			}
		}
		private bool CheckConstructorCallWithoutNew(IElement element, IElement declaration)
		{
			if(element == null)
				return false;
			if(!IsConstructorCallWithoutNew(element))
				return false;
		    IMethodReferenceExpression methodReference =
		        element as IMethodReferenceExpression;
			if(methodReference == null)
				return false;
			// The arguments come from the enclosing method call; a method reference without a call
			// parent is rejected.
			IMethodCallExpression methodCall = methodReference.Parent as IMethodCallExpression;
			if(methodCall == null)
				return false;
			IElementCollection declarations = Resolver.FindConstructors(methodReference, methodCall.Arguments);
			return CheckDeclarations(declaration, declarations);
		}
		public override bool Supports(IElement declaration)
		{
			return DeclarationTester.IsConstructor(declaration);
		}
		private bool IsShortInitialize(IElement element, IElement declaration)
		{
			if(!(element is IShortInitializeExpression))
				return false;
			return ElementFilters.IsConstructor(declaration);
		}
		private bool CheckShortInitialize(IElement element, IElement declaration)
		{
			IShortInitializeExpression shortInitialize = element as IShortInitializeExpression;
			if(shortInitialize == null)
				return false;
			// The type comes from the parent that declares one. It must resolve and equal the
			// constructor's parent type before overloads are compared by argument list.
			IHasType typed = shortInitialize.Parent as IHasType;
			if(typed == null || typed.Type == null)
				return false;
			ITypeReferenceExpression typeReference = typed.Type;
			ITypeElement type = Resolver.ResolveType(typeReference) as ITypeElement;
			if(type == null)
				return false;
			if(!DeclarationsMatch(declaration.ParentType, type))
				return false;
			IElementCollection declarations = Resolver.FindConstructors(type, shortInitialize.Arguments);
			return CheckDeclarations(declaration, declarations);	
		}
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			if(IsShortInitialize(element, declaration))
				return CheckShortInitialize(element, declaration);
			if(!CheckElementType(element, declaration))
				return false;
			IMethodElement method = declaration as IMethodElement;
			// method is non-null here because CheckElementType already required an IMethodElement;
			// ordinary methods are rejected.
			if(!method.IsConstructor)
				return false;
			if(CheckObjectCreationOrConstructorInitializer(element, declaration))
				return true;
			return CheckConstructorCallWithoutNew(element, declaration);
		}
	}
}
