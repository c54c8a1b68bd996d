/*
 * Parsed type reference that other parsed elements, such as fields, parameters and methods, store
 * as their Type. It carries only its name; the array, pointer, generic and qualifier queries
 * answer with null, false, -1 or empty values. Type checks are where it does real work: every
 * public Is overload funnels into the resolver overload. That overload resolves this reference to
 * a type element and asks that element whether it is the named type.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	using System;

	using DevExpress.SolriNex.StructuralParser;

	[Serializable]
	internal class CommonTypeReferenceElement : CommonElement, ITypeReferenceExpression, IExpression, IElement, IReferenceExpression, IGenericExpression, IWithSource {
		
		public CommonTypeReferenceElement(string name, LanguageElementType elementType) : base(name, elementType) {
		}

		#region IExpression implementation
		/// <summary>
		/// Resolve through IExpression returns null, so within this class resolution happens only
		/// through the resolver in the Is overloads.
		/// </summary>
		IElement IExpression.Resolve(ISourceTreeResolver resolving) {
			return null;
		}
		#endregion
		#region ITypeReferenceExpression implementation
		
		ITypeReferenceExpression ITypeReferenceExpression.CreateArrayReference(int rank) {
			return null;
		}

		ITypeReferenceExpression ITypeReferenceExpression.GetElementType() {
			return null;
		}

		bool ITypeReferenceExpression.IsIdenticalTo(ITypeReferenceExpression typeRef) {
			return false;
		}

		bool ITypeReferenceExpression.IsTypeParameter(IGenericElement generic) {
			return false;
		}

		bool ITypeReferenceExpression.UsesTypeParameters(IGenericElement generic) {
			return false;
		}

		IExpressionCollection ITypeReferenceExpression.ArrayBounds {
			get { return null; }
		}

		ITypeReferenceExpression ITypeReferenceExpression.BaseType {
			get { return null; }
		}
		
		bool ITypeReferenceExpression.HasElementType {
			get { return false; }
		}

		bool ITypeReferenceExpression.IsArrayType {
			get { return false; }
		}

		bool ITypeReferenceExpression.IsConst {
			get { return false; }
		}

		bool ITypeReferenceExpression.IsNullable {
			get { return false; }
		}

		bool ITypeReferenceExpression.IsManaged {
			get { return false; }
		}

		bool ITypeReferenceExpression.IsPointerType {
			get { return false; }
		}

		bool ITypeReferenceExpression.IsReferenceType {
			get { return false; }
		}

		bool ITypeReferenceExpression.IsUnbound {
			get { return false; }
		}

		bool ITypeReferenceExpression.IsVolatile {
			get { return false; }
		}

		/// <summary>
		/// Rank is -1, and TypeArity below is -1 as well, while IsArrayType and IsGeneric are
		/// false.
		/// </summary>
		int ITypeReferenceExpression.Rank {
			get { return -1; }
		}

		TypeReferenceType ITypeReferenceExpression.TypeReferenceType {
			get { return TypeReferenceType.None; }
		}
		#endregion
		#region Type check methods
	
		public bool Is(string fullTypeName) {
			// Each call constructs its own SourceTreeResolver and passes it to the resolver
			// overload.
			DevExpress.SolriNex.StructuralParser.SourceTreeResolver resolver = new DevExpress.SolriNex.StructuralParser.SourceTreeResolver();
			return this.Is(resolver, fullTypeName);
		}

		/// <summary>
		/// Compares by full name. A null element gives false; otherwise its FullName goes through
		/// the default-resolver path above.
		/// </summary>
		public bool Is( ITypeElement type ) {
			if(type == null)
				return false;
			return this.Is(type.FullName);
		}

		/// <summary>
		/// A runtime System.Type is matched the same way, by its FullName; for example,
		/// typeof(string) is checked against "System.String".
		/// </summary>
		public bool Is(System.Type type) {
			if(type == null)
				return false;
			return this.Is(type.FullName);
		}

		/// <summary>
		/// The result is false when the resolver is null or cannot resolve this reference to an
		/// ITypeElement. Otherwise the resolved element decides, using the same resolver.
		/// </summary>
		public bool Is(ISourceTreeResolver resolver, string fullTypeName) {
			if(resolver == null)
				return false;
			ITypeElement type = resolver.ResolveType(this) as ITypeElement;
			if(type == null)
				return false;
			return type.Is(resolver, fullTypeName);
		}
		#endregion

		#region IGenericExpression implementation
		bool IGenericExpression.IsGeneric {
			get { return false; }
		}

		ITypeReferenceExpressionCollection IGenericExpression.TypeArguments {
			get { return null; }
		}

		int IGenericExpression.TypeArity {
			get { return -1; }
		}
		#endregion

		#region IReferenceExpression implementation
		string IReferenceExpression.FullSignature {
			get { return string.Empty; }
		}

		bool IReferenceExpression.IsMulOperator {
			get { return false; }
		}

		IExpression IReferenceExpression.NameQualifier {
			get { return null; }
		}
		#endregion
		#region IExpression implementation
		bool IExpression.IsStatement {
			get { return false; }
		}
		#endregion
		#region IWithSource implementation
		IExpression IWithSource.Source {
			get { return null; }
		}
		#endregion
	}
}
