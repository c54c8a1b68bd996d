/*
 * Holds Namespace objects in a typed list over CollectionBase. CollectNamespaces and GetNamespaces
 * pick out the entries whose full name matches a given name under the current language's
 * identifier comparison. GetNamespaces returns a new collection built that way.
 */
using System.Collections;    // For CollectionBase.
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
  public class MixedNamespaceCollection : System.Collections.CollectionBase
  {
    public MixedNamespaceCollection() { }

    public int Add(Namespace aNamespace)
    {
      return List.Add(aNamespace);
    }

    public int IndexOf(Namespace aNamespace)
    {
      // Compares entries with == against the argument and returns -1 when none matches.
      for (int i = 0; i < List.Count; i++)
        if (this[i] == aNamespace)
          return i;
      return -1;
    }

    public void Insert(int index, Namespace aNamespace)
    {
      List.Insert(index, aNamespace);
    }

    public void Remove(Namespace aNamespace)
    {
      List.Remove(aNamespace);
    }

    public void CollectNamespaces(string namespaceName, NamespaceCollection namespaceCollection)
    {
      // A null target collection means nothing is collected.
      if(namespaceCollection == null)
        return;
      foreach(Namespace aNamespace in this)
        if(SolriNex.Language.IdentifiersMatch(aNamespace.FullName, namespaceName))
          namespaceCollection.Add(aNamespace);
    }

    public NamespaceCollection GetNamespaces(string namespaceName)
    {
      NamespaceCollection nsc = new NamespaceCollection(namespaceName);
      CollectNamespaces(namespaceName, nsc);
      return nsc;
    }

    public Namespace this[int index]
    {
      get
      {
        return (Namespace)List[index];
      }

      set
      {
        List[index] = value;
      }
    }
  }
}
