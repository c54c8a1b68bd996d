/*
 * Holds ClosedFileLid links in a CollectionBase and owns them: removing an item, or clearing the
 * collection, disposes the links and so releases any buffer edit points they hold. The Add
 * overloads build links from a range, a type and a propagation, with an optional affix or
 * nav-field flag. Find and Contains look items up by reference or by their current Range. Ranges
 * returns a snapshot of every link's range.
 */
using System.Collections;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace ElmeLix
{
    public class ClosedFileLidCollection : CollectionBase
    {
        public int Add(ClosedFileLid link)
        {
            // A null link is ignored, and -1 is returned instead of an index.
            if (link == null) return -1;
            return List.Add(link);
        }

        public int Add(SourceRange range, LinkType type, Propagation propagation)
        {
            return Add(range, type, propagation, false, null);
        }

        public int Add(SourceRange range, LinkType type, Propagation propagation, LinkedIdentifierAffix affix)
        {
            return Add(range, type, propagation, false, affix);
        }

        public int AddNavField(SourceRange range, LinkType type)
        {
            // A nav field is always given Descending propagation, which matches what the
            // ClosedFileLid constructor enforces.
            return Add(range, type, Propagation.Descending, true, null);
        }

        private int Add(SourceRange range, LinkType type, Propagation propagation, bool isNavField, LinkedIdentifierAffix affix)
        {
            ClosedFileLid link = new ClosedFileLid(range, type, propagation, isNavField);
            // The affix is stored on the link so that a later InsertAffix can insert it.
            link.Affix = affix;
            return List.Add(link);
        }

        public int IndexOf(ClosedFileLid link)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // This compares references, so a different link with the same range is not a
                // match.
                if (this[i] == link) return i;
            }
            return -1;
        }

        public void Insert(int index, ClosedFileLid link)
        {
            if (link == null) return;
            List.Insert(index, link);
        }

        public void Insert(int index, SourceRange range, LinkType type, Propagation propagation)
        {
            ClosedFileLid link = new ClosedFileLid(range, type, propagation);
            List.Insert(index, link);
        }

        public void Remove(ClosedFileLid link)
        {
            List.Remove(link);
        }

        public bool Contains(SourceRange range)
        {
            return Find(range) != null;
        }

        public ClosedFileLid Find(ClosedFileLid link)
        {
            foreach (ClosedFileLid cfLink in this)
            {
                if (cfLink == link) return cfLink;
            }

            return null;
        }

        public ClosedFileLid Find(SourceRange range)
        {
            foreach (ClosedFileLid link in this)
            {
                // For bound links Range reflects the current edit point positions, so a match
                // depends on edits made since binding; the first match wins.
                if (link.Range == range) return link;
            }

            return null;
        }

        public SourceRangeCollection Ranges
        {
            get { return GetRanges(); }
        }

        public ClosedFileLid this[int index]
        {
            get { return (ClosedFileLid)List[index]; }
            set { List[index] = value; }
        }

        private SourceRangeCollection GetRanges()
        {
            // The collection is built with no document, and each entry copies a link's Range at
            // the time of the call.
            SourceRangeCollection ranges = new SourceRangeCollection((TextDocument)null);

            for (int i = 0, n = Count; i < n; i++)
            {
                ranges.Add(this[i].Range);
            }
            return ranges;
        }

        private void DisposeItems()
        {
            for (int i = 0, n = Count; i < n; i++)
            {
                this[i].Dispose();
            }
        }

        protected override void OnClear()
        {
            // CollectionBase.Clear does not call OnRemove, so every item is disposed here before
            // the base clears the list.
            DisposeItems();
            base.OnClear();
        }

        protected override void OnRemove(int index, object value)
        {
            // This runs for Remove and RemoveAt and disposes the link before it leaves the list.
            ClosedFileLid link = value as ClosedFileLid;
            if (link != null)
                link.Dispose();
            base.OnRemove(index, value);
        }
    }
}
