/*
 * Models a node whose ElementType is InExpression, with two single children: a query identifier
 * and an expression, either of which may be null. SetIdent and SetExpression are the only places
 * that assign those fields. Each one attaches a non-null child to this node, so the constructor,
 * cloning, replacement and reading all keep the parent link. Visiting, enumeration and
 * serialization handle the identifier before the expression.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteInExpression : LiteQueryExpressionBase, IInExpression, IQueryExpressionBase, IExpression, IElement {
		private LiteQueryIdent _Ident;
		private LiteExpression _Expression;
		public LiteInExpression() {
		}
		public LiteInExpression(LiteQueryIdent ident, LiteExpression exp) {
			SetIdent(ident);
			SetExpression(exp);
		}
		protected void SetIdent(LiteQueryIdent ident) {
			_Ident = ident;
			if(_Ident == null)
				return;
			_Ident.SetParent(this);
		}
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if(_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteInExpression))
				return;
			LiteInExpression expression = (LiteInExpression)source;
			// If a clone is not of the expected type, the as cast gives null and that slot is left
			// empty.
			if(expression._Ident != null)
				SetIdent(expression._Ident.Clone(options) as LiteQueryIdent);
			if(expression._Expression != null)
				SetExpression(expression._Expression.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if(_Ident != null)
				visitor.Visit(_Ident);
			if(_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
    		if(_Ident != null)
    			yield return _Ident;
    		if(_Expression != null)
    			yield return _Expression;
		}
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteInExpression result = new LiteInExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		/// <summary>
		/// Matches by reference, not by equality. A replacement of the wrong type becomes null
		/// through the as cast and empties the slot. An element that matches neither child is
		/// ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if(Object.ReferenceEquals(_Ident, oldElement)) {
                SetIdent(newElement as LiteQueryIdent);
                return;
            }
            if(Object.ReferenceEquals(_Expression, oldElement)) {
                SetExpression(newElement as LiteExpression);
                return;
            }
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// These direct casts throw if the stream holds an element of another type, while a
			// null element passes the cast and clears the slot.
			SetIdent((LiteQueryIdent)LiteElement.Read(reader));
			SetExpression((LiteExpression)LiteElement.Read(reader));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Ident);
			LiteElement.Write(writer, _Expression);
		}
		public IExpression Expression { get { return _Expression; } }
		public IQueryIdent QueryIdent { get { return _Ident; } }
		/// <summary>
		/// Reports the in-expression element type.
		/// </summary>
		public override LanguageElementType ElementType {
			get { return LanguageElementType.InExpression; }
		}
		public override int ImageIndex { get { return 18; } }
	}
}
