using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Typed list of type references (type arguments, secondary ancestors). Same shape as the
	/// other lite collections: the typed indexer gives null for items that are no type reference.
	/// </summary>
	[Serializable]
	class LiteTypeReferenceExpressionCollection : NodeList, ITypeReferenceExpressionCollection, ISerializableCollection
	{
		protected override NodeList CreateInstance() { return new LiteTypeReferenceExpressionCollection(); }
		public CollectionType CollectionType { get { return CollectionType.TypeReferenceExpressionCollection; } }

		#region ITypeReferenceExpressionCollection Members
		int ITypeReferenceExpressionCollection.IndexOf(ITypeReferenceExpression t)
		{
			return this.IndexOf(t);
		}
		ITypeReferenceExpression ITypeReferenceExpressionCollection.this[int index]
		{
			get { return this[index] as ITypeReferenceExpression; }
		}
		#endregion
	}

	/// <summary>
	/// Typed list of the constraints of a type parameter.
	/// </summary>
	[Serializable]
	class LiteTypeParameterConstraintCollection : NodeList, ITypeParameterConstraintCollection, ISerializableCollection
	{
		protected override NodeList CreateInstance() { return new LiteTypeParameterConstraintCollection(); }
		public CollectionType CollectionType { get { return CollectionType.TypeParameterConstraintCollection; } }

		#region ITypeParameterConstraintCollection Members
		int ITypeParameterConstraintCollection.IndexOf(ITypeParameterConstraint t)
		{
			return this.IndexOf(t);
		}
		ITypeParameterConstraint ITypeParameterConstraintCollection.this[int index]
		{
			get { return this[index] as ITypeParameterConstraint; }
		}
		#endregion
	}
}
