/*
 * Extends CollectionBase with range and front inserts that write InnerList directly, so
 * CollectionBase's OnInsert and OnValidate hooks are not called.
 */
using System.Collections;

namespace DevExpress.ZenmeRix.Installer
{
    public class CollectionBaseWithInsertRange : System.Collections.CollectionBase
    {
        /// <summary>
        /// Inserts the whole collection at the front, ahead of existing items.
        /// </summary>
        public void InsertRange(ICollection c)
        {
            this.InnerList.InsertRange(0, c);
        }
        public void Insert(object o)
        {
            Insert(0, o);
        }
        public void Insert(int pos, object o)
        {
            InnerList.Insert(pos, o);
        }
        public void AddRange(ICollection c)
        {
            this.InnerList.AddRange(c);
        }
    }
}
