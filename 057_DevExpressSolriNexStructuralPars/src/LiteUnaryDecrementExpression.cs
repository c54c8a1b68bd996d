/*
 * Decrement operator node. Operand, position and operator data all live in
 * LiteUnaryOperatorExpression; this class only fixes the operator as UnaryOperatorType.Decrement
 * and the element type as UnaryDecrement.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;

	//DXCOMMENT: This class represents a node for an operator expression, in which a value's value is decremented
	[Serializable]
	internal class LiteUnaryDecrementExpression : LiteUnaryOperatorExpression, IUnaryDecrementExpression {
		public LiteUnaryDecrementExpression()
			: base() {
		}
		/// <summary>
		/// The single-argument form passes true for isPost.
		/// </summary>
		public LiteUnaryDecrementExpression(LiteExpression unaryExpression)
			: this(unaryExpression, true) {
		}
		public LiteUnaryDecrementExpression(LiteExpression unaryExpression, bool isPost)
			: base(unaryExpression, isPost, UnaryOperatorType.Decrement) {
		}
		#region Write, Read
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteUnaryDecrementExpression clone = new LiteUnaryDecrementExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// WriteData and ReadData only defer to the base, so the stream layout is the base type's
		/// and needs no matching changes here.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		#endregion
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.UnaryDecrement;
			}
		}
	}
}
