/*
 * Persists bookmarks by copying each one into a serializable snapshot and writing the list with
 * BinaryFormatter. A snapshot holds the index name, the file name and a source range that is
 * either a point or a selection. Loading reads the file back through a binder that admits only a
 * few types, then rebuilds live bookmarks. A bookmark is tied to an open document whose name
 * matches, and otherwise is a detached bookmark carrying the stored range. Errors during save or
 * load are swallowed.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DX_MarkerEngine
{
    /// <summary>
    /// BinaryFormatter writes the three public fields, so SourceRange must itself be serializable;
    /// the binder admits it as a parser-assembly type.
    /// </summary>
    [Serializable]
    class StoredBookmark
    {
        public string Index;
        public string FileName;
        public SourceRange Selection;

        public StoredBookmark()
        {
        }

        public StoredBookmark(Bookmark bookmark)
        {
            AssingFromBookmark(bookmark);
        }

        public void AssingFromBookmark(Bookmark bookmark)
        {
            Index = bookmark.IndexName;
            FileName = bookmark.FileName;
            // Without a selection the range is a point at line/offset; with one, it is built from
            // line/offset plus anchor line/offset.
            if (!bookmark.HasSelection)
                Selection = new SourceRange(bookmark.Line, bookmark.Offset);
            else
                Selection = new SourceRange(
                    bookmark.Line, bookmark.Offset, 
                    bookmark.AnchorLine, bookmark.AnchorOffset);
        }

        public Bookmark ToBookMark()
        {
            // Matching is by exact equality of the document's Name with the stored FileName; the
            // first match wins.
            foreach (TextDocument document in SolriNex.Documents.AllTextDocuments)
            {
                if (document.Name == FileName)
                {
                    // An open document gets a bookmark at Selection.Start only, so a stored anchor
                    // is not passed on here; Invalidate is called before it is returned.
                    Bookmark result = new Bookmark(Index, document, Selection.Start);
                    result.Invalidate();
                    return result;
                }
            }
            // When no open document matched, the bookmark keeps the file name and the full range,
            // and is flagged as having a selection whenever the range is not a point.
            return new Bookmark(Index, FileName, Selection, Selection.IsPoint == false);
        }
    }

    [Serializable]
    class StoredBookmarks : System.Collections.CollectionBase
    {
        public StoredBookmarks()
        {
        }

        public StoredBookmarks(BookmarkCollection bookmarks)
        {
            AssignFromBookmarks(bookmarks);
        }

		#region Custom Methods
		/// <summary>
		/// Adds an StoredBookmark to the end of the StoredBookmarks.
		/// </summary>
		/// <param name="item">The StoredBookmark to be added to the end of the StoredBookmarks.</param>
		/// <returns>The index at which the new StoredBookmark was added.</returns>
		/// <seealso cref="StoredBookmarks.AddRange"/>
		public int Add(StoredBookmark item)
		{
			// Goes to InnerList directly, bypassing the CollectionBase OnInsert/OnValidate hooks,
			// which the indexer's setter does run through List.
			return InnerList.Add(item);
        }

        public void AddRange(StoredBookmarks items)
        {
            if (items == null) 
                return;
            foreach (StoredBookmark item in items)
            {
                this.Add(item);
            }
        }

        public void AssignFromBookmarks(BookmarkCollection bookmarks)
        {
            if (bookmarks == null) 
                return;
            foreach (Bookmark item in bookmarks)
            {
                this.Add(new StoredBookmark(item));
            }
        }

        public BookmarkCollection ToBookmarkCollection()
        {
            BookmarkCollection result = new BookmarkCollection();
            foreach (StoredBookmark item in this)
            {
                Bookmark bookmark = item.ToBookMark();
                if (bookmark != null)
                    result.Add(bookmark);
            }
            return result;
        }


        public void SaveToFile(string file)
        {
            if (string.IsNullOrEmpty(file))
                return;
            // An empty collection writes nothing, so a file saved earlier stays as it was.
            if (this.Count == 0)
                return;
            // The data is written to a temporary file first; if serialization fails, the old file
            // is kept.
            string tempFile = file + ".tmp";
            try
            {
                using (System.IO.FileStream stream = new System.IO.FileStream(tempFile, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					formatter.Serialize(stream, this);
                }
                // File.Move does not overwrite an existing target, so the old file is deleted just
                // before the move.
                if (System.IO.File.Exists(file))
                    System.IO.File.Delete(file);
                System.IO.File.Move(tempFile, file);
            }
            catch (Exception ex)
            {
                // Any failure removes the partial temporary file; the exception is swallowed and
                // the caller gets no signal.
                if (System.IO.File.Exists(tempFile))
                    System.IO.File.Delete(tempFile);
            }
        }

        public void LoadFromFile(string file)
        {
            if (string.IsNullOrEmpty(file)) 
                return;
            // A missing file returns before Clear, which leaves the current contents untouched.
            if (!System.IO.File.Exists(file)) 
                return;
            StoredBookmarks loaded = new StoredBookmarks();
            try
            {
                using (System.IO.FileStream stream = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					// The binder limits which types the stream may create; an unexpected type
					// throws inside Deserialize and lands in the catch below.
					formatter.Binder = new StoredBookmarksBinder();
					loaded = (StoredBookmarks)(formatter.Deserialize(stream));
				}
            }
            catch (Exception ex)
            {
            }
            // This also runs after a failed read, when loaded is still the empty instance, so a
            // corrupt or rejected file empties the collection.
            this.Clear();
            this.AddRange(loaded);
        }
		#endregion

		/// <summary>
		/// Represents the entry at the specified index of the StoredBookmark.
		/// </summary>
		/// <param name="index">The zero-based index of the entry to locate in the collection.</param>
		/// <value>The entry at the specified index of the collection.</value>
		/// <remarks>
		/// <para>The <paramref>index</paramref> must be a valid index of the collection.</para>
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException"><paramref>index</paramref> is outside the valid range of indexes for the collection.</exception>
		public StoredBookmark this[int index]
		{
			get { return ((StoredBookmark)(List[index])); }
			set { List[index] = value; }
		}

		/// <summary>
		/// Restricts deserialization to the types a stored bookmark file is made of.
		/// </summary>
		private sealed class StoredBookmarksBinder : System.Runtime.Serialization.SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				string simpleName = new System.Reflection.AssemblyName(assemblyName).Name;
				System.Reflection.Assembly ownAssembly = typeof(StoredBookmarks).Assembly;
				System.Reflection.Assembly parserAssembly = typeof(SourceRange).Assembly;
				Type type = null;
				// From this assembly, only StoredBookmarks and StoredBookmark pass. From the
				// parser assembly, any name that resolves passes. From any other assembly, only
				// ArrayList passes, the list CollectionBase keeps its items in.
				if (simpleName == ownAssembly.GetName().Name)
				{
					if (typeName == typeof(StoredBookmarks).FullName)
						type = typeof(StoredBookmarks);
					else if (typeName == typeof(StoredBookmark).FullName)
						type = typeof(StoredBookmark);
				}
				else if (simpleName == parserAssembly.GetName().Name)
					type = parserAssembly.GetType(typeName, false);
				else if (typeName == typeof(System.Collections.ArrayList).FullName)
					type = typeof(System.Collections.ArrayList);
				// A rejected or unresolved name throws SerializationException, which LoadFromFile
				// catches.
				if (type == null)
					throw new System.Runtime.Serialization.SerializationException("Unexpected type in stored bookmarks: " + typeName);
				return type;
			}
		}
	}
}
