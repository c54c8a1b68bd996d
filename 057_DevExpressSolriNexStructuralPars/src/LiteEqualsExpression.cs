/*
 * Models an equality comparison between two operands. Operand storage, cloning and serialization
 * come from the binary-operator base; this type adds only its element kind and image index.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteEqualsExpression : LiteBinaryOperatorExpression, IEqualsExpression {
	  public LiteEqualsExpression() {
	  }
	  public LiteEqualsExpression(LiteExpression leftSide, LiteExpression rightSide)
		: base(leftSide, rightSide) {
	  }
	  /// <summary>
	  /// Creating a LiteEqualsExpression before copying data keeps the clone's element kind as
	  /// EqualsExpression.
	  /// </summary>
	  public override LiteElement Clone(ElementCloneOptions options) {
		LiteEqualsExpression element = new LiteEqualsExpression();
		element.CloneDataFrom(this, options);
		return element;
	  }
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
	  }
	  public override LanguageElementType ElementType { get { return LanguageElementType.EqualsExpression; } }
	  public override int ImageIndex { get { return 18; } }
	}
}
