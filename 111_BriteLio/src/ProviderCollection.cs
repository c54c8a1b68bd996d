/*
 * Keeps ProviderBase objects in a CollectionBase list that can be sorted with any comparer, and
 * provides a shared comparer that orders providers by ProviderName.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;

namespace BriteLio {

public class ProviderNameComparer : IComparer { 
  public int Compare(Object x, Object y){ 
    ProviderBase ProviderX = (ProviderBase) x;
    ProviderBase ProviderY = (ProviderBase) y;
    // If either side is null, the two compare as equal, so a null item ranks level with every
    // provider.
    if(ProviderX != null && ProviderY != null)
      return string.Compare(ProviderX.ProviderName, ProviderY.ProviderName);
    else
      return 0; 
  } 
} 

public class ProviderCollection : CollectionBase {
  public static ProviderNameComparer SortByName = new ProviderNameComparer();

  public int Add(ProviderBase aProvider) {
    return List.Add(aProvider);
  }

  /// <summary>
  /// Scans linearly and returns the first index whose item matches by ==, or -1 when none does.
  /// </summary>
  public int IndexOf(ProviderBase aProvider) {
    for (int i = 0; i < List.Count; i++)
      if (this[i] == aProvider)
        return i;
    return -1;
  }

  public void Insert(int index, ProviderBase aProvider) {
    List.Insert(index, aProvider);
  }

  public void Remove(ProviderBase aProvider) {
    List.Remove(aProvider);
  }

  public ProviderBase Find(ProviderBase aProvider){
    foreach (ProviderBase item in this)
      if (item == aProvider)
        return item;
    return null;
  }

  public bool Contains(ProviderBase aProvider) {
    return Find(aProvider) != null;
  }

  public ProviderBase this[int aIndex] {
    get { return (ProviderBase) InnerList[aIndex]; } 
  }
     
  /// <summary>
  /// Sorts InnerList directly, which skips CollectionBase's change hooks; pass SortByName to order
  /// by ProviderName.
  /// </summary>
  public void Sort(IComparer aComparer) {
    InnerList.Sort(aComparer);
  }
}
}
