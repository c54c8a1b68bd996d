/*
 * Runs code-issue checks in the background through two queues: a file queue whose results reach
 * the UI through the callback, and a change queue for structural edits whose results are merged
 * into the file queue. Editor events drive shared flags: parses and reference changes mark the
 * active document as needing a check, and on editor idle the idle-file list is drained and the
 * active document is queued once parsing has finished. Start creates the queues before hooking
 * events, so that their Checked handlers attach; Stop unhooks, then clears, aborts and disposes
 * both queues.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace CR_CodeIssueUI
{
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.ZenmeRix.Threading;

	public class CodeIssueWorker
	{
		/// <summary>
		/// File check queue; null before Start and after Stop, and its Checked event goes to
		/// ehChecked.
		/// </summary>
		CodeIssueQueueWorker _Thread;
		/// <summary>
		/// Queue of structural change descriptors; its Checked event goes to ctChecked.
		/// </summary>
		ChangeQueueWorker _ChangeThread;
		/// <summary>
		/// Static, so each constructed worker replaces the plug-in whose Options every instance
		/// uses in CanCheck.
		/// </summary>
		static ErrorHighlightingPlugIn _Plugin;
		CodeIssueWorkerCallback _Callback;
		bool _Enabled;
		/// <summary>
		/// Set by Invalidate and cleared by SetCheckInSync once the active document has been
		/// queued.
		/// </summary>
		bool _NeedCheck;
		bool _CanCheckSolution;
		/// <summary>
		/// Filled by CheckFileOnIdle and emptied by HandleIdleFiles on the next editor idle.
		/// </summary>
		List<SourceFile> _FilesToCheckOnIdle;
		/// <summary>
		/// Method or property recorded by the last ranged parse; SetChangeScope consumes it once.
		/// </summary>
		LanguageElement _RangedParseParent;
		/// <summary>
		/// Protected; StartNew constructs the worker and starts it in one call.
		/// </summary>
		protected CodeIssueWorker(CodeIssueWorkerCallback callback, ErrorHighlightingPlugIn plugin)
		{
			_Plugin = plugin;
			_Callback = callback;
			_FilesToCheckOnIdle = new List<SourceFile>();
		}
		void HookEvents()
		{
			EventNexus.AfterParse += ehAfterParse;
			EventNexus.TextChanged += ehTextChanged;
			EventNexus.FarCacheChanged += ehFarCacheChanged;
			EventNexus.FarCacheInSync += ehFarCacheInSync;
			EventNexus.EditorIdle += ehEditorIdle;
			EventNexus.ReferenceAdded += ehReferenceAdded;
			EventNexus.ReferenceRemoved += ehReferenceRemoved;
			EventNexus.ReferenceChanged += ehReferenceChanged;
			EventNexus.StructureChanged += ehStructureChanged;
			if (_Thread != null)
			{
				_Thread.Checked += ehChecked;
			}
			if (_ChangeThread != null)
			{
				_ChangeThread.Checked += ctChecked;
			}
		}
		void UnhookEvents()
		{
			EventNexus.AfterParse -= ehAfterParse;
			EventNexus.TextChanged -= ehTextChanged;
			EventNexus.FarCacheChanged -= ehFarCacheChanged;
			EventNexus.FarCacheInSync -= ehFarCacheInSync;
			EventNexus.EditorIdle -= ehEditorIdle;
			EventNexus.ReferenceAdded -= ehReferenceAdded;
			EventNexus.ReferenceRemoved -= ehReferenceRemoved;
			EventNexus.ReferenceChanged -= ehReferenceChanged;
			EventNexus.StructureChanged -= ehStructureChanged;
			if (_Thread != null)
			{
				_Thread.Checked -= ehChecked;
			}
			if (_ChangeThread != null)
			{
				_ChangeThread.Checked -= ctChecked;
			}
		}
		void StartWorkerThreads()
		{
			_Thread = new CodeIssueQueueWorker();
			_ChangeThread = new ChangeQueueWorker();
		}
		void StopWorkerThreads()
		{
			// Pending items are cleared before the thread is aborted and disposed; nulling the
			// fields makes later null checks skip the stopped queues.
			if (_Thread != null)
			{
				_Thread.Clear();
				_Thread.Abort();
				_Thread.Dispose();
				_Thread = null;
			}
			if (_ChangeThread != null)
			{
				_ChangeThread.Clear();
				_ChangeThread.Abort();
				_ChangeThread.Dispose();
				_ChangeThread = null;
			}
		}
		void SetCheckInSync() { _NeedCheck = false; }
		/// <summary>
		/// Emits a Deleted descriptor for the old element, then a Created one for the new element;
		/// when one side is null, only one descriptor is enqueued.
		/// </summary>
		void ProcessChange(string path, IElement oldElement, IElement newElement)
		{
			if (oldElement != null)
			{
				ChangeDescriptor oldBehaviourChange = new ChangeDescriptor(path, oldElement);
				oldBehaviourChange.ChangeType = ChangeDescriptorType.Deleted;
				_ChangeThread.Enqueue(oldBehaviourChange);
			}
			if (newElement != null)
			{
				ChangeDescriptor newBehaviourChange = new ChangeDescriptor(path, newElement);
				newBehaviourChange.ChangeType = ChangeDescriptorType.Created;
				_ChangeThread.Enqueue(newBehaviourChange);
			}
		}
		/// <summary>
		/// Dependent files are scanned only when the engine is enabled and solution-wide, the
		/// change is above member level, and visibility is not private or protected; for example, a
		/// public member-level change returns false.
		/// </summary>
		bool CanScanDependentFiles(StructureChangedEventArgs ea)
		{
			if (!CodeSmellEnginePlugIn.Options.Enabled || !CodeSmellEnginePlugIn.Options.SolutionWide)
			{
				return false;
			}
			if (ea.Level == LevelType.Member)
			{
				return false;
			}
			if (ea.Visibility == VisibilityType.Private || ea.Visibility == VisibilityType.Protected)
			{
				return false;
			}
			return true;
		}
		bool IsLanguageSupported(SourceFile fileNode)
		{
			string languageID = SolriNex.Language.GetFileLanguageID(fileNode);
			return IsLanguageIDSupported(languageID);
		}
		bool IsLanguageSupported(string path)
		{
			if (String.IsNullOrEmpty(path))
			{
				return false;
			}
			string fileExtention = Path.GetExtension(path);
			string languageID = SolriNex.Language.GetLanguageID(fileExtention);
			return IsLanguageIDSupported(languageID);
		}
		bool IsLanguageIDSupported(string languageID)
		{
			// Only Basic and C# language IDs count as supported.
			return SolriNex.Language.IsBasicLanguage(languageID) || SolriNex.Language.IsCSharpLanguage(languageID);
		}
		bool IsActiveDocument(SourceFile file)
		{
			if (file == null)
			{
				return false;
			}
			return file.Document == SolriNex.Documents.ActiveTextDocument;
		}
		void HandleIdleFiles()
		{
			if (_FilesToCheckOnIdle == null || _FilesToCheckOnIdle.Count == 0)
			{
				return;
			}
			// Works on a snapshot of the list; the dictionary checks a file queued twice only
			// once, and finally empties the list even if a check throws.
			SourceFile[] filesCopy = _FilesToCheckOnIdle.ToArray();
			try
			{
				Dictionary<SourceFile, SourceFile> checkedFiles = new Dictionary<SourceFile, SourceFile>();
				foreach (SourceFile file in filesCopy)
				{
					if (!checkedFiles.ContainsKey(file))
					{
						checkedFiles.Add(file, file);
						CheckFile(file);
					}
				}
			}
			finally
			{
				_FilesToCheckOnIdle.Clear();
			}
		}
		void CheckCodeIssuesIfNeeded()
		{
			if (!_Enabled)
			{
				return;
			}
			if (!_NeedCheck)
			{
				return;
			}
			// While the parser is busy nothing is queued; _NeedCheck stays true, so a later idle
			// retries.
			if (ParseWorkerThread.Instance.IsParsing || ParseWorkerThread.Instance.HasFilesToParse)
			{
				return;
			}
			TextDocument doc = SolriNex.Documents.ActiveTextDocument;
			CheckCodeIssues(doc);
		}
		static bool HasCompileBuildAction(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return false;
			}
			return fileNode.HasCompileBuildAction;
		}
		static bool IsAspxPage(SourceFile fileNode)
		{
			return fileNode != null && fileNode.IsAspFile;
		}
		static bool IsXamlFile(TextDocument document)
		{
			if (document == null)
			{
				return false;
			}
			string ext = Path.GetExtension(document.FullName);
			return String.Compare(ext, ".xaml", true) == 0;
		}
		static bool IsXamlFile(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return false;
			}
			string ext = Path.GetExtension(fileNode.Name);
			return String.Compare(ext, ".xaml", true) == 0;
		}
		static bool IsDesignerFile(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return false;
			}
			string fileName = fileNode.Name;
			string ext = Path.GetExtension(fileName);
			// For "Form1.Designer.cs" the extension is ".cs", and the case-insensitive suffix
			// ".designer.cs" matches.
			return fileName.EndsWith(".designer" + ext, StringComparison.InvariantCultureIgnoreCase);
		}
		static bool IsAspxCodeBehind(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return false;
			}
			string fileName = fileNode.Name;
			return fileName != null && fileName.Contains(".aspx.");
		}
		static bool CanCheckBuildAction(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return false;
			}
			ProjectElement project = fileNode.Project;
			if (project == null)
			{
				return false;
			}
			// Web sites, ASP.NET pages and code-behind return false, so CanCheck does not require
			// them to have a Compile build action.
			if (project.IsWebSite)
			{
				return false;
			}
			return !IsAspxPage(fileNode) && !IsAspxCodeBehind(fileNode);
		}
		void CheckCodeIssues(TextDocument document)
		{
			SourceFile file = null;
			if (document != null)
			{
				file = document.FileNode;
			}
			if (file != null)
			{
				file = file.GetSourceFileProxy();
			}
			if (!CanCheck(_Plugin.Options, document))
			{
				return;
			}
			// EnqueueFirst puts the active document ahead of queued files; SetChangeScope attaches
			// the last ranged-parse member, if any.
			ChangeDescriptorItem changeItem = new ChangeDescriptorItem(null, file);
			SetChangeScope(changeItem);
			_Thread.EnqueueFirst(changeItem);
			SetCheckInSync();
		}
		void InvokeCodeIssuesCallback(SourceFile fileNode, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> newCodeIssues, bool wasAborted)
		{
			try
			{
				// The callback runs through SolriNex.Synchronization.Invoke; a
				// ThreadAbortException returns without logging, and other exceptions are logged.
				SolriNex.Synchronization.Invoke(new SynchronizedInvoker(delegate { _Callback(fileNode, oldCodeIssues, newCodeIssues, wasAborted); }));
			}
			catch (Exception e)
			{
				if (e is ThreadAbortException)
				{
					return;
				}
				DevExpress.SolriNex.Diagnostics.General.Log.SendExceptionSync(e);
			}
		}
		void EnqueueCheck(SourceFile fileNode)
		{
			if (fileNode == null)
			{
				return;
			}
			if (!CanCheck(_Plugin.Options, fileNode))
			{
				return;
			}
			ChangeDescriptorItem item = new ChangeDescriptorItem(null, fileNode);
			// Appended at the back, unlike the active document, which CheckCodeIssues puts first.
			_Thread.Enqueue(item);
		}
		public static bool CanCheck(CodeIssueOptions options, TextDocument document)
		{
			if (!SolriNex.Issues.CanCheckCodeIssues(document))
			{
				return false;
			}
			SourceFile fileNode = null;
			if (document != null)
			{
				fileNode = document.FileNode;
			}
			return CanCheck(options, fileNode);
		}
		/// <summary>
		/// A null file passes every rule and returns true; XAML never passes, designer files pass
		/// only with the option on, and a checkable project file must have a Compile build action.
		/// </summary>
		public static bool CanCheck(CodeIssueOptions options, SourceFile fileNode)
		{
			if (fileNode != null)
			{
				fileNode = fileNode.GetSourceFileProxy();
			}
			if (IsXamlFile(fileNode))
			{
				return false;
			}
			if (!options.CheckDesignerGeneratedFiles && IsDesignerFile(fileNode))
			{
				return false;
			}
			bool canCheckProjectFile = CanCheckBuildAction(fileNode);
			if (canCheckProjectFile && !HasCompileBuildAction(fileNode))
			{
				return false;
			}
			return true;
		}
		public static CodeIssueWorker StartNew(CodeIssueWorkerCallback callback, ErrorHighlightingPlugIn plugin)
		{
			CodeIssueWorker worker = new CodeIssueWorker(callback, plugin);
			worker.Start();
			return worker;
		}
		public void Start()
		{
			StartWorkerThreads();
			HookEvents();
			// If the parser is busy, the worker starts disabled until Enable is called.
			if (!ParseWorkerThread.Instance.IsParsing && !ParseWorkerThread.Instance.HasFilesToParse)
			{
				Enable();
			}
		}

		public void Stop()
		{
			UnhookEvents();
			StopWorkerThreads();
		}
		public void RunSolutionCheck()
		{
			SolutionElement activeSolution = SolriNex.Source.ActiveSolution;
			if (activeSolution == null)
			{
				return;
			}
			foreach (SourceFile file in activeSolution.AllFiles)
			{
				EnqueueCheck(file);
			}
		}
		public void CheckFiles(IEnumerable<SourceFile> files)
		{
			if (files == null)
			{
				return;
			}
			foreach (SourceFile file in files)
			{
				CheckFile(file);
			}
		}
		public void CheckFile(SourceFile file)
		{
			if (file == null)
			{
				return;
			}
			EnqueueCheck(file);
		}
		public void CheckFileOnIdle(SourceFile file)
		{
			if (file == null)
			{
				return;
			}
			// Duplicates are allowed here; HandleIdleFiles checks each file only once.
			_FilesToCheckOnIdle.Add(file);
		}
		public void CheckFilesOnIdle(IEnumerable<SourceFile> files)
		{
			if (files == null)
			{
				return;
			}
			foreach (SourceFile file in files)
			{
				CheckFileOnIdle(file);
			}
		}
		public void StopSolutionCheck()
		{
			if (_Thread != null)
			{
				_Thread.Clear();
			}
			if (_ChangeThread != null)
			{
				_ChangeThread.Clear();
			}
		}
		public void Enable()
		{
			_Enabled = true;
			// Invalidating marks the active document for a check on the next idle.
			Invalidate();
		}
		public void Disable()
		{
			_Enabled = false;
		}
		void Invalidate(AfterParseEventArgs ea)
		{
			InvalidateParseInfo(ea);
			_NeedCheck = true;
		}
		void InvalidateParseInfo(AfterParseEventArgs ea)
		{
			ClearParseInfo();
			// Only a ranged parse records a scope; a null or other parse leaves it cleared.
			if (ea == null || ea.ParseType != ParseType.Ranged)
			{
				return;
			}
			LanguageElement rangedParent = ea.Parent;
			if (rangedParent is Statement)
			{
				// A statement is widened to its method or property; for example, a ranged parse of
				// a statement inside method Foo records Foo.
				rangedParent = rangedParent.GetParentMethodOrProperty();
			}
			if (ElementFilters.IsMethod(rangedParent) || ElementFilters.IsProperty(rangedParent))
			{
				_RangedParseParent = rangedParent;
			}
		}
		void ClearParseInfo() { _RangedParseParent = null; }
		void SetChangeScope(ChangeDescriptorItem changeItem)
		{
			if (_RangedParseParent == null)
			{
				return;
			}
			changeItem.Scope = _RangedParseParent;
			// Cleared after use, so the scope applies to one change item only.
			_RangedParseParent = null;
		}
		public void Invalidate()
		{
			Invalidate(null);
		}
		public void RefreshActiveDocumentIssues()
		{
			Invalidate();
			CheckCodeIssuesIfNeeded();
		}
		public void AbortActiveDocumentCheck()
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			AbortDocumentCheck(document);
		}
		public void AbortDocumentCheck(TextDocument document)
		{
			if (document == null || _Thread == null)
			{
				return;
			}
			SourceFile file = document.FileNodeWithoutParse as SourceFile;
			if (file == null)
			{
				return;
			}
			string filePath = file.FilePath;
			if (filePath == null || _Thread.ActiveFilePath == null)
			{
				return;
			}
			// Paths are compared case-insensitively with the file the queue is processing, and
			// only that running calculation is stopped.
			if (String.Compare(filePath, _Thread.ActiveFilePath, true) == 0)
			{
				_Thread.StopActiveItemCalculation();
			}
		}
		public bool CanCheckSolution
		{
			get { return _CanCheckSolution; }
			set
			{
				if (_CanCheckSolution == value)
				{
					return;
				}
				_CanCheckSolution = value;
				// Setting false clears both queues; setting true does not queue anything by
				// itself.
				if (!_CanCheckSolution)
				{
					StopSolutionCheck();
				}
			}
		}
		public event EventHandler<CodeIssuesCheckedEventArgs> FileChecked;
		public event EventHandler<ChangeCheckedEventArgs> ChangeChecked;
		void OnFileChecked(object sender, CodeIssuesCheckedEventArgs e)
		{
			if (FileChecked != null)
			{
				FileChecked(sender, e);
			}
			// Local subscribers are notified first, then the global EventNexus event.
			EventNexus.OnFileChecked(sender, e);
		}
		void OnChangeChecked(object sender, ChangeCheckedEventArgs e)
		{
			if (ChangeChecked != null)
			{
				ChangeChecked(sender, e);
			}
			EventNexus.OnChangeChecked(sender, e);
		}
		UpdateProgressInfo GetUpdateProgressInfo()
		{
			// Reads both queues, so it requires a started worker.
			return new UpdateProgressInfo()
			{
				ItemCount = _Thread.RemainingItems,
				ChangeCount = _ChangeThread.RemainingItems,
				File = _Thread.ActiveFile,
				Percent = _Thread.ProcessProportion
			};
		}
		internal void UpdateProgress()
		{
			// Progress is reported only in solution-wide mode.
			if (!CodeSmellEnginePlugIn.Options.SolutionWide)
			{
				return;
			}
			UpdateProgressInfo info = GetUpdateProgressInfo();
			SummaryHint.UpdateProgress(info);
		}
		void ehEditorIdle(EditorIdleEventArgs ea)
		{
			// Idle files are queued before the active-document check.
			HandleIdleFiles();
			CheckCodeIssuesIfNeeded();
		}
		void ehChecked(object sender, CodeIssuesCheckedEventArgs e)
		{
			bool itemDuplicated = false;
			if (_Thread != null)
			{
				// When an identical item is still queued, the callback is skipped for this result;
				// subscribers and progress are still updated.
				_Thread.RemoveIdenticalItems(e.ChangeItem, out itemDuplicated);
			}
			if (!itemDuplicated)
			{
				InvokeCodeIssuesCallback(e.FileNode, e.OldCodeIssues, e.NewCodeIssues, e.WasAborted);
				if (e.WasAborted)
				{
					// An aborted check with no change attached invalidates, so the active document
					// is checked again on idle.
					if ((e.ChangeItem == null) || (e.ChangeItem.Change == null))
					{
						Invalidate();
					}
				}
			}
			OnFileChecked(sender, e);
			UpdateProgress();
		}
		void ctChecked(object sender, ChangeCheckedEventArgs e)
		{
			// With null items nothing is merged, raised or reported.
			if (e.Items == null)
			{
				return;
			}
			if (_Thread != null)
			{
				// Change-check results are merged into the file queue.
				_Thread.MergeChange(e.Change);
			}
			OnChangeChecked(sender, e);
			UpdateProgress();
		}
		void ehAfterParse(AfterParseEventArgs ea)
		{
			Invalidate(ea);
		}
		void ehStructureChanged(StructureChangedEventArgs ea)
		{
			// Invalidates even while disabled; dependent-file processing also needs the worker
			// enabled, a scan allowed and a supported language.
			Invalidate();
			if (!_Enabled)
			{
				return;
			}
			if (!CanScanDependentFiles(ea))
			{
				return;
			}
			if (!IsLanguageSupported(ea.Path))
			{
				return;
			}
			ProcessChange(ea.Path, ea.ModifiedElement, ea.NewElement);
			UpdateProgress();
		}
		void ehFarCacheChanged(object sender, EventArgs e)
		{
		}
		void ehFarCacheInSync(object sender, EventArgs e)
		{
		}
		void ehTextChanged(TextChangedEventArgs ea)
		{
			// Editing a document stops its running check while the worker is enabled.
			if (Enabled)
			{
				AbortDocumentCheck(ea.TextDocument);
			}
		}
		void ehReferenceChanged(ReferenceEventArgs ea)
		{
			// Reference changes mark the active document for a recheck, like the other reference
			// handlers.
			Invalidate();
		}
		void ehReferenceRemoved(ReferenceEventArgs ea)
		{
			Invalidate();
		}
		void ehReferenceAdded(ReferenceEventArgs ea)
		{
			Invalidate();
		}
		public bool Enabled
		{
			get { return _Enabled; }
		}
	}
}
