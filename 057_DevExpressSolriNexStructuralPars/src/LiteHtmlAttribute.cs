/*
 * Extends the XML attribute with one optional child, the inline expression. It is always stored
 * through SetInlineExpression, so it points back at this attribute. That single child is what
 * visiting, child enumeration and replacement see, and it is written after the attribute data and
 * read back at the same place.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Collections.Generic;
	/// <summary>
	/// An attribute of an HTML or ASP.NET tag in compact form: its value and the expression it
	/// holds inline (&lt;%# ... %&gt;), if any.
	/// </summary>
	[Serializable]
	internal class LiteHtmlAttribute : LiteXmlAttribute, IHtmlAttribute {
		LiteExpression _InlineExpression;

		public LiteHtmlAttribute() {
		}
		public LiteHtmlAttribute(LiteExpression inlineExpression, string value)
			: base(value) {
			SetInlineExpression(inlineExpression);
		}
		void SetInlineExpression(LiteExpression expression) {
			_InlineExpression = expression;
			if (_InlineExpression != null)
				_InlineExpression.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_InlineExpression != null)
				visitor.Visit(_InlineExpression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_InlineExpression != null)
				yield return _InlineExpression;
		}
		/// <summary>
		/// Matches by reference; a replacement that is not a LiteExpression leaves the attribute
		/// with no inline expression.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_InlineExpression == oldElement)
				SetInlineExpression(newElement as LiteExpression);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			base.CloneDataFrom(source, options);
			LiteHtmlAttribute attribute = source as LiteHtmlAttribute;
			if (attribute != null && attribute._InlineExpression != null)
				SetInlineExpression(attribute._InlineExpression.Clone(options) as LiteExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// The value goes in through the constructor, and CloneDataFrom then clones the inline
			// expression.
			LiteHtmlAttribute clone = new LiteHtmlAttribute(null, Value);
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _InlineExpression);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Anything read that is not a LiteExpression is stored as null.
			SetInlineExpression(Read(reader) as LiteExpression);
		}
		public IExpression InlineExpression {
			get { return _InlineExpression; }
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.HtmlAttribute; }
		}
	}
}
