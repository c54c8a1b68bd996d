/*
 * Reports its element type as UncheckedExpression and wraps one inner expression in _Expression.
 * Construction, cloning, replacement and deserialization all assign the child through
 * SetExpression, so a non-null child is always passed this node via SetParent. Visiting and
 * enumeration expose only that child. Serialization writes base data followed by the child.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;

	[Serializable]
	internal class LiteUncheckedExpression : LiteExpression, IUncheckedExpression {
		LiteExpression _Expression;
		public LiteUncheckedExpression()
			: base() {
		}
		public LiteUncheckedExpression(LiteExpression expression) {
			SetExpression(expression);
		}
		#region Public Properties
		#region Expression
		public IExpression Expression
		{
			get
			{
				return _Expression;
			}
		}
		#endregion
		#endregion

		#region Protected Methods

		#region SetExpression(expression) protected void SetExpression {
		/// <summary>
		/// Accepts null, which clears the child without any SetParent call.
		/// </summary>
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if(_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		#endregion
		#endregion

		#region Protected Virtual Methods

		#region CloneDataFrom(source) protected virtual void CloneDataFrom {
		/// <summary>
		/// A null source returns early, and a source of another type copies only base data. The
		/// inner expression is cloned with the same options; the as-cast leaves null if the clone
		/// is not a LiteExpression.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteUncheckedExpression))
				return;
			LiteUncheckedExpression uncheckedExpression = (LiteUncheckedExpression)source;
			if(uncheckedExpression._Expression != null)
				SetExpression(uncheckedExpression._Expression.Clone(options) as LiteExpression);
		}
		#endregion
		#endregion

		#region Visitor
		protected override void Accept(IElementVisitor visitor) {
			if(_Expression != null)
				visitor.Visit(_Expression);
		}

		#endregion

		#region GetAllChildren
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Expression != null)
				yield return _Expression;
		}
		#endregion

		#region ReplaceChild
		/// <summary>
		/// A newElement that is not a LiteExpression becomes null through the as-cast and clears
		/// the child. An oldElement that is not the current child is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
		}
		#endregion

		#region Public Methods

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteUncheckedExpression clone = new LiteUncheckedExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion

		#region Resolve(resolver) public override IElement Resolve {
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion
		#region WriteData(writer) public override void WriteData {
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Expression);
		}
		#endregion

		#region ReadData(reader) public override void ReadData {
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// The direct cast throws InvalidCastException if the element read here is not a
			// LiteExpression.
			SetExpression((LiteExpression)Read(reader));
		}
		#endregion

		#endregion

		#region Public Overrides
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.UncheckedExpression;
			}
		}
		public override int ImageIndex {
			get {
				return 106;
			}
		}

		#endregion

	}
}
