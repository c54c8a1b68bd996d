/*
 * Answers the ITypeElement questions for a parsed type: its base types, descendants, whether it is
 * or descends from a type, and which members carry a name. Ancestors come from AncestorNames and
 * are looked up by FindTypeDeclaration in the project (or file) that holds the type. Overloads
 * taking a resolver try it first where they use it at all, and fall back to that name search. The
 * recursive walks HasAncestor and CollectMembers carry a Hashtable of visited types, so a cycle
 * among declarations ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class TypeDeclaration
	{
		#region Ancestors
		ITypeReferenceExpression ITypeElement.PrimaryAncestor
		{
			get { return _PrimaryAncestorType; }
		}
		ITypeReferenceExpressionCollection ITypeElement.SecondaryAncestors
		{
			get { return SecondaryAncestorTypes; }
		}
		/// <summary>
		/// A declared type is not a type parameter.
		/// </summary>
		bool ITypeElement.IsTypeParameter
		{
			get { return false; }
		}
		/// <summary>
		/// The declaration of the base class, if it is in the same project.
		/// </summary>
		public ITypeElement GetBaseType()
		{
			// When both the typed reference and the written name exist, the reference's text is
			// what gets searched.
			if (_PrimaryAncestorType == null && String.IsNullOrEmpty(_AncestorName))
				return null;
			return FindTypeDeclaration(_PrimaryAncestorType != null ? _PrimaryAncestorType.ToString() : _AncestorName);
		}
		/// <summary>
		/// The declaration of the base class as the resolver finds it.
		/// </summary>
		public ITypeElement GetBaseType(ISourceTreeResolver resolver)
		{
			// Falls back to the name search when there is no resolver, no typed reference, or
			// resolution gives no ITypeElement.
			if (resolver != null && _PrimaryAncestorType != null)
			{
				ITypeElement result = _PrimaryAncestorType.Resolve(resolver) as ITypeElement;
				if (result != null)
					return result;
			}
			return GetBaseType();
		}
		/// <summary>
		/// The declarations of the base class and the interfaces that are in the same project.
		/// </summary>
		public ITypeElement[] GetBaseTypes()
		{
			List<ITypeElement> result = new List<ITypeElement>();
			// Ancestors not declared in the search root are dropped, so the array can be shorter
			// than the list of ancestors.
			foreach (string ancestorName in AncestorNames)
			{
				TypeDeclaration ancestor = FindTypeDeclaration(ancestorName);
				if (ancestor != null)
					result.Add(ancestor);
			}
			return result.ToArray();
		}
		public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return GetBaseTypes();
			List<ITypeElement> result = new List<ITypeElement>();
			List<TypeReferenceExpression> ancestors = new List<TypeReferenceExpression>();
			if (_PrimaryAncestorType != null)
				ancestors.Add(_PrimaryAncestorType);
			if (_SecondaryAncestorTypes != null)
				foreach (TypeReferenceExpression ancestor in _SecondaryAncestorTypes)
					ancestors.Add(ancestor);
			foreach (TypeReferenceExpression ancestor in ancestors)
			{
				ITypeElement type = ancestor.Resolve(resolver) as ITypeElement;
				// Each ancestor the resolver can't place is still tried by name in the project.
				if (type == null)
					type = FindTypeDeclaration(ancestor.ToString());
				if (type != null)
					result.Add(type);
			}
			// With no typed references, only the written names in _AncestorName or _Implements
			// exist, so the name-based lookup is the only way to reach them.
			if (ancestors.Count == 0)
				return GetBaseTypes();
			return result.ToArray();
		}
		/// <summary>
		/// The types of the project that descend from this one.
		/// </summary>
		public ITypeElement[] GetDescendants()
		{
			return GetDescendants(SearchRoot);
		}
		/// <summary>
		/// The types in the scope's subtree that descend from this one.
		/// </summary>
		public ITypeElement[] GetDescendants(IElement scope)
		{
			List<ITypeElement> result = new List<ITypeElement>();
			LanguageElement root = scope == null ? null : scope.ToLanguageElement();
			if (root == null)
				return result.ToArray();
			string fullName = FullName;
			// Each candidate gets a fresh Hashtable, so a cycle in one type's chain can't cut
			// short the check of the next.
			foreach (LanguageElement element in root)
			{
				TypeDeclaration type = element as TypeDeclaration;
				// HasAncestor matches names by suffix, so a type written as deriving from "Base"
				// counts for the full name "N.Base".
				if (type != null && type != this && type.HasAncestor(fullName, new Hashtable()))
					result.Add(type);
			}
			return result.ToArray();
		}
		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver)
		{
			// The resolver is not used; the search covers the project as GetDescendants() does.
			return GetDescendants();
		}
		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, IElement scope)
		{
			return GetDescendants(scope);
		}
		#endregion

		#region Is and DescendsFrom
		/// <summary>
		/// True when the type has the full name or descends from the type of that name.
		/// </summary>
		public bool Is(string fullTypeName)
		{
			// The own name must equal fullTypeName exactly, while ancestors match by suffix
			// through DescendsFrom.
			return FullName == fullTypeName || DescendsFrom(fullTypeName);
		}
		public bool Is(ITypeElement type)
		{
			return type != null && (ReferenceEquals(type, this) || Is(type.FullName));
		}
		public bool Is(Type type)
		{
			// TypeName turns a nested runtime name such as "Outer+Inner" into "Outer.Inner", the
			// form source full names take.
			return type != null && Is(TypeName(type));
		}
		public bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return Is(fullTypeName);
		}
		public bool Is(ISourceTreeResolver resolver, ITypeElement type)
		{
			return Is(type);
		}
		public bool Is(ISourceTreeResolver resolver, Type type)
		{
			return Is(type);
		}
		public bool DescendsFrom(string fullTypeName)
		{
			return HasAncestor(fullTypeName, new Hashtable());
		}
		public bool DescendsFrom(ITypeElement type)
		{
			// The type does not descend from itself, though Is is true for it.
			return type != null && !ReferenceEquals(type, this) && DescendsFrom(type.FullName);
		}
		public bool DescendsFrom(Type type)
		{
			return type != null && DescendsFrom(TypeName(type));
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName)
		{
			return DescendsFrom(fullTypeName);
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type)
		{
			// Resolved bases are checked by reference, full name, then their own resolver-based
			// ancestry; the name search at the end still catches ancestors the resolver missed.
			if (resolver == null || type == null)
				return DescendsFrom(type);
			foreach (ITypeElement baseType in GetBaseTypes(resolver))
				if (ReferenceEquals(baseType, type) || baseType.FullName == type.FullName || baseType.DescendsFrom(resolver, type))
					return true;
			return DescendsFrom(type);
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, Type type)
		{
			return DescendsFrom(type);
		}
		#endregion

		#region Members
		/// <summary>
		/// The members the type declares.
		/// </summary>
		public IMemberElementCollection Members
		{
			get
			{
				MemberElementCollection result = new MemberElementCollection();
				// Built anew on each read from the direct nodes; nested types are counted too,
				// since a type declaration is itself an IMemberElement.
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is IMemberElement)
						result.Add(Nodes[i]);
				return result;
			}
		}
		public IMemberElement FindMember(string name)
		{
			return FindMember(name, null, false);
		}
		public IMemberElement FindMember(string name, bool searchInAncestors)
		{
			return FindMember(name, null, searchInAncestors);
		}
		public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			IMemberElementCollection members = FindMembers(name, filter, searchInAncestors);
			// CollectMembers adds a type's own members before recursing, so a member declared here
			// wins over one of the same name in an ancestor.
			return members.Count == 0 ? null : members[0];
		}
		public IMemberElementCollection FindMembers(string name)
		{
			return FindMembers(name, null, false);
		}
		public IMemberElementCollection FindMembers(ISourceTreeResolver resolver, string name)
		{
			// The resolver is ignored and ancestors are not searched.
			return FindMembers(name, null, false);
		}
		public IMemberElementCollection FindMembers(string name, bool searchInAncestors)
		{
			return FindMembers(name, null, searchInAncestors);
		}
		/// <summary>
		/// The members of that name that the filter accepts (all, with no filter), of this type
		/// and, when asked, of its ancestors.
		/// </summary>
		public IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors)
		{
			MemberElementCollection result = new MemberElementCollection();
			CollectMembers(result, this, name, filter, searchInAncestors, new Hashtable());
			return result;
		}
		static void CollectMembers(MemberElementCollection result, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, Hashtable visited)
		{
			// A type reached twice, through shared interfaces or a cycle, is scanned only once.
			if (type == null || visited.Contains(type))
				return;
			visited[type] = type;
			// Names compare with ==, ordinal and case-sensitive, whatever the project's language.
			IMemberElementCollection members = type.Members;
			if (members != null)
				foreach (IMemberElement member in members.GetEnumerable())
					if (member != null && member.Name == name && (filter == null || filter.Apply(member)))
						result.Add(member);
			if (!searchInAncestors)
				return;
			// Ancestors come from each type's own GetBaseTypes() without a resolver, so only
			// declarations found in the project are searched.
			ITypeElement[] baseTypes = type.GetBaseTypes();
			if (baseTypes != null)
				foreach (ITypeElement baseType in baseTypes)
					CollectMembers(result, baseType, name, filter, true, visited);
		}
		#endregion

		#region IMemberElement and IGenericElement
		/// <summary>
		/// A type can't be overridden; SourceModelUtils.GetOverrideCode returns an empty string for
		/// a type element as well.
		/// </summary>
		string IMemberElement.GetOverrideCode()
		{
			return String.Empty;
		}
		string IMemberElement.GetOverrideCode(bool callBase)
		{
			return String.Empty;
		}
		string IMemberElement.GetOverrideCode(bool callBase, string codeBefore, string codeAfter)
		{
			return String.Empty;
		}
		/// <summary>
		/// A type implements no interface member; the interfaces it implements are its secondary
		/// ancestors.
		/// </summary>
		IExpressionCollection IMemberElement.Implements
		{
			get { return null; }
		}
		IExpression IMemberElement.NameQualifier
		{
			get { return NameQualifier; }
		}
		string IMemberElement.Signature
		{
			// A generic type's name is followed by the text of its GenericModifier.
			get { return IsGeneric ? Name + GenericModifier.ToString() : Name; }
		}
		ITypeParameterCollection IGenericElement.TypeParameters
		{
			get { return TypeParameters; }
		}
		/// <summary>
		/// A declaration in source is the template of its activations, not one of them.
		/// </summary>
		bool IGenericElement.IsActivatedGeneric
		{
			get { return false; }
		}
		IGenericElement IGenericElement.GenericTemplate
		{
			// Null, because the declaration is a template itself rather than an activation of one.
			get { return null; }
		}
		IAttributeElementCollection IHasAttributes.Attributes
		{
			get { return AttributeElements; }
		}
		#endregion
	}
}
