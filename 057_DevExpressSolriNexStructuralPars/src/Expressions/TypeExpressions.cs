/*
 * Defines the expression nodes built around a type or a single operand. These are casts in their
 * C#, VB and built-in-function forms; typeof, sizeof and default over one type operand; VB's
 * TypeOf ... Is test; one-operand wrappers such as checked or AddressOf; and the comma-style
 * ComplexExpression. Each family keeps its children in one base class, which stores them through
 * ElementParts.ReplaceDetail, copies them in CloneDataFrom and exchanges them in
 * ReplaceOwnedReference. The leaf classes add only Clone, ElementType and, for most of them,
 * Resolve. Clone must be overridden in every leaf, because it creates the instance whose type the
 * copy keeps.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// (T)target: a cast of target to the type T; both are detail nodes.
	/// </summary>
	[Serializable]
	public class TypeCastExpression : Expression, ITypeCastExpression
	{
		/// <summary>
		/// These fields are set only through SetTypeReference, SetTarget, CloneDataFrom and
		/// ReplaceOwnedReference, so every change goes through ElementParts.
		/// </summary>
		TypeReferenceExpression _TypeReference;
		Expression _Target;

		public TypeCastExpression()
		{
		}
		public TypeCastExpression(TypeReferenceExpression typeReference, Expression target)
		{
			// The constructor uses the setters rather than the fields, so both children pass
			// through ReplaceDetail just as later changes do.
			SetTypeReference(typeReference);
			SetTarget(target);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			// A source of another type gives null here, so only the base data is copied and both
			// children stay null.
			TypeCastExpression cast = source as TypeCastExpression;
			if (cast == null)
				return;
			_TypeReference = ElementParts.GetClone(cast, this, cast._TypeReference, options) as TypeReferenceExpression;
			_Target = ElementParts.GetClone(cast, this, cast._Target, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// Both children are checked because oldElement may be either the type or the target.
			// The result of Swap replaces each field.
			_TypeReference = ElementParts.Swap(_TypeReference, oldElement, newElement);
			_Target = ElementParts.Swap(_Target, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Creating a TypeCastExpression here is why every subclass overrides Clone. Without
			// the override, cloning a CTypeExpression would yield a plain TypeCastExpression.
			TypeCastExpression result = new TypeCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// The call resolver.Resolve(this) is bound by the static type TypeCastExpression.
			// Subclasses that don't override Resolve, such as CTypeExpression, reach the resolver
			// through this same overload. A null resolver gives null.
			return resolver == null ? null : resolver.Resolve(this);
		}
		public TypeReferenceExpression TypeReference
		{
			get { return _TypeReference; }
		}
		public Expression Target
		{
			get { return _Target; }
		}
		public void SetTypeReference(TypeReferenceExpression typeReference)
		{
			_TypeReference = ElementParts.ReplaceDetail(this, _TypeReference, typeReference);
		}
		public void SetTarget(Expression target)
		{
			_Target = ElementParts.ReplaceDetail(this, _Target, target);
		}
		public override string ToString()
		{
			// String.Format renders a null child as an empty string. With a type reference that
			// prints as int and a target that prints as x, this gives (int)x. That C# form is also
			// what the VB subclasses print, since none of them overrides ToString.
			return String.Format("({0}){1}", _TypeReference, _Target);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeCastExpression; }
		}
		ITypeReferenceExpression ITypeCastExpression.TypeReference
		{
			get { return _TypeReference; }
		}
		IExpression ITypeCastExpression.Target
		{
			get { return _Target; }
		}
	}

	/// <summary>
	/// VB's CType(target, T).
	/// </summary>
	[Serializable]
	public class CTypeExpression : TypeCastExpression, ICTypeExpression
	{
		public CTypeExpression()
		{
		}
		public CTypeExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CTypeExpression result = new CTypeExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.CTypeExpression; }
		}
	}

	/// <summary>
	/// VB's DirectCast(target, T).
	/// </summary>
	[Serializable]
	public class DirectCastExpression : TypeCastExpression, IDirectCastExpression
	{
		public DirectCastExpression()
		{
		}
		public DirectCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			DirectCastExpression result = new DirectCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.DirectCastExpression; }
		}
	}

	/// <summary>
	/// VB's TryCast(target, T): Nothing when the cast fails.
	/// </summary>
	[Serializable]
	public class TryCastExpression : TypeCastExpression
	{
		public TryCastExpression()
		{
		}
		public TryCastExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TryCastExpression result = new TryCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TryCastExpression; }
		}
	}

	/// <summary>
	/// A cast to a built-in type by its function (VB's CInt(target), CStr(target), ...).
	/// </summary>
	[Serializable]
	public class CastTargetExpression : TypeCastExpression, ICastTargetExpression
	{
		public CastTargetExpression()
		{
		}
		public CastTargetExpression(TypeReferenceExpression typeReference, Expression target)
			: base(typeReference, target)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CastTargetExpression result = new CastTargetExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.CastTargetExpression; }
		}
	}

	/// <summary>
	/// An expression over one type: typeof(T), sizeof(T), default(T).
	/// </summary>
	[Serializable]
	public abstract class TypeOperandExpression : Expression
	{
		/// <summary>
		/// The operand may be any Expression. TypeOfExpression and DefaultValueExpression read it
		/// back as a TypeReferenceExpression, while SizeOfExpression returns it unchanged.
		/// </summary>
		Expression _TypeReference;

		protected TypeOperandExpression()
		{
		}
		protected TypeOperandExpression(Expression typeReference)
		{
			// The constructor argument goes through SetTypeOperand, so it is handled as a detail
			// just as later assignments are.
			SetTypeOperand(typeReference);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			TypeOperandExpression expression = source as TypeOperandExpression;
			// The operand is copied only when the source is a TypeOperandExpression; otherwise it
			// stays null.
			if (expression != null)
				_TypeReference = ElementParts.GetClone(expression, this, expression._TypeReference, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_TypeReference = ElementParts.Swap(_TypeReference, oldElement, newElement);
		}
		/// <summary>
		/// This is protected so that each subclass chooses how to expose the operand and with which
		/// type.
		/// </summary>
		protected Expression TypeOperand
		{
			get { return _TypeReference; }
		}
		protected void SetTypeOperand(Expression typeReference)
		{
			_TypeReference = ElementParts.ReplaceDetail(this, _TypeReference, typeReference);
		}
	}

	[Serializable]
	public class TypeOfExpression : TypeOperandExpression, ITypeOfExpression
	{
		public TypeOfExpression()
		{
		}
		public TypeOfExpression(Expression typeReference)
			: base(typeReference)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TypeOfExpression result = new TypeOfExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Each leaf overrides Resolve itself, so that resolver.Resolve is bound to the overload
		/// for its exact type. A null resolver gives null.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public TypeReferenceExpression TypeReference
		{
			// The as cast gives null when the Expression constructor stored some other kind of
			// operand.
			get { return TypeOperand as TypeReferenceExpression; }
			set { SetTypeOperand(value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeOfExpression; }
		}
		ITypeReferenceExpression ITypeOfExpression.TypeReference
		{
			get { return TypeReference; }
		}
	}

	[Serializable]
	public class SizeOfExpression : TypeOperandExpression, ISizeOfExpression
	{
		/// <summary>
		/// This flag is separate from the operand and is never set by a constructor. It is false
		/// until assigned and is copied only in CloneDataFrom.
		/// </summary>
		bool _IsParenthizedExpression;

		public SizeOfExpression()
		{
		}
		public SizeOfExpression(Expression typeReference)
			: base(typeReference)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			SizeOfExpression expression = source as SizeOfExpression;
			// The base CloneDataFrom copies the operand. This step adds only the flag, which a
			// clone would otherwise lose.
			if (expression != null)
				_IsParenthizedExpression = expression._IsParenthizedExpression;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SizeOfExpression result = new SizeOfExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		/// <summary>
		/// The type or expression whose size is taken.
		/// </summary>
		public Expression TypeReference
		{
			// The operand is returned without a cast, so sizeof exposes an expression operand that
			// the typeof and default forms would report as null.
			get { return TypeOperand; }
			set { SetTypeOperand(value); }
		}
		public bool IsParenthizedExpression
		{
			get { return _IsParenthizedExpression; }
			set { _IsParenthizedExpression = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SizeOfExpression; }
		}
		IExpression ISizeOfExpression.TypeReference
		{
			get { return TypeOperand; }
		}
	}

	[Serializable]
	public class DefaultValueExpression : TypeOperandExpression, IDefaultValueExpression
	{
		public DefaultValueExpression()
		{
		}
		/// <summary>
		/// Only a TypeReferenceExpression is accepted here, so the cast in the TypeReference getter
		/// succeeds for operands set through this constructor or the setter.
		/// </summary>
		public DefaultValueExpression(TypeReferenceExpression typeReference)
			: base(typeReference)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			DefaultValueExpression result = new DefaultValueExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public TypeReferenceExpression TypeReference
		{
			get { return TypeOperand as TypeReferenceExpression; }
			set { SetTypeOperand(value); }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.DefaultValueExpression; }
		}
		ITypeReferenceExpression IDefaultValueExpression.TypeReference
		{
			get { return TypeReference; }
		}
	}

	/// <summary>
	/// VB's TypeOf expression Is T.
	/// </summary>
	[Serializable]
	public class TypeOfIsExpression : BinaryOperatorExpression, ITypeOfIsExpression
	{
		public TypeOfIsExpression()
		{
		}
		/// <summary>
		/// The tested expression becomes LeftSide and the type becomes RightSide, with
		/// BinaryOperatorType.None. The operator word comes from OperatorText instead.
		/// </summary>
		public TypeOfIsExpression(Expression expression, TypeReferenceExpression typeReference)
			: base(expression, BinaryOperatorType.None, typeReference)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			TypeOfIsExpression result = new TypeOfIsExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public Expression Expression
		{
			get { return LeftSide; }
		}
		public TypeReferenceExpression TypeReference
		{
			// This gives null when the right side is not a TypeReferenceExpression.
			get { return RightSide as TypeReferenceExpression; }
		}
		public override string OperatorText
		{
			get { return "Is"; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.TypeOfIsExpression; }
		}
		IExpression ITypeOfIsExpression.Expression
		{
			get { return LeftSide; }
		}
		ITypeReferenceExpression ITypeOfIsExpression.TypeReference
		{
			get { return TypeReference; }
		}
	}

	/// <summary>
	/// An expression that wraps one operand: checked(e), unchecked(e), AddressOf e, delete e,
	/// ref/out e.
	/// </summary>
	[Serializable]
	public abstract class WrappingExpression : Expression
	{
		Expression _Expression;

		protected WrappingExpression()
		{
		}
		protected WrappingExpression(Expression expression)
		{
			// The operand goes through the setter so that it is stored as a detail. The node then
			// takes the operand's range, so a wrapper built this way starts with the operand's
			// extent. A null operand leaves the range untouched.
			Expression = expression;
			if (expression != null)
				SetRange(expression.Range);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			WrappingExpression expression = source as WrappingExpression;
			// A source of another type leaves the operand null.
			if (expression != null)
				_Expression = ElementParts.GetClone(expression, this, expression._Expression, options) as Expression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			_Expression = ElementParts.Swap(_Expression, oldElement, newElement);
		}
		public Expression Expression
		{
			get { return _Expression; }
			// The old and new operand are handed to ReplaceDetail, and its result is what gets
			// stored.
			set { _Expression = ElementParts.ReplaceDetail(this, _Expression, value); }
		}
	}

	[Serializable]
	public class CheckedExpression : WrappingExpression, ICheckedExpression
	{
		public CheckedExpression()
		{
		}
		public CheckedExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CheckedExpression result = new CheckedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// WrappingExpression has no Resolve of its own, so each wrapper overrides it to reach
			// the resolver overload for its own type.
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.CheckedExpression; }
		}
		IExpression ICheckedExpression.Expression
		{
			get { return Expression; }
		}
	}

	[Serializable]
	public class UncheckedExpression : WrappingExpression, IUncheckedExpression
	{
		public UncheckedExpression()
		{
		}
		public UncheckedExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			UncheckedExpression result = new UncheckedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.UncheckedExpression; }
		}
		IExpression IUncheckedExpression.Expression
		{
			get { return Expression; }
		}
	}

	/// <summary>
	/// VB's AddressOf method (C++'s &amp;e).
	/// </summary>
	[Serializable]
	public class AddressOfExpression : WrappingExpression, IAddressOfExpression
	{
		public AddressOfExpression()
		{
		}
		public AddressOfExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			AddressOfExpression result = new AddressOfExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.AddressOfExpression; }
		}
		IExpression IAddressOfExpression.Expression
		{
			get { return Expression; }
		}
	}

	/// <summary>
	/// An argument passed by reference or out (ref e, out e).
	/// </summary>
	[Serializable]
	public class ArgumentDirectionExpression : WrappingExpression, IArgumentDirectionExpression
	{
		/// <summary>
		/// The direction is a plain value, not a detail node. It is set only by the two-argument
		/// constructor or the Direction setter, and it is copied in CloneDataFrom.
		/// </summary>
		ArgumentDirection _Direction;

		public ArgumentDirectionExpression()
		{
		}
		public ArgumentDirectionExpression(ArgumentDirection direction, Expression expression)
			: base(expression)
		{
			_Direction = direction;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ArgumentDirectionExpression expression = source as ArgumentDirectionExpression;
			if (expression != null)
				_Direction = expression._Direction;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ArgumentDirectionExpression result = new ArgumentDirectionExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}
		public ArgumentDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ArgumentDirectionExpression; }
		}
		IExpression IArgumentDirectionExpression.Expression
		{
			get { return Expression; }
		}
	}

	/// <summary>
	/// C++'s delete e.
	/// </summary>
	[Serializable]
	public class DeleteExpression : WrappingExpression, IDeleteExpression
	{
		public DeleteExpression()
		{
		}
		public DeleteExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			DeleteExpression result = new DeleteExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.DeleteExpression; }
		}
		IExpression IDeleteExpression.Expression
		{
			get { return Expression; }
		}
	}

	/// <summary>
	/// Several expressions written as one (C++'s comma operator).
	/// </summary>
	[Serializable]
	public class ComplexExpression : Expression, IComplexExpression
	{
		/// <summary>
		/// The list is created lazily with this node as owner. CloneDataFrom and
		/// ReplaceOwnedReference work on the field itself, so they can see null before Expressions
		/// is read.
		/// </summary>
		ExpressionCollection _Expressions;

		public ComplexExpression()
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ComplexExpression expression = source as ComplexExpression;
			// CloneParts receives both owners and the source list. If the source never read
			// Expressions, the list it passes is null.
			if (expression != null)
				_Expressions = ExpressionCollection.CloneParts(expression, this, expression._Expressions, options);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			// The result of Swap is ignored, so the field keeps the same collection.
			ElementParts.Swap(_Expressions, oldElement, newElement);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ComplexExpression result = new ComplexExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public ExpressionCollection Expressions
		{
			get
			{
				// The new collection is given this node as its owner. It is created on first read,
				// so this getter never returns null.
				if (_Expressions == null)
					_Expressions = new ExpressionCollection(this);
				return _Expressions;
			}
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ComplexExpression; }
		}
		IExpressionCollection IComplexExpression.Expressions
		{
			// The interface returns the same lazily created collection, so reading through it also
			// creates the list.
			get { return Expressions; }
		}
	}
}
