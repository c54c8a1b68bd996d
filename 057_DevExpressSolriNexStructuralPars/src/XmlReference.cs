namespace DevExpress.SolriNex.StructuralParser {
	public class XmlReference : BaseXmlNode {
		#region XmlNodeType

		public override XmlNodeType XmlNodeType {
			get { return XmlNodeType.Reference; }
		}

		#endregion

		#region Clone

		public override BaseElement Clone(ElementCloneOptions options) {
			XmlReference result = new XmlReference();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			// A null source leaves this node untouched, with no exception.
			if (source == null) return;
			base.CloneDataFrom(source, options);
			// Base data from a source of another node type is already copied before this check.
			if (!(source is XmlReference)) return;
			// This class has no data members, so we don't need to copy anything.
		}
		#endregion
	}
}
