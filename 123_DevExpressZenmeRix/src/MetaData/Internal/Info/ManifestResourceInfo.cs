/*
 * Wraps a manifest resource row of an assembly, fetching the row by token once in the constructor
 * and using the row's name both as Name and as display text.
 */
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal class ManifestResourceInfo : AssemblyItem, IManifestResourceInfo {
    private MetaDataManifestResourceRow m_Row;

    public ManifestResourceInfo(MetaDataScope scope, uint token, AssemblyInfo assembly)
      : base(scope, token, assembly) {
      m_Row = (MetaDataManifestResourceRow)Scope.FindRowByToken(Token);
    }

    public override string Name {
      get {
        return m_Row.Name;
      }
    }

    public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
      builder.Append(m_Row.Name);
    }
  }
}
