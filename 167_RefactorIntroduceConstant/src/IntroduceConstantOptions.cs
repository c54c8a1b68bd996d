/*
 * Holds the settings for introducing constants: the default name, the name length limit, the
 * replace and position choices, type promotion, the region name, and a table mapping type names to
 * name prefixes. The constructor calls ResetToDefaults, so a new instance or Default comes fully
 * populated. Load and Save move every value to and from a DecoupledStorage, mostly under the
 * "General" section, with the prefix table spread over "General" and "Types". A null storage makes
 * both do nothing.
 */
using System;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;

namespace Refactor_IntroduceConstant {
  public class IntroduceConstantOptions {
    const string STR_DefaultPosRegionName = "private constants...";
    const string STR_DefaultConstantName = "Constant";
    const int INT_DefaultMaxConstantNameLength = 48;

    /// <summary>
    /// Maps type names without the System namespace, such as "Int32", to prefixes such as "INT";
    /// ExpressionServices reads it through GetTypePrefix.
    /// </summary>
    NameValueCollection _TypePrefixes;
    string _DefaultConstantName;
    int _MaxConstantNameLength;
    bool _ReplaceOnce;
    bool _ReplaceAutomatic;
    bool _ReplaceWithDialog;
    bool _UseSuffix;
    bool _PositionClass;
    bool _PositionAbove;
    bool _PositionPicker;
    bool _PositionRegion;
    bool _PositionMethod;
    bool _PromoteTypes;
    string _PosRegionName;

    #region Constructor
    public IntroduceConstantOptions() {
      ResetToDefaults();
    }
    #endregion

    /// <summary>
    /// Builds a new table of fourteen default prefixes on each call, so each options instance owns
    /// its own copy.
    /// </summary>
    private NameValueCollection CreateDefaultTypePrefixes() {
      NameValueCollection NameValues = new NameValueCollection();
      NameValues.Add("String", "STR");
      NameValues.Add("Char", "CHAR");
      NameValues.Add("Byte", "BYTE");
      NameValues.Add("SByte", "SBYTE");
      NameValues.Add("Boolean", "BOOL");
      NameValues.Add("Int16", "SHORT");
      NameValues.Add("UInt16", "USHORT");
      NameValues.Add("Int32", "INT");
      NameValues.Add("UInt32", "UINT");
      NameValues.Add("Int64", "LONG");
      NameValues.Add("UInt64", "ULONG");
      NameValues.Add("Single", "FLOAT");
      NameValues.Add("Double", "DBL");
      NameValues.Add("Decimal", "DEC");
      return NameValues;
    }

    /// <summary>
    /// Index keys run "TypeName0", "TypeName1" and so on, each holding one type name in table
    /// order.
    /// </summary>
    private string GetTypeNameKey(int index) {
      return "TypeName" + index.ToString();
    }

    /// <summary>
    /// Reads PrefixesCount from "General", then for each index reads the type name stored under
    /// TypeName{i} in "Types" and its prefix stored under that type name. A null storage or a count
    /// of zero returns the defaults, so an empty table that was saved loads back as the defaults.
    /// </summary>
    private NameValueCollection LoadTypePrefixes(DecoupledStorage storage) {
      if (storage == null)
        return CreateDefaultTypePrefixes();

      int TypesCount = storage.ReadInt32("General", "PrefixesCount", 0);
      if (0 == TypesCount)
        return CreateDefaultTypePrefixes();

      NameValueCollection NameValues = new NameValueCollection();
      for (int i = 0; i < TypesCount; i++) {
        string TypeName = storage.ReadString("Types", GetTypeNameKey(i), String.Empty);
        // Blank name entries are skipped, so the loaded table can hold fewer types than the stored
        // count.
        if (TypeName == String.Empty)
          continue;
        string TypePrefix = storage.ReadString("Types", TypeName, String.Empty);
        // NameValueCollection.Add on an existing key appends the value, so a type listed twice
        // ends up with both prefixes joined by a comma.
        NameValues.Add(TypeName, TypePrefix);
      }

      return NameValues;
    }

    private void SaveTypePrefixes(DecoupledStorage storage, NameValueCollection typePrefixes) {
      if (storage == null)
        return;
      // Writes the same layout that LoadTypePrefixes reads: the count, then a name under each
      // index key and the prefix under the name.
      int TypesCount = typePrefixes.Count;
      storage.WriteInt32("General", "PrefixesCount", TypesCount);
      for (int i = 0; i < TypesCount; i++) {
        string TypeName = typePrefixes.GetKey(i);
        string TypePrefix = typePrefixes[i];
        storage.WriteString("Types", GetTypeNameKey(i), TypeName);
        storage.WriteString("Types", TypeName, TypePrefix);
      }
    }

    /// <summary>
    /// Builds a default instance first, so with a null storage the defaults are returned unchanged.
    /// </summary>
    public static IntroduceConstantOptions LoadFrom(DecoupledStorage storage) {
      IntroduceConstantOptions Result = new IntroduceConstantOptions();
      Result.Load(storage);
      return Result;
    }

