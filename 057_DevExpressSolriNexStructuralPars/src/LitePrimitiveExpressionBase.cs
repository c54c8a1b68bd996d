/*
 * Models literal expressions as leaf nodes. The abstract base has no children, does nothing on a
 * visit or a child replacement, and derives its literal flags from the PrimitiveType each subclass
 * reports. The false, true and null subclasses return fixed values and ignore assignments to
 * Value, so setting Value never changes them. Each subclass clones into its own type, so the
 * literal's kind survives copying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LitePrimitiveExpressionBase : LiteExpression, IPrimitiveExpression {
		protected LitePrimitiveExpressionBase() {
		}
		protected override void Accept(IElementVisitor visitor) {
		}
		/// <summary>
		/// An empty iterator rather than null, so every literal's children can be enumerated
		/// without a check.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		public abstract object Value { get; set; }
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.PrimitiveExpression; }
		}
		public abstract PrimitiveType PrimitiveType { get; }
		public override int ImageIndex {
			get { return 97; }
		}
		public bool IsBooleanLiteral {
			get { return PrimitiveType == PrimitiveType.Boolean; }
		}
		public bool IsStringLiteral {
			get { return PrimitiveType == PrimitiveType.String; }
		}
		public bool IsCharLiteral {
			get { return PrimitiveType == PrimitiveType.Char; }
		}
		/// <summary>
		/// Null literals are recognized by the Void primitive type, not by a null Value;
		/// LiteNullPrimitiveExpression reports Void and so yields true here.
		/// </summary>
		public bool IsNullLiteral {
			get { return PrimitiveType == PrimitiveType.Void; }
		}
	}
	/// <summary>
	/// The false literal; it shares the Boolean primitive type with the true literal, so only Value
	/// tells the two apart.
	/// </summary>
	[Serializable]
	class LiteFalsePrimitiveExpression : LitePrimitiveExpressionBase {
		public LiteFalsePrimitiveExpression() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteFalsePrimitiveExpression result = new LiteFalsePrimitiveExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		/// <summary>
		/// Returns a boxed false each time; the setter discards its argument.
		/// </summary>
		public override object Value {
			get {
				return false;
			}
			set {
			}
		} 
		public override PrimitiveType PrimitiveType {
			get { return PrimitiveType.Boolean; }
		}
	}
	/// <summary>
	/// The true literal.
	/// </summary>
	[Serializable]
	class LiteTruePrimitiveExpression : LitePrimitiveExpressionBase {
		public LiteTruePrimitiveExpression() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteTruePrimitiveExpression result = new LiteTruePrimitiveExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Value always reads as boxed true; assignments are ignored.
		/// </summary>
		public override object Value {
			get { return true; }
			set { }
		}
		public override PrimitiveType PrimitiveType {
			get { return PrimitiveType.Boolean; }
		}
	}
	/// <summary>
	/// The null literal (null, Nothing); its primitive type is Void.
	/// </summary>
	[Serializable]
	class LiteNullPrimitiveExpression : LitePrimitiveExpressionBase {
		public LiteNullPrimitiveExpression() {
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteNullPrimitiveExpression result = new LiteNullPrimitiveExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override object Value {
			get { return null; }
			set { }
		}
		public override PrimitiveType PrimitiveType {
			get { return PrimitiveType.Void; }
		}
	}
}
