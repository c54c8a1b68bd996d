/*
 * Adds expression-tree nodes for C++ member, method and nested-type references and for managed
 * array creation. Each node reuses the fields and constructors of a general base node. It differs
 * from that base only by its LanguageElementType tag and by its own Clone. Every Clone builds an
 * empty instance of its own class and has CloneDataFrom fill it, so a copy keeps its concrete
 * type. A subclass that left out this override would be copied as its parent type.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A C++ reference qualified with the scope operator (A::b).
	/// </summary>
	[Serializable]
	public class CppQualifiedElementReference : QualifiedElementReference
	{
		/// <summary>
		/// The empty constructor is the one Clone uses, before CloneDataFrom copies the data in.
		/// </summary>
		public CppQualifiedElementReference()
		{
		}
		public CppQualifiedElementReference(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			// Every node in this file copies itself this way: first an empty node, then
			// CloneDataFrom fills it, with the options passed on unchanged.
			CppQualifiedElementReference result = new CppQualifiedElementReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.CppQualifiedElementReference; }
		}
	}

	/// <summary>
	/// A C++ member reached through a pointer (p-&gt;b).
	/// </summary>
	[Serializable]
	public class PointerElementReference : CppQualifiedElementReference
	{
		public PointerElementReference()
		{
		}
		public PointerElementReference(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			PointerElementReference result = new PointerElementReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			// A type test for CppQualifiedElementReference also accepts this subclass, so
			// ElementType is what tells p->b apart from A::b.
			get { return LanguageElementType.PointerElementReference; }
		}
	}

	/// <summary>
	/// A C++ type nested in the scope of another (A::B).
	/// </summary>
	[Serializable]
	public class QualifiedNestedTypeReference : TypeReferenceExpression
	{
		public QualifiedNestedTypeReference()
		{
		}
		/// <summary>
		/// The qualifier is the enclosing type (A in A::B). It goes last in the base call because
		/// TypeReferenceExpression takes the name and its range first.
		/// </summary>
		public QualifiedNestedTypeReference(TypeReferenceExpression qualifier, string name, SourceRange nameRange)
			: base(name, nameRange, qualifier)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QualifiedNestedTypeReference result = new QualifiedNestedTypeReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QualifiedNestedTypeReference; }
		}
	}

	/// <summary>
	/// A C++ method reached through a pointer (p-&gt;m()).
	/// </summary>
	[Serializable]
	public class PointerMethodReference : MethodReferenceExpression
	{
		public PointerMethodReference()
		{
		}
		public PointerMethodReference(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			PointerMethodReference result = new PointerMethodReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.PointerMethodReference; }
		}
	}

	/// <summary>
	/// A C++ method qualified with the scope operator (A::m()).
	/// </summary>
	[Serializable]
	public class QualifiedMethodReference : MethodReferenceExpression
	{
		public QualifiedMethodReference()
		{
		}
		public QualifiedMethodReference(Expression qualifier, string name, SourceRange nameRange)
			: base(qualifier, name, nameRange)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			QualifiedMethodReference result = new QualifiedMethodReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QualifiedMethodReference; }
		}
	}

	/// <summary>
	/// A C++/CLI managed array creation (gcnew array&lt;T&gt;(n)).
	/// </summary>
	[Serializable]
	public class ManagedArrayCreateExpression : ArrayCreateExpression
	{
		public ManagedArrayCreateExpression()
		{
		}
		/// <summary>
		/// The element type and the dimension expressions (n in array&lt;T&gt;(n)) go straight to
		/// ArrayCreateExpression, and this class adds no state of its own.
		/// </summary>
		public ManagedArrayCreateExpression(TypeReferenceExpression baseType, ExpressionCollection dimensions)
			: base(baseType, dimensions)
		{
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ManagedArrayCreateExpression result = new ManagedArrayCreateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ManagedArrayCreateExpression; }
		}
	}
}
