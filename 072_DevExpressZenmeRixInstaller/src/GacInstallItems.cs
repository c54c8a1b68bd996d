/*
 * Provides the typed assembly list used by the document model, plus a CollectionBase subclass that
 * adds front insertion and range operations.
 */
using System.Collections;
using System.Xml.Serialization;

namespace DevExpress.ZenmeRix.Installer {
  public class AssemblyItems : CollectionBaseWithInsertRange {
    public void Add(AssemblyItem item) {
      InnerList.Add(item);
    }
    /// <summary>
    /// Each Path is replaced in place, so a second call runs Process on already-processed paths.
    /// </summary>
    public void FillProperties(Properties properties) {
      foreach (AssemblyItem item in this) {
        item.Path = properties.Process(item.Path);
      }
    }
    public AssemblyItem this[int index] {
      get { return (AssemblyItem)List[index]; }
    }
  }
  public class AssemblyItem  {
    [XmlAttribute]
    public string Path;
    public AssemblyItem() {
    }
  }
  public class CollectionBaseWithInsertRange : CollectionBase {
    public void InsertRange(ICollection c) {
      // InsertRange and Insert(object) add at the front, and AddRange appends; all go through
      // InnerList, so CollectionBase's OnInsert and OnValidate hooks are not called.
      InnerList.InsertRange(0, c);
    }
    public void Insert(object o) {
      // This resolves to Insert(int, object) below, because CollectionBase implements IList.Insert
      // explicitly.
      Insert(0, o);
    }
    public void Insert(int pos, object o) {
      InnerList.Insert(pos, o);
    }
    public void AddRange(ICollection c) {
      InnerList.AddRange(c);
    }
  }
}
