/*
 * Holds the feature engine's four general settings: the conflict-shortcut mode, the features mode,
 * whether hints are shown, and whether statistics are kept. They are read from and written to a
 * DecoupledStorage section named "General". Load falls back to the constant defaults for missing
 * values. The static Load builds an instance straight from the feature engine's options storage.
 */
using DevExpress.SolriNex.Core;

namespace ObmeLin {
  class FeatureEngineOptions {
    private const string STR_General = "General";
    private const string STR_ConflictShortcutMode = "ConflictShortcutMode";
    private const string STR_TemplatesMode = "TemplatesMode";
    private const string STR_ShowWindow = "ShowWindow";
    private const string STR_EnableStatistics = "EnableStatistics";

    private const ConflictShortcutsMode _DefaultConflictShortcutMode = ConflictShortcutsMode.DXShortcuts;
    private const FeaturesMode _DefaultTemplatesMode = FeaturesMode.AllowExecuting;
    private const bool _DefaultShowWindow = true;
    private const bool _DefaultEnableStatistics = false;

    /// <summary>
    /// A null storage is ignored; otherwise the storage is disposed when writing ends, so callers
    /// must pass a fresh storage on each call.
    /// </summary>
    public void Save(DecoupledStorage storage) {
      if(storage == null)
        return;
      using(storage) {
        storage.WriteEnum(STR_General, STR_ConflictShortcutMode, ConflictShortcutMode);
        // The features mode is stored under the "TemplatesMode" key, and Load reads it back from
        // the same key.
        storage.WriteEnum(STR_General, STR_TemplatesMode, FeaturesMode);
        storage.WriteBoolean(STR_General, STR_ShowWindow, ShowWindow);
        storage.WriteBoolean(STR_General, STR_EnableStatistics, EnableStatistics);
      }
    }

    /// <summary>
    /// Each value missing from the storage takes its default, so an empty storage yields
    /// DXShortcuts, AllowExecuting, true and false. The storage is disposed afterwards.
    /// </summary>
    public void Load(DecoupledStorage storage) {
      if(storage == null)
        return;
      using(storage) {
        _ConflictShortcutMode = storage.ReadEnum<ConflictShortcutsMode>(STR_General, STR_ConflictShortcutMode, _DefaultConflictShortcutMode);
        _TemplatesMode        = storage.ReadEnum<FeaturesMode>(STR_General, STR_TemplatesMode, _DefaultTemplatesMode);
        _ShowWindow           = storage.ReadBoolean(STR_General, STR_ShowWindow, _DefaultShowWindow);
        _EnableStatistics     = storage.ReadBoolean(STR_General, STR_EnableStatistics, _DefaultEnableStatistics);
      }
    }

    /// <summary>
    /// Resets only the mode and window fields in memory; EnableStatistics keeps its current value,
    /// and nothing is written to storage.
    /// </summary>
    public void SetDefault() {
      _ConflictShortcutMode = _DefaultConflictShortcutMode;
      _TemplatesMode = _DefaultTemplatesMode;
      _ShowWindow = _DefaultShowWindow;
    }

    public static FeatureEngineOptions Load() {
      FeatureEngineOptions result = new FeatureEngineOptions();
      result.Load(OptFeatureEngine.Storage);
      return result;
    }

    public ConflictShortcutsMode ConflictShortcutMode {
      get { return _ConflictShortcutMode; }
      set { _ConflictShortcutMode = value; }
    }

    public FeaturesMode FeaturesMode {
      get { return _TemplatesMode; }
      set { _TemplatesMode = value; }
    }

    public bool ShowWindow {
      get { return _ShowWindow; }
      set { _ShowWindow = value; }
    }

    public bool EnableStatistics {
      get { return _EnableStatistics; }
      set { _EnableStatistics = value; }
    }

    ConflictShortcutsMode _ConflictShortcutMode;
    FeaturesMode _TemplatesMode;
    bool _ShowWindow;
    bool _EnableStatistics;
  }
}
