/*
 * Holds the generic-declaration model. A GenericModifier owns TypeParameter nodes, and each
 * TypeParameter owns TypeParameterConstraint nodes, all kept as detail nodes of their parent
 * element. The typed collections are not the storage: the Constraints and TypeParameters getters
 * build a new collection from DetailNodes on every read, so adding to a returned collection
 * changes nothing. Constructors that take a collection copy its items into detail nodes, and the
 * Constraints setter replaces the stored ones.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The type parameters of a generic declaration, in order.
	/// </summary>
	[Serializable]
	public class TypeParameterCollection : CollectionBase, ITypeParameterCollection
	{
		public TypeParameterCollection()
		{
		}
		/// <summary>
		/// There is no check for null or duplicates. The same parameter can be added twice, and
		/// IndexOf then returns its first position.
		/// </summary>
		public void Add(TypeParameter typeParameter)
		{
			List.Add(typeParameter);
		}
		public int IndexOf(TypeParameter typeParameter)
		{
			return List.IndexOf(typeParameter);
		}
		/// <summary>
		/// Through the interface any ITypeParameter can be searched for; an item not in the list
		/// gives -1.
		/// </summary>
		int ITypeParameterCollection.IndexOf(ITypeParameter typeParameter)
		{
			return List.IndexOf(typeParameter);
		}
		/// <summary>
		/// The type parameter of that name, or null.
		/// </summary>
		public TypeParameter Find(string name)
		{
			// A case-sensitive linear search that returns the first match, so when names repeat
			// the earlier parameter wins.
			foreach (TypeParameter typeParameter in List)
				if (typeParameter.Name == name)
					return typeParameter;
			return null;
		}
		ITypeParameter ITypeParameterCollection.Find(string name)
		{
			return Find(name);
		}
		public TypeParameter this[int index]
		{
			get { return (TypeParameter)List[index]; }
		}
		ITypeParameter ITypeParameterCollection.this[int index]
		{
			get { return this[index]; }
		}
	}

	/// <summary>
	/// The constraints of a type parameter.
	/// </summary>
	[Serializable]
	public class TypeParameterConstraintCollection : CollectionBase, ITypeParameterConstraintCollection
	{
		public void Add(TypeParameterConstraint constraint)
		{
			List.Add(constraint);
		}
		int ITypeParameterConstraintCollection.IndexOf(ITypeParameterConstraint constraint)
		{
			return List.IndexOf(constraint);
		}
		public TypeParameterConstraint this[int index]
		{
			get { return (TypeParameterConstraint)List[index]; }
		}
		ITypeParameterConstraint ITypeParameterConstraintCollection.this[int index]
		{
			get { return this[index]; }
		}
	}

	/// <summary>
	/// A type parameter of a generic type or method. Its constraints are its detail nodes.
	/// </summary>
	[Serializable]
	public class TypeParameter : CodeElement, ITypeParameter
	{
		public TypeParameter()
		{
		}
		public TypeParameter(string name)
		{
			_Name = name;
		}
		/// <summary>
		/// The whole range serves both as the element's range and as its name range. Constraints
		/// are attached in collection order, and a null collection leaves none.
		/// </summary>
		public TypeParameter(string name, TypeParameterConstraintCollection constraints, SourceRange range)
			: this(name)
		{
			SetRange(range);
			_NameRange = range;
			if (constraints != null)
				foreach (TypeParameterConstraint constraint in constraints)
					AddDetailNode(constraint);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TypeParameter result = new TypeParameter();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeParameter; }
		}
		public TypeParameterConstraintCollection Constraints
		{
			get
			{
				// Only detail nodes that are constraints are included, and other detail nodes are
				// skipped. The result is a snapshot, so edits to it are not written back.
				TypeParameterConstraintCollection result = new TypeParameterConstraintCollection();
				foreach (object node in DetailNodes)
					if (node is TypeParameterConstraint)
						result.Add((TypeParameterConstraint)node);
				return result;
			}
			set
			{
				// Removal iterates the freshly built snapshot rather than DetailNodes itself, so
				// the list being changed is not the one being iterated; assigning null clears all
				// constraints.
				foreach (TypeParameterConstraint constraint in Constraints)
					RemoveDetailNode(constraint);
				if (value != null)
					foreach (TypeParameterConstraint constraint in value)
						AddDetailNode(constraint);
			}
		}
		ITypeParameterConstraintCollection ITypeParameter.Constraints
		{
			get { return Constraints; }
		}
		/// <summary>
		/// A declared type parameter is not activated: no concrete type stands in for it.
		/// </summary>
		bool ITypeParameter.IsActivated
		{
			get { return false; }
		}
		ITypeReferenceExpression ITypeParameter.ActivatedType
		{
			get { return null; }
		}
		/// <summary>
		/// Returns only the name, without constraints; a parameter created without a name returns
		/// null.
		/// </summary>
		public override string ToString()
		{
			return _Name;
		}
	}

	/// <summary>
	/// The type parameter list of a generic declaration: &lt;T, U&gt; or (Of T, U). The type
	/// parameters are its detail nodes.
	/// </summary>
	[Serializable]
	public class GenericModifier : LanguageElement
	{
		public GenericModifier()
		{
		}
		/// <summary>
		/// A null collection gives an empty list; otherwise the parameters become detail nodes in
		/// order, which fixes their order in TypeParameters.
		/// </summary>
		public GenericModifier(TypeParameterCollection typeParameters)
		{
			if (typeParameters != null)
				foreach (TypeParameter typeParameter in typeParameters)
					AddDetailNode(typeParameter);
		}
		public GenericModifier(TypeParameterCollection typeParameters, SourceRange range)
			: this(typeParameters)
		{
			SetRange(range);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			GenericModifier result = new GenericModifier();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.GenericModifier; }
		}
		public TypeParameterCollection TypeParameters
		{
			get
			{
				TypeParameterCollection result = new TypeParameterCollection();
				foreach (object node in DetailNodes)
					if (node is TypeParameter)
						result.Add((TypeParameter)node);
				return result;
			}
		}
		public override string ToString()
		{
			// Joins the names with a comma and a space inside angle brackets for every language: T
			// and U give <T, U>, and no parameters give <>.
			string result = String.Empty;
			foreach (TypeParameter typeParameter in TypeParameters)
				result += (result.Length == 0 ? String.Empty : ", ") + typeParameter.Name;
			return "<" + result + ">";
		}
	}
}
