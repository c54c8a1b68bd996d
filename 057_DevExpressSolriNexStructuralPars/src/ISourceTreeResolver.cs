/*
 * Declares the resolver's operations: one Resolve overload per expression kind, name-based lookups
 * from a starting element, and searches for declarations, constructors, prototypes and base types.
 * It also declares a few yes-or-no tests. Results come back as IElement, as arrays or as
 * collections. BeginResolve and EndResolve are declared as a pair, alongside GetResolvingCache,
 * which hands out the IResolvingCache.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Resolves references of the code model to their declarations and types.
	/// </summary>
	public interface ISourceTreeResolver
	{
		SourceTreeResolverOptions Options { get; }
		void BeginResolve();
		void EndResolve();
		IResolvingCache GetResolvingCache();

		/// <summary>
		/// The compiler picks an overload by the argument's static type. An expression whose static
		/// type matches none of these overloads goes through ResolveExpression instead.
		/// </summary>
		IElement Resolve(IXmlNode node);
		IElement Resolve(IXmlExpression expression);
		IElement Resolve(IXmlElementReferenceExpression expression);
		IElement Resolve(IXmlAttributeReferenceExpression expression);
		IElement Resolve(IGetXmlNamespaceOperator expression);
		IElement Resolve(IElementReferenceExpression expression);
		IElement Resolve(ITypeReferenceExpression expression);
		IElement Resolve(IObjectCreationExpression expression);
		IElement Resolve(IMethodCallExpression expression);
		IElement Resolve(IDefaultValueExpression expression);
		IElement Resolve(IIndexerExpression expression);
		IElement Resolve(IMemberAccessExpression expression);
		IElement Resolve(IMemberInitializerExpression expression);
		IElement Resolve(IParenthesizedExpression expression);
		IElement Resolve(IPrimitiveExpression expression);
		IElement Resolve(ISizeOfExpression expression);
		IElement Resolve(ITypeCastExpression expression);
		IElement Resolve(ITypeOfExpression expression);
		IElement Resolve(IUncheckedExpression expression);
		IElement Resolve(IAddressOfExpression expression);
		IElement Resolve(IAnonymousMethodExpression expression);
		IElement Resolve(IArgumentDirectionExpression expression);
		IElement Resolve(IArrayCreateExpression expression);
		IElement Resolve(IArrayInitializerExpression expression);
		IElement Resolve(IAssignmentExpression expression);
		IElement Resolve(IBaseReferenceExpression expression);
		IElement Resolve(IBinaryOperatorExpression expression);
		IElement Resolve(ICheckedExpression expression);
		IElement Resolve(IConditionalExpression expression);
		IElement Resolve(IIsNotExpression expression);
		IElement Resolve(ILogicalInversionExpression expression);
		IElement Resolve(ILogicalOperationExpression expression);
		IElement Resolve(IMethodReferenceExpression expression);
		IElement Resolve(IQueryExpression expression);
		IElement Resolve(IRelationalOperationExpression expression);
		IElement Resolve(IThisReferenceExpression expression);
		IElement Resolve(ITypeCheckExpression expression);
		IElement Resolve(ITypeOfIsExpression expression);
		IElement Resolve(IUnaryOperatorExpression expression);
		/// <summary>
		/// Looks up a PrimitiveType from a starting element and returns a single element.
		/// </summary>
		IElement Resolve(IElement start, PrimitiveType type);
		/// <summary>
		/// Full-name lookups return an ArrayList because a name can match more than one element;
		/// ResolveFirst returns a single match.
		/// </summary>
		ArrayList Resolve(IElement start, string fullName);
		ArrayList Resolve(IElement start, string fullName, bool isNamespace);
		IElement ResolveExpression(IExpression expression);
		IElement ResolveType(ITypeReferenceExpression typeRef);
		IElement ResolveType(IElement start, string typeName);
		IElement ResolveNullable(ITypeReferenceExpression typeRef);
		IElement ResolveElementType(IElement element);
		IElement ResolveFirst(IElement start, string fullName);
		IElement ResolveFirst(IElement start, string fullName, bool isNamespace);
		ITypeElement ResolveSystemArray(IElement start);
		ITypeElement[] ResolveBaseTypes(ITypeElement type);
		ITypeElement[] ResolveAllBaseTypes(ITypeElement type);

		IElement GetDeclaration(IElement element);
		IElement FindFirstDeclaration(IExpression expression);
		IElement FindFirstElementDeclaration(IElement element);
		IElementCollection FindAllElementDeclarations(IElement element);
		IElement FindLocalDeclaration(IElement element);
		IElement FindLocalDeclaration(IElement start, string name);
		IElement FindFieldDeclaration(IElement element);
		IElement FindAttributeDeclaration(IElement element);
		IElement FindTypeOrNamespace(IElement element);
		ITypeElement FindParentType(IElement element);
		IFieldElement FindPrototype(IBaseVariable variable);
		/// <summary>
		/// The singular and plural forms pair up: FindPrototype returns one field, and
		/// FindPrototypes returns an array.
		/// </summary>
		IFieldElement[] FindPrototypes(IBaseVariable variable);
		IMethodPrototypeElement FindPrototype(IMethodElement method);
		IMethodPrototypeElement[] FindPrototypes(IMethodElement method);
		/// <summary>
		/// Two flags narrow the search: searchOnlyInCurrentClass limits it to the current class,
		/// and filterByArguments keeps only declarations that fit the arguments.
		/// </summary>
		IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments);
		/// <summary>
		/// The four FindConstructors overloads start from an object creation, a method reference, a
		/// constructor initializer or a type, and each takes the call's arguments.
		/// </summary>
		IElementCollection FindConstructors(IObjectCreationExpression element, IExpressionCollection arguments);
		IElementCollection FindConstructors(IMethodReferenceExpression reference, IExpressionCollection arguments);
		IElementCollection FindConstructors(IConstructorInitializerElement element, IExpressionCollection arguments);
		IElementCollection FindConstructors(ITypeElement type, IExpressionCollection arguments);
		IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member);
		/// <summary>
		/// Works like the overload above, with an added ignoreInterfaceName flag.
		/// </summary>
		IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName);
		IMemberElement GetBaseMember(IMemberElement target);
		bool IsDeclarationOverriden(IElement declaration, IElement target);
		bool IsTypeReference(IElement type, IElement start);
		bool IsImplicitVariableReference(IElement reference);
		bool IsAttributeMemberAssignment(IExpression expression);
	}
}
