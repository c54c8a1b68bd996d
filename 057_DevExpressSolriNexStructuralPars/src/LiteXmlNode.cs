/*
 * Abstract base for XML nodes. It supplies a null-safe Resolve that hands the node to the
 * resolver, and reports XmlDocElement as the element type unless a subclass overrides it.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;

	[Serializable]
	internal abstract class LiteXmlNode : LiteSolidElement, IXmlNode {
		#region Public Methods

		#region Resolve(resolver) public virtual IElement Resolve {
		public virtual IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion

		#endregion

		#region Public Virtual Properties
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.XmlDocElement;
			}
		}
		#endregion
	}
}
