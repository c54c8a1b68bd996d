/*
 * Holds Embedding items in order and keeps each item's back-reference to the collection in step on
 * insert, remove and replace, so item property changes surface as EmbeddingChanged. The whole
 * list, with a selected index, round-trips through storage. A summary section holds the count and
 * the selection, and items live in sections numbered from 1.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.Core
{
  public class EmbeddingCollection : CollectionBase
  {
    private const string SECTION_Embeddings = "Embeddings";
    private const string SECTION_Embedding = "Embedding_{0}";
    private const string KEY_Count = "Count";
    private const string KEY_SelectedIndex = "SelectedIndex";

    private int _SelectedIndex = 0;

    protected override void OnInsertComplete(int index, object value)
    {
      ((Embedding)value).SetCollection(this);
    }

    protected override void OnRemoveComplete(int index, object value)
    {
      ((Embedding)value).SetCollection(null);
    }

    protected override void OnSetComplete(int index, object oldValue, object newValue)
    {
      if (oldValue != null)
        ((Embedding)oldValue).SetCollection(null);
      ((Embedding)newValue).SetCollection(this);
    }

    /// <summary>
    /// Rejects null and anything whose exact type is not Embedding, so subclasses of Embedding
    /// cannot be stored.
    /// </summary>
    protected override void OnValidate(object value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      if (value.GetType() != typeof(Embedding))
        throw new ArgumentException(String.Format("value must be of type, \"{0}\".", typeof(Embedding).FullName), "value");
    }

    internal void OnEmbeddingChanged(Embedding embedding)
    {
      if (EmbeddingChanged != null)
        EmbeddingChanged(this, embedding);
    }

    public int Add(Embedding value)
    {
      return List.Add(value);
    }

    public bool Contains(Embedding value)
    {
      return List.Contains(value);
    }

    public bool Contains(string name)
    {
      return IndexOf(name) >= 0;
    }

    public void CopyTo(Embedding[] array, int startIndex)
    {
      List.CopyTo(array, startIndex);
    }

    public int IndexOf(Embedding value)
    {
      return List.IndexOf(value);
    }

    public int IndexOf(string name)
    {
      for (int i = 0; i < Count; i++)
        if (this[i].Name == name)
          return i;
      return -1;
    }

    public void Insert(int index, Embedding value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// newIndex counts positions after the removal: for [A,B,C], Move(0,2) gives [B,C,A]. The
    /// remove and insert hooks detach and then reattach the item.
    /// </summary>
    public void Move(int oldIndex, int newIndex)
    {
      Embedding embedding = this[oldIndex];
      List.RemoveAt(oldIndex);
      List.Insert(newIndex, embedding);
    }

    public void Remove(Embedding value)
    {
      List.Remove(value);
    }

    public void Remove(string name)
    {
      int index = IndexOf(name);
      if (index >= 0)
        List.RemoveAt(index);
    }

    /// <summary>
    /// Clears first, then reads Count items from sections Embedding_1 upward. The stored
    /// SelectedIndex is assigned to the field directly, so the setter's range adjustment does not
    /// run.
    /// </summary>
    public void LoadFromStorage(DecoupledStorage storage)
    {
      Clear();
      int aCount = storage.ReadInt32(SECTION_Embeddings, KEY_Count);
      _SelectedIndex = storage.ReadInt32(SECTION_Embeddings, KEY_SelectedIndex);
      for (int i = 0; i < aCount; i++)
        Add(Embedding.FromStorage(storage, String.Format(SECTION_Embedding, i + 1)));
    }

    /// <summary>
    /// Clears the whole storage, not only these sections, before writing.
    /// </summary>
    public void SaveToStorage(DecoupledStorage storage)
    {
      storage.Clear();
      storage.WriteInt32(SECTION_Embeddings, KEY_Count, Count);
      storage.WriteInt32(SECTION_Embeddings, KEY_SelectedIndex, _SelectedIndex);
      for (int i = 0; i < Count; i++)
        this[i].SaveToStorage(storage, String.Format(SECTION_Embedding, i + 1));
    }

    /// <summary>
    /// Appends 1, 2 and so on until the name is unused; for example, with "Wrap" and "Wrap1" taken
    /// it returns "Wrap2". Names compare case-sensitively.
    /// </summary>
    public string GetUniqueName(string name)
    {
      string result = name;
      int number = 0;
      while (Contains(result))
        result = name + (++number);
      return result;
    }

    /// <summary>
    /// The value is clamped into 0..Count-1. On an empty collection, any value ends as -1.
    /// </summary>
    public int SelectedIndex
    {
      get { return _SelectedIndex; }
      set 
      { 
        _SelectedIndex = value;
        if (_SelectedIndex < 0)
          _SelectedIndex = 0;
        else if (_SelectedIndex >= Count)
          _SelectedIndex = Count - 1;
      }
    }

    public Embedding this[int index]
    {
      get { return (Embedding)List[index]; }
      set { List[index] = value; }
    }

    /// <summary>
    /// Returns the first item with that name, or null.
    /// </summary>
    public Embedding this[string name]
    {
      get
      {
        int index = IndexOf(name);
        if (index < 0)
          return null;
        return (Embedding)List[index];
      }
    }

    public static EmbeddingCollection FromStorage(DecoupledStorage aStorage)
    {
      EmbeddingCollection result = new EmbeddingCollection();
      result.LoadFromStorage(aStorage);
      return result;
    }

    public event EmbeddingHandler EmbeddingChanged;
  }
}
