/*
 * Supplies the refactoring-specific parts of a catalog options page whose tree list and general
 * behaviour live in OptProviderCatalogBase. The base class calls back into these overrides. The
 * list is read from and saved to storage through ProvidersListOptions, and SetProvidersList hands
 * an edited list back to ProvidersListOptions. Each provider description is looked up by name in
 * SolriNex.Refactoring. The page shares the Editor\Refactoring category with the other refactoring
 * pages and is told apart by its page name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
namespace Refactor_Engine {
  [UserLevel(UserLevel.NewUser)]
  public class OptRefactoringsList : OptProviderCatalogBase {
    const string STR_Description = @"This page lists all available refactorings and allows you to enable/disable availability of the specified refactoring.";
    private System.ComponentModel.IContainer components = null;

    protected override void Initialize() {
      base.Initialize();
    }

    public static string GetCategory() {
      return @"Editor\Refactoring";
    }

    public static string GetPageName() {
      return @"Catalog";
    }

    public static DecoupledStorage Storage {
      get { return SolriNex.Options.GetStorage(OptRefactoringsList.GetCategory(), OptRefactoringsList.GetPageName()); }
    }

    public override string Category
    {
      get
      {
        return OptRefactoringsList.GetCategory();
      }
    }

    public override string PageName
    {
      get
      {
        return OptRefactoringsList.GetPageName();
      }
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The count is read from tlstProvidersList.Nodes at call time, so it reflects whatever the
    /// tree holds then; with 40 top-level nodes the second line reads "Total refactorings count:
    /// 40.".
    /// </summary>
    protected override string GetPageDescription() {
      return STR_Description + "\r\n" +
        "Total refactorings count: " + tlstProvidersList.Nodes.Count + ".";
    }

    /// <summary>
    /// Delegates to ProvidersListOptions, which builds the list of refactoring entries from the
    /// given storage.
    /// </summary>
    protected override List<ProvidersListItem> GetPrividersHash(DecoupledStorage storage) {
      return ProvidersListOptions.GetRefactoringsList(storage);
    }

    protected override string GetProviderDescription(string providerName) {
      // Looks the provider up by its name; an unregistered name gives an empty description rather
      // than an exception.
      RefactoringProviderBase provider = SolriNex.Refactoring.Get(providerName);
      if (provider == null)
        return String.Empty;
      return provider.Description;
    }

    /// <summary>
    /// The name column takes 30 percent of the list width.
    /// </summary>
    protected override int NameColumnWidthPercent {
      get { return 30; }
    }

    /// <summary>
    /// ProvidersListOptions writes its own refactorings list to the storage it is given.
    /// </summary>
    protected override void SaveProvidersListOptrions(DecoupledStorage storage) {
      ProvidersListOptions.SaveRefactorings(storage);
    }

    protected override void SetProvidersList(List<ProvidersListItem> providers) {
      ProvidersListOptions.SetRefactoringsList(providers);
    }
  }
}
