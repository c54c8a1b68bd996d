/*
 * Represents an attribute section in the lightweight element tree: a target-node flag plus an
 * owned list of attribute elements. The list field stays null until something is added. Reads go
 * through Attributes, which substitutes a shared empty collection, while writes go through the
 * private AttributeList, which creates the list on demand. Cloning, visiting, child enumeration,
 * replacement and binary read/write all operate on that one list.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteAttributeSectionElement : LiteSolidElement, IAttributeSectionElement, IHasAttributes {
		private bool _HasTargetNode;
		private LiteAttributeElementCollection _AttributeList;

		public LiteAttributeSectionElement()
			: base() {
		}

		#region overrdies
		/// <summary>
		/// Base data is copied first. The attribute list is then deep-cloned and re-parented to
		/// this element, so the copy owns its own children. A source of another type contributes
		/// only base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteAttributeSectionElement))
				return;
			LiteAttributeSectionElement typedSource = ((LiteAttributeSectionElement)source);
			this._HasTargetNode = typedSource._HasTargetNode;
			if(typedSource._AttributeList != null) {
				_AttributeList = typedSource._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
				SetParent(_AttributeList);
			}
		}

		protected override void Accept(IElementVisitor visitor) {
			if(_AttributeList != null) LiteModelUtils.VisitNodeList(_AttributeList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren() {
			if(_AttributeList != null) foreach(IElement item in _AttributeList) yield return item;
		}

		public void AddAttribute(LiteAttributeElement attr) {
			if(attr == null)
				return;
			LiteElementHelper.AddElement(this, AttributeList, attr);
		}

		public void AddAttributes(LiteAttributeElementCollection attributes) {
			if(attributes == null)
				return;
			LiteElementHelper.AddElements(this, AttributeList, attributes);
		}

		/// <summary>
		/// Clearing goes through AttributeList, so an empty list is created if none exists yet. A
		/// null argument leaves the section with an empty list.
		/// </summary>
		public void SetAttributes(LiteAttributeElementCollection attributes) {
			AttributeList.Clear();
			AddAttributes(attributes);
		}

		/// <summary>
		/// Nothing changes unless oldElement is in the attribute list.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(_AttributeList, oldElement))
				LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
		}

		/// <summary>
		/// Reads the flag and then the list, the same order WriteData writes them; the two methods
		/// must change together.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_HasTargetNode = reader.ReadBoolean();
			ReadElements<LiteAttributeElementCollection>(ref _AttributeList, reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_HasTargetNode);
			Write(writer, _AttributeList);
		}
		#endregion
		#region properties
		private LiteAttributeElementCollection AttributeList {
			get {
				if (_AttributeList == null)
					_AttributeList = new LiteAttributeElementCollection();
				return _AttributeList;
			}
		}
		public bool HasTargetNode {
			get { return _HasTargetNode; }
			set { _HasTargetNode = value; }
		}
		public IAttributeElementCollection Attributes {
			get {
				if (_AttributeList == null)
					return EmptyLiteElements.EmptyIAttributeElementCollection;
				return _AttributeList;
			}
			// A value that is null, or is not a LiteAttributeElementCollection, ends with the list
			// cleared and empty.
			set { SetAttributes(value as LiteAttributeElementCollection); }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.AttributeSection; } }
		public override int ImageIndex  { get { return 71; } }
		#endregion
	}
}
