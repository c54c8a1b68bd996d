using System.IO;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// A ModuleRef row: another module of the assembly, or a native library that methods are
	/// imported from.
	/// </summary>
	internal class ModuleReferenceInfo : ModuleItem, IModuleReferenceInfo {
		MetaDataModuleRefRow m_Row;

		public ModuleReferenceInfo(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
			m_Row = (MetaDataModuleRefRow)Scope.FindRowByToken(token);
		}

		public override string Name {
			get { return m_Row.Name; }
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append(Name);
		}
		/// <summary>
		/// Opens the module that lies beside this scope's file under the referenced name.
		/// </summary>
		public IModuleInfo Resolve() {
			string fileName = Path.Combine(Path.GetDirectoryName(Scope.Location), Name);
			return ScopeManager.FromFile(fileName).Module;
		}
	}
}
