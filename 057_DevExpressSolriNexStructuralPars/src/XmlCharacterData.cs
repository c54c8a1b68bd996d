/*
 * XML character-data node with no fields of its own; cloning copies only the base node data.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class XmlCharacterData : BaseXmlNode {
		#region XmlNodeType

		public override XmlNodeType XmlNodeType {
			get { return XmlNodeType.CharacterData; }
		}

		#endregion

		#region Clone

		public override BaseElement Clone(ElementCloneOptions options) {
			XmlCharacterData result = new XmlCharacterData();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// A null source is ignored, and base data is still copied from a source of another type.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlCharacterData)) return;
			// This class has no data members, so we don't need to copy anything.
		}
		#endregion
	}
}
