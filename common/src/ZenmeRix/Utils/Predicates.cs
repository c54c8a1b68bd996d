using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Utils
{
  public static class Predicates
  {
    public static bool IsNull<T>(T item) where T : class
    {
      return item == null;
    }

    /// <summary>
    /// True for an item that either predicate holds for; the second is asked only when the first
    /// does not hold. A null predicate stands for none.
    /// </summary>
    public static Predicate<T> OrElse<T>(Predicate<T> first, Predicate<T> second)
    {
      if (first == null)
        return second;
      if (second == null)
        return first;
      return delegate(T item) { return first(item) || second(item); };
    }
  }

  public static class DictionaryUtils
  {
    /// <summary>
    /// The keys of the entries the predicate holds for.
    /// </summary>
    public static List<TKey> FindAllKeys<TKey, TValue>(IDictionary<TKey, TValue> dictionary, Predicate<KeyValuePair<TKey, TValue>> match)
    {
      List<TKey> result = new List<TKey>();
      foreach (KeyValuePair<TKey, TValue> entry in dictionary)
        if (match(entry))
          result.Add(entry.Key);
      return result;
    }
  }
}
