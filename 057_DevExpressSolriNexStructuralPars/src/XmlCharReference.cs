/*
 * XML character-reference node with no fields of its own; cloning copies only the base node data.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class XmlCharReference : BaseXmlNode {
		#region XmlNodeType

		public override XmlNodeType XmlNodeType {
			get { return XmlNodeType.CharReference; }
		}

		#endregion

		#region Clone

		public override BaseElement Clone(ElementCloneOptions options) {
			XmlCharReference result = new XmlCharReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// A null source leaves this node unchanged, and base data is copied even when the source
		/// is some other node type.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlCharReference)) return;
			// This class has no data members, so we don't need to copy anything.
		}
		#endregion
	}
}
