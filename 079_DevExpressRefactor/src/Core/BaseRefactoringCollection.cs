using System;
using System.Collections;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core
{
  /// <summary>
  ///  Collection of <see cref="BaseRefactoring"/> objects.
  /// </summary>
  public class BaseRefactoringCollection : CollectionBase
  {
    protected override void OnValidate(object value)
    {
      if (value == null)
        throw new ArgumentNullException("value");

      // BaseRefactoring is abstract, so any instance is a strict subclass. Null and other types
      // are rejected on Add, Insert and set.
      if (!value.GetType().IsSubclassOf(typeof(BaseRefactoring)))
        throw new ArgumentException("value must be a descendent of " + typeof(BaseRefactoring).FullName, "value");
    }

    /// <summary>
    /// Adds the specified refactoring to the list.
    /// </summary>
    public int Add(BaseRefactoring value)
    {
      return List.Add(value);
    }

    public bool Contains(BaseRefactoring value)
    {
      return List.Contains(value);
    }

    /// <summary>
    /// Copies this refactorings collection to another array.
    /// </summary>
    public void CopyTo(BaseRefactoring[] array, int index)
    {
      List.CopyTo(array, index);
    }

    /// <summary>
    /// Returns the index in this refactorings collection of the specified refactoring.
    /// </summary>
    public int IndexOf(BaseRefactoring value)
    {
      return List.IndexOf(value);
    }

    public void Insert(int index, BaseRefactoring value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Removes the specified refactoring from this refactorings collection.
    /// </summary>
    public void Remove(BaseRefactoring value)
    {
      List.Remove(value);
    }

    /// <summary>
    /// Determines and returns the most available refactoring contained in this refactorings collection.
    /// </summary>
    /// <param name="context">Context in which to check refactorings.</param>
    /// <param name="availability">Reference to enumeration which accepts the availability of refactoring.</param>
    public BaseRefactoring GetBestRefactoring(RefactoringContext context, out RefactoringAvailability availability)
    {
      RefactoringAvailability maxAvailability = RefactoringAvailability.Unavailable;
      BaseRefactoring bestRefactoring = null;

      foreach (BaseRefactoring refactoring in this)
      {
        RefactoringAvailability refactoringAvailability = refactoring.CheckAvailability(context);
        // A strict comparison, so on a tie the first refactoring with the highest availability
        // wins. If none rises above Unavailable, including an empty collection, the result is
        // null.
        if (maxAvailability < refactoringAvailability)
        {
          maxAvailability = refactoringAvailability;
          bestRefactoring = refactoring;
        }
      }

      availability = maxAvailability;

      return bestRefactoring;
    }

    /// <summary>
    /// Determines and returns the most available refactoring contained in this refactorings collection.
    /// </summary>
    /// <param name="context">Context in which to check refactorings.</param>
    public BaseRefactoring GetBestRefactoring(RefactoringContext context)
    {
      RefactoringAvailability availability;
      return GetBestRefactoring(context, out availability);
    }

    public BaseRefactoring GetFirstAvailableRefactoring(RefactoringContext context)
    {
      foreach (BaseRefactoring refactoring in this)
      {
        // Only this lookup filters by language. GetBestRefactoring does not.
        if (!refactoring.LanguageSupported(context.ActiveLanguage))
          continue;

        RefactoringAvailability availability = refactoring.CheckAvailability(context);
        // Only an exact Available counts. Maybe and other values are skipped, and null is returned
        // when nothing matches.
        if (availability == RefactoringAvailability.Available)
          return refactoring;
      }

      return null;
    }

    public BaseRefactoring this[int index]
    {
      get { return (BaseRefactoring)List[index]; }
    }
  }
}
