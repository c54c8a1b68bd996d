/*
 * Gives the base page three delegates: one makes settings and loads them from storage, one saves
 * them back, and one makes fresh defaults.
 */
using DevExpress.SolriNex.Core;

namespace LorveNor
{
  /// <summary>
  /// Options page under Editor for the colours of text fields, a property grid over
  /// TextFieldSettings (SettingsGridOptionsPage).
  /// </summary>
  public class OptTextFields : SettingsGridOptionsPage<TextFieldSettings>
  {
    public OptTextFields()
      : base(storage => { TextFieldSettings settings = new TextFieldSettings(); settings.Load(storage); return settings; },
        (settings, storage) => settings.Save(storage), () => new TextFieldSettings())
    {
    }

    public static string GetCategory()
    {
      return "Editor";
    }

    public static string GetPageName()
    {
      return "Text Fields";
    }

    public static DecoupledStorage Storage
    {
      // Uses the same category and page name that Category and PageName return, so code that reads
      // settings without the page gets the page's own storage.
      get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
    }

    public override string Category
    {
      get { return GetCategory(); }
    }

    public override string PageName
    {
      get { return GetPageName(); }
    }
  }
}
