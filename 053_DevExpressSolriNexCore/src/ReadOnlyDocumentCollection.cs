/*
 * Read-only snapshot of the documents copied from the given collection at construction, indexed as
 * Document.
 */
using System.Collections;

namespace DevExpress.SolriNex.Core
{
    public class ReadOnlyDocumentCollection : ReadOnlyCollectionBase
    {
        internal ReadOnlyDocumentCollection(ICollection docs)
        {
            InnerList.AddRange(docs);
        }

        public Document this[int index]
        {
            get { return  InnerList[index] as Document; }
        }
    }
}
