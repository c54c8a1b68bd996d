/*
 * Stores per-language identifier naming rules. Each IdentifierRecord pairs an IdentifierName with
 * an IdentiferStyle and an optional prefix and suffix, saved in one DecoupledStorage section with
 * both enums written as integers. IdentifierRecordCollection uses the same layout of a Header
 * count plus Record0, Record1 and so on, and clears the storage before each save.
 * IdentifierLanguages keeps one collection per language ID through LanguageStorage.
 */
using DevExpress.SolriNex.Core;

namespace DorbeVia
{
  public class IdentifierRecord
  {
    public IdentifierRecord()
    {
      // These are the defaults for a new record. LoadFromStorage passes the current values as
      // fallbacks, so FromStorage keeps Fields, CamelCase and an empty prefix and suffix for any
      // key missing from the section.
      _Name = IdentifierName.Fields;
      _Style = IdentiferStyle.CamelCase;
      _Prefix = "";
      _Suffix = "";
    }

    public void SaveToStorage(DecoupledStorage aDecoupledStorage, string aSection)
    {
      // Enums are stored as their integer values, so renumbering or reordering IdentifierName or
      // IdentiferStyle members changes what saved settings load as. LoadFromStorage casts the
      // integers back without checking their range.
      aDecoupledStorage.WriteInt32(aSection, "STR_Name", (int)Name);
      aDecoupledStorage.WriteInt32(aSection, "STR_Style", (int)Style);
      aDecoupledStorage.WriteString(aSection, "STR_Prefix", Prefix);
      aDecoupledStorage.WriteString(aSection, "STR_Suffix", Suffix);
    }

    public void LoadFromStorage(DecoupledStorage aDecoupledStorage, string aSection)
    {
      Name = (IdentifierName)aDecoupledStorage.ReadInt32(aSection, "STR_Name", (int)Name);
      Style = (IdentiferStyle)aDecoupledStorage.ReadInt32(aSection, "STR_Style", (int)Style);
      Prefix = aDecoupledStorage.ReadString(aSection, "STR_Prefix", Prefix);
      Suffix = aDecoupledStorage.ReadString(aSection, "STR_Suffix", Suffix);
    }

    public static IdentifierRecord FromStorage(DecoupledStorage aDecoupledStorage, string aSection)
    {
      IdentifierRecord rtn = new IdentifierRecord();
      rtn.LoadFromStorage(aDecoupledStorage, aSection);
      return rtn;
    }

    IdentifierName _Name;
    public IdentifierName Name
    {
      get { return _Name; }
      set
      {
        if (_Name == value)
          return;
        _Name = value;
      }
    }

    IdentiferStyle _Style;
    public IdentiferStyle Style
    {
      get { return _Style; }
      set
      {
        if (_Style == value)
          return;
        _Style = value;
      }
    }

    string _Prefix;
    public string Prefix
    {
      get { return _Prefix; }
      set
      {
        if (_Prefix == value)
          return;
        _Prefix = value;
      }
    }

    string _Suffix;
    public string Suffix
    {
      get { return _Suffix; }
      set
      {
        if (_Suffix == value)
          return;
        _Suffix = value;
      }
    }

  }

  public class IdentifierRecordCollection : System.Collections.CollectionBase, IStorable
  {
    public IdentifierRecordCollection()
    {
    }

    public void Load(DecoupledStorage storage)
    {
      Clear();
      IdentifierRecord rec = null;
      // Count is 0 after Clear, so storage without a Header count gives an empty collection.
      int count = storage.ReadInt32("Header", "Count", Count);
      for (int i = 0; i < count; i++)
      {
        rec = IdentifierRecord.FromStorage(storage, "Record" + i.ToString());
        Add(rec);
      }
    }

    public void Save(DecoupledStorage storage)
    {
      // The storage is cleared before the count and records are written;
      // DefaultNameRecordCollection.Save does not do this.
      storage.Clear();
      storage.WriteInt32("Header", "Count", Count);
      int ind = 0;
      // ind follows enumeration order, so sections are numbered Record0 to RecordCount-1, the same
      // names Load reads back in sequence.
      foreach (IdentifierRecord record in this)
      {
        record.SaveToStorage(storage, "Record" + ind.ToString());
        ind++;
      }
    }

    public IdentifierRecord this[int index]
    {
      get { return (IdentifierRecord)List[index]; }
      set { List[index] = value; }
    }

    public int Add(IdentifierRecord aIdentifierRecord)
    {
      return List.Add(aIdentifierRecord);
    }
    /// <summary>
    /// Compares with == on IdentifierRecord, which defines no operator, so matching is by
    /// reference. A different record with equal fields is not found.
    /// </summary>
    public int IndexOf(IdentifierRecord aIdentifierRecord)
    {
      for (int i = 0; i < List.Count; i++)
        if (this[i] == aIdentifierRecord)
          return i;
      return -1;
    }
    public void Insert(int index, IdentifierRecord aIdentifierRecord)
    {
      List.Insert(index, aIdentifierRecord);
    }
    public void Remove(IdentifierRecord aIdentifierRecord)
    {
      List.Remove(aIdentifierRecord);
    }
    public IdentifierRecord Find(IdentifierRecord aIdentifierRecord)
    {
      foreach (IdentifierRecord ndf in this)
      {
        if (ndf == aIdentifierRecord)
          return ndf;
      }
      return null;
    }
    /// <summary>
    /// Also matches by reference, through Find.
    /// </summary>
    public bool Contains(IdentifierRecord aIdentifierRecord)
    {
      return !(Find(aIdentifierRecord) == null);
    }
  }

  public class IdentifierLanguages : LanguageStorage
  {
    public IdentifierLanguages(OptionsPage optionsPage)
      : base(optionsPage.Category, optionsPage.PageName)
    {
    }
    public IdentifierLanguages()
      : base(OptCodeStyleIdentifiers.GetCategory(), OptCodeStyleIdentifiers.GetPageName())
    {
    }
    /// <summary>
    /// Supplies an empty IdentifierRecordCollection as each language's item, which the indexer
    /// casts back.
    /// </summary>
    protected override object NewItem()
    {
      return new IdentifierRecordCollection();
    }

    public IdentifierRecordCollection this[string languageID]
    {
      get
      {
        return (IdentifierRecordCollection)GetValue(languageID);
      }
    }
  }
}
