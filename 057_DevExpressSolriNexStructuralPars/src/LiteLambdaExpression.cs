/*
 * Marks an anonymous-method expression as a lambda. Data, visiting, cloning and serialization are
 * inherited, and only ElementType differs.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteLambdaExpression : LiteAnonymousMethodExpression, ILambdaExpression {
	  public LiteLambdaExpression() {
	  }
	  [EditorBrowsable(EditorBrowsableState.Never)]
	  public override LiteElement Clone(ElementCloneOptions options) {
		LiteLambdaExpression lambdaExpression = new LiteLambdaExpression();
		lambdaExpression.CloneDataFrom(this, options);
		return lambdaExpression;
	  }
	  public override void ReadData(BinaryReader reader) {
		base.ReadData(reader);
	  }
	  public override void WriteData(BinaryWriter writer) {
		base.WriteData(writer);
	  }
	  public override LanguageElementType ElementType { get { return LanguageElementType.LambdaExpression; } }
	}
}
