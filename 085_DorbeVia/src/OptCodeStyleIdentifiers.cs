using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DorbeVia {
  /// <summary>
  /// The naming records of the code style for the page's language (the kind of identifier, its
  /// case, prefix and suffix), in its plainest form: a grid of the records, one a row. A kind
  /// without a record keeps the default style.
  /// </summary>
  public class OptCodeStyleIdentifiers : OptionsPage {
    DataGridView grid;
    IdentifierLanguages languages;
    BindingList<IdentifierRecord> records;
    string languageID;

    public OptCodeStyleIdentifiers() {
      grid = new DataGridView();
      grid.Dock = DockStyle.Fill;
      Controls.Add(grid);
      PreparePage += new PreparePageEventHandler(OptCodeStyleIdentifiers_PreparePage);
      CommitChanges += new CommitChangesEventHandler(OptCodeStyleIdentifiers_CommitChanges);
      RestoreDefaults += new RestoreDefaultsEventHandler(OptCodeStyleIdentifiers_RestoreDefaults);
      LanguageChange += new LanguageChangeEventHandler(OptCodeStyleIdentifiers_LanguageChange);
    }

    public static string GetCategory() {
      return "Editor\\Code Style";
    }
    public static string GetPageName() {
      return "Identifiers";
    }
    public override string Category {
      get { return GetCategory(); }
    }
    public override string PageName {
      get { return GetPageName(); }
    }

    void ShowLanguage(string language) {
      languageID = language;
      records = new BindingList<IdentifierRecord>();
      foreach (IdentifierRecord record in languages[language])
        records.Add(record);
      grid.DataSource = records;
    }

    /// <summary>
    /// The rows shown go back to the language's records.
    /// </summary>
    void KeepShownRecords() {
      if (records == null)
        return;
      IdentifierRecordCollection collection = languages[languageID];
      collection.Clear();
      foreach (IdentifierRecord record in records)
        collection.Add(record);
    }

    void OptCodeStyleIdentifiers_PreparePage(object sender, OptionsPageStorageEventArgs ea) {
      languages = new IdentifierLanguages(this);
      ShowLanguage(LanguageID);
    }
    void OptCodeStyleIdentifiers_CommitChanges(object sender, CommitChangesEventArgs ea) {
      KeepShownRecords();
      languages.Store();
    }
    void OptCodeStyleIdentifiers_RestoreDefaults(object sender, OptionsPageEventArgs ea) {
      records.Clear();
    }
    void OptCodeStyleIdentifiers_LanguageChange(object sender, LanguageChangedEventArgs ea) {
      KeepShownRecords();
      ShowLanguage(ea.LanguageID);
    }
  }
}
