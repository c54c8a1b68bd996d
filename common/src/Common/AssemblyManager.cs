using System;
using System.Reflection;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Finds the product's loaded assemblies by short name: "Shell" finds the loaded assembly
  /// named Shell or ending in ".Shell".
  /// </summary>
  public static class AssemblyManager
  {
    public static LoadedAssembly GetAssembly(string shortName)
    {
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        string name = assembly.GetName().Name;
        if (name == shortName || name.EndsWith("." + shortName, StringComparison.Ordinal))
          return new LoadedAssembly(assembly);
      }
      return null;
    }
  }

  /// <summary>
  /// An assembly that AssemblyManager found.
  /// </summary>
  public sealed class LoadedAssembly
  {
    readonly Assembly _Assembly;
    public LoadedAssembly(Assembly assembly)
    {
      _Assembly = assembly;
    }
    public Assembly Assembly
    {
      get { return _Assembly; }
    }
  }
}
