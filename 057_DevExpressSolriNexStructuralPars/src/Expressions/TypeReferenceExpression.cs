using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A reference to a type. A qualified name (A.B) holds its qualifier as its base type; an
	/// array, pointer or reference type holds its element type there, and says which it is through
	/// TypeReferenceType.
	/// </summary>
	[Serializable]
	public class TypeReferenceExpression : ReferenceExpressionBase, ITypeReferenceExpression
	{
		TypeReferenceType _TypeReferenceType;
		int _Rank;
		ExpressionCollection _ArrayBounds;
		bool _IsNullable;
		bool _IsUnbound;
		bool _IsConst;
		bool _IsVolatile;
		bool _IsManaged;
		bool _IsTypeCharacter;
		GCReferenceType _GCType;
		ArrayStorageClassQualifier _ArrayStorageClass;

		public TypeReferenceExpression()
		{
		}
		public TypeReferenceExpression(string name)
			: base(name)
		{
		}
		public TypeReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		/// <summary>
		/// The type name qualified by qualifier: qualifier.name.
		/// </summary>
		public TypeReferenceExpression(string name, SourceRange range, TypeReferenceExpression qualifier)
			: base(qualifier, name, range)
		{
		}
		public TypeReferenceExpression(string name, TypeReferenceExpressionCollection typeArguments, SourceRange range)
			: base(name, range)
		{
			TypeArguments = typeArguments;
		}
		/// <summary>
		/// A reference that wraps baseType and is written as it: a native type unless the caller
		/// sets another kind.
		/// </summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType)
			: this(baseType, TypeReferenceType.Native)
		{
		}
		/// <summary>
		/// An array of rank dimensions of baseType.
		/// </summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, int rank)
			: this(baseType, TypeReferenceType.Array)
		{
			_Rank = rank;
		}
		/// <summary>
		/// A C++ array of rank dimensions of baseType with their bounds (detail nodes), "T[3]".
		/// </summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, int rank, ExpressionCollection bounds)
			: this(baseType, rank)
		{
			if (bounds != null)
				foreach (Expression bound in bounds)
					if (bound != null)
						AddDetailNode(bound);
		}
		/// <summary>
		/// An array, pointer or reference type built on baseType.
		/// </summary>
		public TypeReferenceExpression(TypeReferenceExpression baseType, TypeReferenceType type)
		{
			_TypeReferenceType = type;
			if (type == TypeReferenceType.Array)
				_Rank = 1;
			BaseType = baseType;
			if (baseType != null)
			{
				_Name = baseType.Name;
				SetRange(baseType.Range);
				NameRange = baseType.NameRange;
			}
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypeReferenceExpression type = source as TypeReferenceExpression;
			if (type == null)
				return;
			_TypeReferenceType = type._TypeReferenceType;
			_Rank = type._Rank;
			_IsNullable = type._IsNullable;
			_IsUnbound = type._IsUnbound;
			_IsConst = type._IsConst;
			_IsVolatile = type._IsVolatile;
			_IsManaged = type._IsManaged;
			_IsTypeCharacter = type._IsTypeCharacter;
			_GCType = type._GCType;
			_ArrayStorageClass = type._ArrayStorageClass;
			if (type._ArrayBounds != null)
			{
				_ArrayBounds = new ExpressionCollection();
				foreach (Expression bound in type._ArrayBounds)
					_ArrayBounds.Add(ElementParts.GetClone(type, this, bound, options) as Expression);
			}
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			ElementParts.Swap(_ArrayBounds, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TypeReferenceExpression result = new TypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override bool Is(ISourceTreeResolver resolver, string fullTypeName)
		{
			if (resolver == null)
				return false;
			ITypeElement type = resolver.ResolveType(this) as ITypeElement;
			if (type == null)
				return false;
			return type.Is(resolver, fullTypeName);
		}

		#region Kind
		/// <summary>
		/// The qualifier of a qualified name, or the element type of an array, pointer or
		/// reference type.
		/// </summary>
		public TypeReferenceExpression BaseType
		{
			get { return Qualifier as TypeReferenceExpression; }
			set { Qualifier = value; }
		}
		/// <summary>
		/// Sets the base type of a reference whose base was not known when it was created.
		/// </summary>
		public void SetBaseTypeAfterCreation(TypeReferenceExpression baseType)
		{
			BaseType = baseType;
		}
		public TypeReferenceType TypeReferenceType
		{
			get { return _TypeReferenceType; }
			set { _TypeReferenceType = value; }
		}
		/// <summary>
		/// How a C++ type is referenced (a handle, a pointer, a nested or value type); None in the
		/// other languages.
		/// </summary>
		public GCReferenceType GCType
		{
			get { return _GCType; }
			set { _GCType = value; }
		}
		/// <summary>
		/// The storage class written before a C++ declaration of this type (static, extern, ...).
		/// </summary>
		public ArrayStorageClassQualifier ArrayStorageClass
		{
			get { return _ArrayStorageClass; }
			set { _ArrayStorageClass = value; }
		}
		public bool IsArrayType
		{
			get { return _TypeReferenceType == TypeReferenceType.Array; }
		}
		public bool IsPointerType
		{
			get { return _TypeReferenceType == TypeReferenceType.Pointer; }
		}
		public bool IsReferenceType
		{
			get { return _TypeReferenceType == TypeReferenceType.Reference; }
		}
		/// <summary>
		/// True for arrays, pointers and references: types made of an element type.
		/// </summary>
		public bool HasElementType
		{
			get { return _TypeReferenceType != TypeReferenceType.None; }
		}
		/// <summary>
		/// The element type of an array, pointer or reference type; the type itself for other types.
		/// </summary>
		public TypeReferenceExpression GetElementType()
		{
			return HasElementType ? BaseType : this;
		}
		/// <summary>
		/// The number of dimensions of an array type.
		/// </summary>
		public int Rank
		{
			get { return _Rank; }
			set { _Rank = value; }
		}
		/// <summary>
		/// The sizes written in an array type's brackets, if any; detail nodes of the type.
		/// </summary>
		public ExpressionCollection ArrayBounds
		{
			get
			{
				if (_ArrayBounds == null)
					_ArrayBounds = new ExpressionCollection();
				return _ArrayBounds;
			}
		}
		public void AddArrayBound(Expression bound)
		{
			if (bound == null)
				return;
			ArrayBounds.Add(bound);
			AddDetailNode(bound);
		}
		public bool IsNullable
		{
			get { return _IsNullable; }
			set { _IsNullable = value; }
		}
		/// <summary>
		/// True for a generic type named without its type arguments (List&lt;&gt;).
		/// </summary>
		public bool IsUnbound
		{
			get { return _IsUnbound; }
			set { _IsUnbound = value; }
		}
		public bool IsConst
		{
			get { return _IsConst; }
			set { _IsConst = value; }
		}
		public bool IsVolatile
		{
			get { return _IsVolatile; }
			set { _IsVolatile = value; }
		}
		public bool IsManaged
		{
			get { return _IsManaged; }
			set { _IsManaged = value; }
		}
		/// <summary>
		/// True when the type was given by a type character after a name (VB).
		/// </summary>
		public bool IsTypeCharacter
		{
			get { return _IsTypeCharacter; }
			set { _IsTypeCharacter = value; }
		}
		#endregion

		#region Rules
		public TypeReferenceExpression CreateArrayReference(int rank)
		{
			return new TypeReferenceExpression((TypeReferenceExpression)Clone(), rank);
		}
		/// <summary>
		/// True when typeRef names the same type written the same way: kind, rank, name,
		/// nullability, base type and type arguments.
		/// </summary>
		public bool IsIdenticalTo(ITypeReferenceExpression typeRef)
		{
			return AreIdentical(this, typeRef);
		}
		static bool AreIdentical(ITypeReferenceExpression first, ITypeReferenceExpression second)
		{
			if (first == null || second == null)
				return first == second;
			if (first.TypeReferenceType != second.TypeReferenceType || first.Rank != second.Rank || first.IsNullable != second.IsNullable)
				return false;
			if (!first.HasElementType && !String.Equals(first.Name, second.Name, StringComparison.Ordinal))
				return false;
			if (!AreIdentical(first.BaseType, second.BaseType))
				return false;
			ITypeReferenceExpressionCollection firstArguments = first.TypeArguments;
			ITypeReferenceExpressionCollection secondArguments = second.TypeArguments;
			int count = firstArguments == null ? 0 : firstArguments.Count;
			if (count != (secondArguments == null ? 0 : secondArguments.Count))
				return false;
			for (int i = 0; i < count; i++)
				if (!AreIdentical(firstArguments[i], secondArguments[i]))
					return false;
			return true;
		}
		/// <summary>
		/// True when the reference names one of generic's type parameters.
		/// </summary>
		public bool IsTypeParameter(IGenericElement generic)
		{
			if (generic == null || HasElementType || Qualifier != null || IsGeneric || generic.TypeParameters == null)
				return false;
			foreach (ITypeParameter parameter in generic.TypeParameters)
				if (parameter != null && parameter.Name == Name)
					return true;
			return false;
		}
		/// <summary>
		/// True when the reference or a part of it (element type, type argument) is one of
		/// generic's type parameters.
		/// </summary>
		public bool UsesTypeParameters(IGenericElement generic)
		{
			if (IsTypeParameter(generic))
				return true;
			if (HasElementType && BaseType != null && BaseType.UsesTypeParameters(generic))
				return true;
			if (IsGeneric)
				foreach (TypeReferenceExpression argument in TypeArguments)
					if (argument != null && argument.UsesTypeParameters(generic))
						return true;
			return false;
		}
		public override string FullSignature
		{
			get
			{
				if (!HasElementType)
					return base.FullSignature;
				string baseSignature = BaseType == null ? Name : BaseType.FullSignature;
				return baseSignature + GetElementSuffix();
			}
		}
		string GetElementSuffix()
		{
			switch (_TypeReferenceType)
			{
				case TypeReferenceType.Array:
					return "[" + new String(',', Math.Max(0, _Rank - 1)) + "]";
				case TypeReferenceType.Pointer:
					return "*";
				case TypeReferenceType.Reference:
					return "&";
			}
			return String.Empty;
		}
		public override string ToString()
		{
			if (HasElementType)
				return (BaseType == null ? Name : BaseType.ToString()) + GetElementSuffix();
			string result = base.ToString();
			return _IsNullable ? result + "?" : result;
		}
		#endregion

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeReferenceExpression; }
		}
		public override int GetImageIndex()
		{
			return 94;
		}

		#region ITypeReferenceExpression
		ITypeReferenceExpression ITypeReferenceExpression.CreateArrayReference(int rank)
		{
			return CreateArrayReference(rank);
		}
		ITypeReferenceExpression ITypeReferenceExpression.GetElementType()
		{
			return GetElementType();
		}
		IExpressionCollection ITypeReferenceExpression.ArrayBounds
		{
			get { return ArrayBounds; }
		}
		ITypeReferenceExpression ITypeReferenceExpression.BaseType
		{
			get { return BaseType; }
		}
		#endregion
	}

	/// <summary>
	/// A list of type references; the type arguments of a reference, whose detail nodes they
	/// are.
	/// </summary>
	[Serializable]
	public class TypeReferenceExpressionCollection : CollectionBase, ITypeReferenceExpressionCollection
	{
		readonly LanguageElement _Owner;

		public TypeReferenceExpressionCollection()
		{
		}
		internal TypeReferenceExpressionCollection(LanguageElement owner)
		{
			_Owner = owner;
		}

		public void Add(TypeReferenceExpression type)
		{
			List.Add(type);
		}
		/// <summary>
		/// Adds the clone of a type argument that the clone of the owner holds already.
		/// </summary>
		internal void AddCloned(TypeReferenceExpression type)
		{
			InnerList.Add(type);
		}
		public void AddRange(TypeReferenceExpressionCollection types)
		{
			if (types == null)
				return;
			foreach (TypeReferenceExpression type in types)
				Add(type);
		}
		public void AddRange(ITypeReferenceExpressionCollection types)
		{
			if (types == null)
				return;
			foreach (ITypeReferenceExpression type in types)
				Add(type as TypeReferenceExpression ?? (TypeReferenceExpression)type.ToLanguageElement());
		}
		public void AddRange(ICollection types)
		{
			if (types == null)
				return;
			foreach (ITypeReferenceExpression type in types)
				Add(type as TypeReferenceExpression ?? (TypeReferenceExpression)type.ToLanguageElement());
		}
		public void Insert(int index, TypeReferenceExpression type)
		{
			List.Insert(index, type);
		}
		public void Remove(TypeReferenceExpression type)
		{
			List.Remove(type);
		}
		public int IndexOf(TypeReferenceExpression type)
		{
			return List.IndexOf(type);
		}
		public TypeReferenceExpression this[int index]
		{
			get { return (TypeReferenceExpression)List[index]; }
			set { List[index] = value; }
		}
		public TypeReferenceExpressionCollection DeepClone()
		{
			TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
			foreach (TypeReferenceExpression type in List)
				result.Add(type == null ? null : (TypeReferenceExpression)type.Clone());
			return result;
		}
		/// <summary>
		/// The text of each type reference.
		/// </summary>
		public StringCollection ToStringCollection()
		{
			StringCollection result = new StringCollection();
			foreach (TypeReferenceExpression type in List)
				result.Add(type == null ? String.Empty : type.ToString());
			return result;
		}

		protected override void OnInsertComplete(int index, object value)
		{
			LanguageElement element = value as LanguageElement;
			if (_Owner != null && element != null)
				_Owner.AddDetailNode(element);
		}
		protected override void OnRemoveComplete(int index, object value)
		{
			LanguageElement element = value as LanguageElement;
			if (_Owner != null && element != null)
				_Owner.RemoveDetailNode(element);
		}
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			LanguageElement oldElement = oldValue as LanguageElement;
			LanguageElement newElement = newValue as LanguageElement;
			if (_Owner == null)
				return;
			if (oldElement != null && newElement != null)
				_Owner.ReplaceDetailNode(oldElement, newElement);
			else if (newElement != null)
				_Owner.AddDetailNode(newElement);
		}
		protected override void OnClear()
		{
			if (_Owner != null)
				foreach (object item in List)
					if (item is LanguageElement)
						_Owner.RemoveDetailNode((LanguageElement)item);
		}

		int ITypeReferenceExpressionCollection.IndexOf(ITypeReferenceExpression type)
		{
			return List.IndexOf(type);
		}
		ITypeReferenceExpression ITypeReferenceExpressionCollection.this[int index]
		{
			get { return (ITypeReferenceExpression)List[index]; }
		}
	}
}
