/*
 * XML processing-instruction node that stores the instruction text and copies it into clones.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class XmlProcessingInstruction : BaseXmlNode {
		#region XmlNodeType

		public override XmlNodeType XmlNodeType {
			get { return XmlNodeType.ProcessingInstruction; }
		}

		#endregion

		/// <summary>
		/// Unlike the strings in XmlEntityDecl, this starts as null until it is set.
		/// </summary>
		private string _InstructionText;
		public string InstructionText {
			get { return this._InstructionText; }
			set { this._InstructionText = value; }
		}

		#region Clone

		public override BaseElement Clone(ElementCloneOptions options) {
			XmlProcessingInstruction result = new XmlProcessingInstruction();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlProcessingInstruction)) return;
			XmlProcessingInstruction source_XmlProcessingInstruction = (XmlProcessingInstruction)source;
			// Copies the reference, including null; as a string it cannot change under either
			// node.
			this._InstructionText = source_XmlProcessingInstruction._InstructionText;
		}
		#endregion
	}
}
