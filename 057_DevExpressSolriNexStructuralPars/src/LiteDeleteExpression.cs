/*
 * Models a delete expression over one optional operand. SetExpression stores the operand and makes
 * this node its parent, and the constructor, ReplaceChild, cloning and ReadData all go through it.
 * Serialization writes base data and then the operand, and reads them back in that order. Resolve
 * does not pass this node to the resolver; it forwards to the operand's own Resolve.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteDeleteExpression : LiteExpression, IDeleteExpression, IExpression, IElement {
		LiteExpression _Expression;
		public LiteDeleteExpression() {
		}
		public LiteDeleteExpression(LiteExpression expression) {
			SetExpression(expression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Expression != null)
				yield return _Expression;
		}	
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}	
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type supplies only its base data, leaving the operand unset on
			// the clone.
			if (!(source is LiteDeleteExpression))
				return;
			LiteDeleteExpression typedSource = (LiteDeleteExpression)source;
			if (typedSource._Expression != null)
				SetExpression(typedSource._Expression.Clone(options) as LiteExpression);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Expression);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetExpression(Read(reader) as LiteExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Matches by reference only; a replacement that is not a LiteExpression becomes null
			// through the as cast and clears the operand.
			if(_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteDeleteExpression result = new LiteDeleteExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			// The result is whatever the operand resolves to with the same resolver; with no
			// resolver or no operand, null is returned without calling anything.
			if(resolver == null)
				return null;
			if(Expression == null)
				return null;
			return Expression.Resolve(resolver);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.DeleteExpression; } }
		public override int ImageIndex { get { return 18; } }
		public IExpression Expression { get { return _Expression; } }
	}
}
