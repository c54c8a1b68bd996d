/*
 * Models a namespace read from metadata as a tree node that stores each child twice: once in a
 * combined list in add order, and once in a typed list of nested namespaces, types or globals. The
 * add and remove methods update both lists together, AddChild sorts each element by kind, and
 * ReadData rebuilds the node from a binary stream through AddChild. Lists are created lazily on
 * first add. The public getters return shared empty collections instead, so reading never
 * allocates. Cloning deep-copies every list into the new node.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteMetaDataNamespaceElement : LiteMetaDataElement, INamespaceElement {
		string _Name;
		/// <summary>
		/// Holds every child in add order; the typed lists below hold the same elements again, so
		/// CodeChildren, visiting and writing all see the full set.
		/// </summary>
		IElementCollection _ChildrenList;
		LiteTypeElementCollection _TypesList;
		LiteNamespaceElementCollection _NamespacesList;
		IElementCollection _GlobalsList;
		public LiteMetaDataNamespaceElement() {
		}
		public LiteMetaDataNamespaceElement(string name) {
			_Name = name;
		}
		/// <summary>
		/// Visits only the combined list, which already covers types, namespaces and globals, so
		/// nothing is visited twice.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_ChildrenList != null) {
				foreach(IElement child in _ChildrenList) {
					yield return child;
				}
			}
		}
		/// <summary>
		/// Copies base data first, then the name and lists only when the source is the same
		/// namespace type; any other source contributes just its base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteMetaDataNamespaceElement))
				return;
			LiteMetaDataNamespaceElement namespaceData = (LiteMetaDataNamespaceElement)source;
			this._Name = namespaceData._Name;
			// TypesList is the lazy property rather than the field, so this test never fails, and
			// a source with no types gains an empty list that is then cloned.
			if(namespaceData.TypesList != null) {
				_TypesList = namespaceData.TypesList.DeepClone(options) as LiteTypeElementCollection;
				SetParent(_TypesList);
			}
			if(namespaceData._NamespacesList != null) {
				_NamespacesList = namespaceData._NamespacesList.DeepClone(options) as LiteNamespaceElementCollection;
				SetParent(_NamespacesList);
			}
			if(namespaceData._GlobalsList != null) {
				_GlobalsList = namespaceData._GlobalsList.DeepClone(options);
				SetParent(_GlobalsList);
			}
			if(namespaceData._ChildrenList != null) {
				_ChildrenList = namespaceData._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		/// <summary>
		/// Reads an Int32 child count and skips one following byte only when the count is nonzero.
		/// It then reads each child and lets AddChild sort it into the typed lists; a count of 0
		/// leaves the node empty.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			int count = reader.ReadInt32();
			if(count != 0)
				reader.ReadByte();
			for(int i = 0; i < count; i++) {
				LiteElement child = LiteMetaDataElement.Read(reader);
				AddChild(child);
			}
		}
		public override void WriteData(BinaryWriter writer) {
			LiteElement.Write(writer, _ChildrenList);
		}
		/// <summary>
		/// The combined list is updated without returning, because the element also sits in one
		/// typed list; the search stops at the first typed list that holds it.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
			if(LiteElementHelper.Contains(_TypesList, oldElement)) {
				LiteElementHelper.Replace(_TypesList, oldElement, newElement);
				return;
			}
			if(LiteElementHelper.Contains(_NamespacesList, oldElement)) {
				LiteElementHelper.Replace(_NamespacesList, oldElement, newElement);
				return;
			}
			if(LiteElementHelper.Contains(_GlobalsList, oldElement))
				LiteElementHelper.Replace(_GlobalsList, oldElement, newElement);
		}
		/// <summary>
		/// A null type, or one that is not a LiteElement, is ignored; otherwise it goes into both
		/// the types list and the combined list, and either list is created if needed.
		/// </summary>
		public void AddType(ITypeElement type) {
			if (type == null) return;
			LiteElement liteElement = type as LiteElement;
			if (liteElement != null) {
				LiteElementHelper.AddElement(this, TypesList, liteElement);
				LiteElementHelper.AddElement(this, ChildrenList, liteElement);
			}
		}
		public void RemoveType(ITypeElement type) {
			LiteElement liteElement = type as LiteElement;
			if (liteElement != null) {
				LiteElementHelper.RemoveElement(_TypesList, liteElement);
				LiteElementHelper.RemoveElement(_ChildrenList, liteElement);
			}
		}
		public void AddNamespace(INamespaceElement aNamespace) {
			LiteElement liteElement = aNamespace as LiteElement;
			if(liteElement != null) {
				LiteElementHelper.AddElement(this, NamespacesList, liteElement);
				LiteElementHelper.AddElement(this, ChildrenList, liteElement);
			}
		}
		public void RemoveNamespace(INamespaceElement aNamespace) {
			LiteElement liteElement = aNamespace as LiteElement;
			if(liteElement != null) {
				LiteElementHelper.RemoveElement(_NamespacesList, liteElement);
				LiteElementHelper.RemoveElement(_ChildrenList, liteElement);
			}
		}
		/// <summary>
		/// Unlike AddType and AddNamespace, this accepts any LiteElement without a kind check; only
		/// AddChild limits globals to member elements.
		/// </summary>
		public void AddGlobal(LiteElement global) {
			if (global == null) return;
			LiteElementHelper.AddElement(this, GlobalsList, global);
			LiteElementHelper.AddElement(this, ChildrenList, global);
		}
		public void RemoveGlobal(LiteElement global) {
			LiteElementHelper.RemoveElement(_GlobalsList, global);
			LiteElementHelper.RemoveElement(_ChildrenList, global);
		}
		/// <summary>
		/// Kinds are tested in the order namespace, type, member, so an element implementing
		/// several of these goes to the first match; an element of none of these kinds is dropped
		/// without error.
		/// </summary>
		public override void AddChild(LiteElement element) {
			if(element is INamespaceElement)
				this.AddNamespace((INamespaceElement)element);
			else
				if(element is ITypeElement)
				this.AddType((ITypeElement)element);
			else
				if(element is IMemberElement)
				this.AddGlobal(element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataNamespaceElement result = new LiteMetaDataNamespaceElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Private lazy getters used by the add methods; removal and replacement read the fields
		/// directly, so they never create a list.
		/// </summary>
		IElementCollection ChildrenList {
			get {
				if(_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		LiteTypeElementCollection TypesList {
			get {
				if(_TypesList == null)
					_TypesList = new LiteTypeElementCollection();
				return _TypesList;
			}
		}
		LiteNamespaceElementCollection NamespacesList {
			get {
				if(_NamespacesList == null)
					_NamespacesList = new LiteNamespaceElementCollection();
				return _NamespacesList;
			}
		}
		IElementCollection GlobalsList {
			get {
				if(_GlobalsList == null)
					_GlobalsList = new IElementCollection();
				return _GlobalsList;
			}
		}
		/// <summary>
		/// Returns a shared empty collection until a child is added, so unused nodes allocate no
		/// list.
		/// </summary>
		public override IElementCollection CodeChildren {
			get {
				if(_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		public override string Name {
			get {
				return this._Name;
			}
			set {
				this._Name = value;
			}
		}
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.Namespace;
			}
		}
		public override int ImageIndex {
			get {
				return 32;
			}
		}
		public INamespaceElementCollection Namespaces {
			get {
				if(_NamespacesList == null)
					return EmptyLiteElements.EmptyINamespaceElementCollection;
				return _NamespacesList;
			}
		}
		public ITypeElementCollection Types {
			get {
				if(_TypesList == null)
					return EmptyLiteElements.EmptyITypeElementCollection;
				return _TypesList;
			}
		}
		public IEnumerable<IElement> AllNamespaces {
			get {
				if(_NamespacesList != null) {
					foreach(IElement child in _NamespacesList) {
						yield return child;
					}
				}
			}
		}
		public IEnumerable<IElement> AllTypes {
			get {
				if(_TypesList != null) {
					foreach(IElement child in _TypesList) {
						yield return child;
					}
				}
			}
		}
		public IElementCollection Globals {
			get {
				if(_GlobalsList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _GlobalsList;
			}
		}
	}
}
