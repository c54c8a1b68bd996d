namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Collections.Generic;
	/// <summary>
	/// A declaration of an XML document type (an attribute declaration, an external id) in
	/// compact form: a leaf, with no children to visit, enumerate or replace.
	/// </summary>
	[Serializable]
	internal abstract class LiteBaseXmlNode : LiteXmlNode, IBaseXmlNode {
		protected override void Accept(IElementVisitor visitor) {
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		public override int ImageIndex {
			get { return 71; }
		}
	}
}
