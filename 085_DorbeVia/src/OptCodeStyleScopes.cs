using DevExpress.SolriNex.Core;

namespace DorbeVia {
  /// <summary>
  /// The scopes of new members in the code of every file but code-behind ones: the code-behind
  /// page's combo boxes over this page's own storage.
  /// </summary>
  public class OptCodeStyleScopes : OptCodeBehindStyleScopes {
    public static new string GetCategory() {
      return "Editor\\Code Style";
    }
    public static new string GetPageName() {
      return "Scope";
    }
    public static new DecoupledStorage Storage {
      get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
    }
    public override string Category {
      get { return GetCategory(); }
    }
    public override string PageName {
      get { return GetPageName(); }
    }
  }
}
