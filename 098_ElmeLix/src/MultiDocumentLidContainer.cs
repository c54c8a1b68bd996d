/*
 * Groups linked identifiers that span several source files into one container, with one
 * MultiDocumentLidFile storage per SourceFile in a hashtable and an ordered list of the same keys.
 * Every document lookup first goes through GetFileNode, which maps to the disk version of a file
 * so opened and closed nodes reach the same key; misc-project documents fall back to a
 * case-insensitive name match and are re-keyed. Commit undoes the leading link-change undo units
 * for the edited link and writes the pre-rollback link texts back. It then asks every storage to
 * commit the new text inside one multi-file compound action, and finally raises ContainterCommit.
 * Next/previous navigation walks the ordered list, optionally wrapping, and removing the last
 * storage makes the parent plugin drop the container.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Undo;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.SolriNex.Diagnostics.UserInterface;

namespace ElmeLix
{
	class MultiDocumentLidContainer : IMultiDocumentLinkedIdentifierContainter
	{
		const string STR_MultifileLinkedIdentifiers = "Multi-file linked identifiers.";

		MultiDocumentLidEnginePlugIn _Parent;
		string _ID;
		/// <summary>
		/// Keyed by SourceFile (the disk version where one exists) with MultiDocumentLidFile
		/// values; created lazily by FileStorages and set back to null by Clear.
		/// </summary>
		Hashtable _FileStorages;
		/// <summary>
		/// Holds the same keys as _FileStorages in the order each file received its first range;
		/// navigation depends on this order, so re-keying and removal must update both collections
		/// together.
		/// </summary>
		ArrayList _FilesIndex;
		/// <summary>
		/// True only while Commit runs the rollback and the storage commits; Commit and InsertAffix
		/// return at once while it is set.
		/// </summary>
		bool _Commiting;
		ITextBufferLock _TextBufferLock;

		/// <summary>
		/// Chains to the main constructor with an empty ID.
		/// </summary>
		public MultiDocumentLidContainer(MultiDocumentLidEnginePlugIn parent) : this(parent, string.Empty) { }

		public MultiDocumentLidContainer(MultiDocumentLidEnginePlugIn parent, string id)
		{
			_Parent = parent;
			_ID = id;
		}

		public string ID
		{
			get { return _ID; }
		}

		/// <summary>
		/// Creates the table on first access; members that read _FileStorages directly treat null
		/// as having no storages instead of creating one.
		/// </summary>
		public Hashtable FileStorages
		{
			get 
			{
				if (_FileStorages == null)
					_FileStorages = new Hashtable();
				return _FileStorages; 
			}
		}

		ArrayList FilesIndex
		{
			get
			{
				if (_FilesIndex == null)
					_FilesIndex = new ArrayList();
				return _FilesIndex;
			}
		}

		public bool Commiting { get { return _Commiting; } }

		/// <summary>
		/// Trys to find already opend version of the file
		/// </summary>
		/// <param name="fileNode"></param>
		/// <returns></returns>
		private SourceFile GetFileNode(SourceFile fileNode)
		{
			// Null passes straight through, so callers must still check the result.
			if (fileNode == null)
				return fileNode;
			
			ProjectElement fileProject = fileNode.Project;
			if (fileProject != null)
			{
				// this node might represent already opened node;
				// we need to find disk version of the file,
				// otherwise Dictionary won't be able to find it
				SourceFile diskFile = fileProject.FindDiskFile(fileNode);
				// When no disk file is found the given node is kept, so that node itself becomes
				// the key.
				if (diskFile != null)
					fileNode = diskFile;
			}
			return fileNode;
		}
		
		private SourceFile GetFileNode(TextDocument document)
		{
			SourceFile fileNode = document.FileNode;
			return GetFileNode(fileNode);
		}
		
		/// <summary>
		/// Finds file storage for opened and saved file by document.
		/// Declared as private because it shouldn't be used outside of this class,
		/// because works only for closed and saved documents.
		/// It's to complex to track opening for all documents.
		/// </summary>
		/// <param name="document">document that implies file container</param>
		/// <returns>files container</returns>
		private MultiDocumentLidFile GetFileStorage(TextDocument document)
		{
			SourceFile fileNode = this.GetFileNode(document);
			if (fileNode == null) return null;
			
			// Exact lookup by the normalized node; this succeeds only for the same key object that
			// Add stored or that a rehash put in.
			MultiDocumentLidFile file = FileStorages[fileNode] as MultiDocumentLidFile;
			if (file != null)
				return file;
						
			ProjectElement project = fileNode.Project;
			// if document is misc file, than it can be related to the closed node
			// with name different that the one used for opened node.
			if (project == null || project.IsMiscProject)
				return GetFileStorageWithRehash(fileNode);
						
			// A project file with no exact key is treated as not belonging to this container.
			return null;
		}

		/// <summary>
		/// Tries to find storage by file name.
		/// If it workes, than rehash it from arbitary key to file node key
		/// </summary>
		/// <param name="fileNode"></param>
		/// <returns></returns>
		private MultiDocumentLidFile GetFileStorageWithRehash(SourceFile fileNode)
		{
			if (fileNode == null)
				return null;
			
			// get disk version of file node
			SourceFile key = FindStorageKey(fileNode.Name);
			if (key == null)
				return null;
			
			// check whether it's not opened
			if (key.Project != null)
				return null;
			
			MultiDocumentLidFile file = FileStorages[key] as MultiDocumentLidFile;
			
			if (file == null)
				return null;
			
			// Moves the storage from the closed key to the opened node so the next GetFileStorage
			// hits the exact lookup, e.g. a storage under closed "a.cs" ends up under the misc
			// node named "A.cs".
			FileStorages.Remove(key);
			FileStorages.Add(fileNode, file);
			
			int index = FilesIndex.IndexOf(key);
			
			// Replaces the key in the same slot so the navigation order does not change.
			if (index >= 0)
			{
				FilesIndex.RemoveAt(index);
				FilesIndex.Insert(index, fileNode);
			}
			
			return file;
		}
		
		private MultiDocumentLidFile GetFileStorage(string filePath)
		{
			SourceFile key = FindStorageKey(filePath);
			
			if (key == null)
				return null;
			
			// A non-null key implies FindStorageKey saw a non-null _FileStorages, so the field is
			// not null here.
			return _FileStorages[key] as MultiDocumentLidFile;
		}

		/// <summary>
		/// Return key SourceFile for corresponding file path
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		private SourceFile FindStorageKey(string filePath)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(filePath))
				return null;
			if (_FileStorages == null)
				return null;
			
			// Pass storage keys to arbitary list
			// in order not to collide on storages changing enumeration
			ArrayList fileNodes = new ArrayList(_FileStorages.Keys);
			for (int i = 0; i < fileNodes.Count; i++)
			{
				SourceFile file = fileNodes[i] as SourceFile;
				if (file != null && 
					string.Compare(file.Name, filePath, true) == 0)
					return file;
			}
			return null;
		}
		
		private void ReleaseLock()
		{
			if (_TextBufferLock == null)
				return;

			_TextBufferLock.Release();
			_TextBufferLock = null;
		}

		private void AddLock(ILinkedIdentifier link)
		{
			ReleaseLock();

			if (link == null)
				return;

			ITextBuffer textBuffer = SolriNex.TextBuffers[link.TextDocument.FullName];
			if (textBuffer == null)
				return;

			_TextBufferLock = textBuffer.AddLock();
		}

		
		private MultiDocumentLidFile GetNextStorage(TextDocument document, bool useCircle)
		{
			// A null path from GetNextFilePath gives a null key and therefore a null storage.
			string path = GetNextFilePath(document, useCircle);
			return GetFileStorage(path);
		}

		private MultiDocumentLidFile GetPreviousStorage(TextDocument document, bool useCircle)
		{
			string path = GetPreviousFilePath(document, useCircle);
			return GetFileStorage(path);
		}
		
		private void ActivateDocumentIfNeeded(string path)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(path))
				return;
			
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			// The comparison with the active document's full name is exact and case-sensitive,
			// unlike the name lookup in FindStorageKey.
			if (document != null && document.FullName == path)
				return;
			
			SolriNex.File.Activate(path);
		}
		
		#region IMultiDocumentLinkedIdentifierContainter interface

		void IMultiDocumentLinkedIdentifierContainter.BreakAllLinks()
		{
			// Clears every storage and drops all keys; see Clear.
			this.Clear();
		}

		void IMultiDocumentLinkedIdentifierContainter.BreakLink(ILinkedIdentifier link, int linkIndex)
		{ }

		/// <summary>
		/// Writes texts back position by position and does nothing unless the list is a
		/// LinkedIdentifierList with exactly as many entries as the array; e.g. three links and two
		/// texts leave all links unchanged. Only differing texts are assigned.
		/// </summary>
		private void ChangeLinkText(ILinkedIdentifier link, string[] linksTexts)
		{
			if (link == null || linksTexts == null)
				return;

			LinkedIdentifierList list = link.List as LinkedIdentifierList;

			if (list == null || list.Count != linksTexts.Length)
				return;
			
			for (int i = 0; i < list.Count; i++)
			{
				LinkedIdentifier currentLink = list[i];
				if (currentLink == null)
					continue;

				if (currentLink.Text != linksTexts[i])
					currentLink.Text = linksTexts[i];
			}
		}
		
		private string[] GetLinksTexts(ILinkedIdentifierList list)
		{
			if (list == null)
				return null;
			
			ArrayList texts = new ArrayList();
			foreach (ILinkedIdentifier link in list)
			{
				texts.Add(link.Text);
			}
			
			// ToArray with typeof(string) builds a string array, so the cast yields a string[] and
			// not null.
			return texts.ToArray(typeof(string)) as string[];
		}
			
		private string[] RollbackLidChanges(ILinkedIdentifier link)
		{
			// The empty array returned when nothing is rolled back makes ChangeLinkText skip any
			// non-empty list, because the counts differ.
			string[] oldLinkTexts = new string[] {};
			
			if (link == null)
				return oldLinkTexts;
				
			ITextBuffer textBuffer = link.TextDocument;
			ITextBufferUndoManager undoManager = textBuffer.UndoManager;

			IUndoRedoAction linkChangeUndoUnit = null;
			
			IUndoRedoAction[] undoActions = undoManager.GetUndoActions();
			
			// Walks the undo actions from the start and stops at the first one that is not a
			// PropogatingLidChangeUndoUnit containing this link; the last action of that leading
			// run is the one handed to Undo.
			foreach (IUndoRedoAction action in undoActions)
			{
				PropogatingLidChangeUndoUnit changeUndoUnit = action.UndoUnit as PropogatingLidChangeUndoUnit;
				if (changeUndoUnit == null || changeUndoUnit.ContainsLink(link) == false)
					break;
				
				linkChangeUndoUnit = action;
			}
			
			// With no leading link-change action the buffer is left untouched.
			if (linkChangeUndoUnit == null)
				return oldLinkTexts;
			
			TextView[] activeViews = link.TextDocument.GetTextViews(false);
			// Selections of every view are saved so the undo does not move them; the outer finally
			// restores them even if the undo throws.
			ISavedSelection[] selections = new ISavedSelection[activeViews.Length];
			
			for (int i = 0; i < activeViews.Length; i++)
			{
				selections[i] = activeViews[i].Selection.Save();
			}
					
			try
			{
				// Texts are read before the undo, so they are the link texts as the user left
				// them; Commit writes them back after the rollback.
				oldLinkTexts = GetLinksTexts(link.List);

				// Begin and End bracket the undo, and End runs in a finally so the rollback mode
				// never stays on after a failure.
				SolriNex.LinkedIdentifiers.BeginLidChangeRollback();
				try
				{
					undoManager.Undo(linkChangeUndoUnit);
				}
				finally
				{
					SolriNex.LinkedIdentifiers.EndLidChangeRollback();
				}
			}
			finally 
			{
				for (int i = 0; i < activeViews.Length; i++)
				{
					selections[i].Restore();
				}
			}
			return oldLinkTexts;
		}

		#region Files Index

		private string GetFileName(SourceFile fileNode)
		{
			if (fileNode == null)
				return string.Empty;
			
			string fileName = fileNode.Name;
			if (fileName == null || fileName.Length == 0)
				return string.Empty;

			// Gives the lowercased name, or an empty string for a null node or an empty name.
			return fileName.ToLower();
		}
		#endregion FilesIndex
		
		#region Tools
		private ILinkedIdentifierList ActivateStorageIfClosed(MultiDocumentLidFile storage)
		{
			if (storage == null)
				return null;
			
			// A closed storage has no LinkList, so its file is activated by name; LinkList is then
			// read again and can still be null.
			if (storage.LinkList == null)
				ActivateDocumentIfNeeded(storage.FileNode.Name);
			
			return storage.LinkList;
		}
		#endregion Tools

		#region Container commit
		public event MultiDocumentLidContainerCommittedEventHandler ContainterCommit;

		private void OnContainerCommit(string oldText, string newText)
		{
			// Raised only when a handler is attached; the args carry this container and both
			// texts.
			if (ContainterCommit != null)
			{
				MultiDocumentLidContainerCommittedEventArgs args = 
					new MultiDocumentLidContainerCommittedEventArgs(this, oldText, newText);
				ContainterCommit(args);
			}
		}
		#endregion
		#endregion IMultiDocumentLinkedIdentifierContainter interface

		#region Class interface
		public void Add(FileSourceRange range)
		{
			// Defaults to a simple link with standard propagation.
			Add(range, LinkType.Simple, Propagation.Standart);
		}

		public void Add(FileSourceRange range, LinkType type, Propagation propagation)
		{
			Add(range, type, propagation, false);
		}
		
		public void AddNavField(FileSourceRange range, LinkType type)
		{
			// Navigation fields never propagate edits.
			Add(range, type, Propagation.Disabled, true);
		}
		
		private void Add(FileSourceRange range, LinkType type, Propagation propagation, bool isNavField)
		{
			if (range == null)
				return;
			
			SourceFile fileNode = range.File;
		
			// Normalizing to the disk node makes later lookups by document reach the same key.
			fileNode = GetFileNode(fileNode);
			
			MultiDocumentLidFile fileCluster = null;
			object storage = FileStorages[fileNode];
				
			// The first range for a file creates its storage and appends the file to the index, so
			// the index order is the order of first ranges per file.
			if (storage == null)
			{
				fileCluster = new MultiDocumentLidFile(this, fileNode);
				this.FileStorages.Add(fileNode, fileCluster);
				this.FilesIndex.Add(fileNode);
			}
			else
				fileCluster = (MultiDocumentLidFile)storage;
			
			// The affix is taken only when Data is a LinkedIdentifierAffix, otherwise null;
			// navigation fields ignore it.
			LinkedIdentifierAffix affix = range.Data as LinkedIdentifierAffix;
			
			if (isNavField)
				fileCluster.AddNavField(range.Range, type);
			else
				fileCluster.Add(range.Range, type, propagation, affix);
		}

		public void AddRange(FileSourceRangeCollection collection)
		{
			AddRange(collection, LinkType.Simple, Propagation.Standart);
		}

		public void AddRange(FileSourceRangeCollection collection, LinkType type, Propagation propagation)
		{
			AddRange(collection, type, propagation, false);
		}

		public void AddNavFields(FileSourceRangeCollection collection)
		{
			AddNavFields(collection, LinkType.Simple);
		}

		public void AddNavFields(FileSourceRangeCollection collection, LinkType type)
		{
			AddRange(collection, type, Propagation.Disabled, true);
		}

		private void AddRange(FileSourceRangeCollection collection, LinkType type, Propagation propagation, bool isNavLink)
		{
			if (collection == null)
				return;
			
			int count = collection.Count;
			
			for (int i = 0; i < count; i++)
			{
				this.Add(collection[i], type, propagation, isNavLink);
			}
			// After all ranges are stored, the storage for the active document (if any) is
			// activated so its links become live.
			ActivateDocument(SolriNex.Documents.ActiveTextDocument);
		}
		
		/// <summary>
		/// Checkes whether given document is related to this container.
		/// The document may have to be closed.
		/// If it is, than it's opened.
		/// </summary>
		/// <param name="document">TextDocument</param>
		public void ActivateDocument(TextDocument document)
		{
			if (document == null)
				return;
			
			// Documents outside this container are ignored.
			MultiDocumentLidFile storage = GetFileStorage(document);
			
			if (storage == null)
				return;
			
			storage.Activate();
		}
		
		/// <summary>
		/// Closes related file if needed
		/// </summary>
		/// <param name="document">opened document</param>
		public void CloseDocument(TextDocument document)
		{
			if (document == null)
				return;
			
			MultiDocumentLidFile storage = GetFileStorage(document);
			
			if (storage == null)
				return;
			
			// Passes whether the document is saved so the storage can decide how to close.
			storage.CloseDocument(document.Saved);
		}
		
		public void ChangeTextBuffer(TextBufferChangedEventArgs ea)
		{
			if (ea.TextBuffer == null)
				return;
			
			// The buffer is matched by its full name through the case-insensitive key scan.
			MultiDocumentLidFile file = GetFileStorage(ea.TextBuffer.FullName);			
			
			if (file != null)
				file.ChangeTextBuffer(ea);
		}

		public void RemoveTextBuffer(TextBufferRemovedEventArgs ea)
		{
			if (ea.TextBuffer == null)
				return;
			
			MultiDocumentLidFile file = GetFileStorage(ea.TextBuffer.FullName);
			
			if (file != null)
				file.RemoveTextBuffer(ea);
		}
				
		public void Clear()
		{
			// The index is dropped first; a later access through FilesIndex recreates it empty.
			if (_FilesIndex != null)
			{
				_FilesIndex.Clear();
				_FilesIndex = null;
			}
			
			if (_FileStorages == null)
				return;
		
			try
			{
				ICollection storages = _FileStorages.Values;
				if (storages == null || storages.Count == 0)
					return;
				
				// force an arbitary list of storages
				object[] arbitlist = new object[storages.Count];
				storages.CopyTo(arbitlist, 0);
				
				// send clear signle to all storages
				for (int i = 0; i < arbitlist.Length; i++)
				{
					MultiDocumentLidFile storage = arbitlist[i] as MultiDocumentLidFile;
					if (storage != null)
						storage.Clear();
				}

			}
			finally
			{
				// Runs even if a storage's Clear throws, so the container always ends empty;
				// FileStorages later recreates an empty table.
				_FileStorages.Clear();
				_FileStorages = null;
			}
		}

		public void ClearNavFields()
		{
			if (_FileStorages == null)
				return;

			MultiDocumentLidFile[] files = new MultiDocumentLidFile[_FileStorages.Count];
			_FileStorages.Values.CopyTo(files, 0);
			foreach (MultiDocumentLidFile storage in files)
				storage.ClearNavFields();
		}

		public bool ContainsLink(ILinkedIdentifier link)
		{
			// Throws on a null link; true only when the link's document maps to a storage whose
			// current LinkList is the same object as link.List.
			MultiDocumentLidFile storage = GetFileStorage(link.TextDocument);
			if (storage == null)
				return false;

			if (storage.LinkList != link.List)
				return false;

			return true;
		}

		public void Commit(ILinkedIdentifier link, string oldText, string linkText)
		{
			LinkedIdentifier linkIdentifier = link as LinkedIdentifier;

			// Ignores calls made during a commit, for non-LinkedIdentifier links, links in other
			// containers, links that cannot propagate, or an empty container.
			if (_Commiting ||
				linkIdentifier == null || 
				this.ContainsLink(link) == false ||
				linkIdentifier.CanPropogate == false ||
				_FileStorages == null)
				return;

			_Commiting = true;
			try
			{
				// rollback to old text value
				// change texts of all links in list
				// rename identifiers in least older than current given version
				// saved links are needed to evaluate links changes
				// in case of text conditioned links
				string[] oldLinkTexts = RollbackLidChanges(link);

				// Edits made before Close are collected in this compound action; Close runs in the
				// finally even when a storage throws.
				ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction("Multi-file linked identifier change");
				try
				{
					ChangeLinkText(link, oldLinkTexts);

					foreach (MultiDocumentLidFile storage in _FileStorages.Values)
						storage.Commit(linkText);
				}
				catch (Exception e)
				{
					Log.SendException("Exception occured while commiting in LidContainer:", e);
				}
				finally
				{
					compoundAction.Close();
				}
			}
			finally
			{
				_Commiting = false;
			}

			try
			{
				// Raised after _Commiting is cleared, so handlers may start another commit.
				OnContainerCommit(oldText, linkText);
			}
			catch (Exception e)
			{
				Log.SendException("Exception occured while commiting lid container:", e);
			}
		}

		public bool InsertAffix(ILinkedIdentifier link)
		{
			if (link == null)
				return false;

			LinkedIdentifier linkIdentifier = link as LinkedIdentifier;

			// Returns false for a link outside this container, during a commit, or with no
			// storages.
			if (_Commiting ||
				this.ContainsLink(linkIdentifier) == false ||
				_FileStorages == null)
			return false;

			try
			{
				foreach (MultiDocumentLidFile storage in _FileStorages.Values)
					storage.InsertAffix();
			}
			catch (Exception e)
			{
				Log.SendException("Exception occured while commiting in LidContainer:", e);
			}
			// True even when a storage threw, because the exception was only logged.
			return true;
		}

		#region Link operations
		public void RemoveLink(ILinkedIdentifier link)
		{
			if (link == null)
				return;
			
			// The link is removed only from the storage of its own document.
			MultiDocumentLidFile storage = GetFileStorage(link.TextDocument);
			
			if (storage == null)
				return;
			
			storage.RemoveLink(link);
		}

		public void ActivateLink(ILinkedIdentifier link)
		{ }

		public void DeactivateLink(ILinkedIdentifier link)
		{ }
		#endregion Link operations
		
		#region File operations
		public void RemoveStorage(string fileName)
		{
			// Uses the case-insensitive name lookup; an unknown name does nothing.
			MultiDocumentLidFile storage = GetFileStorage(fileName);
			RemoveStorage(storage);
		}

		public void RemoveStorage(MultiDocumentLidFile file)
		{
			if (file == null)
				return;
			
			SourceFile fileNode = file.FileNode;
			
			// A storage not keyed under its own FileNode is left in place.
			if (this.FileStorages.ContainsKey(fileNode) == false)
				return;
			
			string fileName = GetFileName(fileNode);
			
			this.FileStorages.Remove(fileNode);
			
			int index = this.FilesIndex.IndexOf(fileNode);
			
			if (index >= 0)
				this.FilesIndex.RemoveAt(index);
			
			// Removing the last storage makes the parent remove this whole container.
			if (this.FileStorages.Count == 0)
				_Parent.RemoveContainer(this);
		}
		#endregion File operations
		
		#region List operations
		public ILinkedIdentifierList GetList(string filePath)
		{
			MultiDocumentLidFile storage = GetFileStorage(filePath);
			return ActivateStorageIfClosed(storage);
		}
		
		public ILinkedIdentifierList GetNextList(ILinkedIdentifierList current)
		{
			if (current == null || current.TextDocument == null)
				return null;
			
			// Wraps from the last file to the first.
			MultiDocumentLidFile storage = GetNextStorage(current.TextDocument, true);
			return ActivateStorageIfClosed(storage);
		}
		
		public ILinkedIdentifierList GetPreviousList(ILinkedIdentifierList current)
		{
			if (current == null || current.TextDocument == null)
				return null;
			
			// Wraps from the first file to the last.
			MultiDocumentLidFile storage = GetPreviousStorage(current.TextDocument, true);
			return ActivateStorageIfClosed(storage);
		}

		public string GetPreviousFilePath(TextDocument document, bool useCircle)
		{
			if (document == null)
				return null;
			
			SourceFile node = GetFileNode(document);
			
			int index = FilesIndex.IndexOf(node);
			if (index < 0)
				return null;
					
			// With three files and the document at index 0, wrapping gives index 2; without
			// wrapping the result is null. Unlike the next-path search, empty files are not
			// skipped.
			if (index == 0)
			{
				if (useCircle)
					index = FilesIndex.Count - 1;
				else
					return null;
			}
			else
				index--;
						
			SourceFile file = FilesIndex[index] as SourceFile;
			return file.Name;
		}

		public string GetNextFilePath(TextDocument document, bool useCircle)
		{
			if (document == null)
				return null;

			SourceFile nextFile = null;

			SourceFile node = GetFileNode(document);
			
			int i = FilesIndex.IndexOf(node);
			
			// With exactly one file its name is returned even when the document is not in the
			// index or the file is empty.
			if (FilesIndex.Count == 1)
				return ((SourceFile)FilesIndex[0]).Name;
			
			bool isFileSized = false;
			int steps = 0;
			while (isFileSized == false)
			{
				// A document missing from the index gives null, and the step cap stops the search
				// after Count moves when every other file is empty.
				if (i < 0 || steps++ >= FilesIndex.Count)
					return null;
				
				if (i == FilesIndex.Count - 1)
				{
					if (useCircle)
						i = 0;
					else
						return null;
				}
				else	// we always incriment i!
					i++;
				
				nextFile = FilesIndex[i] as SourceFile;
				// Files with zero size are skipped; e.g. with [a, b(empty)] and wrapping from a,
				// the search goes to b, skips it and returns a itself.
				isFileSized = nextFile.FileSize > 0;
			}
			
			if (nextFile == null)
				return null;
			
			return nextFile.Name;
		}
		#endregion
		
		public void RemoveClosedStorages()
		{
			if (_FileStorages == null)
				return;
			
			// Works on a copy of the values so storages can remove themselves from the hashtable
			// during the loop.
			MultiDocumentLidFile[] files = new MultiDocumentLidFile[_FileStorages.Count];
			_FileStorages.Values.CopyTo(files, 0);
			foreach (MultiDocumentLidFile storage in files)
				storage.RemoveIfClosed();
		}
		#endregion
	}
}
