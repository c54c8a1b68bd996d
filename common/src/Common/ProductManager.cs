using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using Log = DevExpress.SolriNex.Diagnostics.General.Log;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// The products that are loaded: the engine and the product modules that the loader brought into
  /// the domain. A product module loads when its licence provider grants it a licence (a module
  /// without a provider needs none) and the engine is at least its minimum version; the others are
  /// refused. A plug-in file that product modules name loads only when a loaded module names it; a
  /// file that no module names (a system, community or third-party plug-in) is free to load.
  /// </summary>
  public static class ProductManager
  {
    static readonly List<Type> _ModuleTypes = new List<Type>();
    static readonly List<ProductModule> _Modules = new List<ProductModule>();
    static readonly List<ProductModule> _RefusedModules = new List<ProductModule>();
    static readonly ZenmeRixProduct _Engine = new EngineProduct();

    /// <summary>
    /// Takes in the product modules of the assemblies loaded since the last call.
    /// </summary>
    public static void Initialize()
    {
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        foreach (Type type in GetModuleTypes(assembly))
          if (!_ModuleTypes.Contains(type))
          {
            _ModuleTypes.Add(type);
            AddModule(type);
          }
    }

    static Type[] GetModuleTypes(Assembly assembly)
    {
      List<Type> result = new List<Type>();
      if (assembly.IsDynamic || !ReferencesProductModule(assembly))
        return result.ToArray();
      Type[] types;
      try
      {
        types = assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException ex)
      {
        types = ex.Types;
      }
      foreach (Type type in types)
        if (type != null && !type.IsAbstract && type.IsSubclassOf(typeof(ProductModule)))
          result.Add(type);
      return result.ToArray();
    }

    static bool ReferencesProductModule(Assembly assembly)
    {
      string name = typeof(ProductModule).Assembly.GetName().Name;
      foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
        if (reference.Name == name)
          return true;
      return false;
    }

    static void AddModule(Type type)
    {
      ProductModule module;
      try
      {
        module = (ProductModule)Activator.CreateInstance(type);
        module.Define();
      }
      catch (Exception ex)
      {
        Log.SendException(String.Format("Could not create product module {0}", type.FullName), ex);
        return;
      }
      if (!LicenseManager.IsValid(type))
      {
        Log.SendWarning("{0} has no licence. Its plug-ins will not load.", module.Name);
        _RefusedModules.Add(module);
        return;
      }
      if (EngineVersion < ToSystemVersion(module.MinimumEngineVersion))
      {
        Log.SendWarning("{0} needs engine version {1}. Its plug-ins will not load.", module.Name, module.MinimumEngineVersion);
        _RefusedModules.Add(module);
        return;
      }
      Log.SendMsg("Product module loaded: {0}", module.Name);
      _Modules.Add(module);
    }

    static System.Version ToSystemVersion(Version version)
    {
      return new System.Version(version.Major, version.Minor, version.Build, version.Revision);
    }

    static System.Version EngineVersion
    {
      get { return new System.Version(DevExpress.ZenmeRix.AssemblyInfo.Version); }
    }

    public static void ClearStaticCollections()
    {
      _ModuleTypes.Clear();
      _Modules.Clear();
      _RefusedModules.Clear();
    }

    static ProductModule FindModule(List<ProductModule> modules, string path)
    {
      if (String.IsNullOrEmpty(path))
        return null;
      string fileName = Path.GetFileName(path);
      foreach (ProductModule module in modules)
        if (module.DefinesPlugIn(fileName))
          return module;
      return null;
    }

    /// <summary>
    /// The loaded product module that names the plug-in file at path; null when none does.
    /// </summary>
    public static ProductModule GetProductModule(string path)
    {
      return FindModule(_Modules, path);
    }

    /// <summary>
    /// True when a loaded product module names the assembly's file.
    /// </summary>
    public static bool IsSignedPlugIn(Assembly assembly)
    {
      return assembly != null && GetProductModule(assembly.Location) != null;
    }

    /// <summary>
    /// The internal name of the loaded product module that names the assembly's file; empty when
    /// none does.
    /// </summary>
    public static string GetProductModuleKey(Assembly assembly)
    {
      ProductModule module = assembly == null ? null : GetProductModule(assembly.Location);
      return module == null ? String.Empty : module.InternalName;
    }

    /// <summary>
    /// False for a plug-in file that only refused product modules name.
    /// </summary>
    public static bool CanLoadPlugIn(Assembly assembly, string path)
    {
      if (GetProductModule(path) != null)
        return true;
      ProductModule refused = FindModule(_RefusedModules, path);
      if (refused == null)
        return true;
      Log.SendWarning("{0} belongs to {1}, which is not loaded.", Path.GetFileName(path), refused.Name);
      return false;
    }

    public static EvaluationStatus GetEvaluationStatus(string path)
    {
      ProductModule module = GetProductModule(path);
      if (module == null)
        return EvaluationStatus.Indeterminate;
      return GetEvaluationStatus(module.StartDate, module.ExpirationDate);
    }

    /// <summary>
    /// NeverExpires without an expiration date; else NotYetAvailable before the start date, Expired
    /// after the expiration date and InEvaluation between them.
    /// </summary>
    public static EvaluationStatus GetEvaluationStatus(DateTime startDate, DateTime expirationDate)
    {
      if (expirationDate == DateTime.MinValue)
        return EvaluationStatus.NeverExpires;
      DateTime now = DateTime.Now;
      if (now < startDate)
        return EvaluationStatus.NotYetAvailable;
      if (now > expirationDate)
        return EvaluationStatus.Expired;
      return EvaluationStatus.InEvaluation;
    }

    public static bool IsProductLoaded(Guid id)
    {
      foreach (ZenmeRixProduct product in Products)
        if (product.ID == id)
          return true;
      return false;
    }

    /// <summary>
    /// True when a loaded product works in the language.
    /// </summary>
    public static bool SupportsLanguage(string language)
    {
      foreach (ProductModule module in _Modules)
        if (module.SupportsLanguage(language))
          return true;
      return false;
    }

    /// <summary>
    /// True when a loaded product works in the language and the feature is restricted in that
    /// language by no loaded product, or extended to it by one.
    /// </summary>
    public static bool IsLanguageSupported(string feature, string language)
    {
      if (!SupportsLanguage(language))
        return false;
      bool restricted = false;
      foreach (ProductModule module in _Modules)
      {
        if (module.ExtendsFeature(feature, language))
          return true;
        if (module.RestrictsFeature(feature, language))
          restricted = true;
      }
      return !restricted;
    }

    /// <summary>
    /// The engine first, then the loaded product modules; a new array on each call.
    /// </summary>
    public static ZenmeRixProduct[] Products
    {
      get
      {
        List<ZenmeRixProduct> result = new List<ZenmeRixProduct>();
        result.Add(_Engine);
        result.AddRange(_Modules.ToArray());
        return result.ToArray();
      }
    }

    /// <summary>
    /// True when product modules are loaded and every one of them hides the menu.
    /// </summary>
    public static bool HidesMenu
    {
      get
      {
        if (_Modules.Count == 0)
          return false;
        return _Modules.TrueForAll(delegate(ProductModule module) { return module.HidesMenu; });
      }
    }

    /// <summary>
    /// True when product modules are loaded and none of them works in every language: only the
    /// editions made for some languages are installed.
    /// </summary>
    public static bool RestrictedMode
    {
      get
      {
        if (_Modules.Count == 0)
          return false;
        return _Modules.TrueForAll(delegate(ProductModule module) { return !module.SupportsAllLanguages; });
      }
    }

    /// <summary>
    /// The engine itself, listed among the products.
    /// </summary>
    class EngineProduct : ZenmeRixProduct
    {
      const string STR_Name = "ZenmeRix";

      public override Guid ID { get { return ProductIds.ZenmeRix; } }
      public override string Name { get { return STR_Name; } }
      public override string InternalName { get { return STR_Name; } }
      public override string Title { get { return STR_Name; } }
      public override string Description { get { return "The engine that the products are built on."; } }
      public override Version Version { get { return new Version(DevExpress.ZenmeRix.AssemblyInfo.Version); } }
      public override Image GetImage()
      {
        return null;
      }
    }
  }
}
