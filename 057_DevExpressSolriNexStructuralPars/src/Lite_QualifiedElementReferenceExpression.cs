/*
 * Adds a source expression, the part before the qualifier, to an element reference, plus two
 * subclasses built on top of it. The base class makes the source a child node and includes it in
 * visiting, child listing, cloning, replacement and serialization, always after the base class's
 * own data. The subclasses add no fields: they change only the element type and the exact type
 * produced by Clone, and they pass resolution to the given resolver. Their WriteData and ReadData
 * only call the base methods, so their binary format matches the qualified reference's format.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteQualifiedElementReferenceExpression : LiteElementReferenceExpression, IQualifiedElementReferenceExpression {
		LiteExpression _Source;
		public LiteQualifiedElementReferenceExpression() {
		}
		public LiteQualifiedElementReferenceExpression(LiteExpression source, string name) : this(source, name, false) {
		}
		/// <summary>
		/// The name and modified flag go to the base reference, and the source becomes a child of
		/// this node.
		/// </summary>
		public LiteQualifiedElementReferenceExpression(LiteExpression source, string name, bool isModified) : base(name, isModified) {
			SetSource(source);
		}
		/// <summary>
		/// The field is assigned before the null check, so passing null clears the current source
		/// rather than keeping it.
		/// </summary>
		protected void SetSource(LiteExpression source) {
			_Source = source;
			if (_Source == null)
				return;
			_Source.SetParent(this);
		}
		/// <summary>
		/// Null input copies nothing, and a source of another type copies only the base data. A
		/// non-null source expression is cloned and attached through SetSource.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteQualifiedElementReferenceExpression))
				return;
			LiteQualifiedElementReferenceExpression sourceElement = (LiteQualifiedElementReferenceExpression)source;
			if (sourceElement._Source != null)
				SetSource(sourceElement._Source.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Source != null)
				visitor.Visit(_Source);
		}
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		/// <summary>
		/// Base children come first, then the source, in the same order Accept visits them.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_Source != null)
				yield return _Source;
		}
		/// <summary>
		/// A match on the source is checked before the base class gets the call. A replacement that
		/// is not a LiteExpression turns into null, which clears the source.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (oldElement == _Source) {
				SetSource(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
			return;
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteQualifiedElementReferenceExpression result = new LiteQualifiedElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// The source is written after the base data, and ReadData below reads it back in that
			// position.
			Write(writer, _Source);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			SetSource((LiteExpression)Read(reader));
		}
		public override IExpression Source {
			get { return _Source; }
		}
	}
	[Serializable]
	class LiteCppQualifiedElementReferenceExpression : LiteQualifiedElementReferenceExpression, ICppQualifiedElementReferenceExpression {
		public LiteCppQualifiedElementReferenceExpression() {
		}
		public LiteCppQualifiedElementReferenceExpression(LiteExpression source, string name) : base(source, name) { }
		public LiteCppQualifiedElementReferenceExpression(LiteExpression source, string name, bool isModified) : base(source, name, isModified) {
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return (resolver != null) ? resolver.Resolve(this) : null;
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteCppQualifiedElementReferenceExpression result = new LiteCppQualifiedElementReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Adds nothing to the stream, so data written by this type reads back through the parent's
		/// layout.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.CppQualifiedElementReference; } }
		public override int ImageIndex {
			get { return 18; }
		}
	}
	[Serializable]
	class LitePointerElementReference : LiteCppQualifiedElementReferenceExpression, IPointerElementReference {
		public LitePointerElementReference() {
		}
		public LitePointerElementReference(LiteExpression source, string name) : base(source, name) { }
		public LitePointerElementReference(LiteExpression source, string name, bool isModified) : base(source, name, isModified) {
		}
		/// <summary>
		/// Returns null without a resolver and otherwise passes this node to resolver.Resolve.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return (resolver != null) ? resolver.Resolve(this) : null;
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LitePointerElementReference result = new LitePointerElementReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PointerElementReference; } }
		public override int ImageIndex {
			get { return 18; }
		}
	}
}
