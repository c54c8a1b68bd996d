using System.Collections;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core
{
  using SolriNex = DevExpress.SolriNex.Core.SolriNex;
  public sealed class RefactoringListOptions
  {
    private RefactoringListOptions()
    {
    }

    /// <summary>
    /// Holds a list of all refactorings with their states: enabled/disabled.
    /// </summary>
    private static Hashtable _RefactoringsList;

    /// <summary>
    /// Rebuilds the table from the current providers, all enabled, and replaces the static field.
    /// Providers that share a DisplayName (Rename and the IDE's Rename) share one entry.
    /// </summary>
    private static Hashtable EnumerateRefactorings()
    {
      _RefactoringsList = new Hashtable();

      RefactoringProviderBase[] refactorings = SolriNex.Refactoring.Providers;
      if (refactorings == null)
        return _RefactoringsList;

      foreach (RefactoringProviderBase refactoring in refactorings)
        _RefactoringsList[refactoring.DisplayName] = true;

      return _RefactoringsList;
    }

    public static void Load(DecoupledStorage storage)
    {
      _RefactoringsList = EnumerateRefactorings();

      if (storage == null)
        return;

      const string STR_RefactoringsList = "RefactoringsList";
      const string STR_Count = "Count";
      const string STR_Name = "Name";
      const string STR_Enabled = "Enabled";

      // The count lives in "General". Entries are stored as Name0/Enabled0, Name1/Enabled1 and so
      // on under "RefactoringsList". A missing Enabled value means enabled, and stored names with
      // no current provider are ignored.
      int count = storage.ReadInt32("General", STR_Count, 0);
      for (int i = 0; i < count; i++)
      {
        string refactoringName = storage.ReadString(STR_RefactoringsList, STR_Name + i.ToString(), string.Empty);
        bool enabled = storage.ReadBoolean(STR_RefactoringsList, STR_Enabled + i.ToString(), true);

        if (_RefactoringsList.ContainsKey(refactoringName))
          _RefactoringsList[refactoringName] = enabled;
      }
    }

    public static void Load()
    {
      Load(new DecoupledStorage("Editor\\Refactoring", "Catalog"));
    }

    public static void Save(DecoupledStorage storage)
    {
      if (storage == null)
        return;

      const string STR_RefactoringsList = "RefactoringsList";
      const string STR_Count = "Count";
      const string STR_Name = "Name";
      const string STR_Enabled = "Enabled";

      // Requires the table to have been set by Load or SetList first.
      int count = _RefactoringsList.Count;

      storage.WriteInt32("General", STR_Count, count);

      int index = 0;
      // Hashtable order is not fixed, so indices can change between saves. Load matches entries by
      // name, not by index.
      foreach (string key in _RefactoringsList.Keys)
      {
        storage.WriteString(STR_RefactoringsList, STR_Name + index.ToString(), key);
        storage.WriteBoolean(STR_RefactoringsList, STR_Enabled + index.ToString(), (bool)_RefactoringsList[key]);

        index++;
      }
    }

    /// <summary>
    /// Get's the refactoring state: enabled/disabled.
    /// </summary>
    public static bool IsEnabled(string refactoringName)
    {
      if (_RefactoringsList == null)
        Load();

      // Names missing from the table count as enabled.
      return !_RefactoringsList.ContainsKey(refactoringName) || (bool)_RefactoringsList[refactoringName];
    }

    /// <summary>
    /// Sets a new list of refactorings with their states: enabled/disabled.
    /// </summary>
    public static void SetList(Hashtable list)
    {
      // A null list becomes an empty table, so every refactoring then reports enabled.
      if (list == null)
        list = new Hashtable();

      _RefactoringsList = list;
    }

    /// <summary>
    /// Loads and returns the refactorings states.
    /// </summary>
    public static Hashtable GetList(DecoupledStorage storage)
    {
      Load(storage);

      return _RefactoringsList;
    }
  }
}
