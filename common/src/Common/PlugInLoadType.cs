namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// When the loader loads a plug-in assembly. External defers to the assembly's default load type;
  /// Permanent and Annoying (the defaults of the stored options and of an assembly without an
  /// attribute) load at start-up.
  /// </summary>
  public enum PlugInLoadType
  {
    AtStartUp,
    OnIdle,
    OnDemand,
    Never,
    External,
    Permanent = AtStartUp,
    Annoying = AtStartUp
  }

  /// <summary>
  /// Whether a plug-in assembly may load: normally, only when demanded, with prompting per
  /// session, or not at all while it is under development.
  /// </summary>
  public enum LoadAbilityType
  {
    Normal,
    AsNeeded,
    EnablePromptingPerSession,
    UnderDevelopment
  }
}
