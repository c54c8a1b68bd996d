/*
 * Models a node whose ElementType is IntoExpression, with one optional child: a query identifier
 * held as the into target. SetTarget is the one place that assigns that field, and it attaches a
 * non-null target to this node. Because of this, construction, cloning, replacement and reading
 * all keep the parent link. After the base data, visiting, enumeration and serialization deal only
 * with this target.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteIntoExpression : LiteQueryExpressionBase, IIntoExpression, IQueryExpressionBase, IExpression, IElement {
		private LiteQueryIdent _IntoTarget;
		public LiteIntoExpression() {
		}
		public LiteIntoExpression(LiteQueryIdent intoTarget) {
			SetTarget(intoTarget);
		}
		private void SetTarget(LiteQueryIdent intoTarget) {
			_IntoTarget = intoTarget;
			if(_IntoTarget == null)
				return;
			_IntoTarget.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteIntoExpression))
				return;
			LiteIntoExpression expression = (LiteIntoExpression)source;
			if(expression._IntoTarget != null)
				SetTarget(expression._IntoTarget.Clone(options) as LiteQueryIdent);
		}
		protected override void Accept(IElementVisitor visitor) {
			if(_IntoTarget != null)
				visitor.Visit(_IntoTarget);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_IntoTarget != null)
				yield return _IntoTarget;
		}
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteIntoExpression result = new LiteIntoExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Returns null for any resolver passed in.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		/// <summary>
		/// Only a reference-identical match is replaced. A replacement that is not a LiteQueryIdent
		/// becomes null and clears the target.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if(Object.ReferenceEquals(_IntoTarget, oldElement)) {
                SetTarget(newElement as LiteQueryIdent);
                return;
            }
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The as cast turns an element of another type into null, so a mismatched stream
			// leaves no target instead of throwing.
			SetTarget(LiteElement.Read(reader) as LiteQueryIdent);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// Writes only the target after the base data, which is the one field ReadData reads
			// back.
			LiteElement.Write(writer, _IntoTarget);
		}
		public IQueryIdent IntoTarget { get { return _IntoTarget; } }
		public override LanguageElementType ElementType {
			get { return LanguageElementType.IntoExpression; }
		}
		public override int ImageIndex { get { return 18; } }
	}
}
