/*
 * XML attribute-list declaration node that holds its declared attributes in a collection created
 * only when first requested, and deep-copies that collection when cloned.
 */
namespace DevExpress.SolriNex.StructuralParser {
	public class XmlAttributeListDeclaration : BaseXmlNode {
		#region XmlNodeType

		public override XmlNodeType XmlNodeType {
			get { return XmlNodeType.AttributeListDecl; }
		}

		#endregion

		private LanguageElementCollection _AttributesDecl;
		/// <summary>
		/// Creates the collection on first read, so this getter never returns null.
		/// </summary>
		public LanguageElementCollection AttributesDecl {
			get {
				if (this._AttributesDecl == null) {
					this._AttributesDecl = new LanguageElementCollection();
				}
				return this._AttributesDecl;
			}
		}

		/// <summary>
		/// Reports 0 without creating the collection, so counting has no side effect.
		/// </summary>
		public int AttributesDeclCount {
			get {
				if (this._AttributesDecl == null) {
					return 0;
				}
				return this._AttributesDecl.Count;
			}
		}
		
		#region Clone

		public override BaseElement Clone(ElementCloneOptions options) {
			XmlAttributeListDeclaration result = new XmlAttributeListDeclaration();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlAttributeListDeclaration)) return;
			XmlAttributeListDeclaration source_XmlAttributeListDeclaration = (XmlAttributeListDeclaration)source;
			// Reads through the getter, so a source with no list gets an empty one created, and
			// the clone always holds a non-null deep copy.
			this._AttributesDecl = source_XmlAttributeListDeclaration.AttributesDecl.DeepClone();
		}
		#endregion
	}
}
