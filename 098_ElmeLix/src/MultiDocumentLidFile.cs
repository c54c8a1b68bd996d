/*
 * Tracks the linked identifiers of one source file inside a multi-document container, keeping two
 * views of them. A ClosedFileLidCollection, created in the constructor, records each link's range,
 * type, propagation, affix and nav-field flag. A LinkedIdentifierList is built from it only when
 * the file's text document is open and has linked-identifier storage. Commit, InsertAffix and
 * buffer-change events take the live list when it exists, and otherwise edit the file through a
 * text buffer or shift the closed ranges themselves. When the closed collection becomes empty, the
 * parent container is asked to drop this entry.
 */
using System;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace ElmeLix
{
  class MultiDocumentLidFile
  {
    /// <summary>
    /// Owning container: RemoveStorage is called on it, its Commiting flag gates buffer events, and
    /// it is handed to each new live list.
    /// </summary>
    private MultiDocumentLidContainer _Parent;
    private SourceFile _FileNode;
    /// <summary>
    /// Per-link records kept in the same order as the live list, so TransformToClosedLinks,
    /// RemoveLink(int) and UpdateRanges can match them by index.
    /// </summary>
    private ClosedFileLidCollection _ClosedIdentifierCollection;
    /// <summary>
    /// Null until GetLinkedIdentifierList finds an open document with storage, and set back to null
    /// by ClearLinkedIdentifiersList.
    /// </summary>
    private LinkedIdentifierList _LinkedIdentifierList;

    public MultiDocumentLidFile(MultiDocumentLidContainer parent, SourceFile fileNode)
    {
      _Parent = parent;
      _FileNode = fileNode;
      _ClosedIdentifierCollection = new ClosedFileLidCollection();
    }

    // Return null if not opened in session
    private TextDocument GetTextDocument(string path)
    {
      if (path == null || path.Length == 0)
        return null;

      TextDocument document = SolriNex.Documents.Get(path) as TextDocument;
      if (document != null)
        return document;

      return null;
    }

    // Return null if not opened in session
    private TextDocument GetTextDocument(SourceFile fileNode)
    {
      // A node whose Document exists but is not a TextDocument yields null, with no lookup by
      // name; only a missing Document falls back to the session lookup by file name.
      IDocument document = fileNode.Document;
      if (document == null)
        return GetTextDocument(fileNode.Name);

      return document as TextDocument;
    }


    // Return null if file not opened
    private ITextBuffer GetTextBuffer(string path)
    {
      if (path == null || path.Length == 0)
        return null;

      // Looks up an already open buffer only; unlike OpenTextBuffer it never opens the file.
      return SolriNex.TextBuffers[path];
    }

    private ITextBuffer GetTextBuffer(SourceFile fileNode)
    {
      return GetTextBuffer(fileNode.Name);
    }

    // Opens file in VS if not opened and returns TextBuffer
    private ITextBuffer OpenTextBuffer(string path)
    {
      if (path == null || path.Length == 0)
        return null;

      return SolriNex.TextBuffers.Open(path);
    }

    private void ChangeTextDocument(TextDocument document, string linkText)
    {
      if (document == null || linkText == null)
        return;

      // Builds the live list if needed; if none can be built, UpdateLinks returns at once and no
      // text is changed.
      GetLinkedIdentifierList(_FileNode);
      UpdateLinks(linkText);
    }

    /// <summary>
    /// Called when the links cannot be propagated since the engine has no link list.
    /// </summary>
    private void ChangeFile(string linkText) 
    {
      // An open document takes the live-link path; otherwise every closed range is rewritten in
      // the file through a text buffer.
      TextDocument document = GetTextDocument(_FileNode);
      if (document != null)
      {
        ChangeTextDocument(document, linkText);
        return;
      }
      
      SourceRangeCollection ranges = _ClosedIdentifierCollection.Ranges;

      if (ranges == null)
        return;

      // Ranges are passed in collection order, and each one becomes one FileChange carrying the
      // same text.
      SourceRange[] orderedRanges = ranges.ToArray();

      // File is not a Document, so we have to call the file changing API
      ChangeFileOnDisk(_FileNode.Name, orderedRanges, linkText);      
      // After the file edit each lid refreshes its range, and then the file node is invalidated.
      foreach (ClosedFileLid closedLid in _ClosedIdentifierCollection)
        closedLid.UpdateRange();

      _FileNode.Invalidate();      
    }

    private void InsertAffixForClosedLids()
    {
      if (_ClosedIdentifierCollection == null)
        return;

      TextDocument document = GetTextDocument(_FileNode);
      if (document != null)
      {
        GetLinkedIdentifierList(_FileNode);
        _LinkedIdentifierList.InsertAffix();
      }
      else
      {
        // Closed file: open a buffer and bind every lid to it before inserting affixes, so that
        // each insertion runs against a bound buffer.
        ITextBuffer buffer = OpenTextBuffer(_FileNode.Name);
        if (buffer == null)
          return;

        BindClosedLinks(buffer);
        foreach (ClosedFileLid lid in _ClosedIdentifierCollection)
          lid.InsertAffix(buffer);
      }

      foreach (ClosedFileLid closedLid in _ClosedIdentifierCollection)
        closedLid.UpdateRange();

      _FileNode.Invalidate();
    }

    private FileChangeCollection GetFileChanges(string path, SourceRange[] ranges, string text)
    {
      FileChangeCollection fileChanges = new FileChangeCollection();

      // Empty or null ranges, or null text, give an empty collection; e.g. three ranges and text
      // "x" give three changes that each put "x" into one range.
      if (ranges == null || ranges.Length == 0 || text == null)
        return fileChanges;

      int count = ranges.Length;
      for (int i = 0; i < count; i++)
      {
        FileChange change = new FileChange(path, ranges[i], text);
        fileChanges.Add( change );
      }

      return fileChanges;
    }

    private FileSourceRangeCollection ChangeFileOnDisk(string path, SourceRange[] ranges, string text)
    {
      // With no buffer, an empty collection is returned and the file is left as it is.
      ITextBuffer buffer = OpenTextBuffer(path);

      if (buffer == null)
        return new FileSourceRangeCollection();

      // Lids are bound to the buffer before the change is applied.
      BindClosedLinks(buffer);
      FileChangeCollection fileChanges = GetFileChanges(path, ranges, text);
      return SolriNex.File.ChangeFile(path, fileChanges);
    }

    private void RemoveStorageIfNeeded()
    {
      if (_ClosedIdentifierCollection.Count == 0)
        RemoveStorage();
    }

    private void RemoveStorage()
    {
      _Parent.RemoveStorage(this);
    }

    /// <summary>
    /// Copies each live link's range to the closed lid at the same index; the collection must hold
    /// at least as many entries as the list has links.
    /// </summary>
    private void TransformToClosedLinks()
    {
      int i = 0;
      foreach (ILinkedIdentifier link in _LinkedIdentifierList)
        _ClosedIdentifierCollection[i++].Range = link.Range;
    }

    private void UpdateRanges(FileSourceRangeCollection fileRanges)
    {
      // Applied only when the counts match, since ranges are paired by index.
      if (fileRanges == null || fileRanges.Count != _ClosedIdentifierCollection.Count)
        return;

      for (int i = 0; i < fileRanges.Count; i++)
        _ClosedIdentifierCollection[i].Range = fileRanges[i].Range;
    }

    private void DeleteClosedLinksInRange(SourceRange range)
    {
      if (range.IsEmpty)
        return;

      int count = _ClosedIdentifierCollection.Count;
      // Walks backwards so RemoveAt does not shift entries not yet visited; only lids lying wholly
      // inside the range are removed.
      for (int i = count - 1; i >= 0; i--)
      {
        if (range.Contains(_ClosedIdentifierCollection[i].Range))
        {
          _ClosedIdentifierCollection.RemoveAt(i);
        }
      }

      RemoveStorageIfNeeded();
    }

    private void BindClosedLinks(ITextBuffer buffer)
    {
      if (buffer == null || _ClosedIdentifierCollection == null)
        return;

      int count = _ClosedIdentifierCollection.Count;

      for (int i = 0; i < count; i++)
        _ClosedIdentifierCollection[i].BindToBuffer(buffer);
    }

    private void UnbindClosedLinks()
    {
      if (_ClosedIdentifierCollection == null)
        return;

      int count = _ClosedIdentifierCollection.Count;

      for (int i = 0; i < count; i++)
        _ClosedIdentifierCollection[i].RemoveBinding();
    }


    // Return null if not opened in session
    private ILinkedIdentifierStorage GetLinkedIdentifierStorage(TextDocument document)
    {
      return SolriNex.LinkedIdentifiers.GetStorage(document);
    }

    private LinkedIdentifierList GetLinkedIdentifierList(SourceFile fileNode)
    {
      // Cached once built; when no document or storage is found, null is returned without caching,
      // so a later call tries again.
      if (_LinkedIdentifierList != null)
        return _LinkedIdentifierList;

      TextDocument document = GetTextDocument(fileNode);
      if (document == null)
        return null;

      ILinkedIdentifierStorage storage = GetLinkedIdentifierStorage(document);
      if (storage == null)
        return null;

      _LinkedIdentifierList = CreateLinkedIdentifiers(storage);
      return _LinkedIdentifierList;
    }

    private LinkedIdentifierList CreateLinkedIdentifiers(ILinkedIdentifierStorage storage)
    {
      // Adds one link per closed lid in collection order, which keeps the list and the collection
      // aligned by index; the affix is copied only when Add returns a LinkedIdentifier.
      LinkedIdentifierList list = storage.NewList(LinkedIdentifierListOptions.None) as LinkedIdentifierList;

      if (list == null)
        return null;

      list.MultiDocumentContainer = _Parent;

      int count = _ClosedIdentifierCollection.Count;
      for (int i = 0; i < count; i++)
      {
        ClosedFileLid lid = _ClosedIdentifierCollection[i];
        LinkedIdentifier linkId = list.Add(lid.Range, lid.Type, lid.Propagation, lid.IsNavField) as LinkedIdentifier;

        if (linkId != null)
          linkId.Affix = lid.Affix;
      }

      return list;
    }

    private void ClearLinkedIdentifiersList()
    {
      _LinkedIdentifierList = null;
    }

    private void UpdateLinks(string linkText)
    {
      if (_LinkedIdentifierList == null)
        return;

      foreach (ILinkedIdentifier identifier in _LinkedIdentifierList)
      {
        LinkedIdentifier link = identifier as LinkedIdentifier;

        // Links already holding the text are skipped, so only differing links receive the
        // propagation.
        if (link != null && link.Text != linkText)
          link.ReceivePropagation(linkText);
      }

      _FileNode.Invalidate();
    }

    private int FindLink(ILinkedIdentifier link)
    {
      if (link == null)
        return -1;

      if (_LinkedIdentifierList == null)
        return -1;

      int i = 0;
      // Matches by reference; the position gives the index of the matching closed lid for
      // RemoveLink.
      foreach (ILinkedIdentifier id in _LinkedIdentifierList)
      {
        if (id == link)
          return i;

        i++;
      }

      return -1;
    }

    private bool IsClosed()
    {
      // Counts as closed when there is no file node or its project reports IsClosed.
      if (_FileNode == null)
        return true;

      ProjectElement project = _FileNode.Project;

      if (project != null && project.IsClosed)
        return true;

      return false;
    }

    private bool IsActiveDocument(SourceFile fileNode)
    {
      if (fileNode == null)
        return false;

      TextDocument doc = SolriNex.Documents.ActiveTextDocument;

      if (doc == null)
        return false;

      // Case-insensitive comparison of the active document's full name with the node name.
      return String.Compare(doc.FullName, fileNode.Name, true) == 0;
    }

    private void Add(SourceRange range, LinkType type, Propagation propagation, LinkedIdentifierAffix affix, bool isNavField)
    {
      // For the active file the link is also added to the live list; if no list can be obtained
      // the method returns before anything is recorded in the closed collection.
      if (IsActiveDocument(this.FileNode))
      {
        LinkedIdentifierList linkedIdentifierList = GetLinkedIdentifierList(this.FileNode);

        if (linkedIdentifierList == null)
          return;

        LinkedIdentifier identifier = linkedIdentifierList.Add( range, type, propagation, isNavField) as LinkedIdentifier;
        if (identifier != null)
          identifier.Affix = affix;
      }

      // Nav fields are recorded by range and type alone.
      if (isNavField)
        _ClosedIdentifierCollection.AddNavField(range, type);
      else
        _ClosedIdentifierCollection.Add(range, type, propagation, affix);
    }

    private void HandleDeletion(TextBufferChangedEventArgs ea)          
    {
      // Lids inside the deleted text are removed first; the remaining unbound ranges are then
      // shifted by a one-step history of the deletion.
      DeleteClosedLinksInRange(ea.DeletionRange);

      DocumentHistory history = new DocumentHistory();
      history.Delete(ea.DeletionRange);
      UpdateClosedFileLinks(history.Current);
    }

    private void HandleReplacement(TextBufferChangedEventArgs ea)
    {
      DeleteClosedLinksInRange(ea.DeletionRange);

      // A replacement is recorded as a deletion followed by an insertion, in that order, before
      // the ranges are transformed.
      DocumentHistory history = new DocumentHistory();
      history.Delete(ea.DeletionRange);
      history.Insert(ea.InsertionRange);
      UpdateClosedFileLinks(history.Current);
    }

    private void HandleInsertion(TextBufferChangedEventArgs ea)
    {
      DocumentHistory history = new DocumentHistory();
      history.Insert(ea.InsertionRange);
      UpdateClosedFileLinks(history.Current);
    }

    private void UpdateClosedFileLinks(DocumentHistorySlice slice)
    {
      if (slice == null || _ClosedIdentifierCollection == null)
        return;

      int lidCount = _ClosedIdentifierCollection.Count;
      for (int i = 0; i < lidCount; i++)
      {        
        ClosedFileLid lid = _ClosedIdentifierCollection[i];        
        // Lids bound to a buffer are skipped; only unbound ranges are moved by the slice.
        if (!lid.HasBinding)
          lid.Range = slice.Transform(lid.Range);
      }
    }


    // --------------------- == Public Methods == ---------------------------------

    public void Add(SourceRange range)
    {
      // Defaults to a simple link with instance-name propagation and no affix.
      Add(range, LinkType.Simple, Propagation.InstanceNames);
    }

    public void Add(SourceRange range, LinkType type, Propagation propagation)
    {
      Add(range, type, propagation, null, false);
    }

    public void Add(SourceRange range, LinkType type, Propagation propagation, LinkedIdentifierAffix affix)
    {
      Add(range, type, propagation, affix, false);
    }

    public void AddNavField(SourceRange range, LinkType type)
    {
      Add(range, type, Propagation.None, null, true);
    }

    public void InsertAffix()
    {
      // The live list inserts affixes itself; otherwise the closed-file path opens a buffer or
      // uses the document.
      if (_LinkedIdentifierList != null)
        _LinkedIdentifierList.InsertAffix();
      else
        InsertAffixForClosedLids();
    }

    public void Activate()
    {
      // Builds and caches the live list when the document and storage are available.
      GetLinkedIdentifierList(_FileNode);
    }

    public void Clear()
    {
      // Clears both views; the resulting empty collection then removes this entry from the parent.
      if (_LinkedIdentifierList != null)
      {
        _LinkedIdentifierList.Clear();
        ClearLinkedIdentifiersList();
      }

      if (_ClosedIdentifierCollection != null)
        _ClosedIdentifierCollection.Clear();

      RemoveStorageIfNeeded();
    }

    public void Commit(string linkText)
    {
      if (linkText == null)
        return;

      // With no live list, ChangeFile tries the open document first and falls back to a change in
      // the file.
      if (_LinkedIdentifierList != null)
        UpdateLinks(linkText);
      else
        ChangeFile(linkText);      
    }

    public void CloseDocument(bool saved)
    {
      // A saved close copies live ranges into the closed lids; an unsaved close keeps the earlier
      // closed ranges, and either way the live list is dropped.
      if (saved)
        TransformToClosedLinks();

      ClearLinkedIdentifiersList();
    }

    public void ChangeTextBuffer(TextBufferChangedEventArgs ea)
    {
      // Only events for this file are handled, compared by name without regard to case.
      if (ea.TextBuffer == null || String.Compare(ea.TextBuffer.FullName, _FileNode.Name, true) != 0)
        return;

      if (_LinkedIdentifierList != null)
        return;

      // Edits made while the parent is committing are ignored, and only Delete, Replace and Paste
      // change types move ranges.
      if (_Parent != null && _Parent.Commiting)
        return;

      if (ea.TextChangeType == TextChangeType.Delete)
        HandleDeletion(ea);
      else if (ea.TextChangeType == TextChangeType.Replace)
        HandleReplacement(ea);
      else if (ea.TextChangeType == TextChangeType.Paste)
        HandleInsertion(ea);
    }

    public void RemoveTextBuffer(TextBufferRemovedEventArgs ea)
    {
      if (ea.TextBuffer == null || String.Compare(ea.TextBuffer.FullName, _FileNode.Name, true) != 0)
        return;

      // The live list unbinds its own links when it is removed.
      if (_LinkedIdentifierList != null)
        return; // list will UnbindLinks when removed

      UnbindClosedLinks();
    }

    public void ClearNavFields()
    {
      if (_LinkedIdentifierList != null)
      {
        int listCount = _LinkedIdentifierList.Count;
        // Iterates backwards so removals do not skip the next entry. Removing the last but one
        // field disposes a list that allows no single link, which empties it.
        for (int i = listCount - 1; i >= 0; i--)
        {
          if (i < _LinkedIdentifierList.Count && _LinkedIdentifierList[i].IsNavField)
            _LinkedIdentifierList.Remove(_LinkedIdentifierList[i]);
        }

        if (_LinkedIdentifierList != null && _LinkedIdentifierList.Count == 0)
          ClearLinkedIdentifiersList();
      }

      // Closed nav fields are removed back to front for the same index reason.
      if (_ClosedIdentifierCollection != null)
      {
        int closedCount = _ClosedIdentifierCollection.Count;
        for (int i = closedCount - 1; i >= 0; i--)
        {
          if (_ClosedIdentifierCollection[i].IsNavField)
            _ClosedIdentifierCollection.RemoveAt(i);
        }
        if (_ClosedIdentifierCollection.Count == 0)
          _ClosedIdentifierCollection.Clear();
      }

      RemoveStorageIfNeeded();
    }

    /// <summary>
    /// The specified link was deleted, so we need to delete it's corresponding ClosedFileLid (if it's still open)
    /// </summary>
    public void RemoveLink(int linkIndex)
    {
      // Indexes outside 0..Count-1 are ignored; the index is the link's position in the live list.
      if (_ClosedIdentifierCollection == null || linkIndex < 0 || linkIndex > _ClosedIdentifierCollection.Count - 1)
        return;

      _ClosedIdentifierCollection.RemoveAt(linkIndex);
      RemoveStorageIfNeeded();
    }

    /// <summary>
    /// The specified link was deleted, so we need to delete it's corresponding ClosedFileLid (if it's still open)
    /// </summary>
    public void RemoveLink(ILinkedIdentifier link)
    {
      RemoveLink(FindLink(link));
    }

    public void RemoveIfClosed()
    {
      // Drops this entry from the parent once the file node is gone or its project is closed.
      if (IsClosed())
        RemoveStorage();
    }

    // --------------------- == Public Properties == ------------------

    public MultiDocumentLidContainer Parent 
    {
      get { return _Parent; }
    }

    public SourceFile FileNode
    {
      get { return _FileNode; }
    }

    public SourceRangeCollection Ranges
    {
      get 
      {
        // Returns the closed collection's ranges, which stay available while the document is
        // closed.
        if (_ClosedIdentifierCollection == null)
          return null;

        return _ClosedIdentifierCollection.Ranges;
      }
    }

    public ILinkedIdentifierList LinkList
    {
      // Null unless the live list has been built and not cleared.
      get { return _LinkedIdentifierList; }
    }
  }
}
