/*
 * XML notation declaration node whose only field is an external link, cloned on copy so the two
 * nodes never share it.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class XmlNotationDecl : BaseXmlNode {
		#region XmlNodeType

		public override XmlNodeType XmlNodeType {
			get { return XmlNodeType.NotationDecl; }
		}

		#endregion

		private NewExternalIDLink _NotationLink;
		public NewExternalIDLink NotationLink {
			get { return this._NotationLink; }
			set { this._NotationLink = value; }
		}

		#region Clone

		public override BaseElement Clone(ElementCloneOptions options) {
			XmlNotationDecl result = new XmlNotationDecl();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlNotationDecl)) return;
			XmlNotationDecl source_XmlNotationDecl = (XmlNotationDecl)source;
			// A null link stays null; otherwise the copy gets its own clone, or null if Clone does
			// not return a NewExternalIDLink.
			if (source_XmlNotationDecl._NotationLink != null) {
				this._NotationLink = source_XmlNotationDecl._NotationLink.Clone() as NewExternalIDLink;
			} else this._NotationLink = null;
		}
		#endregion
	}
}
