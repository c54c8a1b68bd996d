/*
 * Represents the select part of a query as a list of returned elements. The list is allocated on
 * the first AddReturnedElement call, on deserialization, or when cloning. Visiting, child
 * enumeration, replacement and serialization all work on that one list, and Resolve returns null.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser{
	[Serializable]
	class LiteSelectExpression : LiteQueryExpressionBase, ISelectExpression{
		#region Fields

		private IElementCollection _ReturnedElementList;

		#endregion //Fields

		public LiteSelectExpression(){}

		#region API

		/// <summary>
		/// Null elements are ignored. Others go through ReturnedElementList, which creates the list
		/// on first use, and are added with this element passed as the owner.
		/// </summary>
		public void AddReturnedElement(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ReturnedElementList,element);
		}
		#endregion //API

		#region Cloning

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source,options);
			if (!(source is LiteSelectExpression))
				return;
			LiteSelectExpression theSelectExpression = (LiteSelectExpression) source;
			// Reading the source's ReturnedElementList property creates an empty list on the
			// source when it had none. So this check never sees null, and the copy always gets a
			// deep-cloned list re-parented to itself.
			if (theSelectExpression.ReturnedElementList != null) {
				_ReturnedElementList = theSelectExpression._ReturnedElementList.DeepClone(options);
				if (_ReturnedElementList != null)
					SetParent(_ReturnedElementList);
			}
		}

		#endregion //Cloning

		#region Core overrides

		protected override void Accept(IElementVisitor visitor) {
			if (_ReturnedElementList != null)
				LiteModelUtils.VisitNodeList(_ReturnedElementList,visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ReturnedElementList != null)
				foreach(IElement child in _ReturnedElementList)
					yield return child;
			
		}

		public override LiteElement Clone(ElementCloneOptions options) {
			LiteSelectExpression result = new LiteSelectExpression();
			result.CloneDataFrom(this,options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_ReturnedElementList, oldElement))
				LiteElementHelper.Replace(_ReturnedElementList,oldElement,newElement);
		}
		#endregion

		#region Serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements<IElementCollection>(ref _ReturnedElementList,reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer,_ReturnedElementList);
		}
		#endregion
		private IElementCollection ReturnedElementList{
			get{
				if (_ReturnedElementList == null)
					_ReturnedElementList= new LiteElementCollection();
				return _ReturnedElementList;
			}
		}
		#region ISelectExpression Members

		/// <summary>
		/// When no list exists yet, each call returns a new empty collection instead of creating
		/// the field, so items added to that result are not kept by this element.
		/// </summary>
		public IElementCollection ReturnedElements {
			get{
				if (_ReturnedElementList == null)
					return new LiteElementCollection();
				return _ReturnedElementList;
			}
		}
		#endregion

		#region Inherited
		public override LanguageElementType ElementType {
			get { return LanguageElementType.SelectExpression; }
		}
		public override int ImageIndex {
			get { return 18;}
		}
		#endregion //Inherited
	}
}
