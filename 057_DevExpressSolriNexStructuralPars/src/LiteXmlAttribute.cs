/*
 * An XML attribute node, reported as XmlDocAttribute, that stores one string value and has no
 * child elements, so visiting, enumeration and replacement do nothing.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;

	[Serializable]
	internal class LiteXmlAttribute : LiteXmlNode, IXmlAttribute {
		/// <summary>
		/// Empty string from the parameterless constructor. The one-argument constructor stores
		/// whatever it gets, null included, and there is no setter.
		/// </summary>
		string _Value;
		public LiteXmlAttribute()
			: this(string.Empty) {
		}
		public LiteXmlAttribute(string value) {
			_Value = value;
		}

		#region Public Properties
		#region Value
		public string Value
		{
			get
			{
				return _Value;
			}
		}
		#endregion
		#endregion

		#region Visitor
		protected override void Accept(IElementVisitor visitor) {
		}

		#endregion

		#region GetAllChildren
		/// <summary>
		/// Yields nothing, giving an empty sequence.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			yield break;
		}
		#endregion

		#region ReplaceChild(oldElement, newElement) public override void ReplaceChild {
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		#endregion

		#region Public Methods

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// CloneDataFrom copies only base data, so the value is handed to the constructor.
			LiteXmlAttribute clone = new LiteXmlAttribute(_Value);
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Resolve(resolver) public override IElement Resolve {
		/// <summary>
		/// Passes this typed as LiteXmlAttribute, so overload resolution on the resolver sees the
		/// attribute type rather than LiteXmlNode.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion

		#endregion

		#region Public Overrides
		public override LanguageElementType ElementType {
			get {
				return LanguageElementType.XmlDocAttribute;
			}
		}
		public override int ImageIndex {
			get {
				return 71;
			}
		}
		#endregion

	}
}
