using System;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// A part of a signature, read from the parser as it is built. Owner is the item whose
	/// signature it is (a field, method, property, type spec), which the parts of a signature share.
	/// </summary>
	internal abstract class SignatureElement : IMetaDataScopeItem, IDisplayableItem {
		IMetaDataScopeItem m_Owner;
		MetaDataScope m_Scope;

		protected SignatureElement(IMetaDataScopeItem owner, SignatureParser parser) {
			if(owner == null)
				throw new ArgumentNullException("owner");
			m_Owner = owner;
			m_Scope = (MetaDataScope)owner.Scope;
			Parse(parser);
		}

		protected abstract void Parse(SignatureParser parser);
		protected abstract void BuildDisplayText(StringBuilder builder, DisplayTextOptions options);

		void IDisplayableItem.BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			BuildDisplayText(builder, options);
		}
		public string GetDisplayText() {
			return GetDisplayText(DisplayTextOptions.None);
		}
		public string GetDisplayText(DisplayTextOptions options) {
			StringBuilder builder = new StringBuilder();
			BuildDisplayText(builder, options);
			return builder.ToString();
		}
		/// <summary>
		/// An estimate of the bytes the element holds: the object header and its owner and scope
		/// references.
		/// </summary>
		internal virtual int GetTotalMemory() {
			return 4 * IntPtr.Size;
		}
		public IMetaDataScopeItem Owner {
			get { return m_Owner; }
		}
		public MetaDataScope Scope {
			get { return m_Scope; }
		}
		IMetaDataScope IMetaDataScopeItem.Scope {
			get { return m_Scope; }
		}
		public override string ToString() {
			return GetDisplayText();
		}
	}
}
