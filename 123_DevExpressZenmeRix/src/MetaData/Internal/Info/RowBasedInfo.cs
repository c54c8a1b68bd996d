using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// An item that stands for one metadata row, known by its token.
	/// </summary>
	internal abstract class RowBasedInfo : BaseInfo {
		uint m_Token;

		protected RowBasedInfo(MetaDataScope scope, uint token)
			: base(scope) {
			m_Token = token;
		}
		protected RowBasedInfo(MetaDataScope scope, MetaDataTableRow row)
			: base(scope) {
			m_Token = row.Token;
		}
		public uint Token {
			get { return m_Token; }
		}
		internal override int GetTotalMemory() {
			return base.GetTotalMemory() + sizeof(uint);
		}
	}
}
