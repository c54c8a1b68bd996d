using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A row-based item that belongs to an assembly: a module, a file or a manifest resource.
	/// </summary>
	internal abstract class AssemblyItem : RowBasedInfo, IAssemblyItem {
		AssemblyInfo m_Assembly;

		protected AssemblyItem(MetaDataScope scope, uint token, AssemblyInfo assembly)
			: base(scope, token) {
			m_Assembly = assembly;
		}
		protected AssemblyItem(MetaDataScope scope, MetaDataTableRow row, AssemblyInfo assembly)
			: base(scope, row) {
			m_Assembly = assembly;
		}
		public IAssemblyInfo Assembly {
			get { return m_Assembly; }
		}
	}
}
