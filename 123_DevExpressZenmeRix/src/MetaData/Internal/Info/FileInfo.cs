/*
 * Represents a file entry of an assembly manifest, exposing its name, hash value and metadata
 * flag, and can open the named file as a module.
 */
using System;
using System.IO;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.Diagnostics.MetaData;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
  internal class FileInfo : AssemblyItem, IFileInfo {
    private MetaDataFileRow m_Row;

    public FileInfo(MetaDataScope scope, uint token, AssemblyInfo assembly)
      : base(scope, token, assembly) {
      m_Row = (MetaDataFileRow)Scope.FindRowByToken(Token);
    }
    public FileInfo(MetaDataScope scope, MetaDataTableRow row, AssemblyInfo assembly)
      : base(scope, row, assembly) {
      m_Row = (MetaDataFileRow)row;
    }

    public override string Name {
      get {
        return m_Row.Name;
      }
    }

    public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
      builder.Append(Name);
    }

    /// <summary>
    /// Reads the contains-metadata bit from the row's flags.
    /// </summary>
    public bool IsMetaData {
      get {
        return CorFileFlags.IsFfContainsMetaData(m_Row.Flags);
      }
    }

    public byte[] HashValue {
      get {
        return m_Row.HashValue;
      }
    }

    /// <summary>
    /// The file is expected in the same directory as the current scope. For a scope at dir/app.dll
    /// and Name "part.netmodule", the path is dir/part.netmodule, which is logged and then opened
    /// through ScopeManager.FromFile.
    /// </summary>
    public IModuleInfo Resolve() {
      string fileName = Path.GetDirectoryName(Scope.Location);
      fileName = Path.Combine(fileName, Name);
      Log.SendMsg("Resolving module scope: '{0}'", fileName);
      IMetaDataScope scope = ScopeManager.FromFile(fileName);
      return scope.Module;
    }
  }
}
