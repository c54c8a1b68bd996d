/*
 * Represents a parenthesized expression as a tree node holding at most one inner expression, which
 * it owns as a child. Every path that stores the child (the constructor, cloning, child
 * replacement and deserialization) goes through SetExpression, so the child's parent link points
 * back to this node. Visiting, child enumeration and binary writing each skip or emit that single
 * child. Clone builds an empty node and fills it through CloneDataFrom.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteParenthesizedExpression : LiteExpression, IParenthesizedExpression {
		LiteExpression _Expression;

		public LiteParenthesizedExpression() {
		}

		public LiteParenthesizedExpression(LiteExpression expression) {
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

		/// <summary>
		/// Null is accepted and just clears the child; only a non-null child gets its parent set,
		/// so a node with no inner expression stays usable.
		/// </summary>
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
			if (!(source is LiteParenthesizedExpression))
				return;
			LiteParenthesizedExpression original = (LiteParenthesizedExpression)source;
			// The child is cloned instead of shared, because passing the source's own child to
			// SetExpression would repoint its parent to the copy.
			if (original._Expression != null)
				SetExpression(original._Expression.Clone(options) as LiteExpression);
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// When newElement is not a LiteExpression, the as-cast yields null and clears the
			// child; when oldElement does not match, nothing changes.
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteParenthesizedExpression clone = new LiteParenthesizedExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}

		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
		}

		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reads the child at the same position WriteData wrote it, after the base data.
			SetExpression((LiteExpression)LiteElement.Read(reader));
		}

		public override LanguageElementType ElementType {
			get { return LanguageElementType.ParenthesizedExpression; }
		}

		public override int ImageIndex {
			get {
				return 18;
			}
		}

		public IExpression Expression {
			get { return _Expression; }
		}
	}
}
