namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An expression that names a type: a simple or qualified name, possibly generic, or an array,
	/// pointer or reference built on a base type.
	/// </summary>
	public interface ITypeReferenceExpression : IReferenceExpression, IExpression, IElement, IGenericExpression, IWithSource
	{
		ITypeReferenceExpression CreateArrayReference(int rank);
		ITypeReferenceExpression GetElementType();
		bool IsIdenticalTo(ITypeReferenceExpression typeRef);
		bool IsTypeParameter(IGenericElement generic);
		bool UsesTypeParameters(IGenericElement generic);
		IExpressionCollection ArrayBounds { get; }
		ITypeReferenceExpression BaseType { get; }
		bool HasElementType { get; }
		bool IsArrayType { get; }
		bool IsConst { get; }
		bool IsNullable { get; }
		bool IsManaged { get; }
		bool IsPointerType { get; }
		bool IsReferenceType { get; }
		bool IsUnbound { get; }
		bool IsVolatile { get; }
		int Rank { get; }
		TypeReferenceType TypeReferenceType { get; }
	}
}
