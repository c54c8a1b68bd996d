/*
 * An options page lets the user pick a scope for seven member kinds (fields, constants, methods,
 * properties, events, types and nested types), each through its own combo box. PreparePage loads
 * stored ScopeOptions into the combo boxes and sets their language. CommitChanges reads the boxes
 * back into a ScopeOptions and saves it, and RestoreDefaults refills them from
 * ScopeOptions.Default. The static Storage, FullPath and Show members build on the same category
 * and page name, so callers can reach this page's settings without an instance.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.UserControls;

namespace DorbeVia {
    #region OptCodeBehindStyleScopes
  [UserLevel(UserLevel.NewUser)]
  public partial class OptCodeBehindStyleScopes : OptionsPage {
    private IContainer components;
    private ScopeComboBox cmbConstantScopes;
    private Label lblConstants;
    private ScopeComboBox cmbNestedTypeScopes;
    private ScopeComboBox cmbTypeScopes;
    private ScopeComboBox cmbEventScopes;
    private ScopeComboBox cmbPropertyScopes;
    private ScopeComboBox cmbMethodScopes;
    private ScopeComboBox cmbFieldScopes;
    private Label lblRefactorResult;
    private Label lblNestedTypes;
    private Label lblTypes;
    private Label lblEvents;
    private Label lblProperties;
    private Label lblMethods;
    private Label lblFields;

    protected override void Initialize() {
      base.Initialize();
    }
    public static string GetCategory() {
      return "Editor\\Code Style";
    }
    public static string GetPageName() {
      return "Code-behind Scope";
    }
    /// <summary>
    /// Copies each of the seven scopes into its combo box; ControlsToOptions does the reverse, so a
    /// new scope kind must be added to both methods.
    /// </summary>
    private void UpdateControls(ScopeOptions options) {
      cmbFieldScopes.Scope = options.FieldScope;
      cmbConstantScopes.Scope = options.ConstantScope;
      cmbMethodScopes.Scope = options.MethodScope;
      cmbPropertyScopes.Scope = options.PropertyScope;
      cmbEventScopes.Scope = options.EventScope;
      cmbTypeScopes.Scope = options.TypeScope;
      cmbNestedTypeScopes.Scope = options.NestedTypeScope;
    }
    /// <summary>
    /// Starts from ScopeOptions.Default so that any ScopeOptions member not set below keeps its
    /// default value, then overwrites the seven scopes shown on the page.
    /// </summary>
    private ScopeOptions ControlsToOptions() {
      ScopeOptions result = ScopeOptions.Default;
      result.FieldScope = cmbFieldScopes.Scope;
      result.ConstantScope = cmbConstantScopes.Scope;
      result.MethodScope = cmbMethodScopes.Scope;
      result.PropertyScope = cmbPropertyScopes.Scope;
      result.EventScope = cmbEventScopes.Scope;
      result.TypeScope = cmbTypeScopes.Scope;
      result.NestedTypeScope = cmbNestedTypeScopes.Scope;
      return result;
    }
    /// <summary>
    /// Gives all seven combo boxes the same language; this runs both when the page is prepared and
    /// when the language changes.
    /// </summary>
    private void UpdateContolsLanguage(string language) {
      cmbFieldScopes.Language = language;
      cmbConstantScopes.Language = language;
      cmbMethodScopes.Language = language;
      cmbPropertyScopes.Language = language;
      cmbEventScopes.Language = language;
      cmbTypeScopes.Language = language;
      cmbNestedTypeScopes.Language = language;
    }
    #region PreparePage/RestoreDefaults/CommitChanges
    private void OptCodeBehindStyleScopes_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      UpdateControls(ScopeOptions.Default);
    }
    private void OptCodeBehindStyleScopes_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      // The storage is disposed right after loading, and the language is applied afterwards from
      // the page's LanguageID.
      using(ea.Storage) {
        UpdateControls(ScopeOptions.LoadFrom(ea.Storage));
      }
      UpdateContolsLanguage(LanguageID);
    }
    private void OptCodeBehindStyleScopes_CommitChanges(object sender, OptionsPageStorageEventArgs ea) {
      ScopeOptions options = ControlsToOptions();
      // The using block disposes the storage after saving, even if Save throws.
      using(ea.Storage) {
        options.Save(ea.Storage);
      }
    }
    private void OptCodeBehindStyleScopes_LanguageChange(object sender, LanguageChangedEventArgs ea) {
      UpdateContolsLanguage(ea.LanguageID);
    }
    #endregion
    public OptCodeBehindStyleScopes() {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
      // The null check lets Dispose skip components when none were created.
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public static DecoupledStorage Storage {
      // Uses the same category and page name that Category and PageName report.
      get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
    }
    public override string Category {
      get { return GetCategory(); }
    }
    public override string PageName {
      get { return GetPageName(); }
    }
    public static string FullPath {
      // For example, "Editor\Code Style" + "\" + "Code-behind Scope" gives "Editor\Code
      // Style\Code-behind Scope".
      get { return GetCategory() + @"\" + GetPageName(); }
    }

    public static void Show() {
      // Passes FullPath as the argument to the "Options" command.
      SolriNex.Command.Execute(@"Options", FullPath);
    }
    #endregion
  }
}
