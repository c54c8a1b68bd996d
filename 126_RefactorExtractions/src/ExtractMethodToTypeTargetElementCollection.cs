using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;

namespace Refactor_Extractions
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ExtractMethodToTypeTargetElementCollection : CollectionBase
  {
    /// <summary>
    /// Two entries with the same target type but different elements both lose
    /// NeedCreateStaticMethod. That flag is cleared even when the new element is then rejected as a
    /// duplicate.
    /// </summary>
    public void Add(ExtractMethodToTypeTargetElement element)
    {
      foreach(ExtractMethodToTypeTargetElement item in this)
      {
        if(item.Element != element.Element && item.TargetType == element.TargetType) {
          item.NeedCreateStaticMethod = false;
          element.NeedCreateStaticMethod = false;
        }
      }
      // The string indexer matches the key exactly, so an element is rejected when an existing
      // SubMenuIndex equals its SubMenuIndex.
      if(this[element.SubMenuIndex] != null)
        return;
      List.Add(element);
    }
    /// <summary>
    /// Two passes are made, the false comparer first and the true one second. The final order
    /// therefore depends on the second sort, and on the first only where the sort keeps ties in
    /// place.
    /// </summary>
    public void Sort()
    {
      InnerList.Sort(new ExtractMethodToTypeTargetElementSorter(false));
      InnerList.Sort(new ExtractMethodToTypeTargetElementSorter(true));
    }
    public void Remove(ExtractMethodToTypeTargetElement item)
    {
      InnerList.Remove(item);
    }
    public ExtractMethodToTypeTargetElement this[int index]
    {
      get { return List[index] as ExtractMethodToTypeTargetElement; }
    }
    public ExtractMethodToTypeTargetElement this[string subMenuIndex]
    {
      get
      {
        foreach(ExtractMethodToTypeTargetElement item in this)
        {
          // Only an entry whose key equals the given key matches.
          // The first match in list order is returned.
          if(item.SubMenuIndex == subMenuIndex)
            return item;
        }
        return null;
      }
    }
    public ExtractMethodToTypeTargetElement this[string typeFullName, string elementName]{
      // The key is the type name and the element name joined with no separator, and it is looked
      // up with the same exact matching.
      get { return this[typeFullName + elementName]; }
    }
  }
}
