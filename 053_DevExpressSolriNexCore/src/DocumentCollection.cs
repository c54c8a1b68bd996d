/*
 * Holds Document wrappers in order and can close all of them with one save option.
 */
using System.Collections;
using EnvDTE;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.Core
{
    public class DocumentCollection : CollectionBase
    {
        public void Add(Document doc)
        {
            List.Add(doc);
        }
        public bool Contains(Document doc)
        {
            return List.Contains(doc);
        }
        public int IndexOf(Document doc)
        {
            return List.IndexOf(doc);
        }
        public void Insert(int index, Document doc)
        {
            List.Insert(index, doc);
        }
        public void Remove(Document doc)
        {
            List.Remove(doc);
        }
        public void CloseAll()
        {
            // Uses the prompt option, so the user is asked about unsaved changes for each
            // document.
            CloseAll(vsSaveChanges.vsSaveChangesPrompt);
        }
        public void CloseAll(vsSaveChanges option)
        {
            // Closing runs from the last index down. If closing a document removes it from this
            // list, the indices still to be visited stay valid.
            for (int count = List.Count - 1; count >= 0; --count)
                this[count].Close(option);
        }
        #region Public Properties
        public Document this[int index]
        {
            // Casts with as, so an entry that is not a Document reads as null.
            get { return (List[index] as Document); }
        }
        #endregion
    }
}
