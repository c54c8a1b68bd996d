using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// A product built on the engine, as its product module assembly describes it: BuildDefenition
  /// names the plug-in files the product is made of, the features it restricts (in one language or
  /// in all) and the features it extends to a language. Names compare ignoring case, as the loader
  /// compares file names.
  /// </summary>
  public abstract class ProductModule : ZenmeRixProduct
  {
    const string STR_AllLanguages = "All";

    readonly List<PlugInDefinition> _PlugIns = new List<PlugInDefinition>();
    readonly Dictionary<string, List<string>> _RestrictedFeatures = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, List<string>> _ExtendedFeatures = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
    bool _Defined;

    protected abstract void BuildDefenition();

    protected PlugInDefinition DefinePlugIn(string fileName)
    {
      PlugInDefinition definition = new PlugInDefinition(fileName);
      _PlugIns.Add(definition);
      return definition;
    }

    /// <summary>
    /// The feature is not available in any language of this product.
    /// </summary>
    protected void DefineRestrictedFeature(string name)
    {
      DefineFeature(_RestrictedFeatures, name, null);
    }

    /// <summary>
    /// The feature is not available in the given language.
    /// </summary>
    protected void DefineRestrictedFeature(string name, string language)
    {
      DefineFeature(_RestrictedFeatures, name, language);
    }

    /// <summary>
    /// The feature is available in the given language, whatever another product restricts.
    /// </summary>
    protected void DefineExtendedFeature(string name, string language)
    {
      DefineFeature(_ExtendedFeatures, name, language);
    }

    static void DefineFeature(Dictionary<string, List<string>> features, string name, string language)
    {
      List<string> languages;
      if (!features.TryGetValue(name, out languages))
      {
        languages = new List<string>();
        features.Add(name, languages);
      }
      if (language != null)
        languages.Add(language);
    }

    static bool HasFeature(Dictionary<string, List<string>> features, string name, string language)
    {
      List<string> languages;
      if (!features.TryGetValue(name, out languages))
        return false;
      return languages.Count == 0 || languages.Exists(delegate(string item) { return String.Equals(item, language, StringComparison.OrdinalIgnoreCase); });
    }

    /// <summary>
    /// Runs BuildDefenition the first time only.
    /// </summary>
    internal void Define()
    {
      if (_Defined)
        return;
      _Defined = true;
      BuildDefenition();
    }

    internal bool DefinesPlugIn(string fileName)
    {
      return _PlugIns.Exists(delegate(PlugInDefinition item) { return String.Equals(item.FileName, fileName, StringComparison.OrdinalIgnoreCase); });
    }

    internal bool RestrictsFeature(string name, string language)
    {
      return HasFeature(_RestrictedFeatures, name, language);
    }

    internal bool ExtendsFeature(string name, string language)
    {
      return HasFeature(_ExtendedFeatures, name, language);
    }

    internal bool SupportsAllLanguages
    {
      get { return Array.Exists(SupportedLanguages, delegate(string item) { return String.Equals(item, STR_AllLanguages, StringComparison.OrdinalIgnoreCase); }); }
    }

    internal bool SupportsLanguage(string language)
    {
      return SupportsAllLanguages || Array.Exists(SupportedLanguages, delegate(string item) { return String.Equals(item, language, StringComparison.OrdinalIgnoreCase); });
    }

    public string GetUpdateUrl()
    {
      return UpdateURL;
    }

    public string GetUpdateUrlText()
    {
      return Title;
    }

    public abstract Version MinimumEngineVersion { get; }
    public abstract string UpdateURL { get; }
    public abstract ModuleTypes ModuleType { get; }
    /// <summary>
    /// The IDs of the languages the product works in; "All" stands for every language.
    /// </summary>
    public abstract string[] SupportedLanguages { get; }
    public virtual bool HidesMenu { get { return false; } }
  }

  /// <summary>
  /// A plug-in file that a product module names; AddToInstall tells the installer whether to copy it.
  /// </summary>
  public class PlugInDefinition
  {
    readonly string _FileName;
    bool _AddToInstall = true;

    public PlugInDefinition(string fileName)
    {
      _FileName = fileName;
    }

    public string FileName { get { return _FileName; } }
    public bool AddToInstall
    {
      get { return _AddToInstall; }
      set { _AddToInstall = value; }
    }
  }
}
