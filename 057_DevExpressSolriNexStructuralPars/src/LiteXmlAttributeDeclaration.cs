namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;
	/// <summary>
	/// An attribute declaration of an XML document type in compact form.
	/// </summary>
	[Serializable]
	internal class LiteXmlAttributeDeclaration : LiteBaseXmlNode, IXmlAttributeDeclaration {
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlAttributeDeclaration clone = new LiteXmlAttributeDeclaration();
			clone.CloneDataFrom(this, options);
			return clone;
		}
	}
}
