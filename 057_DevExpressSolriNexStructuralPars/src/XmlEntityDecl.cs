/*
 * XML entity declaration node holding a parameter-entity flag, an immediate value, an external
 * link and an NData name. Cloning copies the flag and strings directly and clones the link
 * separately.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser {
	public class XmlEntityDecl : BaseXmlNode {
		#region XmlNodeType

		public override XmlNodeType XmlNodeType {
			get { return XmlNodeType.EntityDecl; }
		}

		#endregion

		private bool _IsParameterEntity;
		public bool IsParameterEntity {
			get { return this._IsParameterEntity; }
			set { this._IsParameterEntity = value; }
		}

		/// <summary>
		/// Starts as String.Empty, not null, so readers of an unset value get an empty string.
		/// </summary>
		private String _ImmediateValue = String.Empty;
		public String ImmediateValue {
			get { return this._ImmediateValue; }
			set { this._ImmediateValue = value; }
		}

		/// <summary>
		/// Null until set; cloning keeps it null in that case.
		/// </summary>
		private NewExternalIDLink _ExternalLinkValue;
		public NewExternalIDLink ExternalLinkValue {
			get { return this._ExternalLinkValue; }
			set { this._ExternalLinkValue = value; }
		}

		private String _NDataValue = String.Empty;
		public String NDataValue {
			get { return this._NDataValue; }
			set { this._NDataValue = value; }
		}

		#region Clone

		public override BaseElement Clone(ElementCloneOptions options) {
			XmlEntityDecl result = new XmlEntityDecl();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlEntityDecl)) return;
			XmlEntityDecl source_XmlEntityDecl = (XmlEntityDecl)source;
			this._IsParameterEntity = source_XmlEntityDecl._IsParameterEntity;
			this._ImmediateValue = source_XmlEntityDecl._ImmediateValue;
			// Clones the link instead of sharing it, so the copy owns its own link; the as cast
			// yields null if Clone returns another type.
			if (source_XmlEntityDecl._ExternalLinkValue != null) {
				this._ExternalLinkValue = source_XmlEntityDecl._ExternalLinkValue.Clone() as NewExternalIDLink;
			} else this._ExternalLinkValue = null;
			// Strings are immutable, so sharing the reference is enough.
			this._NDataValue = source_XmlEntityDecl._NDataValue;
		}
		#endregion
	}
}
