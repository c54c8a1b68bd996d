/*
 * Keeps a table of Document wrappers keyed by full file path and keeps it in step with the IDE
 * through EventNexus events. The table is filled in InitializeService and emptied in
 * FinalizeService, which also disconnect the handlers. The handlers add, re-key or dispose entries
 * and pass each event on. Lookups, active-document queries, filtered document lists, per-document
 * object storage and format-command interception are all built on that table. GetText reads a
 * file's current text from an open buffer and falls back to the disk copy; DocumentStorage and
 * DynamicEntry are small holder types used alongside it.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Security;
using System.Security.Permissions;
using EnvDTE;
using TextPoint = EnvDTE.TextPoint;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Threading;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Runtime.InteropServices;
using EnvDTE80;
using DevExpress.ZenmeRix.TextBuffers;
using Microsoft.VisualStudio;

namespace DevExpress.SolriNex.Core
{
	public sealed class DocumentServices : Service, IDocumentServices, IEnumerable
	{
		/// <summary>
		/// Maps full path to Document. It is created lazily by the Documents property, so reads
		/// after FinalizeService set it to null get a new empty table.
		/// </summary>
		private Hashtable _Documents;
		/// <summary>
		/// The document recorded by SetLastActive, which may lag behind Active. ParseActive and
		/// ActiveFileName are based on this field, not on the window frame.
		/// </summary>
		private Document _LastActive;
		private string _ActiveLanguage;
		private string _ActiveFileExt;
		/// <summary>
		/// Nesting depth of BeginFormat/EndFormat pairs; Formatting is true while it is above zero.
		/// </summary>
		private int _FormatCount;
		/// <summary>
		/// Cached copy of _LastActive's FullName, refreshed by SetActiveFileName, so ActiveFileName
		/// is empty rather than null when nothing is active.
		/// </summary>
		private string _LastActiveFileName = "";
		internal DocumentServices() { }
		protected internal override void InitializeService(InitializeCause cause)
		{
			// Log.Enter is paired with Log.Exit in the finally block, so the log nesting stays
			// balanced even if registration or the refresh throws.
			DevExpress.SolriNex.Diagnostics.Documents.Log.Enter("Document services");
			try
			{
				ParserServices.RegisterDocumentServices(this);
				EventNexus.InternalDocumentClosing += ehInternalDocumentClosing;
				EventNexus.InternalDocumentOpened += ehInternalDocumentOpened;
				EventNexus.InternalDocumentOpening += ehInternalDocumentOpening;
				EventNexus.InternalDocumentSaved += ehInternalDocumentSaved;
				EventNexus.DocumentRenamed += ehDocumentRenamed;
				EventNexus.CommandExecuting += ehCommandExecuting;
				// The table is filled from the DTE's open documents before the last-active
				// document is recorded, because Active resolves the frame's path through this
				// table.
				RefreshDocuments();
				SetLastActive(Active);					
			}
			finally { DevExpress.SolriNex.Diagnostics.Documents.Log.Exit(); }
		}
		protected internal override void FinalizeService(FinalizeCause cause)
		{
			EventNexus.InternalDocumentClosing -= ehInternalDocumentClosing;
			EventNexus.InternalDocumentOpened -= ehInternalDocumentOpened;
			EventNexus.InternalDocumentOpening -= ehInternalDocumentOpening;
			EventNexus.InternalDocumentSaved -= ehInternalDocumentSaved;
			EventNexus.DocumentRenamed -= ehDocumentRenamed;
			EventNexus.CommandExecuting -= ehCommandExecuting;
			// Entries are disposed before the table is dropped; handlers are removed first so no
			// event can re-add an entry during teardown.
			ClearDocuments();
			_Documents = null;
			ParserServices.UnregisterDocumentServices();
			DevExpress.SolriNex.Diagnostics.Documents.Log.SendMsg("Documents service finalized.");
		}
		protected internal override string Name { get { return "Documents"; } }
		private void ehCommandExecuting(CommandExecutingEventArgs ea)
		{
			string commandName = ea.CommandName;
			// Only the two IDE format commands are intercepted; every other command runs
			// untouched.
			if (commandName != "Edit.FormatSelection" && commandName != "Edit.FormatDocument")
				return;
			TextDocument doc = SolriNex.Documents.ActiveTextDocument;
			if (doc == null)
				return;
			ITextBuffer tb = doc;
			if (tb == null)
				return;
			bool formatSucceeded = false;
			ICompoundAction action = null;
			try
			{
				if (commandName == "Edit.FormatSelection")
				{
					// Opening the compound action before formatting lets the finally block close
					// it when the formatter returned a non-empty range. Otherwise, including when
					// formatting throws, it is aborted.
					action = tb.NewCompoundAction("AutoIndent");
					formatSucceeded = doc.FormatSelection() != SourceRange.Empty;
				}
				else if (commandName == "Edit.FormatDocument")
				{
					action = tb.NewCompoundAction("Formatting the document");
					formatSucceeded = doc.Format() != SourceRange.Empty;
				}
			}
			finally
			{
				if (action != null)
				{
					if (formatSucceeded)
						action.Close();
					else
						action.Abort();
				}
			}
			// Cancelling the default only on success stops Visual Studio from formatting a second
			// time over SolriNex's result.
			ea.CancelDefault = formatSucceeded;
		}

		private void ehInternalDocumentClosing(EnvDTE.Document document)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			string documentPath = document.FullName;
			// Documents SolriNex never tracked are ignored; tracked ones are removed before
			// Dispose so handlers of OnDocumentClosing still find the document in the table.
			if (Documents.ContainsKey(documentPath))
			{
				// Views are unlocked before the closing event is raised, so handlers see the
				// document in an editable state.
				Document doc = (Document)Documents[documentPath];
				TextDocument textDoc = doc as TextDocument;
				if (textDoc != null)
					textDoc.LockViews(false);
				EventNexus.OnDocumentClosing(doc);
				Documents.Remove(documentPath);
				DevExpress.SolriNex.Diagnostics.Documents.Log.SendMsg("Document removed: {0}", documentPath);
				doc.Dispose();
			}
		}
		private void ehInternalDocumentOpened(EnvDTE.Document document)
		{
			// A document already tracked, for example one loaded by RefreshDocuments, is reused
			// instead of being added a second time; Hashtable.Add would throw on a duplicate key.
			Document doc = Find(document);
			if (doc == null)
				doc = AddDocument(document);
			EventNexus.OnDocumentOpened(doc);
		}

		private void ehInternalDocumentOpening(string documentPath, bool readOnly)
		{
			EventNexus.OnDocumentOpening(documentPath, readOnly);
		}
		/// <summary>
		/// Saves of documents that are not in the table are ignored silently.
		/// </summary>
		private void ehInternalDocumentSaved(EnvDTE.Document document)
		{
			Document doc = Find(document);
			if (doc != null)
				EventNexus.OnDocumentSaved(doc);
		}

		private void ehDocumentRenamed(DocumentRenamedEventArgs e)
		{
			if (!Documents.ContainsKey(e.OldName))
			{
				DevExpress.SolriNex.Diagnostics.Documents.Log.SendWarning("A file was renamed that SolriNex does not know about: {0} to {1}.", e.OldName, e.NewName);
				return;
			}
			// The same Document object is re-keyed under the new path. Hashtable.Add throws if the
			// new name is already tracked.
			Document doc = (Document)Documents[e.OldName];
			Documents.Remove(e.OldName);
			Documents.Add(e.NewName, doc);
			// Re-reads _LastActive's FullName so that ActiveFileName follows the rename when the
			// renamed document is the last active one.
			SetActiveFileName();
		}
		private Document AddDocument(EnvDTE.Document document)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			// Document.NewDocument picks the wrapper type; callers must make sure the path is not
			// yet a key.
			Document doc = Document.NewDocument(document);
			Documents.Add(document.FullName, doc);
			DevExpress.SolriNex.Diagnostics.Documents.Log.SendMsg("Document added: {0}", document.FullName);
			return doc;
		}
		private void ClearDocuments()
		{
			// Documents are disposed while iterating and the table is cleared only afterwards,
			// because removing entries during a Hashtable enumeration would invalidate the
			// enumerator.
			foreach (DictionaryEntry entry in Documents)
			{
				Document document = entry.Value as Document;
				if (document != null)
					document.Dispose();
			}
			Documents.Clear();
		}
		private void RefreshDocuments()
		{
			if (Documents.Count > 0)
				ClearDocuments();
			foreach (EnvDTE.Document document in ((_DTE)SolriNex.ApplicationObject).Documents)
				AddDocument(document);
		}
		private Hashtable Documents
		{
			get
			{
				// Keys compare with the current culture and ignore case, so two paths that differ
				// only in letter case map to the same entry.
				if (_Documents == null)
					_Documents = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
				return _Documents;
			}
		}
		internal void BeginFormat()
		{
			_FormatCount++;
		}
		internal void EndFormat()
		{
			// An extra EndFormat is logged and ignored, which keeps the count from going negative.
			if (_FormatCount == 0)
			{
				DevExpress.SolriNex.Diagnostics.Documents.Log.SendError("Unbalanced calls to DocumentServices.BeginFormat() and DocumentServices.EndFormat()");
				return;
			}
			_FormatCount--;
		}
		internal Document Find(EnvDTE.Document document)
		{
			return Find(document.FullName);
		}
		public Document Find(string documentPath)
		{
			if (Documents.ContainsKey(documentPath))
				return (Document)Documents[documentPath];
			else
				return null;
		}
		public TextDocument Find(EnvDTE.TextDocument textDoc)
		{
			// The lookup goes through the automation text document's parent Document path.
			// Non-text wrappers at that path give null.
			Document doc = Find(textDoc.Parent.FullName);
			if (doc is TextDocument)
				return (TextDocument)doc;
			else
				return null;
		}

		internal Document Find(IVsTextBuffer buffer)
		{
			return FindTextDocument(buffer);
		}
		internal TextDocument FindTextDocument(IVsTextBuffer buffer)
		{
			if (buffer == null)
				return null;
			// This is a linear scan comparing buffers by reference. Documents without a buffer are
			// skipped, and null is returned when no open text document owns the buffer.
			foreach (DictionaryEntry entry in Documents)
			{
				TextDocument document = entry.Value as TextDocument;
				if (document != null)
					if (document.HasBuffer)
						if (document.VsTextBuffer == buffer)
							return document;
			}
			return null;
		}
		internal TextDocument FindTextDocument(EnvDTE.TextDocument textDocument)
		{
			return Find(textDocument);
		}

		private void ClearActiveFileName()
		{
			_LastActiveFileName = string.Empty;
		}
		private void SetActiveFileName()
		{
			SetActiveFileName(_LastActive);
		}
		private void SetActiveFileName(Document doc)
		{
			// A null document clears the cached name to empty.
			if (doc == null)
			{
				ClearActiveFileName();
				return;
			}
			_LastActiveFileName = doc.FullName;
		}
		internal void ClearLastActive()
		{
			_LastActive = null;
			ClearActiveFileName();
		}
		internal void SetLastActive(Document document)
		{
			_LastActive = document;
			SetActiveFileName();
		}
		internal void SetLastActive(EnvDTE.Document document)
		{
			// An untracked automation document leaves _LastActive null, which also clears
			// ActiveFileName.
			_LastActive = Find(document);
			SetActiveFileName();
		}
		internal void SetActiveLanguage(string aActiveLanguage)
		{
			_ActiveLanguage = aActiveLanguage;
		}
		internal void SetActiveFileExt(string aActiveFileExt)
		{
			_ActiveFileExt = aActiveFileExt;
		}

		public Document Active
		{
			get
			{
				// An empty table short-circuits before querying the window frame.
				if (Documents.Count == 0)
					return null;
				IVsWindowFrame frame = SolriNex.Windows.ActiveDocumentFrame;
				if (frame == null)
					return null;
				// The frame's document moniker is used as the path key. Frames without a moniker,
				// and paths that are not in the table, give null.
				string documentPath = WindowFrameUtils.GetProperty<string>(frame, __VSFPROPID.VSFPROPID_pszMkDocument);
				if (string.IsNullOrEmpty(documentPath))
					return null;
				return Find(documentPath);
			}
		}
		public TextDocument ActiveTextDocument
		{
			get
			{
				Document document = Active;
				if (document == null)
					return null;
				if (document is TextDocument)
					return (TextDocument)document;
				return null;
			}
		}
		public TextView ActiveTextView
		{
			get
			{
				TextDocument document = ActiveTextDocument;
				if (document == null)
					return null;
				return document.LastActiveView;
			}
		}
		public string ActiveLanguage
		{
			get
			{
				return _ActiveLanguage;
			}
		}
		public string ActiveFileExt
		{
			get
			{
				return _ActiveFileExt;
			}
		}
		public string ActiveFileName { get { return _LastActiveFileName; } }
		public string ActiveLine
		{
			get
			{
				TextView view = SolriNex.TextViews.Active;
				if (view == null)
					return string.Empty;
				// The caret line is 1-based; a line outside 1..Lines.Count gives an empty string
				// rather than an exception.
				int line = view.Caret.Line;
				if (line < 1 || line > view.Lines.Count)
					return string.Empty;
				return view.Lines.GetText(line);
			}
		}
		public ReadOnlyDocumentCollection AllDocuments { get { return GetDocuments(GetDocumentFlags.AllDocuments); } }
		public ReadOnlyDocumentCollection AllProjectDocuments { get { return GetDocuments(GetDocumentFlags.CurrentProjectFiles); } }
		public ReadOnlyDocumentCollection AllProjectTextDocuments { get { return GetDocuments(GetDocumentFlags.CurrentProjectFiles | GetDocumentFlags.OnlyTextDocuments); } }
		public ReadOnlyDocumentCollection AllSolutionDocuments { get { return GetDocuments(GetDocumentFlags.SolutionFiles); } }
		public ReadOnlyDocumentCollection AllSolutionTextDocuments { get { return GetDocuments(GetDocumentFlags.SolutionFiles | GetDocumentFlags.OnlyTextDocuments); } }
		public ReadOnlyDocumentCollection AllTextDocuments { get { return GetDocuments(GetDocumentFlags.AllTextDocuments); } }
		public int Count { get { return Documents.Count; } }
		public bool Formatting { get { return _FormatCount > 0; } }
		public Document LastActive { get { return _LastActive; } }

		public bool Activate(Document doc, DocumentView view)
		{
			return Activate(doc, view, true);
		}
		public bool Activate(Document doc, DocumentView view, bool forceOpen)
		{
			// Only Code and Design views are handled; any other DocumentView value returns false
			// without activating anything.
			switch (view)
			{
				case DocumentView.Code:
					return SolriNex.Editor.Activate(doc, forceOpen);
				case DocumentView.Design:
					return SolriNex.Designer.Activate(doc, forceOpen);
			}
			return false;
		}
		public void Activate(Document document, bool preferDesigner)
		{
			// When the designer or editor refuses to activate the automation document,
			// document.Activate() is used as a fallback, so the call always attempts activation.
			if (preferDesigner)
			{
				if (!SolriNex.Designer.Activate(document.DocumentObject))
					document.Activate();
			}
			else
			{
				if (!SolriNex.Editor.Activate(document.DocumentObject))
					document.Activate();
			}
		}
		public void Activate(Document document)
		{
			Activate(document, false);
		}
		public void AttachObject(string name, object attachment)
		{
			if (attachment == null)
				throw new ArgumentNullException("attachment");
			Document document = Active;
			if (document == null)
				throw new InvalidOperationException("There currently is not an active document.");
			// Attaching under an existing name replaces and disposes the earlier object (see
			// DocumentStorage.AttachObject).
			document.Storage.AttachObject(name, attachment);
		}
		public void AttachObject(Document document, string name, object attachment)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (attachment == null)
				throw new ArgumentNullException("attachment");
			document.Storage.AttachObject(name, attachment);
		}
		public bool BelongsToValidProject(Document aDoc)
		{
			return aDoc.BelongsToValidProject();
		}
		public void Format()
		{
			SolriNex.Command.Execute("Edit.FormatDocument");
		}
		public void Format(int startLine, int startOffset, int endLine, int endOffset)
		{
			Format(new SourceRange(startLine, startOffset, endLine, endOffset));
		}
		public void Format(SourceRange sourceRange)
		{
			TextDocument doc = ActiveTextDocument;
			if (doc != null)
				doc.Format(sourceRange);
		}
		public Document Get(string fileName)
		{
			// Only the empty string selects the active document; any other value, null included,
			// goes to Find.
			if (fileName == "")
				return Active;
			return Find(fileName);
		}
		public Document GetDesigner(string fileName)
		{
			// Null and empty both fall back to ActiveFileName, which is empty when there is no
			// last active document, so Find then returns null.
			if ((fileName == null) || (fileName == string.Empty))
				fileName = ActiveFileName;
			return Find(fileName);
		}
		public Document GetDesigner()
		{
			return GetDesigner(ActiveFileName);
		}
		private bool ContainsProject(ArrayList projects, Project proj)
		{
			if (projects == null)
				return false;
			// i holds the list's count and j walks it; entries that are not EnvDTE.Project are
			// skipped.
			for (int i = projects.Count, j = 0; j < i; j++)
			{
				EnvDTE.Project proj1 = projects[j] as EnvDTE.Project;
				if (proj1 != null)
				{
					EnvDTE.Project proj2 = SolriNex.Project.GetProject(proj1);
					// Projects are matched by reference after mapping each automation project to
					// the project the solution lists (SolriNex.Project.GetProject).
					if (proj2 != null)
						if (proj2 == proj)
							return true;
				}
			}
			return false;
		}
		public ReadOnlyDocumentCollection GetDocuments(GetDocumentFlags flags)
		{
			ArrayList documents = new ArrayList();
			// Each flag is tested on its own, so combined values such as CurrentProjectFiles |
			// OnlyTextDocuments switch on several filters at once.
			bool includeSolutionFiles = (flags & GetDocumentFlags.SolutionFiles) == GetDocumentFlags.SolutionFiles;
			bool includeCurrentProjectFiles = (flags & GetDocumentFlags.CurrentProjectFiles) == GetDocumentFlags.CurrentProjectFiles;
			bool includeMiscellaneousFiles = (flags & GetDocumentFlags.MiscellaneousFiles) == GetDocumentFlags.MiscellaneousFiles;
			bool includeOnlyTextDocuments = (flags & GetDocumentFlags.OnlyTextDocuments) == GetDocumentFlags.OnlyTextDocuments;
			EnvDTE.Solution solution = ((EnvDTE._DTE)SolriNex.ApplicationObject).Solution;
			EnvDTE.Project currentProject = SolriNex.Project.Active;
			// Without a solution the result is an empty collection, whatever flags are passed.
			if (solution == null)
				return new ReadOnlyDocumentCollection(documents);
			ArrayList projects = DevExpress.SolriNex.StructuralParser.EnvDTEUtils.GetProjects(solution);
			foreach (Document document in Documents.Values)
			{
				if (document != null)
				{
					// OnlyTextDocuments compares exact runtime types, so a class derived from
					// TextDocument is excluded just like a non-text document.
					if (!includeOnlyTextDocuments || document.GetType() == typeof(TextDocument))
					{
						EnvDTE.Project documentProject = document.Project;
						// Documents with no Project are never returned, even when
						// MiscellaneousFiles is set.
						if (documentProject != null)
						{
							string strProjectFileName = document.ProjectFileName;
							// SolutionFiles takes precedence: when it is set, CurrentProjectFiles
							// is not consulted. For example, SolutionFiles | CurrentProjectFiles
							// keeps documents in any listed project.
							if (includeSolutionFiles)
							{
								if (!ContainsProject(projects, documentProject))
									continue;
							}
							else if (includeCurrentProjectFiles && documentProject != currentProject)
								continue;
							// An empty ProjectFileName marks a document that is kept only when
							// MiscellaneousFiles is set; a text document in the active project
							// with a project file name passes CurrentProjectFiles |
							// OnlyTextDocuments.
							if (includeMiscellaneousFiles || strProjectFileName != "")
								documents.Add(document);
						}
					}
				}
			}
			return new ReadOnlyDocumentCollection(documents);
		}
		public object GetObject(string name)
		{
			Document document = Active;
			if (document == null)
				throw new InvalidOperationException("There currently is not an active document.");
			return document.Storage.GetObject(name);
		}
		public object GetObject(Document document, string name)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			return document.Storage.GetObject(name);
		}
		public TextDocument GetTextDocument(string fileName)
		{
			if (fileName == "")
				fileName = ActiveFileName;
			return Find(fileName) as TextDocument;
		}
		public TextDocument GetTextDocument()
		{
			return GetTextDocument(ActiveFileName);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IDocument GetIDocumentImplementor(string fileName)
		{
			return GetTextDocument(fileName);
		}
		public void PaintOnTextViews(EditorPaintEventHandler editorPaintEventHandler)
		{
			TextDocument doc = ActiveTextDocument;
			if (doc != null)
				doc.PaintOnViews(editorPaintEventHandler);
		}
		public LanguageElement Parse(TextDocument textDocument)
		{
			return SolriNex.Language.Parse(textDocument);
		}
		public LanguageElement ParseActive()
		{
			// The document recorded by SetLastActive is parsed, not the frame-based Active; a
			// non-text or missing last document gives null.
			if (_LastActive is TextDocument)
				return SolriNex.Language.Parse((TextDocument)_LastActive);
			return null;
		}
		public string GetProjectName(Document document)
		{
			if (document != null)
				return document.ProjectName;
			return string.Empty;
		}
		public void RefreshTextViews()
		{
			TextDocument doc = ActiveTextDocument;
			if (doc != null)
				doc.RefreshViews();
		}
		public object RemoveObject(string name)
		{
			Document document = Active;
			if (document == null)
				throw new InvalidOperationException("There currently is not an active document.");
			// The object is removed from storage without being disposed, so the caller takes
			// ownership of it; an unknown name gives null.
			return document.Storage.RemoveObject(name);
		}
		public object RemoveObject(Document document, string name)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			return document.Storage.RemoveObject(name);
		}
		public void InsertText(string text)
		{
			TextView view = SolriNex.TextViews.Active;
			if (view == null)
				return;
			view.Caret.Insert(text);
		}
		public bool LineStartsWith(int line, string prefix)
		{
			// Lines below 1 are rejected here; with no active text document GetLineAt returns
			// empty, so only an empty prefix matches.
			if (line < 1)
				return false;
			// TrimStart(null) strips leading white space before the culture-sensitive StartsWith
			// comparison.
			string source = GetLineAt(line).TrimStart(null);
			return source.StartsWith(prefix);
		}
		public string GetLineAt(TextDocument document, int line)
		{
			if (document == null)
				return string.Empty;
			return document.GetLine(line);
		}
		public string GetLineAt(int line)
		{
			return GetLineAt(ActiveTextDocument, line);
		}
		public int GetIndentSize(string fileName)
		{
			TextDocument doc = GetTextDocument(fileName);
			if (doc != null)
				return doc.IndentSize;
			// 4 is returned when no text document is found for the name, including an empty name
			// with no last active document.
			return 4;
		}
		public string GetLeadingWhiteSpace(int line)
		{
			string text = GetLineAt(line);
			return SolriNex.StrUtil.GetLeadingWhiteSpace(text);
		}
		public void DeleteCharsRight(EnvDTE.EditPoint aCursor, int aNumChars)
		{
			aCursor.Delete(aNumChars);
		}
		public void DeleteCharsLeft(EnvDTE.EditPoint aCursor, int aNumChars)
		{
			// The count is negated so that EditPoint.Delete removes characters to the left of the
			// point; 3 deletes the three preceding characters.
			aCursor.Delete(-aNumChars);
		}
		/// <summary>
		/// Wraps one text read as a parameterless method, so that it can be passed as a
		/// SynchronizedInvoker and its result read afterwards.
		/// </summary>
		private abstract class BaseGetTextClosure
		{
			private string _FilePath;
			private string _Text;
			/// <summary>
			/// This flag is set only by SetText, which distinguishes a read that produced text from
			/// one that failed or was never run.
			/// </summary>
			private bool _HasText;
			public abstract void GetText();
			public BaseGetTextClosure(string filePath)
			{
				_FilePath = filePath;
			}
			protected void SetText(string text)
			{
				_Text = text;
				_HasText = true;
			}
			public string FilePath
			{
				get
				{
					return _FilePath;
				}
			}
			public string Text
			{
				get
				{
					return _Text;
				}
			}
			public bool HasText
			{
				get
				{
					return _HasText;
				}
			}
		}
		private class GetTextClosureDTE : BaseGetTextClosure
		{
			private const string StrTextDocument = "TextDocument";
			private DTE _dte;
			public GetTextClosureDTE(DTE dte, string filePath) : base(filePath)
			{
				_dte = dte;
			}

			public override void GetText()
			{
				try
				{
					DTE dte = _dte;
					if (dte == null)
						return;
					if (dte.Documents.Count == 0)
						return;
					// The automation document is looked up by path. Any exception from these
					// automation calls is swallowed by the catch below, leaving HasText false so
					// GetText falls back to disk.
					EnvDTE.Document document = dte.Documents.Item(FilePath);
					if (document == null)
						return;
					EnvDTE.TextDocument textDocument = document.Object(StrTextDocument) as EnvDTE.TextDocument;
					if (textDocument == null)
						return;
					TextPoint tpStart = textDocument.StartPoint;
					TextPoint tpEnd = textDocument.EndPoint;
					if (tpStart == null || tpEnd == null)
						return;
					EnvDTE.EditPoint epStart = tpStart.CreateEditPoint();
					if (epStart == null)
						return;
					// The edit point is moved to the start of the document and text is taken up to
					// EndPoint, so the whole document is read.
					epStart.StartOfDocument();
					string Text = epStart.GetText(tpEnd);
					SetText(Text);
				}
				catch
				{
				}
			}
		}
		private class GetTextClosureVSIP : BaseGetTextClosure
		{
			public GetTextClosureVSIP(string filePath) : base(filePath)
			{
			}

			public override void GetText()
			{
				IVsHierarchy hier;
				uint itemid;
				IntPtr docData;
				uint cookie;

				// The running document table is searched by path; documents that are not open end
				// the read with HasText false.
				if (VisualStudioServices.VsRunningDocumentTable.FindAndLockDocument(0, FilePath, out hier, out itemid, out docData, out cookie) != DevExpress.ZenmeRix.Win32.HResult.S_OK)
					return;

				if (docData == IntPtr.Zero)
					return;

				object obj = Marshal.GetObjectForIUnknown(docData);
				// The docData pointer carries a COM reference; after the runtime wrapper is
				// obtained, Release balances it.
				Marshal.Release(docData);

				IVsTextBuffer docBuffer = obj as IVsTextBuffer;
				
				if (docBuffer == null)
				{
					// Some document data objects are not buffers themselves and only expose one
					// through IVsTextBufferProvider.
					IVsTextBufferProvider provider = obj as IVsTextBufferProvider;
					if (provider != null)
					{
						IVsTextLines lines;
						if (provider.GetTextBuffer(out lines) == DevExpress.ZenmeRix.Win32.HResult.S_OK)
							docBuffer = lines;
					}
				}

				IVsTextStream stream = docBuffer as IVsTextStream;
				if (stream == null)
					return;

				int count;
				if (stream.GetSize(out count) != DevExpress.ZenmeRix.Win32.HResult.S_OK)
					count = 0;
				// A failed size query counts as zero. An empty buffer sets no text, so GetText
				// then reads the file from disk.
				if (count <= 0)
					return;

				// Two bytes per UTF-16 character plus one extra character; for example, 10
				// characters allocate 22 bytes.
				IntPtr pChars = Marshal.AllocCoTaskMem((count + 1) * 2);
				try
				{
					if (stream.GetStream(0, count, pChars) == DevExpress.ZenmeRix.Win32.HResult.S_OK)
					{
						string text = Marshal.PtrToStringUni(pChars); ;
						SetText(text);
					}
				}
				finally
				{
					// The unmanaged block is freed in finally whether or not GetStream succeeds.
					Marshal.FreeCoTaskMem(pChars);
				}
			}
		}
		public string GetText(string filePath)
		{
			return GetText(filePath, false);
		}
		public string GetText(string filePath, bool useDTE)
		{
			// A null or empty path is logged and yields an empty string.
			if (SolriNex.StrUtil.IsNullOrEmpty(filePath))
			{
				DevExpress.SolriNex.Diagnostics.Documents.Log.SendErrorWithStackTrace("DocumentServices.GetText(): 'filePath' parameter is null or empty.");
				return string.Empty;
			}

			string text = null;
			BaseGetTextClosure getTextClosure;
			if (useDTE)
			{
				getTextClosure = new GetTextClosureDTE(SolriNex.ApplicationObject, filePath);
				getTextClosure.GetText();
				if (getTextClosure.HasText)
					text = getTextClosure.Text;
			}
			else
			{
				getTextClosure = new GetTextClosureVSIP(filePath);
				// The VSIP text read is marshalled through SolriNex.Synchronization, while the DTE
				// path runs on the calling thread.
				SolriNex.Synchronization.Invoke(new SynchronizedInvoker(getTextClosure.GetText));
				if (getTextClosure.HasText)
					text = getTextClosure.Text;
			}

			// A null text means the in-memory read failed or found nothing; the file on disk is
			// then tried.
			if (text != null)
				return text;

			if (!File.Exists(filePath))
			{
				DevExpress.SolriNex.Diagnostics.Documents.Log.SendErrorWithStackTrace("DocumentServices.GetText(): '{0}' does not exist.", filePath);
				return string.Empty;
			}

			try
			{
				// A failed read-permission demand is logged and returns empty instead of letting
				// SecurityException escape.
				FileIOPermission permission = new FileIOPermission(FileIOPermissionAccess.Read, filePath);
				permission.Demand();
			}
			catch (SecurityException)
			{
				DevExpress.SolriNex.Diagnostics.Documents.Log.SendErrorWithStackTrace("DocumentServices.GetText(): Insufficient permissions to access '{0}'.", filePath);
				return string.Empty;
			}
			// Encoding.Default is the system code page; this StreamReader constructor still
			// detects byte order marks and uses them when present.
			using (StreamReader sr = new StreamReader(filePath, Encoding.Default))
				return sr.ReadToEnd();
		}
		public Document this[string path]
		{
			get { return Find(path); }
		}
		public IEnumerator GetEnumerator()
		{
			return new DictionaryValueEnumerator(Documents.GetEnumerator());
		}

		#region Obsoletes
		[Obsolete("Use GetTextDocument."), EditorBrowsable(EditorBrowsableState.Never)]
		public Document GetCodeDoc(string fileName)
		{
			return GetTextDocument(fileName);
		}
		[Obsolete("Use GetTextDocument."), EditorBrowsable(EditorBrowsableState.Never)]
		public Document GetCodeDoc()
		{
			return GetTextDocument(ActiveFileName);
		}
		[Obsolete("Use SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount"), EditorBrowsable(EditorBrowsableState.Never)]
		public int GetLeadingWhiteSpaceCharCount(string codeLine)
		{
			return SolriNex.StrUtil.GetLeadingWhiteSpaceCharCount(codeLine);
		}
		[Obsolete("Use SolriNex.StrUtil.GetLeadingWhiteSpace"), EditorBrowsable(EditorBrowsableState.Never)]
		public string GetLeadingWhiteSpace(string codeLine)
		{
			return SolriNex.StrUtil.GetLeadingWhiteSpace(codeLine);
		}
		[Obsolete("Use GetProjectName instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public string ProjectName(Document document)
		{
			return GetProjectName(document);
		}
		#endregion
	}

	/// <summary>
	/// Named bag of objects attached to one document; it disposes any IDisposable values it still
	/// holds when it is disposed.
	/// </summary>
	public sealed class DocumentStorage : DisposableObject, IEnumerable
	{
		private System.Collections.Specialized.HybridDictionary _Objects;
		internal DocumentStorage()
		{
			_Objects = new System.Collections.Specialized.HybridDictionary();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (object attachment in _Objects.Values)
				{
					if (attachment is IDisposable)
						((IDisposable)attachment).Dispose();
				}
				_Objects.Clear();
			}
		}
		public void AttachObject(string name, object value)
		{
			// Replacing a name disposes the previous value before the new one is added, so holders
			// of the old object must not keep using it.
			if (_Objects.Contains(name))
			{
				object oldValue = _Objects[name];
				if (oldValue is IDisposable)
					((IDisposable)oldValue).Dispose();
				_Objects.Remove(name);
			}
			_Objects.Add(name, value);
		}
		public bool Contains(string name)
		{
			return _Objects.Contains(name);
		}
		public string[] GetNames()
		{
			string[] names = new string[_Objects.Count];
			_Objects.Keys.CopyTo(names, 0);
			return names;
		}
		public object GetObject(string name)
		{
			return _Objects[name];
		}
		public object[] GetObjects()
		{
			object[] attachments = new object[_Objects.Count];
			_Objects.Values.CopyTo(attachments, 0);
			return attachments;
		}
		/// <summary>
		/// The object is returned without being disposed, so ownership passes to the caller; a
		/// missing name returns null.
		/// </summary>
		public object RemoveObject(string name)
		{
			object result = _Objects[name];
			_Objects.Remove(name);
			return result;
		}
		public int Count
		{
			get
			{
				if (_Objects != null)
					return _Objects.Count;
				else
					return 0;
			}
		}
		public object this[string name]
		{
			get
			{
				return _Objects[name];
			}
			set
			{
				// Setting through the indexer has the same replace-and-dispose behaviour as
				// AttachObject.
				AttachObject(name, value);
			}
		}
		public IEnumerator GetEnumerator()
		{
			return new DictionaryValueEnumerator(_Objects.GetEnumerator());
		}
	}

	[Serializable]
	public class DynamicEntry
	{
		private string _Name;
		private string _ExpansionText;
		private string _CustomData;
		public DynamicEntry(string name, string expansionText) : this(name, expansionText, string.Empty)
		{
		}
		public DynamicEntry(string name, string expansionText, string customData)
		{
			_Name = name;
			_ExpansionText = expansionText;
			_CustomData = customData;
		}
		public string Name { get { return _Name; } }
		public string ExpansionText { get { return _ExpansionText; } }
		public string CustomData 
		{ 
			get 
			{
                // A null from the setter or constructor is reported as an empty string.
                if (_CustomData == null)
                    return string.Empty;
				return _CustomData;
			} 
			set 
			{
				_CustomData = value;
			} 
		}
	}
}
