/*
 * Models a checked expression node that owns one optional operand expression. SetExpression is the
 * single path that stores the operand and makes this node its parent, and the constructor,
 * ReplaceChild, cloning and deserialization all use it, so the child always points back here.
 * Visiting, child enumeration, serialization and cloning treat a null operand as absent.
 * Resolution hands this node itself to the supplied resolver.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteCheckedExpression : LiteExpression, ICheckedExpression, IExpression, IElement {
		LiteExpression _Expression;
		public LiteCheckedExpression() {
		}
		public LiteCheckedExpression(LiteExpression expression) {
			SetExpression(expression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Matches by reference only; if newElement is not a LiteExpression the as cast yields
			// null and the operand slot is cleared.
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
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
			// A source of another type contributes only its base data, leaving the operand unset.
			if (!(source is LiteCheckedExpression))
				return;
			LiteCheckedExpression typedSource = (LiteCheckedExpression)source;
			if (typedSource._Expression != null)
				SetExpression(typedSource._Expression.Clone(options) as LiteExpression);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Expression);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Fields are read back in the order WriteData wrote them: base data first, then the
			// operand.
			SetExpression(Read(reader) as LiteExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCheckedExpression result = new LiteCheckedExpression();
			result.CloneDataFrom(this, options);
			return result;
		}	
		public override IElement Resolve(ISourceTreeResolver resolver){
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public IExpression Expression { get { return _Expression; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.CheckedExpression; } }
		public override int ImageIndex { get { return 105; } }
	}
}
