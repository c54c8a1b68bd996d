using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// A plug-in assembly as the loader keeps it.
  /// </summary>
  public interface IPlugInAssembly
  {
    PlugInLoadResult Load();
    bool Loaded { get; }
    string FileName { get; }
    LoadAbilityType LoadAbility { get; set; }
    string UpdateLinkURL { get; }
    DateTime ExpirationDate { get; }
    IDemandableItemTable DemandableItems { get; }
  }
}
