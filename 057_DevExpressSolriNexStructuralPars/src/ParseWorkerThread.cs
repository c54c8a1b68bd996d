/*
 * A single shared instance feeds source files and assembly models into one background queue
 * worker, and passes that worker's started, finished and item-processed events on to its own
 * subscribers, with itself as the sender. Start creates the worker and subscribes to it. Stop
 * unsubscribes, clears the queue, aborts the worker and disposes it. Every Add method, and Suspend
 * and Resume, checks whether a worker exists, so calls made before Start or after Stop do nothing.
 * Solutions and projects are turned into lists of SourceFile at call time before they are queued.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ZenmeRix.Threading;
using System.Threading;
using DevExpress.SolriNex.Diagnostics.Parser;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ParseWorkerThread {
		/// <summary>
		/// The static initializer creates this instance, and the constructor is private, so this is
		/// the only one; callers reach it through Instance or the static Start and Stop.
		/// </summary>
		static ParseWorkerThread _Instance = new ParseWorkerThread();

		/// <summary>
		/// The worker's per-item override loads one SourceFile's cache and skips null items.
		/// </summary>
		class BackgroundParser : BackgroundQueueWorker<SourceFile> {
			protected override void ProcessItemAsync(SourceFile item) {
				if (item == null) return;
				// Because the lock is taken on the SourceFile itself, any other code that locks
				// the same object waits until LoadCache returns.
				lock (item) {
					item.LoadCache();
				}
			}

			#region Properties
			protected override string ThreadName {
				get {
					return "ZenmeRix Parser Thread";
				}
			}
			#endregion
		}

		/// <summary>
		/// This is null until Start and null again after Stop; each public method checks it, so
		/// calls made while stopped are ignored.
		/// </summary>
		BackgroundParser _BackgroundParser;

		#region Constructor
		ParseWorkerThread() {
		}
		#endregion

		#region Events
		public event EventHandler<ProcessingStartedEventArgs> Started;
		public event EventHandler Finished;
		public event EventHandler<ItemProcessedEventArgs<SourceFile>> ItemProcessed;
		#endregion

		#region Event Handlers
		/// <summary>
		/// The worker's events are passed on with this instance as the sender, so subscribers never
		/// see the private worker; the finished arguments are dropped and EventArgs.Empty is sent
		/// instead.
		/// </summary>
		void ehProcessingFinished(object sender, ProcessingFinishedEventArgs e) {
			OnFinished();
		}

		void ehProcessingStarted(object sender, ProcessingStartedEventArgs e) {
			OnStarted(e);
		}

		void ehItemProcessed(object sender, ItemProcessedEventArgs<SourceFile> e) {
			// The delegate is copied to a local first, so a handler removed on another thread
			// between the null check and the call cannot cause a NullReferenceException.
			EventHandler<ItemProcessedEventArgs<SourceFile>> handler = ItemProcessed;
			if (handler != null)
				handler(this, e);
		}
		#endregion

		#region Handlers
		void OnStarted(ProcessingStartedEventArgs e) {
			EventHandler<ProcessingStartedEventArgs> handler = Started;
			if (handler != null)
				handler(this, e);
		}

		void OnFinished() {
			EventHandler handler = Finished;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Every ProjectElement in the solution is collected into one list of its SourceFiles;
		/// nodes that are not projects, a null solution or a null project list add nothing.
		/// </summary>
		IEnumerable<SourceFile> GetFilesFromSolution(SolutionElement solution) {
			List<SourceFile> sourceFiles = new List<SourceFile>();

			if (solution == null)
				return sourceFiles;

			NodeList projects = solution.ProjectElements;
			if (projects == null)
				return sourceFiles;

			int count = projects.Count;
			for (int ii = 0; ii < count; ii++) {
				ProjectElement project = projects[ii] as ProjectElement;
				if (project != null)
					sourceFiles.AddRange(GetFilesFromProject(project));
			}
			return sourceFiles;
		}

		IEnumerable<SourceFile> GetFilesFromProject(ProjectElement project) {
			List<SourceFile> sourceFiles = new List<SourceFile>();

			if (project == null)
				return sourceFiles;

			sourceFiles.AddRange(GetFiles(project.AllFiles));
			return sourceFiles;
		}

		IEnumerable<SourceFile> GetAssemblyModelsFromSolution(SolutionElement solution) {
			List<SourceFile> sourceFiles = new List<SourceFile>();

			if (solution == null)
				return sourceFiles;

			NodeList projects = solution.ProjectElements;
			if (projects == null)
				return sourceFiles;

			int count = projects.Count;
			for (int ii = 0; ii < count; ii++) {
				ProjectElement project = projects[ii] as ProjectElement;
				if (project != null)
					sourceFiles.AddRange(GetAssemblyModelsFromProject(project));
			}
			return sourceFiles;
		}

		IEnumerable<SourceFile> GetAssemblyModelsFromProject(ProjectElement project) {
			List<SourceFile> sourceFiles = new List<SourceFile>();

			if (project == null)
				return sourceFiles;

			NodeList assemblyReferences = project.AssemblyReferences;
			int count = assemblyReferences.Count;
			for (int ii = 0; ii < count; ii++) {
				AssemblyReference assemblyReference = assemblyReferences[ii] as AssemblyReference;
				if (assemblyReference != null && assemblyReference.AssemblyModel != null)
					sourceFiles.Add(assemblyReference.AssemblyModel);
			}
			return sourceFiles;
		}

		/// <summary>
		/// Only nodes that are SourceFile instances are kept, in list order; a null list gives an
		/// empty result, not null.
		/// </summary>
		IEnumerable<SourceFile> GetFiles(NodeList files) {
			List<SourceFile> Files = new List<SourceFile>();

			if (files == null)
				return Files;

			int count = files.Count;
			for (int i = 0; i < count; i++) {
				SourceFile sourceFile = files[i] as SourceFile;
				if (sourceFile != null)
					Files.Add(sourceFile);
			}
			return Files;
		}
		#endregion

		#region Singleton
		public static ParseWorkerThread Instance {
			get {
				return _Instance;
			}
		}
		#endregion

		/// <summary>
		/// Calling Start while a worker is running stops the old worker first, so its pending queue
		/// is thrown away rather than moved to the new worker.
		/// </summary>
		void StartWorker() {
			if (_BackgroundParser != null)
				StopWorker();

			_BackgroundParser = new BackgroundParser();
			_BackgroundParser.ProcessingStarted += new EventHandler<ProcessingStartedEventArgs>(ehProcessingStarted);
			_BackgroundParser.ProcessingFinished += new EventHandler<ProcessingFinishedEventArgs>(ehProcessingFinished);
			_BackgroundParser.ItemProcessed += new EventHandler<ItemProcessedEventArgs<SourceFile>>(ehItemProcessed);
		}

		void StopWorker() {
			if (_BackgroundParser == null)
				return;

			// Removing fresh delegates works because delegates compare by target and method; the
			// handlers are detached before Clear and Abort, so nothing raised during teardown is
			// passed on.
			_BackgroundParser.ProcessingStarted -= new EventHandler<ProcessingStartedEventArgs>(ehProcessingStarted);
			_BackgroundParser.ProcessingFinished -= new EventHandler<ProcessingFinishedEventArgs>(ehProcessingFinished);
			_BackgroundParser.ItemProcessed -= new EventHandler<ItemProcessedEventArgs<SourceFile>>(ehItemProcessed);

			_BackgroundParser.Clear();
			_BackgroundParser.Abort();
			_BackgroundParser.Dispose();
			_BackgroundParser = null;
		}

		/// <summary>
		/// Cancel drops the queued items but keeps the worker and its subscriptions, unlike Stop.
		/// </summary>
		internal void Cancel() {
			if (_BackgroundParser == null)
				return;
			_BackgroundParser.Clear();
		}

		#region File Methods
		internal void AddFile(SourceFile sourceFile) {
			if ((sourceFile == null) || (_BackgroundParser == null))
				return;
			_BackgroundParser.Enqueue(sourceFile);
		}
		#endregion

		#region Assembly Parsing (internal use for now)
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Start() {
			_Instance.StartWorker();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Stop() {
			_Instance.StopWorker();
		}
		#endregion

		#region Solution Methods
		/// <summary>
		/// The solution is turned into a file list at call time, so projects or files added to it
		/// later are not picked up.
		/// </summary>
		public void AddSolution(SolutionElement solution) {
			if ((solution == null) || (_BackgroundParser == null))
				return;
			_BackgroundParser.Enqueue(GetFilesFromSolution(solution));
		}
		#endregion

		#region Project Methods
		public void AddProject(ProjectElement project) {
			if ((project == null) || (_BackgroundParser == null))
				return;
			_BackgroundParser.Enqueue(GetFilesFromProject(project));
		}
		#endregion

		#region Files Methods
		public void AddFiles(NodeList files) {
			if ((files == null) || (_BackgroundParser == null))
				return;
			_BackgroundParser.Enqueue(GetFiles(files));
		}
		#endregion

		#region Scopes
		/// <summary>
		/// A reference with no AssemblyModel passes null on, and the model overload ignores it.
		/// </summary>
		public void AddReference(AssemblyReference reference) {
			if (reference == null)
				return;

			AddReference(reference.AssemblyModel, ScopeOptions.None);
		}

		public void AddReference(AssemblyReference reference, ScopeOptions options) {
			if ((reference == null) || (_BackgroundParser == null))
				return;

			AssemblyModelBase model = reference.AssemblyModel;
			AddReference(model, options);
		}

		public void AddReference(AssemblyModelBase model) {
			AddReference(model, ScopeOptions.None);
		}

		/// <summary>
		/// The scope options are set on the model before it is queued.
		/// </summary>
		public void AddReference(AssemblyModelBase model, ScopeOptions options) {
			if ((model == null) || (_BackgroundParser == null))
				return;
			model.SetScopeOptions(options);
			_BackgroundParser.Enqueue(model);
		}
		#endregion

		public void Suspend() {
			if (_BackgroundParser == null)
				return;
			_BackgroundParser.Suspend();
		}

		public void Resume() {
			if (_BackgroundParser == null)
				return;
			_BackgroundParser.Resume();
		}

		#region Properties
		/// <summary>
		/// This is false when the worker is stopped, as well as when the queue is empty.
		/// </summary>
		public bool HasFilesToParse {
			get {
				return _BackgroundParser != null && _BackgroundParser.RemainingItems > 0;
			}
		}

		public bool IsParsing {
			get {
				return _BackgroundParser != null && _BackgroundParser.IsWorking;
			}
		}
		#endregion
	}
}
