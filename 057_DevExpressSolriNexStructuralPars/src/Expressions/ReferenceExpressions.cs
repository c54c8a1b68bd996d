using System;
using System.Collections;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A name that refers to a declaration, possibly qualified (its qualifier is its node) and
	/// possibly with type arguments (its detail nodes).
	/// </summary>
	[Serializable]
	public abstract class ReferenceExpressionBase : Expression, IReferenceExpression, IGenericExpression, IWithSource, IHasQualifier
	{
		Expression _Qualifier;
		Expression _NameQualifier;
		TypeReferenceExpressionCollection _TypeArguments;
		bool _IsMulOperator;

		protected ReferenceExpressionBase()
		{
		}
		protected ReferenceExpressionBase(string name)
			: this(name, SourceRange.Empty)
		{
		}
		protected ReferenceExpressionBase(string name, SourceRange range)
		{
			_Name = name;
			SetRange(range);
			NameRange = range;
		}
		protected ReferenceExpressionBase(Expression qualifier, string name, SourceRange nameRange)
			: this(name, nameRange)
		{
			Qualifier = qualifier;
			if (qualifier != null && !qualifier.Range.IsEmpty && !nameRange.IsEmpty)
				SetRange(new SourceRange(qualifier.Range.Start, nameRange.End));
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ReferenceExpressionBase reference = source as ReferenceExpressionBase;
			if (reference == null)
				return;
			_IsMulOperator = reference._IsMulOperator;
			_Qualifier = ElementParts.GetClone(reference, this, reference._Qualifier, options) as Expression;
			_NameQualifier = ElementParts.GetClone(reference, this, reference._NameQualifier, options) as Expression;
			if (reference._TypeArguments != null)
			{
				_TypeArguments = new TypeReferenceExpressionCollection(this);
				foreach (TypeReferenceExpression argument in reference._TypeArguments)
					_TypeArguments.AddCloned(ElementParts.GetClone(reference, this, argument, options) as TypeReferenceExpression);
			}
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Qualifier = ElementParts.Swap(_Qualifier, oldElement, newElement);
			_NameQualifier = ElementParts.Swap(_NameQualifier, oldElement, newElement);
			ElementParts.Swap(_TypeArguments, oldElement, newElement);
		}

		/// <summary>
		/// The expression in front of the name: for a.b.c, the qualifier of c is a.b.
		/// </summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { _Qualifier = ElementParts.ReplaceNode(this, _Qualifier, value); }
		}
		/// <summary>
		/// The qualifier written into the name itself (an alias or an explicit scope), if any.
		/// </summary>
		public Expression NameQualifier
		{
			get { return _NameQualifier; }
			set { _NameQualifier = ElementParts.ReplaceDetail(this, _NameQualifier, value); }
		}
		/// <summary>
		/// The type arguments of a generic reference; they are detail nodes of the reference.
		/// </summary>
		public TypeReferenceExpressionCollection TypeArguments
		{
			get
			{
				if (_TypeArguments == null)
					_TypeArguments = new TypeReferenceExpressionCollection(this);
				return _TypeArguments;
			}
			set
			{
				if (_TypeArguments != null)
					foreach (TypeReferenceExpression argument in _TypeArguments)
						RemoveDetailNode(argument);
				_TypeArguments = new TypeReferenceExpressionCollection(this);
				if (value != null)
					foreach (TypeReferenceExpression argument in value)
						_TypeArguments.Add(argument);
			}
		}
		public void AddTypeArgument(TypeReferenceExpression argument)
		{
			TypeArguments.Add(argument);
		}
		public bool IsGeneric
		{
			get { return _TypeArguments != null && _TypeArguments.Count > 0; }
		}
		public virtual int TypeArity
		{
			get { return _TypeArguments == null ? 0 : _TypeArguments.Count; }
		}
		public bool IsMulOperator
		{
			get { return _IsMulOperator; }
			set { _IsMulOperator = value; }
		}
		/// <summary>
		/// One more than the level of the qualifier; 1 when there is none.
		/// </summary>
		public override int Level
		{
			get { return _Qualifier == null ? 1 : _Qualifier.Level + 1; }
		}
		/// <summary>
		/// The name with its arity ("List`1") after the signature of its qualifier.
		/// </summary>
		public virtual string FullSignature
		{
			get
			{
				string part = GetSignaturePart();
				IReferenceExpression qualifier = _Qualifier as IReferenceExpression;
				string qualifierSignature = qualifier == null ? String.Empty : qualifier.FullSignature;
				if (String.IsNullOrEmpty(qualifierSignature))
					return part;
				if (String.IsNullOrEmpty(part))
					return qualifierSignature;
				return qualifierSignature + "." + part;
			}
		}
		protected string GetSignaturePart()
		{
			if (String.IsNullOrEmpty(Name))
				return String.Empty;
			int arity = TypeArity;
			return arity > 0 ? Name + "`" + arity : Name;
		}
		/// <summary>
		/// A qualified reference with the name, range, qualifier and type arguments of this one.
		/// </summary>
		public QualifiedElementReference CreateQualifiedElementReference()
		{
			QualifiedElementReference result = new QualifiedElementReference(Name);
			result.SetRange(Range);
			result.NameRange = NameRange;
			if (_Qualifier != null)
				result.Qualifier = (Expression)_Qualifier.Clone();
			if (_TypeArguments != null)
				foreach (TypeReferenceExpression argument in _TypeArguments)
					result.AddTypeArgument((TypeReferenceExpression)argument.Clone());
			return result;
		}
		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			if (_Qualifier != null)
				result.Append(_Qualifier.ToString()).Append('.');
			result.Append(Name);
			if (IsGeneric)
			{
				result.Append('<');
				for (int i = 0; i < _TypeArguments.Count; i++)
				{
					if (i > 0)
						result.Append(", ");
					result.Append(_TypeArguments[i].ToString());
				}
				result.Append('>');
			}
			return result.ToString();
		}

		IExpression IReferenceExpression.NameQualifier
		{
			get { return _NameQualifier; }
		}
		ITypeReferenceExpressionCollection IGenericExpression.TypeArguments
		{
			get { return TypeArguments; }
		}
		IExpression IWithSource.Source
		{
			get { return _Qualifier; }
		}
