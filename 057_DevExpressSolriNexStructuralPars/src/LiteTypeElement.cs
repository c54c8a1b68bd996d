/*
 * Gives every declared type its ancestor references and type parameters, and answers hierarchy
 * questions over them. The builders set or append the ancestors and type parameters, which are
 * parented to the type, while members go in as code children through AddMember. Static helpers
 * resolve ancestor references with a given resolver or the global ParserServices one, then walk
 * the resolved base types with a visited table so that each type is searched once. The public Is,
 * DescendsFrom, FindMember and FindMembers overloads all route through these helpers, which are
 * internal and accept any ITypeElement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Base of the compact type declarations (class, struct, interface, delegate, enum, module).
	/// The members are the code children of the member base; the ancestors and type parameters
	/// are kept here and written after the member data.
	/// </summary>
	[Serializable]
	abstract class LiteTypeElement : LiteMemberElement, ITypeElement, ICachedMemberType
	{
		/// <summary>
		/// Assigned only through SetPrimaryAncestor, so it is always parented to this type.
		/// </summary>
		LiteTypeReferenceExpression _PrimaryAncestor;
		LiteTypeReferenceExpressionCollection _SecondaryAncestors;
		LiteTypeParameterCollection _TypeParameters;
		/// <summary>
		/// A plain flag, copied on clone and written last.
		/// </summary>
		bool _IsTypeParameter;

		public LiteTypeElement()
		{
		}
		public LiteTypeElement(string name)
			: base(name)
		{
		}

		#region Children
		/// <summary>
		/// Unlike the listed children, the visitor gets the member base's content first and only
		/// then the type parameters and ancestors.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_TypeParameters != null)
				LiteModelUtils.VisitNodeList(_TypeParameters, visitor);
			if (_PrimaryAncestor != null)
				visitor.Visit(_PrimaryAncestor);
			if (_SecondaryAncestors != null)
				LiteModelUtils.VisitNodeList(_SecondaryAncestors, visitor);
		}
		/// <summary>
		/// Type parameters, then the primary ancestor, then the secondary ancestors; the member
		/// base puts them between the name qualifier and the members.
		/// </summary>
		protected override IEnumerable<IElement> GetDescendantChildrenOverride()
		{
			if (_TypeParameters != null)
				foreach (IElement parameter in _TypeParameters)
					yield return parameter;
			if (_PrimaryAncestor != null)
				yield return _PrimaryAncestor;
			if (_SecondaryAncestors != null)
				foreach (IElement ancestor in _SecondaryAncestors)
					yield return ancestor;
		}
		/// <summary>
		/// The primary ancestor is matched by reference first, then the secondary ancestors, then
		/// the type parameters. The first hit takes the replacement, and the member base handles
		/// anything else.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _PrimaryAncestor)
			{
				SetPrimaryAncestor(newElement as LiteTypeReferenceExpression);
				return;
			}
			if (LiteElementHelper.Contains(_SecondaryAncestors, oldElement))
			{
				LiteElementHelper.Replace(_SecondaryAncestors, oldElement, newElement);
				return;
			}
			if (LiteElementHelper.Contains(_TypeParameters, oldElement))
			{
				LiteElementHelper.Replace(_TypeParameters, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteTypeElement type = source as LiteTypeElement;
			if (type == null)
				return;
			// The flag is copied as it is; the ancestors and type parameters are cloned with the
			// same options and attached to this copy.
			_IsTypeParameter = type._IsTypeParameter;
			if (type._PrimaryAncestor != null)
				SetPrimaryAncestor(type._PrimaryAncestor.Clone(options) as LiteTypeReferenceExpression);
			if (type._SecondaryAncestors != null)
			{
				_SecondaryAncestors = type._SecondaryAncestors.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				SetParent(_SecondaryAncestors);
			}
			if (type._TypeParameters != null)
			{
				_TypeParameters = type._TypeParameters.DeepClone(options) as LiteTypeParameterCollection;
				SetParent(_TypeParameters);
			}
		}
		#endregion

		#region Building
		/// <summary>
		/// Members are ordinary code children, which is why Members filters CodeChildren instead of
		/// keeping a list of its own.
		/// </summary>
		public void AddMember(LiteMemberElement member)
		{
			AddChild(member);
		}
		public void SetPrimaryAncestor(LiteTypeReferenceExpression ancestor)
		{
			_PrimaryAncestor = ancestor;
			if (_PrimaryAncestor != null)
				_PrimaryAncestor.SetParent(this);
		}
		public void AddSecondaryAncestor(LiteTypeReferenceExpression ancestor)
		{
			if (ancestor == null)
				return;
			if (_SecondaryAncestors == null)
				_SecondaryAncestors = new LiteTypeReferenceExpressionCollection();
			LiteElementHelper.AddElement(this, _SecondaryAncestors, ancestor);
		}
		public void AddTypeParameter(LiteTypeParameterElement parameter)
		{
			if (parameter == null)
				return;
			if (_TypeParameters == null)
				_TypeParameters = new LiteTypeParameterCollection();
			LiteElementHelper.AddElement(this, _TypeParameters, parameter);
		}
		#endregion

		#region Serialization
		/// <summary>
		/// After the member data: primary ancestor, secondary ancestors, type parameters and the
		/// type-parameter flag; ReadData reads them in the same order.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _PrimaryAncestor);
			Write(writer, _SecondaryAncestors);
			Write(writer, _TypeParameters);
			writer.Write(_IsTypeParameter);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetPrimaryAncestor(Read(reader) as LiteTypeReferenceExpression);
			ReadElements<LiteTypeReferenceExpressionCollection>(ref _SecondaryAncestors, reader);
			ReadElements<LiteTypeParameterCollection>(ref _TypeParameters, reader);
			_IsTypeParameter = reader.ReadBoolean();
		}
		#endregion

		#region Type relations shared with the metadata types
		static ISourceTreeResolver GetResolver(ISourceTreeResolver resolver)
		{
			// A null resolver falls back to the global ParserServices.SourceTreeResolver, so the
			// overloads without one still resolve.
			if (resolver != null)
				return resolver;
			return ParserServices.SourceTreeResolver;
		}
		static ITypeElement ResolveAncestor(ISourceTreeResolver resolver, ITypeReferenceExpression ancestor)
		{
			// An ancestor that does not resolve, or that resolves to something other than an
			// ITypeElement, yields null, and callers skip it.
			if (resolver == null || ancestor == null)
				return null;
			return resolver.ResolveType(ancestor) as ITypeElement;
		}
		/// <summary>
		/// type must not be null, since its PrimaryAncestor is read directly.
		/// </summary>
		internal static ITypeElement GetBaseType(ITypeElement type, ISourceTreeResolver resolver)
		{
			return ResolveAncestor(GetResolver(resolver), type.PrimaryAncestor);
		}
		/// <summary>
		/// The primary ancestor and the secondary ancestors that resolve, in that order.
		/// </summary>
		internal static ITypeElement[] GetBaseTypes(ITypeElement type, ISourceTreeResolver resolver)
		{
			resolver = GetResolver(resolver);
			List<ITypeElement> result = new List<ITypeElement>();
			ITypeElement baseType = ResolveAncestor(resolver, type.PrimaryAncestor);
			if (baseType != null)
				result.Add(baseType);
			ITypeReferenceExpressionCollection secondary = type.SecondaryAncestors;
			if (secondary != null)
				foreach (ITypeReferenceExpression ancestor in secondary)
				{
					ITypeElement resolved = ResolveAncestor(resolver, ancestor);
					// Resolved types already in the list are skipped, so a secondary ancestor that
					// resolves to the same element as the primary one, or as an earlier secondary
					// one, appears only once.
					if (resolved != null && !result.Contains(resolved))
						result.Add(resolved);
				}
			return result.ToArray();
		}
		/// <summary>
		/// Walks the resolved ancestors; each type is visited once, so cyclic declarations end.
		/// </summary>
		internal static bool DescendsFrom(ITypeElement type, ISourceTreeResolver resolver, string fullTypeName, Hashtable visited)
		{
			// visited is keyed by the type element. If C inherits B and B inherits A,
			// DescendsFrom(C, A's full name) marks C, finds that B does not match, recurses into
			// B, marks it, and matches A. If A inherits B and B inherits A, a search for any other
			// name marks A, then B, and the recursion back into A stops at the visited check.
			if (type == null || string.IsNullOrEmpty(fullTypeName) || visited.ContainsKey(type))
				return false;
			visited[type] = type;
			foreach (ITypeElement baseType in GetBaseTypes(type, resolver))
			{
				// Names are compared with ==, so the match is exact and case-sensitive.
				if (baseType.FullName == fullTypeName)
					return true;
				if (DescendsFrom(baseType, resolver, fullTypeName, visited))
					return true;
			}
			return false;
		}
		internal static bool Is(ITypeElement type, ISourceTreeResolver resolver, string fullTypeName)
		{
			if (type == null || string.IsNullOrEmpty(fullTypeName))
				return false;
			// A type matches its own name before any ancestor is resolved, so Is never reaches the
			// resolver when the names are equal.
			if (type.FullName == fullTypeName)
				return true;
			return DescendsFrom(type, resolver, fullTypeName, new Hashtable());
		}
		internal static string GetTypeName(Type type)
		{
			// A null Type gives a null name, which Is and DescendsFrom answer with false.
			return type == null ? null : type.FullName;
		}
		/// <summary>
		/// Members of the name that the filter accepts (any with no filter), of the type and,
		/// when asked, of its ancestors.
		/// </summary>
		internal static IMemberElementCollection FindMembers(ITypeElement type, ISourceTreeResolver resolver, string name, IElementFilter filter, bool searchInAncestors)
		{
			LiteMemberElementCollection result = new LiteMemberElementCollection();
			// One visited table spans the whole search, so a type reached through two paths
			// contributes its members only once.
			CollectMembers(result, type, GetResolver(resolver), name, filter, searchInAncestors, new Hashtable());
			return result;
		}
		static void CollectMembers(LiteMemberElementCollection result, ITypeElement type, ISourceTreeResolver resolver, string name, IElementFilter filter, bool searchInAncestors, Hashtable visited)
		{
			if (type == null || visited.ContainsKey(type))
				return;
			visited[type] = type;
			IMemberElementCollection members = type.Members;
			if (members != null)
				foreach (IElement element in members)
				{
					IMemberElement member = element as IMemberElement;
					// Without a filter, every member whose name matches is taken.
					if (member != null && LiteModelUtils.NamesMatch(member, name) && (filter == null || filter.Apply(member)))
						result.Add(member);
				}
			if (!searchInAncestors)
				return;
			// Ancestors are searched after the type's own members, primary before secondary, so
			// the type's own members come first in the result.
			foreach (ITypeElement baseType in GetBaseTypes(type, resolver))
				CollectMembers(result, baseType, resolver, name, filter, true, visited);
		}
		internal static IMemberElement FirstMember(IMemberElementCollection members)
		{
			if (members == null || members.Count == 0)
				return null;
			// Callers get the first collected member, which by the collection order is the type's
			// own before an inherited one.
			return members[0];
		}
		#endregion

		#region ITypeElement
		public ITypeElement GetBaseType()
		{
			return GetBaseType(this, null);
		}
		public ITypeElement GetBaseType(ISourceTreeResolver resolver)
		{
			return GetBaseType(this, resolver);
		}
		public ITypeElement[] GetBaseTypes()
		{
			return GetBaseTypes(this, null);
		}
		public ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver)
		{
			return GetBaseTypes(this, resolver);
		}
		public ITypeElement[] GetDescendants()
		{
			return LiteModelUtils.GetDescendants(this);
		}
		public ITypeElement[] GetDescendants(IElement scope)
		{
			return LiteModelUtils.GetDescendants(this, scope);
		}
		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver)
		{
			return LiteModelUtils.GetDescendants(resolver, this);
		}
		public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, IElement scope)
		{
			return LiteModelUtils.GetDescendants(resolver, this, scope);
		}
		/// <summary>
		/// A type is the type of its own full name and of each of its ancestors.
		/// </summary>
		public override bool Is(string fullTypeName)
		{
			return Is(this, null, fullTypeName);
		}
		public override bool Is(ITypeElement type)
		{
			// Reference equality answers first; otherwise the other type's full name is tested
			// against this type and its ancestors.
			return type != null && (type == this || Is(type.FullName));
		}
		public override bool Is(Type type)
		{
			return Is(GetTypeName(type));
		}
		public override bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			return Is(this, resolver, fullTypeName);
		}
		public bool Is(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && (type == this || Is(this, resolver, type.FullName));
		}
		public bool Is(ISourceTreeResolver resolver, Type type)
		{
			return Is(this, resolver, GetTypeName(type));
		}
		public bool DescendsFrom(string fullTypeName)
		{
			return DescendsFrom(this, null, fullTypeName, new Hashtable());
		}
		public bool DescendsFrom(ITypeElement type)
		{
			// A type does not descend from itself, so passing this gives false, where Is would
			// give true.
			return type != null && type != this && DescendsFrom(type.FullName);
		}
		public bool DescendsFrom(Type type)
		{
			return DescendsFrom(GetTypeName(type));
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName)
		{
			return DescendsFrom(this, resolver, fullTypeName, new Hashtable());
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type)
		{
			return type != null && type != this && DescendsFrom(this, resolver, type.FullName, new Hashtable());
		}
		public bool DescendsFrom(ISourceTreeResolver resolver, Type type)
		{
			return DescendsFrom(this, resolver, GetTypeName(type), new Hashtable());
		}
		public IMemberElement FindMember(string name)
		{
			return FirstMember(FindMembers(this, null, name, null, false));
		}
		public IMemberElement FindMember(string name, bool searchInAncestors)
		{
			return FirstMember(FindMembers(this, null, name, null, searchInAncestors));
		}
		public IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors)
		{
			return FirstMember(FindMembers(this, null, name, filter, searchInAncestors));
		}
		public IMemberElementCollection FindMembers(string name)
		{
			return FindMembers(this, null, name, null, false);
		}
		public IMemberElementCollection FindMembers(ISourceTreeResolver resolver, string name)
		{
			return FindMembers(this, resolver, name, null, false);
		}
		public IMemberElementCollection FindMembers(string name, bool searchInAncestors)
		{
			return FindMembers(this, null, name, null, searchInAncestors);
		}
		public IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors)
		{
			return FindMembers(this, null, name, filter, searchInAncestors);
		}
		#endregion

		#region Properties
		public ITypeReferenceExpression PrimaryAncestor
		{
			get { return _PrimaryAncestor; }
		}
		public ITypeReferenceExpressionCollection SecondaryAncestors
		{
			get
			{
				if (_SecondaryAncestors == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return _SecondaryAncestors;
			}
		}
		/// <summary>
		/// The code children that are members, in declaration order.
		/// </summary>
		public IMemberElementCollection Members
		{
			get
			{
				// A new collection is built on each read, so it reflects later AddMember calls,
				// and adding to it does not change the type.
				LiteMemberElementCollection result = new LiteMemberElementCollection();
				foreach (IElement child in CodeChildren)
					if (child is IMemberElement)
						result.Add(child);
				return result;
			}
		}
		public bool IsTypeParameter
		{
			get { return _IsTypeParameter; }
			set { _IsTypeParameter = value; }
		}
		public ITypeParameterCollection TypeParameters
		{
			get
			{
				if (_TypeParameters == null)
					return EmptyLiteElements.EmptyITypeParameterCollection;
				return _TypeParameters;
			}
		}
		public bool IsGeneric
		{
			get { return _TypeParameters != null && _TypeParameters.Count > 0; }
		}
		/// <summary>
		/// Declarations are templates; activated generics are built by the activator.
		/// </summary>
		public virtual bool IsActivatedGeneric
		{
			get { return false; }
		}
		public virtual IGenericElement GenericTemplate
		{
			get { return null; }
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override bool IsTypeDeclaration
		{
			get { return true; }
		}
		#endregion
	}
}
