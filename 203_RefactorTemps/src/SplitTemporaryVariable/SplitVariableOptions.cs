/*
 * Keeps per-language prefix and suffix settings for split variables. SplitVariableOptions wraps a
 * VariableLanguages store and, whenever ActiveLanguage changes, looks up that language's
 * VariableRecord. If both prefix and suffix are empty, the prefix is forced to "Split".
 * VariableRecord reads and writes its two strings under an "Options" section, and
 * VariableLanguages creates and returns those records by language ID.
 */
using System.Windows.Forms;
//
using DevExpress.SolriNex.Core;
#pragma warning disable CS1591
namespace Refactor_Temps.SplitTemporaryVariable {
  public class SplitVariableOptions {

    private VariableLanguages _Collection;
    private string _ActiveLanguage;
    private VariableRecord _ActiveRecord;

    public SplitVariableOptions() {
      _Collection = new VariableLanguages();
      this.ActiveLanguage = string.Empty;
    }
    /// <summary>
    /// A null page falls back to the store built from the OptSplitVariable category and page name.
    /// </summary>
    public SplitVariableOptions(OptionsPage page) {
      if (page == null)
        _Collection = new VariableLanguages();
      else
        _Collection = new VariableLanguages(page);
      this.ActiveLanguage = string.Empty;
    }
    public SplitVariableOptions(OptionsPage page, string languageID) {
      if (page == null)
        _Collection = new VariableLanguages();
      else
        _Collection = new VariableLanguages(page);
      this.ActiveLanguage = languageID;
    }

    private void SetActiveRecord(string languageID) {
      if (_Collection == null) {
        _ActiveRecord = null;
        return;
      }
      _ActiveRecord = _Collection[languageID];
    }
    private void CorrectActiveRecord(string languageID) {
      // Guarantees a naming rule exists. For example, a record with Prefix "" and Suffix ""
      // becomes Prefix "Split", while Prefix "" with Suffix "2" is left as it is.
      if (ActiveRecord.Prefix.Length == 0 && ActiveRecord.Suffix.Length == 0)
        ActiveRecord.Prefix = "Split";
    }

    /// <summary>
    /// Starts from the default store and then selects the given language, which triggers the record
    /// lookup and correction.
    /// </summary>
    public static SplitVariableOptions LoadFrom(string LanguageID) {
      SplitVariableOptions result = new SplitVariableOptions();
      result.ActiveLanguage = LanguageID;
      return result;
    }
    public void Save(DecoupledStorage storage) {
      // The storage argument is only null-checked; saving goes through the collection's own Store.
      if (storage == null)
        return;
      _Collection.Store();
    }

    public static SplitVariableOptions Default {
      get { return new SplitVariableOptions(); }
    }
    public VariableRecord ActiveRecord {
      get { return _ActiveRecord; }
    }
    public string ActiveLanguage {
      get { return _ActiveLanguage; }
      set {
        // Setting the same value is a no-op, so the record is neither re-fetched nor re-corrected.
        // Because the field starts null, the constructors' first assignment of string.Empty still
        // counts as a change and selects a record.
        if (_ActiveLanguage == value) return;
        _ActiveLanguage = value;
        // A null value is normalized to empty before the lookup, so the indexer never receives
        // null from this setter.
        if (_ActiveLanguage == null)
          _ActiveLanguage = string.Empty;
        SetActiveRecord(_ActiveLanguage);
        CorrectActiveRecord(_ActiveLanguage);
      }
    }
  }

  public class VariableRecord : IStorable {
    private string _Prefix;
    private string _Suffix;
    public VariableRecord() {
      _Prefix = string.Empty;
      _Suffix = string.Empty;
    }
    public VariableRecord(string prefix, string suffix) {
      _Prefix = prefix;
      _Suffix = suffix;
    }
    public void Load(DecoupledStorage aDecoupledStorage) {
      if (aDecoupledStorage == null)
        return;
      _Prefix = aDecoupledStorage.ReadString("Options", "Prefix", string.Empty);
      _Suffix = aDecoupledStorage.ReadString("Options", "Suffix", string.Empty);
    }
    public void Save(DecoupledStorage aDecoupledStorage) {
      if (aDecoupledStorage == null)
        return;
      aDecoupledStorage.WriteString("Options", "Prefix", _Prefix);
      aDecoupledStorage.WriteString("Options", "Suffix", _Suffix);
    }
    public string Prefix {
      get { return _Prefix; }
      set { _Prefix = value; }
    }
    public string Suffix {
      get { return _Suffix; }
      set { _Suffix = value; }
    }
  }
  public class VariableLanguages : LanguageStorage {
    public VariableLanguages(OptionsPage optionsPage)
      : base(optionsPage.Category, optionsPage.PageName) {
    }
    public VariableLanguages()
      : base(OptSplitVariable.GetCategory(), OptSplitVariable.GetPageName()) {
    }
    /// <summary>
    /// Records made here start with an empty prefix and suffix, which CorrectActiveRecord turns
    /// into the "Split" prefix once such a record becomes active.
    /// </summary>
    protected override object NewItem() {
      return new VariableRecord();
    }
    public VariableRecord this[string languageID] {
      get {
        // GetValue returns an object, so it is cast back to the record type produced by NewItem.
        return (VariableRecord)GetValue(languageID);
      }
    }
  }
}
#pragma warning restore CS1591
