using System.Collections;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// One of the loader's groups of plug-in assemblies.
  /// </summary>
  public interface IPlugInAssemblyCollection : IEnumerable
  {
    IPlugInAssembly this[int index] { get; }
  }
}
