/*
 * Represents a direct-cast node whose type and target come from LiteTypeCastExpression; this class
 * adds only its own element kind and a Clone that keeps that kind.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteDirectCastExpression : LiteTypeCastExpression, IDirectCastExpression, ITypeCastExpression, IExpression, IElement {
		public LiteDirectCastExpression() {
		}
		public LiteDirectCastExpression(LiteTypeReferenceExpression type, LiteExpression target) : base(type, target) {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Building a LiteDirectCastExpression here makes the copy report DirectCastExpression,
			// while CloneDataFrom copies the inherited cast data.
			LiteDirectCastExpression result = new LiteDirectCastExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.DirectCastExpression; } }
	}
}
