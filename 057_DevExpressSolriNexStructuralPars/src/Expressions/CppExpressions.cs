/*
 * Adds C++ and C++/CLI forms to the general expression nodes: casts, delete of an array, placement
 * new of objects and arrays, and a type reached through its scope. Each class keeps the data and
 * behaviour of its base class and changes only its element type, and Clone creates an instance of
 * its own type, so a copy keeps its kind. The two placement-new classes also hold the placement
 * arguments: they take the collection passed to their constructors, and CloneDataFrom copies it
 * after the base data.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// C++'s static_cast&lt;T&gt;(target).
	/// </summary>
	[Serializable]
	public class StaticCastExpression : TypeCastExpression
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// The exact type is created here and filled by the base CloneDataFrom, so a copy stays
			// a static cast and keeps its kind.
			StaticCastExpression result = new StaticCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.StaticCastExpression; }
		}
	}

	/// <summary>
	/// C++'s dynamic_cast&lt;T&gt;(target).
	/// </summary>
	[Serializable]
	public class DynamicCastExpression : TypeCastExpression
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			DynamicCastExpression result = new DynamicCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.DynamicCastExpression; }
		}
	}

	/// <summary>
	/// C++'s const_cast&lt;T&gt;(target).
	/// </summary>
	[Serializable]
	public class ConstCastExpression : TypeCastExpression
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ConstCastExpression result = new ConstCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ConstCastExpression; }
		}
	}

	/// <summary>
	/// C++/CLI's safe_cast&lt;T&gt;(target).
	/// </summary>
	[Serializable]
	public class SafeCastExpression : TypeCastExpression
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SafeCastExpression result = new SafeCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.SafeCastExpression; }
		}
	}

	/// <summary>
	/// C++'s delete [] e.
	/// </summary>
	[Serializable]
	public class DeleteArrayExpression : DeleteExpression
	{
		public DeleteArrayExpression()
		{
		}
		/// <summary>
		/// Passes the deleted expression straight to the base constructor; this class adds no
		/// fields of its own.
		/// </summary>
		public DeleteArrayExpression(Expression expression)
			: base(expression)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			DeleteArrayExpression result = new DeleteArrayExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.DeleteArrayExpression; }
		}
	}

	/// <summary>
	/// C++'s placement new of an object: new (placement) T(arguments).
	/// </summary>
	[Serializable]
	public class ParametrizedObjectCreationExpression : ObjectCreationExpression
	{
		/// <summary>
		/// Set only by the constructor and by cloning, with no lazy creation, so Placement is null
		/// for an instance made with the parameterless constructor or given null.
		/// </summary>
		ExpressionCollection _Placement;

		public ParametrizedObjectCreationExpression()
		{
		}
		public ParametrizedObjectCreationExpression(TypeReferenceExpression objectType, ExpressionCollection arguments, ExpressionCollection placement)
			: base(objectType, arguments)
		{
			// The base constructor first attaches the type and then the arguments; the placement
			// collection is stored as it is passed, not through ExpressionCollection.Replace.
			_Placement = placement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// The base copies the type, initializer and arguments first; the placement arguments
			// are cloned afterwards, only when the source is of this same type.
			base.CloneDataFrom(source, options);
			ParametrizedObjectCreationExpression creation = source as ParametrizedObjectCreationExpression;
			if (creation != null)
				_Placement = ExpressionCollection.CloneParts(creation, this, creation._Placement, options);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Without this override the inherited Clone would create a plain
			// ObjectCreationExpression and drop the placement arguments.
			ParametrizedObjectCreationExpression result = new ParametrizedObjectCreationExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ParametrizedObjectCreationExpression; }
		}
		/// <summary>The arguments in parentheses after new, before the type.</summary>
		public ExpressionCollection Placement
		{
			get { return _Placement; }
		}
	}

	/// <summary>
	/// C++'s placement new of an array: new (placement) T[dimensions].
	/// </summary>
	[Serializable]
	public class ParametrizedArrayCreateExpression : ArrayCreateExpression
	{
		/// <summary>
		/// The placement arguments, stored as passed in and read back as they are; null when none
		/// were given.
		/// </summary>
		ExpressionCollection _Placement;

		public ParametrizedArrayCreateExpression()
		{
		}
		public ParametrizedArrayCreateExpression(TypeReferenceExpression baseType, ExpressionCollection dimensions, ExpressionCollection placement)
			: base(baseType, dimensions)
		{
			// The base constructors attach the type and copy the sizes one by one, while the
			// placement collection is kept as the same instance that was passed in.
			_Placement = placement;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// Runs after the base has copied the type, sizes, initializer, stackalloc flag and
			// array kind.
			base.CloneDataFrom(source, options);
			ParametrizedArrayCreateExpression creation = source as ParametrizedArrayCreateExpression;
			if (creation != null)
				_Placement = ExpressionCollection.CloneParts(creation, this, creation._Placement, options);
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Without this override the inherited Clone would create a plain ArrayCreateExpression
			// and drop the placement arguments.
			ParametrizedArrayCreateExpression result = new ParametrizedArrayCreateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ParametrizedArrayCreateExpression; }
		}
		/// <summary>The arguments in parentheses after new, before the type.</summary>
		public ExpressionCollection Placement
		{
			get { return _Placement; }
		}
	}

	/// <summary>
	/// A type named through its scope with C++'s scope operator: Scope::T.
	/// </summary>
	[Serializable]
	public class QualifiedTypeReferenceExpression : TypeReferenceExpression
	{
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Keeps the qualified kind in a copy; all the type data is copied by the inherited
			// CloneDataFrom.
			QualifiedTypeReferenceExpression result = new QualifiedTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QualifiedTypeReferenceExpression; }
		}
	}
}
