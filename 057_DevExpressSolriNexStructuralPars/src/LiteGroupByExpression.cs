/*
 * Models a node whose ElementType is GroupByExpression, holding three ordered child lists: group
 * elements, by elements and into elements. Each list stays null until first needed, and the public
 * getters create it on demand, so reading GroupList, ByList or IntoElements allocates an empty
 * list. Cloning, visiting, child enumeration, replacement and binary serialization all walk the
 * lists in the fixed order group, by, into. ReadData depends on that order matching WriteData.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteGroupByExpression : LiteQueryExpressionBase {
		/// <summary>
		/// Null until first touched through GroupList or AddGroupElement; cloning, visiting and
		/// enumeration skip a null list.
		/// </summary>
		private IElementCollection _GroupList;
		private IElementCollection _ByList;
		private IElementCollection _IntoElements;
		public LiteGroupByExpression() {
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// For a source of another type only the base data is copied.
			if(!(source is LiteGroupByExpression))
				return;
			LiteGroupByExpression expression = (LiteGroupByExpression)source;
			if(expression._GroupList != null) {
				_GroupList = expression._GroupList.DeepClone(options);
				// A null clone leaves the field null and is not passed to SetParent.
				if(_GroupList != null)
					SetParent(_GroupList);
			}
			if(expression._ByList != null) {
				_ByList = expression._ByList.DeepClone(options);
				if(_ByList != null)
					SetParent(_ByList);
			}
			if(expression._IntoElements != null) {
				_IntoElements = expression._IntoElements.DeepClone(options);
				if(_IntoElements != null)
					SetParent(_IntoElements);
			}
		}
		/// <summary>
		/// Reads the fields directly instead of through the getters, so a list that was never
		/// created is skipped rather than allocated.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(_GroupList != null)
				LiteModelUtils.VisitNodeList(_GroupList, visitor);
			if(_ByList != null)
				LiteModelUtils.VisitNodeList(_ByList, visitor);
			if(_IntoElements != null)
				LiteModelUtils.VisitNodeList(_IntoElements, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_GroupList != null)
				foreach(IElement _Element in _GroupList)
					yield return _Element;
			if(_ByList != null)
				foreach(IElement _Element in _ByList)
					yield return _Element;
			if(_IntoElements != null)
				foreach(IElement _Element in _IntoElements) 
					yield return _Element;
		}
		public void AddGroupElement(LiteElement element) {
			if(element == null)
				return;
			// Going through GroupList creates the list on the first add.
			LiteElementHelper.AddElement(this, GroupList, element);
		}
		public void AddByElement(LiteElement element) {
			if(element == null)
				return;
			LiteElementHelper.AddElement(this, ByList, element);
		}
		public void AddIntoElement(LiteElement element) {
			if(element == null)
				return;
			LiteElementHelper.AddElement(this, IntoElements, element);
		}
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteGroupByExpression result = new LiteGroupByExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		/// <summary>
		/// The first list that holds oldElement gets the replacement and the search stops there. If
		/// no list holds it, the call changes nothing.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(_GroupList, oldElement)) {
				LiteElementHelper.Replace(_GroupList, oldElement, newElement);
				return;
			}
			if(LiteElementHelper.Contains(_ByList, oldElement)) {
				LiteElementHelper.Replace(_ByList, oldElement, newElement);
				return;
			}
			if(LiteElementHelper.Contains(_IntoElements, oldElement)) {
				LiteElementHelper.Replace(_IntoElements, oldElement, newElement);
				return;
			}
		}
		/// <summary>
		/// Must mirror WriteData: base data first, then the group, by and into lists.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements<IElementCollection>(ref _GroupList, reader);
			ReadElements<IElementCollection>(ref _ByList, reader);
			ReadElements<IElementCollection>(ref _IntoElements, reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _GroupList);
			LiteElement.Write(writer, _ByList);
			LiteElement.Write(writer, _IntoElements);
		}
		public IElementCollection GroupList {
			get {
				if(_GroupList == null)
					_GroupList = new LiteElementCollection();
				return _GroupList;
			}
		}
		public IElementCollection ByList {
			get {
				if(_ByList == null)
					_ByList = new LiteElementCollection();
				return _ByList;
			}
		}
		public IElementCollection IntoElements {
			get {
				if(_IntoElements == null)
					_IntoElements = new LiteElementCollection();
				return _IntoElements;
			}
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.GroupByExpression; }
		}
		public override int ImageIndex { get { return 18; } }
	}
}
