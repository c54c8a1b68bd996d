using System.Text;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	/// <summary>
	/// An AssemblyRef row: the referenced assembly's identity, and the scope it opens to.
	/// </summary>
	internal class AssemblyReferenceInfo : ModuleItem, IAssemblyReferenceInfo {
		MetaDataAssemblyRefRow m_Row;

		public AssemblyReferenceInfo(MetaDataScope scope, uint token, ModuleInfo module)
			: base(scope, token, module) {
			m_Row = (MetaDataAssemblyRefRow)Scope.FindRowByToken(token);
		}

		public override string Name {
			get { return m_Row.Name; }
		}
		public string FullName {
			get {
				byte[] key = m_Row.PublicKeyOrToken;
				return AssemblyInfo.GetFullName(m_Row.Name, m_Row.Version, m_Row.Culture, m_Row.IsFullPublicKey ? AssemblyInfo.GetPublicKeyToken(key) : key);
			}
		}
		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			builder.Append((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames ? FullName : Name);
		}
		/// <summary>
		/// The referenced assembly's scope, found beside this scope's file or among the framework's
		/// assemblies; null when it is nowhere to be found.
		/// </summary>
		internal MetaDataScope ResolveScope() {
			return Scope.ResolveAssembly(m_Row.Name);
		}
		public IAssemblyInfo Resolve() {
			MetaDataScope scope = ResolveScope();
			return scope == null ? null : scope.Assembly;
		}
	}
}
