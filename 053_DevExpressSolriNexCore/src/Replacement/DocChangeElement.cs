/*
 * Collects Change objects for one document and applies them as a unit; the document is either an
 * open TextDocument or, for a disk change, a parsed SourceFile with a null document. ApplyChanges
 * clears every change's links and then executes the changes in list order. While each change runs,
 * the other zero-width changes inside its range have their push options saved and set to totally
 * pushable, and are restored afterwards. Before executing, it binds the range of the method,
 * property or accessor holding the first change and formats it afterwards if a document is open.
 * _TextWasChanged makes the set apply once and empties FormFileChanges afterwards.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.SolriNex.Core.Replacement{
	/// <summary>
	///The class is a single atomic change provider.
	/// </summary>
	public class DocChangeElement : IDocChangeElement
	{
		/// <summary>
		/// Null means a disk change: IsDiscChange, FileNode and FormatCode all branch on this
		/// field.
		/// </summary>
		private TextDocument			_Document;
		private SourceFile				_DiskFile;
		/// <summary>
		/// Cache from link text to its ILinkedIdentifierList, filled lazily by GetDefaultLinksList
		/// so equal link texts share one list.
		/// </summary>
		private Hashtable				_DefaultLinkLists;
		private string					_DocumentFullName;
		private ChangeCollection		_Changes;
		/// <summary>
		/// Set in the finally block of ApplyChanges, even when a change throws; once true,
		/// ApplyChanges does nothing and FormFileChanges returns an empty collection.
		/// </summary>
		private bool					_TextWasChanged;
		private bool					_FormatNecessity;
		private bool					_SingleParsing;
		/// <summary>
		/// Changes whose push options BeginUpdate altered for the change now running, so EndUpdate
		/// can restore exactly those.
		/// </summary>
		private ChangeCollection		_ModifiedChanges;

		/// <summary>
		/// Shared initialisation chained by both public constructors; it creates the link-list
		/// cache, which GetDefaultLinksList relies on being non-null.
		/// </summary>
		private DocChangeElement()
		{
			_TextWasChanged = false;
			_FormatNecessity = false;
			_SingleParsing = false;
			_DefaultLinkLists = new Hashtable();
		}

		/// <summary>
		/// DocChangeElement constructor
		/// </summary>
		/// <param name="document">document object (the same with <code>SolriNex.Documents.ActiveTextDocument</code>)</param>
		public DocChangeElement(TextDocument document) : this()
		{
			_Document = document;
			_DocumentFullName = document.FullName;
			_Changes = new ChangeCollection();
			_ModifiedChanges = new ChangeCollection();
		}

		/// <summary>
		/// DocChangeElement constructor
		/// </summary>
		/// <param name="diskFile">diskFile parameter is diskFile node
		///				from SolriNex Structural Parser</param>
		public DocChangeElement(SourceFile diskFile) : this()
		{
			_Document = null;
			_DiskFile = diskFile;
			_DocumentFullName = diskFile.Name;
			_Changes = new ChangeCollection();
			_ModifiedChanges = new ChangeCollection();
		}

		/// <summary>
		/// Compares by reference against every open text document, so a disk change or a document
		/// that has since closed gives false.
		/// </summary>
		private bool IsDocumentValid()
		{
			if (_Document == null)
				return false;

			foreach (TextDocument document in SolriNex.Documents.AllTextDocuments)
			{
				if (document == _Document)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Checks the element itself first, then the nearest enclosing method, then property, then
		/// event accessor, returning the first found; a method inside nothing of these kinds gives
		/// null.
		/// </summary>
		private LanguageElement GetParentMethodOrProperty(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element is Method || element is Property || element is Accessor)
				return element;
			Method method = element.GetParentMethod();
			if (method != null)
				return method;
			Property property = element.GetParentProperty();
			if (property != null)
				return property;
			Accessor accessor = element.GetParentEventAccessor();
			if (accessor != null)
				return accessor;
			return null;
		}

		private ILinkedIdentifierList CreateNewLinkList()
		{
			ILinkedIdentifierList linkedIdentifierList = null;
			if (_Document == null)
				return linkedIdentifierList;

			ILinkedIdentifierStorage storage = SolriNex.LinkedIdentifiers.GetStorage(_Document);
			if (storage == null)
				return linkedIdentifierList;

			linkedIdentifierList = storage.NewList();
			linkedIdentifierList.Options = LinkedIdentifierListOptions.AllowsOne;
			return linkedIdentifierList;
		}

		/// <summary>
		/// Only the first change is looked at. Any missing step (no file node, no changes, empty
		/// start point, no element there, no enclosing member) yields Empty, which makes FormatCode
		/// skip formatting.
		/// </summary>
		private SourceRange GetFormatRange()
		{
			SourceRange range = SourceRange.Empty;
			if (FileNode == null)
				return range;

			if (_Changes == null || _Changes.Count == 0)
				return range;

			SourceRange changeRange = _Changes[0].GetChangeRange();
			if (changeRange.Start == SourcePoint.Empty)
				return range;

			LanguageElement element = FileNode.GetChildAt(changeRange.Start);
			if (element == null)
				return range;
			
			LanguageElement methodOrProperty = GetParentMethodOrProperty(element);
			if (methodOrProperty == null)
				return range;
			
			return methodOrProperty.Range;
		}

		private void FormatCode(SourceRange range)
		{
			if (range == SourceRange.Empty)
				return;
			_Document.Format(range);
		}

		/// <summary>
		/// An Empty or zero-width range yields the other one unchanged. Otherwise both become
		/// LogicalRange and the result spans from the earlier start to the later end. Example:
		/// (1,5)-(1,9) with (3,0)-(3,4) gives (1,5)-(3,4).
		/// </summary>
		private SourceRange CombineRanges(SourceRange first, SourceRange second)
		{
			if (first == SourceRange.Empty && second == SourceRange.Empty)
				return SourceRange.Empty;
			if (first == SourceRange.Empty || first.Start == first.End)
				return second;
			if (second == SourceRange.Empty || second.Start == second.End)
				return first;

			first = first.LogicalRange;
			second = second.LogicalRange;

			SourcePoint start = first.Start;
			if (second.Start < start)
				start = second.Start;

			SourcePoint end = first.End;
			if (second.End > end)
				end = second.End;

			return new SourceRange(start, end);
		}

		/// <summary>
		/// Picks zero-width changes whose point lies inside range; the change that supplied range
		/// is included if it is itself zero-width, which BeginUpdate filters out.
		/// </summary>
		private ChangeCollection GetSinglePointChanges(SourceRange range)
		{
			ChangeCollection changes = new ChangeCollection();

			if (range.IsEmpty)
				return changes;

			for (int i = 0; i < _Changes.Count; i++)
			{
				SourceRange sr = _Changes[i].GetChangeRange();
				if ((sr.Start == sr.End) && range.Contains(sr))
				{
					changes.Add(_Changes[i]);
				}
			}

			return changes;
		}

		private void BeginUpdate(Change change)
		{
			// Cleared first so changes altered for an earlier change are not restored again by the
			// next EndUpdate.
			_ModifiedChanges.Clear();
			if (change == null)
				return;

			SourceRange range = change.GetChangeRange();

			ChangeCollection changes = GetSinglePointChanges(range);

			if (changes == null)
				return;

			for (int i = 0; i < changes.Count; i++)
			{
				if (changes[i] != change)
				{
					changes[i].SavePushOptions();
					changes[i].MakeTotallyPushable();
					_ModifiedChanges.Add(changes[i]);
				}
			}
		}

		private void EndUpdate()
		{
			// Nothing to restore when the running change had no zero-width neighbours.
			if (_ModifiedChanges == null || _ModifiedChanges.Count == 0)
				return;

			try
			{
				for (int i = 0; i < _ModifiedChanges.Count; i++)
				{
					_ModifiedChanges[i].RestoreDefaultPushOptions();
				}
			}
			finally
			{
				// Cleared in finally so a throwing restore cannot leave stale entries for the next
				// change.
				_ModifiedChanges.Clear();
			}
		}

		private void ExecuteCustomChange(Change change, DocChangeContext context)
		{
			if (change == null)
				return;
			// The neighbours' push options are switched before Execute and restored in finally,
			// even if Execute throws.
			BeginUpdate(change);
			try
			{
				change.Execute(context);
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// AddChange method
		/// </summary>
		/// <param name="change">a new change object</param>
		public void AddChange(Change change)
		{
			// Null changes are ignored, so the list never holds null entries.
			if (change == null)
				return;
			_Changes.Add(change);
		}

		/// <summary>
		/// ApplyChanges method
		/// </summary>
		public void ApplyChanges()
		{
			ApplyChanges(null);
		}

		/// <summary>
		/// ApplyChanges method
		/// </summary>
		public void ApplyChanges(DocChangeContext context)
		{
			// A set that has already been applied is never run a second time.
			if (_TextWasChanged)
				return;

			// A reparse happens only when there is no context and SingleParsing is set.
			if (context == null && _SingleParsing)
				SolriNex.Source.ParseIfTextChanged();

			// The format range is taken before any text changes and bound to the code so it
			// follows the edits; the binding is removed in finally before formatting.
			SourceRange range = GetFormatRange();
			if (_Document != null && range != SourceRange.Empty)
				range.BindToCode(_Document);
			try
			{
				// All links are cleared before any change executes, not interleaved with
				// execution.
				for (int i = 0; i < _Changes.Count; i++)
				{
					_Changes[i].ClearLinks();
				}
				for (int i = 0; i < _Changes.Count; i++)
				{
					ExecuteCustomChange(_Changes[i], context);
				}
			}
			finally
			{
				if (!range.IsEmpty && range.IsBoundToCode)
					range.RemoveBinding();
				if (_Document != null)
					FormatCode(range);
				// Marked applied even when a change threw, so a partly applied set is not run
				// again.
				_TextWasChanged = true;
			}
		}

		/// <summary>
		/// MakeTotallyPushable method
		/// </summary>
		public void MakeTotallyPushable()
		{
			// Saves each change's options before altering them, so RestoreDefaultPushOptions can
			// undo this call.
			for (int i = 0; i < _Changes.Count; i++)
			{
				_Changes[i].SavePushOptions();
				_Changes[i].MakeTotallyPushable();
			}
		}

		/// <summary>
		/// RestoreDefaultPushOptions method
		/// </summary>
		public void RestoreDefaultPushOptions()
		{
			for (int i = 0; i < _Changes.Count; i++)
			{
				_Changes[i].RestoreDefaultPushOptions();
			}
		}

		/// <summary>
		/// RefreshDocument method
		/// </summary>
		/// <param name="newDocument">new version of the document</param>
		public void RefreshDocument(TextDocument newDocument)
		{
			if (newDocument == null)
				return;
			// A null document is ignored; otherwise the document is swapped and every change
			// rebinds to the code.
			_Document = newDocument;
			for (int i = 0; i < _Changes.Count; i++)
			{
				_Changes[i].BindToCode();
			}
		}

		/// <summary>
		/// GetDefaultLinksList method
		/// </summary>
		public ILinkedIdentifierList GetDefaultLinksList(string linkText)
		{
			// Null or empty text gives null. When no list can be made (no document or no storage),
			// nothing is cached, so a later call tries again.
			if (linkText == null || linkText == string.Empty || _DefaultLinkLists == null)
				return null;
			if (!_DefaultLinkLists.ContainsKey(linkText))
			{
				ILinkedIdentifierList linkedIdList = CreateNewLinkList();
				if (linkedIdList == null)
					return null;
				_DefaultLinkLists.Add(linkText, linkedIdList);
			}
			return _DefaultLinkLists[linkText] as ILinkedIdentifierList;
		}

		/// <summary>
		/// FormFileChanges method
		/// </summary>
		/// <param name="context">a DocChangeContext object</param>
		/// <returns>FileChangeCollection collection</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public FileChangeCollection FormFileChanges(DocChangeContext context)
		{
			// Only SetTextChange entries add file changes, in list order.
			FileChangeCollection fileChangeCollection = new FileChangeCollection();
			if (_TextWasChanged)
				return fileChangeCollection;

			for (int i = 0; i < _Changes.Count; i++)
			{
				SetTextChange change = _Changes[i] as SetTextChange;
				if (change != null)
				{
					change.AddFileChanges(fileChangeCollection, context);
				}
			}

			return fileChangeCollection;
		}

		/// <summary>
		/// GetChangesRange method
		/// </summary>
		/// <returns>Combined range of all changes. DevExpress.SolriNex.StructuralParser.SourceRange.Empty for empty combination.</returns>
		public SourceRange GetChangesRange()
		{
			SourceRange range = SourceRange.Empty;
			if (_Changes == null || _Changes.Count == 0)
				return range;

			for (int i = 0; i < _Changes.Count; i++)
			{
				SetTextChange change = _Changes[i] as SetTextChange;
				if (change != null)
				{
					// Only SetTextChange entries with non-empty ranges take part; with none, Empty
					// is returned.
					if (!change.Range.IsEmpty)
						range = CombineRanges(range, change.Range);
				}
			}
			return range;
		}

		/// <summary>
		/// GetChangesText method
		/// </summary>
		/// <returns>Combined text of all changes.</returns>
		public string GetChangesText()
		{
			if (_Changes == null || _Changes.Count == 0)
				return string.Empty;
			StringCollection changesText = new StringCollection();
			for (int i = 0; i < _Changes.Count; i++)
			{
				SetTextChange change = _Changes[i] as SetTextChange;
				if (change == null)
					continue;
				// SetTextChange entries with empty new text add no line to the joined result.
				if (change.NewText == string.Empty)
					continue;
				changesText.Add(change.NewText);
			}
			return SolriNex.StrUtil.JoinLines(changesText);
		}

		/// <summary>
		/// GetTextChangeArgs method
		/// </summary>
		/// <returns>TextChangeArgs instance</returns>
		public TextChangeArgs GetTextChangeArgs()
		{
			SourceRange range = GetChangesRange();
			string text = GetChangesText();
			// Bundles the combined range, the joined text and the applied flag for the current
			// document, which is null for a disk change.
			return new TextChangeArgs(_Document, range, text){TextWasChanged = _TextWasChanged};
		}

		/// <summary>
		/// GetEditPoints method
		/// </summary>
		/// <returns>EditPoints array list</returns>
		public ArrayList GetEditPoints()
		{
			ArrayList eps = new ArrayList();
			if (_Changes == null || _Changes.Count == 0)
				return eps;
			for (int i = 0; i < _Changes.Count; i++)
			{
				ArrayList oneChangeEditPoints = _Changes[i].GetEditPoints();
				// A change that reports no edit points is skipped rather than failing.
				if (oneChangeEditPoints == null)
					continue;
				eps.AddRange(oneChangeEditPoints);
			}
			return eps;
		}

		/// <summary>
		/// Document
		/// </summary>
		public TextDocument Document
		{
			get { return _Document; }
		}

		/// <summary>
		/// IsDiscChange
		/// </summary>
		public bool IsDiscChange
		{
			get { return _Document == null; }
		}

		/// <summary>
		/// FileNode
		/// </summary>
		public SourceFile FileNode
		{
			get 
			{
				// A disk change takes the stored SourceFile; otherwise the open document's current
				// file node is used.
				if (IsDiscChange)
					return _DiskFile;
				return _Document.FileNode;
			}
		}

		/// <summary>
		/// DocumentFullName
		/// </summary>
		public string DocumentFullName
		{
			get { return _DocumentFullName; }
		}

		/// <summary>
		/// DocumentIsValid
		/// </summary>
		public bool DocumentIsValid
		{
			// Recomputed on every read by scanning all open documents.
			get { return IsDocumentValid(); }
		}

		/// <summary>
		/// Changes
		/// </summary>
		public ChangeCollection Changes
		{
			get { return _Changes; }
		}

		/// <summary>
		/// FormatNecessity
		/// </summary>
		public bool FormatNecessity
		{
			get { return _FormatNecessity; }
			set { _FormatNecessity = value; }
		}

		/// <summary>
		/// SingleParsing
		/// </summary>
		public bool SingleParsing
		{
			get { return _SingleParsing; }
			set { _SingleParsing = value; }
		}
	}
}
