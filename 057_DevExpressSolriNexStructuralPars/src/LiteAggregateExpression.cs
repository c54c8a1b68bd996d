/*
 * Models a node whose ElementType is AggregateExpression: it extends the from-expression node with
 * two ordered child lists, query operators and into elements. Neither list exists until its first
 * item is added. Clone makes an empty instance and fills it through CloneDataFrom, which
 * deep-clones both lists after the base data. Accept, GetAllChildren, WriteData and ReadData all
 * handle the base data first, then the operators, then the into elements, and the read order has
 * to match the write order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteAggregateExpression : LiteFromExpression, IAggregateExpression, IFromExpression, IQueryExpressionBase, IExpression, IElement {
		/// <summary>
		/// Stays null until the first operator is added. The private QueryOperatorsList getter
		/// creates it, while the public QueryOperators getter returns a shared empty collection and
		/// allocates nothing.
		/// </summary>
		private LiteExpressionCollection _QueryOperatorsList;
		private IElementCollection _IntoElementsList;
		public LiteAggregateExpression() {
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type gives only its base data; none of its lists are read.
			if(!(source is LiteAggregateExpression))
				return;
			LiteAggregateExpression expression = (LiteAggregateExpression)source;
			if(expression._QueryOperatorsList != null) {
				_QueryOperatorsList = expression._QueryOperatorsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_QueryOperatorsList);
			}
			if(expression._IntoElementsList != null) {
				_IntoElementsList = expression._IntoElementsList.DeepClone(options);
				SetParent(_IntoElementsList);
			}
		}
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if(_QueryOperatorsList != null)
				LiteModelUtils.VisitNodeList(_QueryOperatorsList, visitor);
			if(_IntoElementsList != null)
				LiteModelUtils.VisitNodeList(_IntoElementsList, visitor);
		}
		/// <summary>
		/// Wraps the base call so the iterator below can yield the inherited children before this
		/// node's own lists.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		/// <summary>
		/// Children are produced lazily, in the same order Accept visits them: base children, then
		/// operators, then into elements.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
        	foreach (IElement _Element in GetBaseAllChildren())
        		yield return _Element;
			if(_QueryOperatorsList != null)
				foreach(IElement item in _QueryOperatorsList)
					yield return item;
			if(_IntoElementsList != null)
				foreach(IElement item in _IntoElementsList)
					yield return item;
		}
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteAggregateExpression result = new LiteAggregateExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Returns null for any resolver passed in.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The operator list is searched first, so an element found there is replaced there and
			// the into list is not checked. An element that is in neither list is passed to the
			// base implementation.
			if(LiteElementHelper.Contains(_QueryOperatorsList, oldElement)) {
				LiteElementHelper.Replace(_QueryOperatorsList, oldElement, newElement);
				return;
			}
			if(LiteElementHelper.Contains(_IntoElementsList, oldElement)) {
				LiteElementHelper.Replace(_IntoElementsList, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		public void AddQueryOperator(LiteExpression expression) {
			if(expression == null)
				return;
			LiteElementHelper.AddElement(this, QueryOperatorsList, expression);
		}
		public void AddQueryOperators(LiteExpressionCollection expressions) {
			if(expressions == null)
				return;
			// AddQueryOperator skips null entries one at a time, so only the non-null expressions
			// of the collection are added.
			foreach(LiteExpression expression in expressions)
				AddQueryOperator(expression);
		}
		public void AddQueryOperators(LiteExpression[] expressions) {
			if(expressions == null)
				return;
			foreach(LiteExpression expression in expressions)
				AddQueryOperator(expression);
		}
		public void AddIntoElement(LiteElement element) {
			if(element == null)
				return;
			LiteElementHelper.AddElement(this, IntoElementsList, element);
		}
		public void AddIntoElements(IElementCollection elements) {
			if(elements == null)
				return;
			// Items that are not LiteElement turn into null through the as cast, and
			// AddIntoElement's null check drops them.
			foreach(IElement element in elements)
				AddIntoElement(element as LiteElement);
		}
		/// <summary>
		/// Reads the two lists in the order WriteData writes them, after the base data; swapping
		/// the two calls would load the written operators into the into list.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements<LiteExpressionCollection>(ref _QueryOperatorsList, reader);
			ReadElements<IElementCollection>(ref _IntoElementsList, reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _QueryOperatorsList);
			LiteElement.Write(writer, _IntoElementsList);
		}
		LiteExpressionCollection QueryOperatorsList {
			get {
				if(_QueryOperatorsList == null)
					_QueryOperatorsList = new LiteExpressionCollection();
				return _QueryOperatorsList;
			}
		}
		IElementCollection IntoElementsList {
			get {
				if(_IntoElementsList == null)
					_IntoElementsList = new IElementCollection();
				return _IntoElementsList;
			}
		}
		/// <summary>
		/// A node with no operators returns the shared empty collection, not a list owned by this
		/// node, so reading this property never creates the list.
		/// </summary>
		public IExpressionCollection QueryOperators {
			get {
				if(_QueryOperatorsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _QueryOperatorsList;
			}
		}
		public IElementCollection IntoElements {
			get {
				if(_IntoElementsList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _IntoElementsList;
			}
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.AggregateExpression; }
		}
		public override int ImageIndex { get { return 18; } }
    }
}
