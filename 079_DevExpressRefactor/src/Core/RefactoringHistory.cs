/*
 * Records which refactoring providers get executed and orders provider lists by that usage,
 * through one lazily created shared instance. SortRefactorings remembers the list it was asked to
 * sort, and a later Track ties the executed provider to a key built from that list before
 * forgetting it. Usage is thus counted both overall and per set of offered providers.
 */
using System;
using System.Collections;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

namespace DevExpress.Refactor.Core
{
  /// <summary>
  /// <para>Track using of all refactorings in the tool.</para>
  /// <para>Using this history one can sort refactorings by their usage.</para>
  /// </summary>
  public sealed class RefactoringHistory
  {
    private static RefactoringHistory _Instance;
    private ObjectUsageHistoryWithContext _History = new ObjectUsageHistoryWithContext();
    private ArrayList _Refactorings = new ArrayList();

    private RefactoringHistory()
    {
    }

    private ArrayList GetContextList(ArrayList refactorings)
    {
      if (refactorings == null || refactorings.Count == 0)
        return null;

      ArrayList strings = new ArrayList();
      for (int i = 0; i < refactorings.Count; i++)
      {
        // Items that are not providers become null here and contribute an empty string.
        RefactoringProviderBase refactoring = refactorings[i] as RefactoringProviderBase;
        string result = GetRefactoringContext(refactoring);
        strings.Add(result);
      }

      // Sorting makes the key independent of the order the providers arrive in.
      strings.Sort(Comparer.Default);

      return strings;
    }

    private string GetRefactoringContext(ArrayList refactorings)
    {
      if (refactorings == null || refactorings.Count == 0)
        return string.Empty;

      ArrayList strings = GetContextList(refactorings);
      if (strings == null)
        return string.Empty;

      StringBuilder builder = new StringBuilder();
      string separator = "|";

      for (int i = 0; i < strings.Count; i++)
      {
        // The leading separator is written only before the first entry, so contexts "A" and "B"
        // join as "|A|B|".
        builder.AppendFormat("{0}{1}|", separator, strings[i]);
        separator = string.Empty;
      }

      return builder.ToString();
    }

    public void LoadHistory(IDecoupledStorage storage)
    {
      _History.Load(storage);
    }

    public void SaveHistory(IDecoupledStorage storage)
    {
      _History.Save(storage);
    }

    /// <summary>
    /// Clears the history.
    /// </summary>
    public void Clear()
    {
      _History.Clear();
      _Refactorings.Clear();
    }

    /// <summary>
    /// Sorts a collection of refactorings.
    /// </summary>
    public RefactoringProviderBase[] SortRefactorings(RefactoringProviderBase[] refactorings)
    {
      _Refactorings.Clear();
      _Refactorings.AddRange(refactorings);

      string context = GetRefactoringContext(_Refactorings);
      // The comparer is given both the usage history and the key of this whole set.
      _Refactorings.Sort(new RefactoringUsageComparer(_History, context));

      return (RefactoringProviderBase[])_Refactorings.ToArray(typeof(RefactoringProviderBase));
    }

    /// <summary>
    /// Captures that a refactoring was executed.
    /// </summary>
    public void Track(RefactoringProviderBase refactoring)
    {
      if (refactoring == null)
        return;

      string parent = GetRefactoringContext(_Refactorings);
      string child = GetRefactoringContext(refactoring);

      // With no prior SortRefactorings call the list is empty, the parent key is empty, and only
      // the overall use is recorded.
      if (parent != null
        && parent.Length > 0)
      {
        _History.Use(parent, child);
      }
      _History.Use(child);

      // Clearing means a second Track without a new sort records no parent link.
      _Refactorings.Clear();
    }

    public static string GetRefactoringContext(RefactoringProviderBase provider)
    {
      if (provider == null)
        return string.Empty;

      string name = provider.ProviderName;

      if (provider is ContentProvider)
      {
        ContentProvider contentProvider = (ContentProvider)provider;
        string context = contentProvider.GetContextString();
        // A ContentProvider's nonempty context string is appended to its name, so one provider can
        // be counted separately per context.
        if (context != null && context.Length > 0)
          name += context;
      }

      return name;
    }

    public static RefactoringHistory Instance
    {
      get
      {
        if (_Instance == null)
          _Instance = new RefactoringHistory();

        return _Instance;
      }
    }
  }
}
