/*
 * Increment operator node. Operand, position and operator are held by LiteUnaryOperatorExpression;
 * this class fixes the operator as UnaryOperatorType.Increment and the element type as
 * UnaryIncrement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;

	//DXCOMMENT: This represents an increment expression in which a value is incremented
	[Serializable]
	internal class LiteUnaryIncrementExpression : LiteUnaryOperatorExpression, IUnaryIncrementExpression {
		public LiteUnaryIncrementExpression()
			: base() {
		}
		/// <summary>
		/// Passes true for isPost when no position is given.
		/// </summary>
		public LiteUnaryIncrementExpression(LiteExpression unaryExpression)
			: this(unaryExpression, true) {
		}
		public LiteUnaryIncrementExpression(LiteExpression unaryExpression, bool isPost)
			: base(unaryExpression, isPost, UnaryOperatorType.Increment) {
		}
		#region Write, Read
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Built empty, then filled by the inherited CloneDataFrom, since this class adds no
			// fields of its own.
			LiteUnaryIncrementExpression clone = new LiteUnaryIncrementExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.UnaryIncrement;
			}
		}
	}
}