    /// <summary>
    /// Each read falls back to the same value that ResetToDefaults uses. The region name is stored
    /// under the key "PositionRegionName", both here and in Save.
    /// </summary>
    public void Load(DecoupledStorage storage) {
      if (storage == null)
        return;
      DefaultConstantName = storage.ReadString("General", "DefaultConstantName", STR_DefaultConstantName);
      MaxConstantNameLength = storage.ReadInt32("General", "MaxConstantNameLength", INT_DefaultMaxConstantNameLength);
      ReplaceOnce = storage.ReadBoolean("General", "ReplaceOnce", false);
      ReplaceAutomatic = storage.ReadBoolean("General", "ReplaceAutomatic", false);
      ReplaceWithDialog = storage.ReadBoolean("General", "ReplaceWithDialog", true);
      UseSuffix = storage.ReadBoolean("General", "UseSuffix", false);
      PositionClass = storage.ReadBoolean("General", "PositionClass", true);
      PositionAbove = storage.ReadBoolean("General", "PositionAbove", false);
      PositionPicker = storage.ReadBoolean("General", "PositionPicker", false);
      PositionRegion = storage.ReadBoolean("General", "PositionRegion", false);
      PositionMethod = storage.ReadBoolean("General", "PositionMethod", false);
      PromoteTypes = storage.ReadBoolean("General", "PromoteTypes", true); 
      PosRegionName = storage.ReadString("General", "PositionRegionName", STR_DefaultPosRegionName);
      TypePrefixes = LoadTypePrefixes(storage);
    }

    public void Save(DecoupledStorage storage) {
      if (storage == null)
        return;
      storage.WriteString("General", "DefaultConstantName", DefaultConstantName);
      storage.WriteInt32("General", "MaxConstantNameLength", MaxConstantNameLength);
      storage.WriteBoolean("General", "ReplaceOnce", ReplaceOnce);
      storage.WriteBoolean("General", "ReplaceAutomatic", ReplaceAutomatic);
      storage.WriteBoolean("General", "ReplaceWithDialog", ReplaceWithDialog);
      storage.WriteBoolean("General", "UseSuffix", UseSuffix);
      storage.WriteBoolean("General", "PositionClass", PositionClass);
      storage.WriteBoolean("General", "PositionAbove", PositionAbove);
      storage.WriteBoolean("General", "PositionPicker", PositionPicker);
      storage.WriteBoolean("General", "PositionRegion", PositionRegion);
      storage.WriteBoolean("General", "PositionMethod", PositionMethod);
      storage.WriteBoolean("General", "PromoteTypes", PromoteTypes);
      storage.WriteString("General", "PositionRegionName", PosRegionName);
      SaveTypePrefixes(storage, TypePrefixes);
    }

    /// <summary>
    /// Also replaces the whole prefix table, discarding any custom prefixes.
    /// </summary>
    public void ResetToDefaults() {
      DefaultConstantName = STR_DefaultConstantName;
      MaxConstantNameLength = INT_DefaultMaxConstantNameLength;
      ReplaceOnce = false;
      ReplaceAutomatic = false;
      ReplaceWithDialog = true;
      UseSuffix = false;
      PositionClass = true;
      PositionAbove = false;
      PositionPicker = false;
      PositionRegion = false;
      PositionMethod = false;
      PromoteTypes = true;
      PosRegionName = STR_DefaultPosRegionName;
      ResetTypePrefixesToDefaults();
    }

    #region Public Methods
    public void ResetTypePrefixesToDefaults() {
      _TypePrefixes = CreateDefaultTypePrefixes();
    }

    public void SetTypePrefix(string name, string prefix) {
      // NameValueCollection.Set replaces every value stored for the name, or adds the name when it
      // is absent.
      _TypePrefixes.Set(name, prefix);
    }

    public string GetTypePrefix(string name) {
      // Lookup ignores case by default and returns null for a type without a prefix.
      return _TypePrefixes.Get(name);
    }

    public void GetTypePrefix(int index, out string name, out string prefix) {
      // The index follows the table's insertion order; an index outside 0 to TypePrefixCount - 1
      // makes GetKey throw.
      name = _TypePrefixes.GetKey(index);
      prefix = _TypePrefixes.Get(name);
    }
    #endregion

    #region Public Properties
    public string DefaultConstantName {
      get { return _DefaultConstantName; }
      set { _DefaultConstantName = value; }
    }

    public int MaxConstantNameLength {
      get { return _MaxConstantNameLength; }
      set { _MaxConstantNameLength = value; }
    }
    public bool ReplaceOnce {
      get { return _ReplaceOnce; }
      set { _ReplaceOnce = value; }
    }
    public bool ReplaceAutomatic {
      get { return _ReplaceAutomatic; }
      set { _ReplaceAutomatic = value; }
    }
    public bool ReplaceWithDialog {
      get { return _ReplaceWithDialog; }
      set { _ReplaceWithDialog = value; }
    }
    public bool UseSuffix {
      get { return _UseSuffix; }
      set { _UseSuffix = value; }
    }
    public bool PositionClass {
      get { return _PositionClass; }
      set { _PositionClass = value; }
    }
    public bool PositionAbove {
      get { return _PositionAbove; }
      set { _PositionAbove = value; }
    }
    public bool PositionPicker {
      get { return _PositionPicker; }
      set { _PositionPicker = value; }
    }
    public bool PositionRegion {
      get { return _PositionRegion; }
      set { _PositionRegion = value; }
    }
    public bool PositionMethod {
      get { return _PositionMethod; }
      set { _PositionMethod = value; }
    }
    public bool PromoteTypes {
      get { return _PromoteTypes; }
      set { _PromoteTypes = value; }
    }
    public string PosRegionName {
      get { return _PosRegionName; }
      set { _PosRegionName = value; }
    }

    /// <summary>
    /// Returns a new instance with default values on every access.
    /// </summary>
    public static IntroduceConstantOptions Default {
      get { return new IntroduceConstantOptions(); }
    }

    /// <summary>
    /// The setter stores the given collection itself, so later SetTypePrefix calls change that same
    /// object.
    /// </summary>
    public NameValueCollection TypePrefixes {
      get { return _TypePrefixes; }
      set { _TypePrefixes = value; }
    }
    public int TypePrefixCount {
      get { return _TypePrefixes.Count; }
    }
    #endregion
  }
}
