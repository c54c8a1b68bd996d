using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A row-based item that belongs to a module, and through it to the module's assembly.
	/// </summary>
	internal abstract class ModuleItem : RowBasedInfo, IModuleItem, IAssemblyItem {
		ModuleInfo m_Module;

		protected ModuleItem(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token) {
			m_Module = module;
		}
		protected ModuleItem(MetaDataScope scope, MetaDataTableRow row, ModuleInfo module)
			: base(scope, row) {
			m_Module = module;
		}
		public ModuleInfo Module {
			get { return m_Module; }
		}
		IModuleInfo IModuleItem.Module {
			get { return m_Module; }
		}
		public virtual IAssemblyInfo Assembly {
			get { return m_Module.Assembly; }
		}
	}
}
