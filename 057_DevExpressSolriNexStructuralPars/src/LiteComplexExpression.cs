/*
 * Models an expression node holding an ordered list of sub-expressions in a collection created by
 * the constructor. AddExpression appends through LiteElementHelper and ignores null, while
 * ReplaceChild swaps an element only when the list contains it. Cloning replaces the list with a
 * deep copy of the source's list. Serialization writes the list after the base data and reads it
 * back in the same order. Resolve always returns null for this node.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteComplexExpression : LiteExpression, IComplexExpression, IExpression, IElement {
		LiteExpressionCollection _Expressions;
		public LiteComplexExpression() {
			// The list is created up front so AddExpression can use it directly; CloneDataFrom
			// replaces it with a deep copy when the source has one.
			_Expressions = new LiteExpressionCollection();
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_Expressions != null)
				LiteModelUtils.VisitNodeList(_Expressions, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Expressions != null)
				foreach (IElement element in _Expressions)
					yield return element;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source that is not a LiteComplexExpression contributes only its base data, so the
			// clone keeps the empty list from the constructor.
			if (!(source is LiteComplexExpression))
				return;
			LiteComplexExpression typedSource = (LiteComplexExpression)source;
			if (typedSource._Expressions != null) {
				_Expressions = typedSource._Expressions.DeepClone(options) as LiteExpressionCollection;
				SetParent(_Expressions);
			}
		}
		public void AddExpression(LiteExpression expression) {
			if (expression == null)
				return;
			LiteElementHelper.AddElement(this, _Expressions, expression);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_Expressions, oldElement))
				LiteElementHelper.Replace(_Expressions, oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteComplexExpression result = new LiteComplexExpression();
			result.CloneDataFrom(this, options);
			return result;
		}	
		public override IElement Resolve(ISourceTreeResolver resolver){return null;}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Expressions);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements(ref _Expressions, reader);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ComplexExpression; } }
		public override int ImageIndex { get { return 18; } }
		public IExpressionCollection Expressions { get { return _Expressions; } }
	}
}
