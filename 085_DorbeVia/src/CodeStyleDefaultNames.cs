/*
 * Keeps per-type default values and saves them to DecoupledStorage sections.
 * DefaultNameRecordCollection keeps an ordered list of DefaultNameRecord items that cannot hold
 * null, plus an Enabled flag. It writes a Header section with the count and flag, then one section
 * per record, named Record0, Record1 and so on. DefaultNameLanguages keeps one such collection per
 * language ID on top of LanguageStorage.
 */
using System;
using DevExpress.SolriNex.Core;
using System.Collections;

namespace DorbeVia
{
  public class DefaultNameRecord
  {
    public DefaultNameRecord()
    {
      // These placeholders only apply to records built in code. LoadFromStorage passes an empty
      // string as its default, so a section missing either key gives "" rather than "TypeName" or
      // "Value".
      _TypeName = "TypeName";
      _DefaultValue = "Value";
    }

    public void LoadFromStorage(DecoupledStorage aDecoupledStorage, string aSection)
    {
      _TypeName = aDecoupledStorage.ReadString(aSection, "TypeName", "");
      _DefaultValue = aDecoupledStorage.ReadString(aSection, "DefaultValue", "");
    }

    public void SaveToStorage(DecoupledStorage aDecoupledStorage, string aSection)
    {
      aDecoupledStorage.WriteString(aSection, "TypeName", _TypeName);
      aDecoupledStorage.WriteString(aSection, "DefaultValue", _DefaultValue);
    }

    string _TypeName;
    public string TypeName
    {
      get { return _TypeName; }
      set
      {
        if (_TypeName == value)
          return;
        _TypeName = value;
      }
    }

    string _DefaultValue;
    public string DefaultValue
    {
      get { return _DefaultValue; }
      set
      {
        if (_DefaultValue == value)
          return;
        _DefaultValue = value;
      }
    }


    public override string ToString()
    {
      return _TypeName;
    }

    public static DefaultNameRecord FromStorage(DecoupledStorage aStorage, string aSection)
    {
      DefaultNameRecord rtn = new DefaultNameRecord();
      rtn.LoadFromStorage(aStorage, aSection);
      return rtn;
    }
  }

  public class DefaultNameRecordCollection : System.Collections.CollectionBase, IStorable
  {
    bool _Enabled;
    /// <summary>
    /// CollectionBase calls this before inserts and sets, so Add, Insert and indexed sets through
    /// List reject null with ArgumentNullException.
    /// </summary>
    protected override void OnValidate(object value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
    }

    public int Add(DefaultNameRecord value)
    {
      return List.Add(value);
    }
    public bool Contains(DefaultNameRecord value)
    {
      return List.Contains(value);
    }
    public void CopyTo(DefaultNameRecord[] array, int index)
    {
      List.CopyTo(array, index);
    }
    public int IndexOf(DefaultNameRecord value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Does a linear, case-sensitive match on TypeName. With duplicate names the first match wins,
    /// and -1 means no match.
    /// </summary>
    public int IndexOf(string name)
    {
      for (int ix = 0; ix < Count; ix++)
      {
        if (this[ix].TypeName == name)
          return ix;
      }
      return -1;
    }


    public void Insert(int index, DefaultNameRecord value)
    {
      List.Insert(index, value);
    }
    public void Remove(DefaultNameRecord value)
    {
      List.Remove(value);
    }

    public void Load(DecoupledStorage storage)
    {
      Clear();
      _Enabled = storage.ReadBoolean("Header", "UseCollection", false);
      // The fallback is Count, which is 0 right after Clear, so storage without a Header count
      // loads an empty list. For example, a stored Count of 2 reads sections Record0 and Record1.
      int count = storage.ReadInt32("Header", "Count", Count);
      for (int i = 0; i < count; i++)
      {
        DefaultNameRecord rec = DefaultNameRecord.FromStorage(storage, "Record" + i.ToString());
        Add(rec);
      }
    }

    public void Save(DecoupledStorage storage)
    {
      // These section names must match what Load reads: Header holds the count and flag, then
      // Record0 to RecordN-1 follow in list order.
      storage.WriteInt32("Header", "Count", Count);
      storage.WriteBoolean("Header", "UseCollection", _Enabled);
      for (int i = 0; i < Count; i++)
      {
        DefaultNameRecord rec = this[i];
        rec.SaveToStorage(storage, "Record" + i.ToString());
      }
    }
    public bool Enabled
    {
      get { return _Enabled; }
      set { _Enabled = value; }
    }

    public DefaultNameRecord this[int index]
    {
      get
      {
        return (DefaultNameRecord)List[index];
      }
    }

    public DefaultNameRecord this[string name]
    {
      get
      {
        // Returns null rather than throwing when no record has this type name.
        int index = IndexOf(name);
        if (index >= 0)
          return (DefaultNameRecord)List[index];
        else
          return null;
      }
    }
  }

  public class DefaultNameLanguages : LanguageStorage
  {
    public DefaultNameLanguages(OptionsPage optionsPage)
      : base(optionsPage.Category, optionsPage.PageName)
    {
    }
    public DefaultNameLanguages()
      : base(OptCodeStyleDefaultNames.GetCategory(), OptCodeStyleDefaultNames.GetPageName())
    {
    }
    /// <summary>
    /// Supplies an empty DefaultNameRecordCollection as a language's item; the indexer below casts
    /// the result of GetValue back to that type.
    /// </summary>
    protected override object NewItem()
    {
      return new DefaultNameRecordCollection();
    }

    public DefaultNameRecordCollection this[string languageID]
    {
      get
      {
        return (DefaultNameRecordCollection)GetValue(languageID);
      }
    }
  }
}
