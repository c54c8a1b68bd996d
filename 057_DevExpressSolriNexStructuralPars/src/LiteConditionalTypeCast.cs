/*
 * Adds one boolean, IsIfOperator, to the binary operator expression and carries it through cloning
 * and the binary stream; the two operands stay in the base class.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	/// <summary>
	/// A cast that gives null rather than failing (C#'s "x as T", VB's TryCast): the object on
	/// the left side, the type on the right.
	/// </summary>
	[Serializable]
	class LiteConditionalTypeCast : LiteBinaryOperatorExpression, IConditionalTypeCast {
		bool _IsIfOperator;

		public LiteConditionalTypeCast() {
		}
		public LiteConditionalTypeCast(LiteExpression objectExpression, LiteExpression typeExpression)
			: base(objectExpression, typeExpression) {
		}
		/// <summary>
		/// The flag is copied only when the source is this class; the operands come from the base
		/// copy.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			base.CloneDataFrom(source, options);
			LiteConditionalTypeCast cast = source as LiteConditionalTypeCast;
			if (cast != null)
				_IsIfOperator = cast._IsIfOperator;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteConditionalTypeCast result = new LiteConditionalTypeCast();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The flag is the last value written, one byte after the binary operator data, and
		/// ReadData must take it back at that same point.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_IsIfOperator);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_IsIfOperator = reader.ReadBoolean();
		}
		public bool IsIfOperator {
			get { return _IsIfOperator; }
			set { _IsIfOperator = value; }
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ConditionalTypeCast; }
		}
	}
}
