using System;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// Base of everything a scope reads: a name, display text built through BuildDisplayText, and
	/// the scope it came from.
	/// </summary>
	internal abstract class BaseInfo : IMetaDataInfo, IMetaDataScopeItem, IDisplayableItem {
		MetaDataScope m_Scope;

		protected BaseInfo(MetaDataScope scope) {
			if(scope == null)
				throw new ArgumentNullException("scope");
			m_Scope = scope;
		}

		public abstract string Name { get; }
		public abstract void BuildDisplayText(StringBuilder builder, DisplayTextOptions options);

		public string GetDisplayText() {
			return GetDisplayText(DisplayTextOptions.None);
		}
		public string GetDisplayText(DisplayTextOptions options) {
			StringBuilder builder = new StringBuilder();
			BuildDisplayText(builder, options);
			return builder.ToString();
		}
		/// <summary>
		/// An estimate of the bytes this item holds: the object header and its reference to the
		/// scope. Items that hold more add theirs.
		/// </summary>
		internal virtual int GetTotalMemory() {
			return 3 * IntPtr.Size;
		}
		public MetaDataScope Scope {
			get { return m_Scope; }
		}
		IMetaDataScope IMetaDataScopeItem.Scope {
			get { return m_Scope; }
		}
		public override string ToString() {
			return GetDisplayText(DisplayTextOptions.FullNames);
		}
	}
}
