/*
 * Prepares and undoes the editor environment for a test. The first GetStorage call for a given
 * path and language snapshots that whole storage into a table, so RestoreOptions can later clear
 * it and write the pre-test values back, and ReloadOptions can reload each touched path.
 * UpdateCodeStyle writes per-language parameter, local and field naming styles through that
 * snapshotting path. UpdateVSSettings sets two-space smart indentation with spaces through a
 * SettingsModifier that RestoreVSSettings calls Restore on. Subclasses read the active document
 * and view that callers set on the helper.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using EnvDTE;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;
using System.Collections.Specialized;
using TextDocument = DevExpress.SolriNex.Core.TextDocument;

namespace DevExpress.ZenmeRix.Testing {
  using SolriNex = DevExpress.SolriNex.Core.SolriNex;
  /// <summary>
  /// Naming rule for one identifier kind: a casing plus prefix and suffix text.
  /// </summary>
  public struct IdentifierStyle {
    public readonly IdentifierCase Case;
    public readonly string Prefix;
    public readonly string Suffix;

    /// <summary>
    /// Plain casing with empty prefix and suffix.
    /// </summary>
    public IdentifierStyle(IdentifierCase @case) :
      this(@case, string.Empty, string.Empty) {
    }

    public IdentifierStyle(IdentifierCase @case, string prefix, string suffix) {
      Case = @case;
      Prefix = prefix;
      Suffix = suffix;

      // Null prefix or suffix becomes an empty string, so UpdateCodeStyle never writes a null
      // prefix or suffix to storage.
      if (Prefix == null) {
        Prefix = string.Empty;
      }

      if (Suffix == null) {
        Suffix = string.Empty;
      }
    }
  }

  public abstract class TestHelper {
    /// <summary>
    /// Built-in naming defaults returned by the virtual Get*Style methods; for example C# fields
    /// are Pascal case with an underscore prefix, and Basic locals are Pascal case with an l
    /// prefix.
    /// </summary>
    private static readonly IdentifierStyle DEFAULT_CSharpFieldStyle = new IdentifierStyle(IdentifierCase.Pascal, "_", string.Empty);
    private static readonly IdentifierStyle DEFAULT_CSharpLocalStyle = new IdentifierStyle(IdentifierCase.Camel);
    private static readonly IdentifierStyle DEFAULT_CSharpParamStyle = new IdentifierStyle(IdentifierCase.Camel);

    private static readonly IdentifierStyle DEFAULT_BasicFieldStyle = new IdentifierStyle(IdentifierCase.Camel, "_", string.Empty);
    private static readonly IdentifierStyle DEFAULT_BasicLocalStyle = new IdentifierStyle(IdentifierCase.Pascal, "l", string.Empty);
    private static readonly IdentifierStyle DEFAULT_BasicParamStyle = new IdentifierStyle(IdentifierCase.Camel);

    private static readonly IdentifierStyle DEFAULT_CPlusPlusFieldStyle = new IdentifierStyle(IdentifierCase.Pascal, "_", string.Empty);
    private static readonly IdentifierStyle DEFAULT_CPlusPlusLocalStyle = new IdentifierStyle(IdentifierCase.Camel);
    private static readonly IdentifierStyle DEFAULT_CPlusPlusParamStyle = new IdentifierStyle(IdentifierCase.Camel);

    private static readonly IdentifierStyle DEFAULT_ASPFieldStyle = new IdentifierStyle(IdentifierCase.Pascal, "_", string.Empty);
    private static readonly IdentifierStyle DEFAULT_ASPLocalStyle = new IdentifierStyle(IdentifierCase.Camel);
    private static readonly IdentifierStyle DEFAULT_ASPParamStyle = new IdentifierStyle(IdentifierCase.Camel);
    
    /// <summary>
    /// Section names UpdateCodeStyle writes for fields, parameters and locals; each section holds
    /// the style, prefix and suffix keys below.
    /// </summary>
    private const string SECTION_Fields = @"Record0";
    private const string SECTION_Params = @"Record1";
    private const string SECTION_Locals = @"Record2";

    private const string KEY_Style = @"STR_Style";
    private const string KEY_Prefex = @"STR_Prefix";
    private const string KEY_Suffix = @"STR_Suffix";

    /// <summary>
    /// Snapshot of every section, key and value in one option storage (path plus optional
    /// language), taken by Collect and written back by Recall. SectionNames[i] and Sections[i]
    /// belong together because Collect appends both in the same loop step.
    /// </summary>
    private class DecoupledStorageContents {
      #region Class DecoupledStorageContents
      string _StoragePath;
      string _LanguageID;
      ArrayList _SectionNames;
      ArrayList _Sections;

      public DecoupledStorageContents(string storagePath, string languageID) {
        Assert.IsNotNull(storagePath, @"storagePath is null");
        _StoragePath = storagePath;
        _LanguageID = languageID;
      }

      /// <summary>
      /// A null language leaves the storage's own LanguageID untouched.
      /// </summary>
      DecoupledStorage GetStorage() {
        DecoupledStorage storage = SolriNex.Options.GetStorage(_StoragePath);
        if (_LanguageID != null)
          storage.LanguageID = _LanguageID;
        return storage;
      }

      /// <summary>
      /// Created on first use, so an empty storage still yields empty lists rather than null.
      /// </summary>
      ArrayList SectionNames {
        get {
          if (_SectionNames == null)
            _SectionNames = new ArrayList();
          return _SectionNames;
        }
      }

      ArrayList Sections {
        get {
          if (_Sections == null)
            _Sections = new ArrayList();
          return _Sections;
        }
      }

      /// <summary>
      /// Reads each section's keys and string values into a NameValueCollection; the storage is
      /// disposed when reading ends.
      /// </summary>
      public void Collect() {
        using (DecoupledStorage storage = GetStorage()) {
          string[] sections = storage.Sections;
          for (int i = 0; i < sections.Length; i++) {
            NameValueCollection section = new NameValueCollection();
            string sectionName = sections[i];
            string[] keys = storage.GetKeys(sectionName);
            for (int k = 0; k < keys.Length; k++) {
              section.Add(keys[k], storage.ReadString(sectionName, keys[k]));
            }
            SectionNames.Add(sectionName);
            Sections.Add(section);
          }
        }
      }

      /// <summary>
      /// Clears the storage first so keys added during the test disappear, then writes back every
      /// saved value; a section that had no keys gets no writes.
      /// </summary>
      public void Recall() {
        using (DecoupledStorage storage = GetStorage()) {
          storage.Clear();
          for (int i = 0; i < SectionNames.Count; i++) {
            string sectionName = (string)SectionNames[i];
            NameValueCollection section = (NameValueCollection)Sections[i];
            for(int k = 0; k < section.Count; k++) {
              storage.WriteString(sectionName, section.GetKey(k), section[k]);
            }
          }
        }
      }
      #endregion
    }

    #region DecoupledStorage support
    /// <summary>
    /// Snapshots keyed by GetDecoupledStorageContentsKey; null until the first GetStorage call,
    /// which makes ReloadOptions and RestoreOptions return at once when nothing was touched.
    /// </summary>
    Hashtable _UpdatedStorageContents;

    /// <summary>
    /// Takes a snapshot only the first time a path and language pair is seen, so later writes
    /// during the same test cannot replace the pre-test values that RestoreOptions needs.
    /// </summary>
    private void CollectDecoupledStorageContents(string storagePath, string languageID) {
      Assert.IsNotNull(storagePath, @"storagePath is null");
      if (_UpdatedStorageContents == null)
        _UpdatedStorageContents = new Hashtable();
      else if (_UpdatedStorageContents.ContainsKey(GetDecoupledStorageContentsKey(storagePath, languageID)))
        return;
      DecoupledStorageContents storageContents = new DecoupledStorageContents(storagePath, languageID);
      storageContents.Collect();
      _UpdatedStorageContents.Add(GetDecoupledStorageContentsKey(storagePath, languageID), storageContents);
    }

    /// <summary>
    /// Example: path Editor\Code Style\Identifiers with language CSharp gives Editor\Code
    /// Style\Identifiers.CSharp; a null language gives the bare path.
    /// </summary>
    private string GetDecoupledStorageContentsKey(string storagePath, string languageID) {
      if (languageID != null)
        return string.Format(@"{0}.{1}", storagePath, languageID);
      else
        return storagePath;
    }

    /// <summary>
    /// Reverses GetDecoupledStorageContentsKey by splitting at the last dot: Editor\Code
    /// Style\Identifiers.CSharp yields that path and CSharp, and a key with no dot yields the whole
    /// key and a null language.
    /// </summary>
    public void SplitDecoupledStorageContentsKey(string key, out string storagePath, out string languageID) {
      int n = key.LastIndexOf('.');
      if (n >= 0) {
        storagePath = key.Substring(0, n);
        languageID = key.Substring(n + 1);
        return;
      }
      else {
        storagePath = key;
        languageID = null;
      }
    }

    /// <summary>
    /// Storage language IDs; both C++ kinds share C/C++, and Unspecified maps to an empty string.
    /// </summary>
    private string GetLanguageID(Language language) {
      switch (language) {
        case Language.CSharp:
          return @"CSharp";
        case Language.Basic:
          return @"Basic";
        case Language.CPlusPlus:
        case Language.ManagedCPlusPlus:
          return @"C/C++";
        case Language.ASP:
          return @"HTML/XML";
        case Language.XAML:
          return "HTML";
        default:
          return "";
      }
    }

    /// <summary>
    /// The snapshot is taken before the storage is returned so the caller's writes can be undone;
    /// the caller disposes the storage.
    /// </summary>
    protected DecoupledStorage GetStorage(string storagePath) {
      Assert.IsNotNull(storagePath, @"storagePath is null");
      this.CollectDecoupledStorageContents(storagePath, null);
      return SolriNex.Options.GetStorage(storagePath);
    }

    /// <summary>
    /// Also sets LanguageID, assigning it even when null, whereas the snapshot's own GetStorage
    /// skips a null ID.
    /// </summary>
    protected DecoupledStorage GetStorage(string storagePath, string languageID) {
      Assert.IsNotNull(storagePath, @"storagePath is null");
      this.CollectDecoupledStorageContents(storagePath, languageID);
      DecoupledStorage storage = SolriNex.Options.GetStorage(storagePath);
      storage.LanguageID = languageID;
      return storage;
    }
    #endregion

    private TextDocument _ActiveDocument;
    protected TextDocument ActiveDocument { get { return this._ActiveDocument; } }

    private TextView _ActiveView;
    protected TextView ActiveView { get { return this._ActiveView; } }

    /// <summary>
    /// Both dereference ActiveView, so SetActiveView must be called first or they throw
    /// NullReferenceException.
    /// </summary>
    protected TextViewCaret ActiveCaret { get { return ActiveView.Caret; } }
    protected TextViewSelection ActiveSelection { get { return ActiveView.Selection; } }


    /// <summary>
    /// Virtual so a helper subclass can override the naming rules; XAML reuses the ASP default, and
    /// Unspecified or any other value throws ArgumentException.
    /// </summary>
    protected virtual IdentifierStyle GetFieldStyle(Language language) {
      switch (language) {
        case Language.CSharp:
          return DEFAULT_CSharpFieldStyle;
        case Language.Basic:
          return DEFAULT_BasicFieldStyle;
        case Language.CPlusPlus:
        case Language.ManagedCPlusPlus:
          return DEFAULT_CPlusPlusFieldStyle;
        case Language.ASP:
          return DEFAULT_ASPFieldStyle;
        case Language.XAML:
          return DEFAULT_ASPFieldStyle;
      }
      throw new ArgumentException(@"Unknown language value", @"language");
    }

    /// <summary>
    /// Same mapping as GetFieldStyle, for locals.
    /// </summary>
    protected virtual IdentifierStyle GetLocalStyle(Language language) {
      switch (language) {
        case Language.CSharp:
          return DEFAULT_CSharpLocalStyle;
        case Language.Basic:
          return DEFAULT_BasicLocalStyle;
        case Language.CPlusPlus:
        case Language.ManagedCPlusPlus:
          return DEFAULT_CPlusPlusLocalStyle;
        case Language.ASP:
          return DEFAULT_ASPLocalStyle;
        case Language.XAML:
          return DEFAULT_ASPLocalStyle;
      }
      throw new ArgumentException(@"Unknown language value", @"language");
    }

    /// <summary>
    /// Same mapping as GetFieldStyle, for parameters.
    /// </summary>
    protected virtual IdentifierStyle GetParamStyle(Language language) {
      switch (language) {
        case Language.CSharp:
          return DEFAULT_CSharpParamStyle;
        case Language.Basic:
          return DEFAULT_BasicParamStyle;
        case Language.CPlusPlus:
        case Language.ManagedCPlusPlus:
          return DEFAULT_CPlusPlusParamStyle;
        case Language.ASP:
          return DEFAULT_ASPParamStyle;
        case Language.XAML:
          return DEFAULT_ASPParamStyle;
      }
      throw new ArgumentException(@"Unknown language value", @"language");
    }

    /// <summary>
    /// Empty hooks for subclasses; AfterExecution exposes AfterExecute publicly.
    /// </summary>
    protected internal virtual void UpdateOptions() {
    }

    protected internal virtual void AfterExecute() {
    }

    public void AfterExecution() {
      AfterExecute();
    }

    /// <summary>
    /// Reloads each touched option path; the language part of a key is dropped, so a path
    /// snapshotted for several languages is reloaded once per language.
    /// </summary>
    internal void ReloadOptions() {
      if (_UpdatedStorageContents == null)
        return;
      string storagePath, languageID;
      foreach (string key in _UpdatedStorageContents.Keys) {
        SplitDecoupledStorageContentsKey(key, out storagePath, out languageID);
        SolriNex.Options.Reload(storagePath);
      }
    }

    /// <summary>
    /// Writes every snapshot back through Recall; reloading is left to ReloadOptions.
    /// </summary>
    internal void RestoreOptions() {
      if (_UpdatedStorageContents == null)
        return;
      foreach (DecoupledStorageContents storageContents in _UpdatedStorageContents.Values) {
        storageContents.Recall();
      }
    }

    /// <summary>
    /// Writes the helper's parameter, local and field styles into the identifier code-style storage
    /// for the language: each case as an integer (Camel 0, Pascal 1) with its prefix and suffix.
    /// GetStorage snapshots that storage first, so RestoreOptions can undo these writes. For
    /// Unspecified the language ID is empty and GetParamStyle throws after the snapshot is taken.
    /// </summary>
    internal void UpdateCodeStyle(Language language) {
      string languageID = GetLanguageID(language);
      using (DecoupledStorage store = GetStorage(@"Editor\Code Style\Identifiers", languageID)) {
        IdentifierStyle paramStyle = GetParamStyle(language);
        store.WriteInt32(SECTION_Params, KEY_Style, (int)paramStyle.Case);
        store.WriteString(SECTION_Params, KEY_Prefex, paramStyle.Prefix);
        store.WriteString(SECTION_Params, KEY_Suffix, paramStyle.Suffix);

        IdentifierStyle localStyle = GetLocalStyle(language);
        store.WriteInt32(SECTION_Locals, KEY_Style, (int)localStyle.Case);
        store.WriteString(SECTION_Locals, KEY_Prefex, localStyle.Prefix);
        store.WriteString(SECTION_Locals, KEY_Suffix, localStyle.Suffix);

        IdentifierStyle fieldStyle = GetFieldStyle(language);
        store.WriteInt32(SECTION_Fields, KEY_Style, (int)fieldStyle.Case);
        store.WriteString(SECTION_Fields, KEY_Prefex, fieldStyle.Prefix);
        store.WriteString(SECTION_Fields, KEY_Suffix, fieldStyle.Suffix);
      }
    }

    /// <summary>
    /// XAML shares the HTML editor settings; ASP or Unspecified returns null, so UpdateVSSettings
    /// changes nothing.
    /// </summary>
    private TextEditorLanguageSettings GetEditorSettings(Language language) {
      switch (language) {
        case Language.CSharp:
          return SolriNex.VSSettings.TextEditor.CSharp;
        case Language.Basic:
          return SolriNex.VSSettings.TextEditor.Basic;
        case Language.CPlusPlus:
        case Language.ManagedCPlusPlus:
          return SolriNex.VSSettings.TextEditor.CPlusPlus;
        case Language.XAML:
          return SolriNex.VSSettings.TextEditor.HTML;
      }
      return null;
    }

    SettingsModifier _SettingsModifier;

    internal void UpdateVSSettings(Language language) {
      // Cleared first so a language without editor settings leaves nothing from an earlier call
      // for RestoreVSSettings to act on.
      _SettingsModifier = null;
      TextEditorLanguageSettings settings = GetEditorSettings(language);
      if (settings == null)
        return;
      _SettingsModifier = new SettingsModifier(settings);
      // Smart indentation, tab and indent size 2, and spaces instead of tabs.
      _SettingsModifier.IndentStyle = vsIndentStyle.vsIndentStyleSmart;
      _SettingsModifier.TabSize = 2;
      _SettingsModifier.IndentSize = 2;
      _SettingsModifier.InsertTabs = false;
    }

    /// <summary>
    /// Does nothing if UpdateVSSettings was never called or found no settings; otherwise calls
    /// Restore on the modifier created there.
    /// </summary>
    internal void RestoreVSSettings() {
      if (_SettingsModifier == null)
        return;
      _SettingsModifier.Restore();
    }

    /// <summary>
    /// Only stores the reference; ActiveDocument returns it to subclasses.
    /// </summary>
    public void SetActiveDocument(TextDocument document) {
      _ActiveDocument = document;
    }

    public void SetActiveView(TextView view) {
      _ActiveView = view;
    }

  }
}
