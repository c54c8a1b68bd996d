using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// A general array (ARRAY): the element type, then the shape, of which only the rank is kept.
	/// Its names put one comma a dimension past the first in the brackets: "Int32[,]".
	/// </summary>
	class ArrayTypeElement : TypeElement {
		TypeElement m_Type;
		uint m_Rank;

		public ArrayTypeElement(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}
		/// <summary>
		/// Order: array tag, element type, rank, the count of sizes and the sizes, the count of
		/// lower bounds and the lower bounds.
		/// </summary>
		protected override void Parse(SignatureParser parser) {
			parser.ReadValue();
			m_Type = parser.ReadType(Owner);
			m_Rank = parser.ReadValue();
			for(uint sizes = parser.ReadValue(); sizes > 0; sizes--)
				parser.ReadValue();
			for(uint bounds = parser.ReadValue(); bounds > 0; bounds--)
				parser.ReadValue();
		}
		string Brackets {
			get { return "[" + new string(',', m_Rank > 1 ? (int)m_Rank - 1 : 0) + "]"; }
		}
		public override string Name {
			get { return m_Type.Name + Brackets; }
		}
		public override string Namespace {
			get { return m_Type.Namespace; }
		}
		/// <summary>
		/// Null, as for single-dimension arrays, when the element type holds an open generic
		/// parameter.
		/// </summary>
		public override string FullName {
			get { return HasGenericParameters ? null : m_Type.FullName + Brackets; }
		}
		public override string FullyQualifiedName {
			get { return HasGenericParameters ? null : FullName + ", " + Assembly.FullName; }
		}
		public override ITypeInfo BaseType {
			get { return Scope.SearchForType("System.Array", "mscorlib"); }
		}
		public override bool IsArray {
			get { return true; }
		}
		public override bool IsClass {
			get { return true; }
		}
		public override bool HasElementType {
			get { return true; }
		}
		public override ITypeInfo ElementType {
			get { return m_Type; }
		}
		public override bool HasGenericParameters {
			get { return m_Type.HasGenericParameters; }
		}
	}
}
