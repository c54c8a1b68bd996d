using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The creation of an object on the managed heap (C++ gcnew T(arguments)), which gives a
	/// handle to the object where new gives a pointer.
	/// </summary>
	[Serializable]
	public class ManagedObjectCreationExpression : ObjectCreationExpression
	{
		ArrayKindModifier _ArrayKind;
		ExpressionCollection _Dimensions;
		ArrayInitializerExpression _ArrayInitializers;

		public ManagedObjectCreationExpression()
		{
		}
		public ManagedObjectCreationExpression(TypeReferenceExpression objectType)
			: base(objectType)
		{
		}
		public ManagedObjectCreationExpression(TypeReferenceExpression objectType, ExpressionCollection arguments)
			: base(objectType, arguments)
		{
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			ManagedObjectCreationExpression creation = source as ManagedObjectCreationExpression;
			if (creation != null)
				_ArrayKind = creation._ArrayKind;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			ManagedObjectCreationExpression result = new ManagedObjectCreationExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override string ToString()
		{
			return "gc" + base.ToString();
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ManagedObjectCreationExpression; }
		}
		/// <summary>
		/// The C++/CLI heap (__gc, __nogc) or marker (^, %) of the created object.
		/// </summary>
		public ArrayKindModifier ArrayKind
		{
			get { return _ArrayKind; }
			set { _ArrayKind = value; }
		}
		/// <summary>
		/// The sizes of a managed array created with gcnew array&lt;T&gt;(n), each also a detail
		/// node.
		/// </summary>
		public ExpressionCollection Dimensions
		{
			get { return _Dimensions; }
			set { _Dimensions = value; }
		}
		/// <summary>
		/// The elements a managed array is created with, gcnew array&lt;T&gt; { a, b }.
		/// </summary>
		public ArrayInitializerExpression ArrayInitializers
		{
			get { return _ArrayInitializers; }
			set { _ArrayInitializers = value; }
		}
	}
}