#pragma warning disable 618
		Expression IHasSource.Source
		{
			get { return Qualifier; }
			set { Qualifier = value; }
		}
#pragma warning restore 618
	}

	/// <summary>
	/// A reference to a variable, field, property, parameter or type by its name.
	/// </summary>
	[Serializable]
	public class ElementReferenceExpression : ReferenceExpressionBase, IElementReferenceExpression
	{
		bool _IsModified;
		bool _IsKey;

		public ElementReferenceExpression()
		{
		}
		public ElementReferenceExpression(string name)
			: base(name)
		{
		}
		public ElementReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		protected ElementReferenceExpression(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ElementReferenceExpression reference = source as ElementReferenceExpression;
			if (reference == null)
				return;
			_IsModified = reference._IsModified;
			_IsKey = reference._IsKey;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ElementReferenceExpression result = new ElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}

		/// <summary>
		/// True when the reference is written to: the target of an assignment, an increment or an
		/// out or ref argument.
		/// </summary>
		public bool IsModified
		{
			get { return _IsModified; }
			set { _IsModified = value; }
		}
		/// <summary>
		/// True when the reference is written to through a member of what it refers to (a.b = 1
		/// modifies a indirectly).
		/// </summary>
		public bool IsIndirectlyModified
		{
			get
			{
				for (LanguageElement parent = Parent; parent is ReferenceExpressionBase; parent = parent.Parent)
				{
					ElementReferenceExpression reference = parent as ElementReferenceExpression;
					if (reference != null && reference.IsModified)
						return true;
				}
				return false;
			}
		}
		/// <summary>
		/// True for a member of an anonymous type that takes part in its equality (VB's Key).
		/// </summary>
		public bool IsKey
		{
			get { return _IsKey; }
			set { _IsKey = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ElementReferenceExpression; }
		}
		public override int GetImageIndex()
		{
			return 93;
		}
	}

	/// <summary>
	/// A reference qualified by the expression in front of it (a.b).
	/// </summary>
	[Serializable]
	public class QualifiedElementReference : ElementReferenceExpression, IQualifiedElementReferenceExpression
	{
		public QualifiedElementReference()
		{
		}
		public QualifiedElementReference(string name)
			: base(name)
		{
		}
		public QualifiedElementReference(string name, SourceRange range)
			: base(name, range)
		{
		}
		public QualifiedElementReference(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QualifiedElementReference result = new QualifiedElementReference();
			result.CloneDataFrom(this, options);
			return result;
		}
	}

	/// <summary>
	/// A reference written with a type character after its name (VB: name$).
	/// </summary>
	[Serializable]
	public class TypedElementReferenceExpression : ElementReferenceExpression
	{
		char _TypeCharacter;

		public TypedElementReferenceExpression()
		{
		}
		public TypedElementReferenceExpression(string name, char typeCharacter, SourceRange range)
			: base(name, range)
		{
			_TypeCharacter = typeCharacter;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypedElementReferenceExpression reference = source as TypedElementReferenceExpression;
			if (reference != null)
				_TypeCharacter = reference._TypeCharacter;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TypedElementReferenceExpression result = new TypedElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public char TypeCharacter
		{
			get { return _TypeCharacter; }
			set { _TypeCharacter = value; }
		}
	}

	/// <summary>
	/// A name qualified by an alias (alias::Name), or the global alias itself.
	/// </summary>
	[Serializable]
	public class QualifiedAliasExpression : ElementReferenceExpression
	{
		bool _IsGlobal;

		public QualifiedAliasExpression()
		{
		}
		public QualifiedAliasExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		public QualifiedAliasExpression(string name, bool isGlobal, SourceRange range)
			: base(name, range)
		{
			_IsGlobal = isGlobal;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			QualifiedAliasExpression alias = source as QualifiedAliasExpression;
			if (alias != null)
				_IsGlobal = alias._IsGlobal;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QualifiedAliasExpression result = new QualifiedAliasExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// True for the global namespace alias.
		/// </summary>
		public bool IsGlobal
		{
			get { return _IsGlobal; }
			set { _IsGlobal = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QualifiedAliasExpression; }
		}
	}

	/// <summary>
	/// The method named in a call, with what it is called on as its qualifier.
	/// </summary>
	[Serializable]
	public class MethodReferenceExpression : ReferenceExpressionBase, IMethodReferenceExpression
	{
		public MethodReferenceExpression()
		{
		}
		public MethodReferenceExpression(string name)
			: base(name)
		{
		}
		public MethodReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		public MethodReferenceExpression(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}
		public MethodReferenceExpression(Expression qualifier, string name)
			: this(qualifier, name, SourceRange.Empty)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			MethodReferenceExpression result = new MethodReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodReferenceExpression; }
		}
	}

	/// <summary>
	/// this (Me in VB): the instance the code runs on.
	/// </summary>
	[Serializable]
	public class ThisReferenceExpression : ReferenceExpressionBase, IThisReferenceExpression
	{
		public ThisReferenceExpression()
			: base("this")
		{
		}
		public ThisReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ThisReferenceExpression result = new ThisReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ThisReferenceExpression; }
		}
	}

	/// <summary>
	/// base (MyBase in VB): the instance seen as its base type.
	/// </summary>
	[Serializable]
	public class BaseReferenceExpression : ReferenceExpressionBase, IBaseReferenceExpression
	{
		public BaseReferenceExpression()
			: base("base")
		{
		}
		public BaseReferenceExpression(string name, SourceRange range)
			: base(name, range)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			BaseReferenceExpression result = new BaseReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.BaseReferenceExpression; }
		}
	}
}
