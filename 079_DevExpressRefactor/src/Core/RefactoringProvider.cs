/*
 * A ContentProvider filed under the "Refactoring" extension category that adds two gates to
 * availability: the user's enable list, looked up by DisplayName, and the early-experience switch
 * for providers flagged EarlyExperience.
 */
using System;
using DevExpress.SolriNex.Core;
using System.ComponentModel;

namespace DevExpress.Refactor.Core
{
  public class RefactoringProvider : ContentProvider, IComparable
  {
    private Container components;

    /// <summary>
    /// Initializes a new instance of the <see cref="RefactoringProvider"/> class.
    /// </summary>
    public RefactoringProvider()
    {
      InitializeComponent();
    }

    public RefactoringProvider(IContainer container)
    {
      container.Add(this);
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      components = new Container();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    protected internal override string ExtensionCategory
    {
      get { return "Refactoring"; }
    }

    protected override bool GetAdditionalAvailability()
    {
      // Names absent from the options table count as enabled, so new providers start out
      // available.
      if (!RefactoringListOptions.IsEnabled(DisplayName))
        return false;

      if (EarlyExperience && !EarlyExperienceOptions.Enabled)
        return false;

      return true;
    }
  }
}
