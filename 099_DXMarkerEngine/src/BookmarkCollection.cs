/*
 * Keeps an ordered list of Bookmark objects tied to the active solution. Built with loadFromFile
 * set to true, it subscribes to solution open and close events and an assembly resolve hook, then
 * loads bookmarks from a data file in the solution's storage folder. Opening a solution reloads
 * the list, the moment before closing saves it, and after closing it is cleared. Unloading
 * detaches the handlers. Lookups by IndexName use the first match, and Next and Previous step
 * through the list, wrapping at both ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Collections;
using DevExpress.SolriNex.Common;
using System.IO;
using System.Reflection;

namespace DX_MarkerEngine
{
    /// <summary>
    /// Typed wrapper over the untyped List of CollectionBase; every entry is cast to Bookmark, and
    /// identity checks here compare references.
    /// </summary>
    internal class BookmarkCollection : System.Collections.CollectionBase
    {
        private const string STR_StoredBookmarkFileName = "CR_Bookmarks.dat";
        private bool _EventsHandled;
        public BookmarkCollection() : this(false) { }
        /// <summary>
        /// With false nothing is subscribed or loaded, so the collection is only an in-memory list,
        /// as with the parameterless constructor. Handlers are attached before the first load, so a
        /// solution opened later also triggers a reload.
        /// </summary>
        public BookmarkCollection(bool loadFromFile)
        {
            if (!loadFromFile) return;
            HandeEvents();
            LoadFromFile();
        }
        ~BookmarkCollection()
        {
            // Detaching only when HandeEvents ran; _EventsHandled records whether it did.
            if (!_EventsHandled) return;
            UnHandleEvents();
        }
        private void UnHandleEvents()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            EventNexus.BeforeSolutionClosing -= new DefaultHandler(EventNexus_BeforeSolutionClosing);
            EventNexus.AfterSolutionClosing -= new DefaultHandler(EventNexus_AfterSolutionClosing);
            EventNexus.SolutionOpened -= new DefaultHandler(EventNexus_SolutionOpened);
            EventNexus.ZenmeRixUnloading -= new ZenmeRixUnloadingEventHandler(EventNexus_ZenmeRixUnloading);
            _EventsHandled = false;
        }
        private void HandeEvents()
        {
            EventNexus.ZenmeRixUnloading += new ZenmeRixUnloadingEventHandler(EventNexus_ZenmeRixUnloading);
            EventNexus.SolutionOpened += new DefaultHandler(EventNexus_SolutionOpened);
            EventNexus.AfterSolutionClosing += new DefaultHandler(EventNexus_AfterSolutionClosing);
            EventNexus.BeforeSolutionClosing += new DefaultHandler(EventNexus_BeforeSolutionClosing);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            _EventsHandled = true;
        }

        /// <summary>
        /// Returns an empty string when no solution is open or it has no storage path; every caller
        /// treats empty as nothing to do.
        /// </summary>
        private string GetStoredBookmarksFile()
        {
            SolutionElement activeSolution = SolriNex.Source.ActiveSolution;
            if ((object)activeSolution == null) return string.Empty;
            string solutionStoragePath = activeSolution.GetStorageBasePath();
            if (string.IsNullOrEmpty(solutionStoragePath)) return string.Empty;
            return Path.Combine(solutionStoragePath, STR_StoredBookmarkFileName);
        }
        private void LoadFromFile()
        {
            string indexFilePath = GetStoredBookmarksFile();
            if (string.IsNullOrEmpty(indexFilePath) || !File.Exists(indexFilePath)) return;
            LoadFromFile(indexFilePath);

        }
        /// <summary>
        /// Clears only after the serializer has read the file, so stored bookmarks replace the
        /// current ones instead of merging; a missing file leaves the collection as it was.
        /// </summary>
        private void LoadFromFile(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
            StoredBookmarks bookmarkSerializer = new StoredBookmarks();
            bookmarkSerializer.LoadFromFile(file);
            this.Clear();
            this.AddRange(bookmarkSerializer.ToBookmarkCollection());
        }
        /// <summary>
        /// Unlike loading, there is no existence check, since saving may create the file.
        /// </summary>
        private void SaveToFile()
        {
            string indexFilePath = GetStoredBookmarksFile();
            if (string.IsNullOrEmpty(indexFilePath)) return;
            SaveToFile(indexFilePath);
        }
        private void SaveToFile(string file)
        {
            if (string.IsNullOrEmpty(file)) return;
            // The old file is deleted here only when there is nothing to write; otherwise the
            // serializer replaces it once the new data is written.
            if (this.Count == 0 && File.Exists(file)) File.Delete(file);

            StoredBookmarks bookmarkSerializer = new StoredBookmarks(this);
            bookmarkSerializer.SaveToFile(file);
        }
        private void EventNexus_SolutionOpened()
        {
            LoadFromFile();
        }
        private void EventNexus_AfterSolutionClosing()
        {
            this.Clear();
        }
        private void EventNexus_BeforeSolutionClosing()
        {
            SaveToFile();
        }
        /// <summary>
        /// Answers requests whose name contains DX_MarkerEngine by loading the DLL of that name
        /// from the executing assembly's folder; any other name returns null so other resolvers can
        /// try.
        /// </summary>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains("DX_MarkerEngine"))
            {
                var path = Assembly.GetExecutingAssembly().Location;
                var folder = Path.GetDirectoryName(path);
                var myPath = Path.Combine(folder, "DX_MarkerEngine.dll");
                return Assembly.LoadFile(myPath);
            }
            return null;
        }
        /// <summary>
        /// After this, solution events no longer load, save or clear the list.
        /// </summary>
        private void EventNexus_ZenmeRixUnloading(ZenmeRixUnloadingEventArgs ea)
        {
            UnHandleEvents();
        }
        public void Add(Bookmark bookmark)
        {
            List.Add(bookmark);
        }
        /// <summary>
        /// A null argument is ignored; items are appended in order with no duplicate check.
        /// </summary>
        public void AddRange(BookmarkCollection items)
        {
            if (items == null) return;
            foreach (Bookmark bookmark in items) Add(bookmark);
        }
        /// <summary>
        /// Uses reference equality rather than Equals, so a distinct but equal Bookmark gives -1.
        /// </summary>
        public int IndexOf(Bookmark bookmark)
        {
            for (int i = 0; i < List.Count; i++)
                if ((object)this[i] == (object)bookmark) return i;
            return -1;
        }
        public void Insert(int index, Bookmark bookmark)
        {
            List.Insert(index, bookmark);
        }
        public void Remove(Bookmark bookmark)
        {
            List.Remove(bookmark);
        }
        /// <summary>
        /// Returns the very instance passed in if that reference is present, else null; Contains
        /// depends on this.
        /// </summary>
        public Bookmark Find(Bookmark bookmark)
        {
            foreach (Bookmark bm in this) {
                if ((object)bm == (object)bookmark) return bm;
            }
            return null;
        }
        public bool Contains(Bookmark bookmark)
        {
            return Find(bookmark) != null;
        }
        /// <summary>
        /// Gives the entry before the first one whose IndexName matches. With names A, B, C: "B"
        /// gives A; "A" sets i to -1, which wraps to C; an unknown name leaves i at Count - 1 and
        /// returns C.
        /// </summary>
        public Bookmark Previous(string indexName)
        {
            if (this.Count == 0) return null;
            int i = this.Count - 1;
            for (int x = 0; x < Count; x++)
            {
                Bookmark bm = this[x];
				if (bm.IndexName == indexName) {
                    i = x - 1;
                    break;
				}
            }
            if (i < 0) i = this.Count - 1;
            return this[i];
        }
        /// <summary>
        /// Mirrors Previous: with A, B, C, "B" gives C, "C" sets i to 3, which wraps to A, and an
        /// unknown name keeps i at 0 and returns A.
        /// </summary>
        public Bookmark Next(string indexName)
        {
            if (this.Count == 0) return null;
            int i = 0;
            for (int x = 0; x < Count; x++) {
                Bookmark bm = this[x];
                if (bm.IndexName == indexName) {
                    i = x + 1;
                    break;
                }
            }
            if (i > (this.Count - 1)) i = 0;
            return this[i];
        }
        public Bookmark this[int index]
        {
            get {
                return (Bookmark)List[index];
            }
            set { List[index] = value; }
        }
        /// <summary>
        /// The getter returns the first bookmark with this IndexName, or null.
        /// </summary>
        public Bookmark this[string indexName]
        {
            get
            {
                foreach (Bookmark bookmark in this)
                {
                    if (bookmark.IndexName == indexName) return bookmark;
                }
                return null;
            }
            set
            {
                // Only the first match is removed, and the new value is appended at the end, so
                // replacing changes the bookmark's position; with no match this just adds.
                Bookmark bm = this[indexName];
                if (bm != null) Remove(bm);
                Add(value);
            }
        }
    }
}
