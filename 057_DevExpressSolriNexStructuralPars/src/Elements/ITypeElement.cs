using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A type declaration: class, struct, interface, module, enum, delegate.
	/// </summary>
	public interface ITypeElement : IMemberElement, IGenericElement, IHasAttributes
	{
		/// <summary>
		/// The base class as written, or null.
		/// </summary>
		ITypeReferenceExpression PrimaryAncestor { get; }
		/// <summary>
		/// The implemented interfaces as written.
		/// </summary>
		ITypeReferenceExpressionCollection SecondaryAncestors { get; }
		IMemberElementCollection Members { get; }
		bool IsTypeParameter { get; }

		ITypeElement GetBaseType();
		ITypeElement GetBaseType(ISourceTreeResolver resolver);
		ITypeElement[] GetBaseTypes();
		ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver);
		ITypeElement[] GetDescendants();
		ITypeElement[] GetDescendants(IElement scope);
		ITypeElement[] GetDescendants(ISourceTreeResolver resolver);
		ITypeElement[] GetDescendants(ISourceTreeResolver resolver, IElement scope);

		/// <summary>
		/// True when the type is the given one or descends from it.
		/// </summary>
		bool Is(string fullTypeName);
		bool Is(ITypeElement type);
		bool Is(Type type);
		bool Is(ISourceTreeResolver resolver, string fullTypeName);
		bool Is(ISourceTreeResolver resolver, ITypeElement type);
		bool Is(ISourceTreeResolver resolver, Type type);
		/// <summary>
		/// True when the given type is among the ancestors of this one.
		/// </summary>
		bool DescendsFrom(string fullTypeName);
		bool DescendsFrom(ITypeElement type);
		bool DescendsFrom(Type type);
		bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName);
		bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type);
		bool DescendsFrom(ISourceTreeResolver resolver, Type type);

		IMemberElement FindMember(string name);
		IMemberElement FindMember(string name, bool searchInAncestors);
		IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors);
		IMemberElementCollection FindMembers(string name);
		IMemberElementCollection FindMembers(ISourceTreeResolver resolver, string name);
		IMemberElementCollection FindMembers(string name, bool searchInAncestors);
		IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors);
	}
}
