using System;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core
{
  /// <summary>
  /// Whether the refactorings marked as early experience are offered (the Early Experience
  /// options page); they are off until the page turns them on.
  /// </summary>
  public sealed class EarlyExperienceOptions
  {
    const string STR_Section = "EarlyExperience";
    const string STR_Enabled = "Enabled";

    public const bool Default = false;

    private static bool _Enabled = Default;

    private EarlyExperienceOptions()
    {
    }

    public static void Load(DecoupledStorage storage)
    {
      if (storage == null)
        return;
      _Enabled = storage.ReadBoolean(STR_Section, STR_Enabled, Default);
    }

    public static void Save(DecoupledStorage storage)
    {
      if (storage == null)
        return;
      storage.WriteBoolean(STR_Section, STR_Enabled, _Enabled);
    }

    public static bool Enabled
    {
      get { return _Enabled; }
      set { _Enabled = value; }
    }
  }
}
