using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Finds the product's loaded assemblies by short name: "Shell" finds the loaded assembly
  /// named Shell or DevExpress.SolriNex.Shell (the add-in's, not the packages' shells,
  /// DevExpress.ZenmeRix.Shell and DevExpress.Refactor.Shell), the registered ones (a package
  /// registers its own) first.
  /// </summary>
  public static class AssemblyManager
  {
    static readonly List<Assembly> _Registered = new List<Assembly>();
    public static void RegisterAssembly(Assembly assembly)
    {
      if (!_Registered.Contains(assembly))
        _Registered.Add(assembly);
    }
    /// <summary>
    /// The loaded assembly of the name (a full name, or a short one); null when none is loaded.
    /// </summary>
    public static Assembly ResolveAssembly(string assemblyName)
    {
      string shortName = new AssemblyName(assemblyName).Name;
      List<Assembly> assemblies = new List<Assembly>(_Registered);
      assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
      foreach (Assembly assembly in assemblies)
        if (assembly.FullName == assemblyName || assembly.GetName().Name == shortName)
          return assembly;
      return null;
    }
    public static LoadedAssembly GetAssembly(string shortName)
    {
      List<Assembly> assemblies = new List<Assembly>(_Registered);
      assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
      foreach (Assembly assembly in assemblies)
      {
        string name = assembly.GetName().Name;
        if (name == shortName || name == "DevExpress.SolriNex." + shortName)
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
