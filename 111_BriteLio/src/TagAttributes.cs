/*
 * Keeps string attributes as an insertion-ordered map: the list records key order and the
 * hashtable holds the values, and both are created on first write. ToString writes the pairs in
 * that order as name="value" separated by spaces, so a=1 then b=2 gives a="1" b="2".
 */
using System.Collections;
using DevExpress.SolriNex.Core;

namespace BriteLio
{
  public class TagAttributes
  {
    private ArrayList _KeyByIndex;
    private Hashtable _ValueByKey;

    private ArrayList KeyByIndex
    {
      get
      {
        if (_KeyByIndex == null)
          _KeyByIndex = new ArrayList();

        return _KeyByIndex;
      }
    }

    private Hashtable ValueByKey
    {
      get
      {
        if (_ValueByKey == null)
          _ValueByKey = new Hashtable();

        return _ValueByKey;
      }
    }

    public override string ToString()
    {
      if (Count == 0)
        return string.Empty;

      SharedStringBuilder builder = SolriNex.StrUtil.GetSharedStringBuilder();

      for (int i = 0; i < Count; i++)
      {
        string Name = (string)_KeyByIndex[i];
        string Value = (string)_ValueByKey[Name];
        builder.AppendFormat("{0}=\"{1}\" ", Name, Value);
      }

      // Trim drops the space left after the last pair.
      return builder.ToString().Trim();
    }

    public bool Contains(string name)
    {
      if (_ValueByKey == null)
        return false;           

      return _ValueByKey.ContainsKey(name);
    }

    public void Remove(string name)
    {
      if (_ValueByKey == null)
        return;

      if (!_ValueByKey.ContainsKey(name))
        return;

      _KeyByIndex.Remove(name);
      _ValueByKey.Remove(name);
    }

    public int Count
    {
      get
      {
        if (_KeyByIndex == null)
          return 0;
        else
          return KeyByIndex.Count;
      }
    }

    public string this[string name]
    {
      get
      {
        if (name == null)
          throw new System.ArgumentNullException("name");

        if (_ValueByKey == null)
          return null;

        // A missing name yields null, while the setter stores null as an empty string, so null
        // here means the name is absent.
        if (!_ValueByKey.ContainsKey(name))
          return null;

        return (string) _ValueByKey[name];
      }
      set
      {
        if (name == null)
          throw new System.ArgumentNullException("name");

        if (value == null)
          value = string.Empty;

        // Overwriting an existing name keeps its original position in the output order.
        if (!ValueByKey.ContainsKey(name))
        {
          KeyByIndex.Add(name);
          ValueByKey.Add(name, value);
        }
        else
          ValueByKey[name] = value;
      }
    }
  }
}
