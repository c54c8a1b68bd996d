/*
 * Keeps two lazily created lists, the tag's attributes and the elements nested in it, and handles
 * them in that order when visiting, enumerating children, replacing, writing and reading.
 * Attributes come in through AddAttribute and nested elements through AddChild; both pass this
 * element and the list to LiteElementHelper.AddElement. Cloning deep-copies each list and
 * reparents it to the copy, and the getters give empty collections while a list is null.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Collections.Generic;
	/// <summary>
	/// A tag of an HTML or ASP.NET page in compact form: its attributes, then the elements it
	/// holds.
	/// </summary>
	[Serializable]
	internal class LiteHtmlElement : LiteXmlNode, IHtmlElement {
		LiteHtmlAttributeCollection _Attributes;
		IElementCollection _ChildrenList;

		protected override void Accept(IElementVisitor visitor) {
			if (_Attributes != null)
				LiteModelUtils.VisitNodeList(_Attributes, visitor);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_Attributes != null)
				foreach (IElement attribute in _Attributes)
					yield return attribute;
			if (_ChildrenList != null)
				foreach (IElement element in _ChildrenList)
					yield return element;
		}
		/// <summary>
		/// Only attributes that are LiteElement instances are taken. A null, or any other
		/// implementation of IHtmlAttribute, is ignored and creates no list.
		/// </summary>
		public void AddAttribute(IHtmlAttribute attribute) {
			LiteElement element = attribute as LiteElement;
			if (element == null)
				return;
			if (_Attributes == null)
				_Attributes = new LiteHtmlAttributeCollection();
			LiteElementHelper.AddElement(this, _Attributes, element);
		}
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			if (_ChildrenList == null)
				_ChildrenList = new IElementCollection();
			LiteElementHelper.AddElement(this, _ChildrenList, element);
		}
		/// <summary>
		/// The attribute list is searched first; an element found there is not looked for among the
		/// children.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_Attributes, oldElement))
				LiteElementHelper.Replace(_Attributes, oldElement, newElement);
			else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			base.CloneDataFrom(source, options);
			LiteHtmlElement element = source as LiteHtmlElement;
			if (element == null)
				return;
			if (element._Attributes != null) {
				_Attributes = element._Attributes.DeepClone(options) as LiteHtmlAttributeCollection;
				SetParent(_Attributes);
			}
			if (element._ChildrenList != null) {
				_ChildrenList = element._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// A new element is built with the parameterless constructor and filled from this one
			// by CloneDataFrom.
			LiteHtmlElement clone = new LiteHtmlElement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Attributes);
			Write(writer, _ChildrenList);
		}
		/// <summary>
		/// Must mirror WriteData: the attributes, then the children, each read as a whole list
		/// after the node data.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements(ref _Attributes, reader);
			ReadElements(ref _ChildrenList, reader);
		}
		public IHtmlAttributeCollection Attributes {
			// When the tag has no attributes, a new empty collection is built on every call and
			// not kept.
			get { return _Attributes == null ? new LiteHtmlAttributeCollection() : _Attributes; }
		}
		public override IElementCollection CodeChildren {
			get { return _ChildrenList == null ? EmptyLiteElements.EmptyIElementCollection : _ChildrenList; }
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.HtmlElement; }
		}
		public override int ImageIndex {
			get { return 58; }
		}
	}
}
