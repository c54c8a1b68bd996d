using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// The value of a constant field read from an assembly's metadata, as a string literal.
	/// </summary>
	[Serializable]
	class LiteMetaDataPrimitiveExpression : LitePrimitiveExpression {
		public LiteMetaDataPrimitiveExpression() {
		}
		public LiteMetaDataPrimitiveExpression(string value)
			: base(PrimitiveType.String) {
			Value = value;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataPrimitiveExpression clone = new LiteMetaDataPrimitiveExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
	}
}
