/*
 * Keeps the attribute list declaration of an XML document type, and two bare external-identifier
 * node kinds, as compact tree nodes. The attribute declarations sit in a collection that exists
 * only once the first one is added. Visiting, child enumeration, replacement, cloning and binary
 * writing all go through that collection and cope with it being null. Clone builds an empty
 * instance and lets CloneDataFrom copy into it, with the base data first.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.IO;
	using System.ComponentModel;
	using System.Collections.Generic;
	/// <summary>
	/// An attribute list declaration of an XML document type in compact form: the attribute
	/// declarations it holds.
	/// </summary>
	[Serializable]
	internal class LiteXmlAttributeListDeclaration : LiteBaseXmlNode, IXmlAttributeListDeclaration {
		/// <summary>
		/// Null until AddAttributeDeclaration gets its first non-null declaration or ReadData fills
		/// it; the members below treat null as no declarations.
		/// </summary>
		LiteXmlAttributeDeclarationCollection _AttributesDecl;

		protected override void Accept(IElementVisitor visitor) {
			if (_AttributesDecl != null)
				LiteModelUtils.VisitNodeList(_AttributesDecl, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_AttributesDecl != null)
				foreach (IElement declaration in _AttributesDecl)
					yield return declaration;
		}
		/// <summary>
		/// A null declaration is ignored, so no empty collection is created for it.
		/// </summary>
		public void AddAttributeDeclaration(LiteElement declaration) {
			if (declaration == null)
				return;
			if (_AttributesDecl == null)
				_AttributesDecl = new LiteXmlAttributeDeclarationCollection();
			LiteElementHelper.AddElement(this, _AttributesDecl, declaration);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_AttributesDecl, oldElement))
				LiteElementHelper.Replace(_AttributesDecl, oldElement, newElement);
		}
		/// <summary>
		/// The base data is copied first. The declarations follow only when the source is of this
		/// type and has some: DeepClone copies them with the same options, and SetParent then ties
		/// the copy to this node.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			base.CloneDataFrom(source, options);
			LiteXmlAttributeListDeclaration list = source as LiteXmlAttributeListDeclaration;
			if (list == null || list._AttributesDecl == null)
				return;
			_AttributesDecl = list._AttributesDecl.DeepClone(options) as LiteXmlAttributeDeclarationCollection;
			SetParent(_AttributesDecl);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlAttributeListDeclaration clone = new LiteXmlAttributeListDeclaration();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// ReadData reads in the same order, base data then the collection, so the two must change
		/// together.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _AttributesDecl);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements(ref _AttributesDecl, reader);
		}
		/// <summary>
		/// Never null. With no declarations it returns a new empty collection each time and does
		/// not store it, so adding to that collection does not change this node.
		/// </summary>
		public IXmlAttributeDeclarationCollection AttributesDecl {
			get { return _AttributesDecl == null ? new LiteXmlAttributeDeclarationCollection() : _AttributesDecl; }
		}
	}

	/// <summary>
	/// An external identifier given by a public identifier, in compact form.
	/// </summary>
	[Serializable]
	internal class LiteNewExternalIDPublicLink : LiteBaseXmlNode {
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteNewExternalIDPublicLink clone = new LiteNewExternalIDPublicLink();
			clone.CloneDataFrom(this, options);
			return clone;
		}
	}

	/// <summary>
	/// An external identifier given by a system identifier, in compact form.
	/// </summary>
	[Serializable]
	internal class LiteNewExternalIDSystemLink : LiteBaseXmlNode {
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteNewExternalIDSystemLink clone = new LiteNewExternalIDSystemLink();
			clone.CloneDataFrom(this, options);
			return clone;
		}
	}
}
