/*
 * Provides an options page that lists navigation providers so each can be enabled or disabled. The
 * base page calls the overridden hooks: the list is loaded from storage through
 * ProvidersListOptions.GetNavigationsList, handed back through SetNavigationsList, and persisted
 * through SaveNavigations. Storage and the page's path are both derived from the category
 * "Editor\Navigation" and the page name "Catalog".
 */
using DevExpress.SolriNex.Core;
using System.Collections.Generic;

namespace CR_Navigation {

  [UserLevel(UserLevel.NewUser)]
  public class OptNavigationsCatalog : OptProviderCatalogBase {
    const string STR_Description = "This page lists all available navigations and allows you to enable/disable availability of the specified navigation.";


    protected override void Initialize() {
      base.Initialize();
    }

    /// <summary>
    /// The provider-name column takes 30 percent of the list's width.
    /// </summary>
    protected override int NameColumnWidthPercent {
      get {
        return 30;
      }

    }

    protected override string GetPageDescription() {
      // The count is read from tlstProvidersList each time this is called, so it reflects the
      // nodes loaded at that moment.
      return STR_Description + "\r\n" + "Total navigations count: " + tlstProvidersList.Nodes.Count.ToString() + ".";
    }

    protected override List<ProvidersListItem> GetPrividersHash(DecoupledStorage storage) {
      return ProvidersListOptions.GetNavigationsList(storage);
    }

    /// <summary>
    /// If no provider is registered under this name, the description is an empty string instead of
    /// a null.
    /// </summary>
    protected override string GetProviderDescription(string providerName) {
      NavigationProviderBase provider = SolriNex.Navigation.Get(providerName);
      if (provider == null)
        return System.String.Empty;
      return provider.Description;
    }

    protected override void SetProvidersList(List<ProvidersListItem> providers) {
      ProvidersListOptions.SetNavigationsList(providers);
    }

    protected override void SaveProvidersListOptrions(DecoupledStorage storage) {
      ProvidersListOptions.SaveNavigations(storage);
    }

    /// <summary>
    /// GetCategory and GetPageName are static so that Storage, FullPath and Show work without an
    /// instance, and the instance Category and PageName return the same values.
    /// </summary>
    public static string GetCategory() {
      return "Editor\\Navigation";
    }

    public static string GetPageName() {
      return "Catalog";
    }



    public OptNavigationsCatalog() : base() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

#region Component Designer generated code
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    System.ComponentModel.IContainer components;

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

    }
    #endregion

    /// <summary>
    /// Every read asks SolriNex.Options for the storage again, using the same category and page
    /// name as this page.
    /// </summary>
    public static DecoupledStorage Storage {
      get {
        return SolriNex.Options.GetStorage(GetCategory(), GetPageName());
      }
    }

    public override string Category {
      get {
        return GetCategory();
      }
    }

    public override string PageName {
      get {
        return GetPageName();
      }
    }

    public static string FullPath {
      get {
        return GetCategory() + "\\" + GetPageName();
      }
    }

    /// <summary>
    /// Runs the "Options" command with the path "Editor\Navigation\Catalog", which opens the
    /// options at this page.
    /// </summary>
    public static void Show() {
      SolriNex.Command.Execute("Options", FullPath);
    }


  }
}
