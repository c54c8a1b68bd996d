/*
 * Specializes the conditional expression as an if operator whose two-argument constructor leaves
 * the true branch null, so such a node has only a condition and a false expression as children.
 * Clone builds this subtype before copying the base data, so the kind is kept, and serialization
 * adds nothing to the base.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteIfOperatorExpression : LiteConditionalExpression, IIfOperatorExpression {
		public LiteIfOperatorExpression() {
		}
		public LiteIfOperatorExpression(LiteExpression condition, LiteExpression falseExpression)
			: base(condition, null, falseExpression) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteIfOperatorExpression liteIfOperatorExpression = new LiteIfOperatorExpression();
			liteIfOperatorExpression.CloneDataFrom(this, options);
			return liteIfOperatorExpression;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.IfOperatorExpression; }
		}
	}
}
