/*
 * Represents a three-part conditional expression node with a condition, a value for the true
 * branch and one for the false branch, each an optional child. Every child is stored through a
 * setter that makes this node its parent, and the constructor, ReplaceChild, cloning and ReadData
 * all go through those setters. Traversal, child enumeration and binary serialization all take the
 * children in the same condition, true, false order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteConditionalExpression : LiteExpression, IConditionalExpression {
		/// <summary>
		/// Any of the three slots may be null; Accept and GetAllChildren skip null ones, so a node
		/// built with a null true branch reports only two children.
		/// </summary>
		private LiteExpression _Condition;
		private LiteExpression _TrueExpression;
		private LiteExpression _FalseExpression;
		public LiteConditionalExpression() {
		}
		public LiteConditionalExpression(LiteExpression condition, LiteExpression trueExpression, LiteExpression falseExpression) {
			SetCondition(condition);
			SetTrueExpression(trueExpression);
			SetFalseExpression(falseExpression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Matches by reference, first against the condition, then the true branch, then the
			// false branch. If oldElement is none of them nothing changes, and a newElement that
			// is not a LiteExpression leaves the matched slot null.
			if (_Condition == oldElement)
				SetCondition(newElement as LiteExpression);
			else if (_TrueExpression == oldElement)
				SetTrueExpression(newElement as LiteExpression);
			else if (_FalseExpression == oldElement)
				SetFalseExpression(newElement as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_Condition != null)
				visitor.Visit(_Condition);
			if (_TrueExpression != null)
				visitor.Visit(_TrueExpression);
			if (_FalseExpression != null)
				visitor.Visit(_FalseExpression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Condition != null)
				yield return _Condition;
			if (_TrueExpression != null)
				yield return _TrueExpression;
			if (_FalseExpression != null)
				yield return _FalseExpression;
		}
		#region Private Methods
		/// <summary>
		/// Assigns first and only then links the parent, so passing null clears the slot without
		/// touching any element's parent.
		/// </summary>
		protected void SetCondition(LiteExpression condition) {
			_Condition = condition;
			if (_Condition == null)
				return;
			_Condition.SetParent(this);
		}
		protected void SetTrueExpression(LiteExpression trueExpression) {
			_TrueExpression = trueExpression;
			if (_TrueExpression == null)
				return;
			_TrueExpression.SetParent(this);
		}
		protected void SetFalseExpression(LiteExpression falseExpression) {
			_FalseExpression = falseExpression;
			if (_FalseExpression == null)
				return;
			_FalseExpression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type still contributes its base data but no children.
			if (!(source is LiteConditionalExpression))
				return;
			LiteConditionalExpression sourceConditionalExpression = (LiteConditionalExpression)source;
			// Children are deep-copied with the same options and reparented to the copy; a null
			// source child leaves this slot as it is, which is null on a fresh instance from
			// Clone.
			if (sourceConditionalExpression._Condition != null)
				this.SetCondition(sourceConditionalExpression._Condition.Clone(options) as LiteExpression);
			if (sourceConditionalExpression._TrueExpression != null)
				this.SetTrueExpression(sourceConditionalExpression._TrueExpression.Clone(options) as LiteExpression);
			if (sourceConditionalExpression._FalseExpression != null)
				this.SetFalseExpression(sourceConditionalExpression._FalseExpression.Clone(options) as LiteExpression);
		}
		#endregion
		#region Overrides
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteConditionalExpression liteConditionalExpression = new LiteConditionalExpression();
			liteConditionalExpression.CloneDataFrom(this, options);
			return liteConditionalExpression;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The slots are written in a fixed order that ReadData must read back identically;
			// Write is called for null slots too.
			LiteElement.Write(writer, _Condition);
			LiteElement.Write(writer, _TrueExpression);
			LiteElement.Write(writer, _FalseExpression);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The direct casts throw if the stream yields an element that is not a LiteExpression.
			SetCondition((LiteExpression)LiteElement.Read(reader));
			SetTrueExpression((LiteExpression)LiteElement.Read(reader));
			SetFalseExpression((LiteExpression)LiteElement.Read(reader));
		}
		#endregion
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ConditionalExpression; }
		}
		public override int ImageIndex {
			get { return 107; }
		}
		public IExpression Condition  {
			get { return _Condition; }
		}
		public IExpression TrueExpression { 
			get { return _TrueExpression; }
		}
		public IExpression FalseExpression {
			get { return _FalseExpression; }
		}
	}
}
