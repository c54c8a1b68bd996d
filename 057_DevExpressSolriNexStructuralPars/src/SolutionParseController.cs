/*
 * Queues solutions, projects and files on the shared parse worker and reports a parsed solution to
 * an optional listener. ParseSolution queues the solution and then a marker file. When LoadCache
 * is called on the marker, it posts its Processed event to the synchronization context that was
 * current when it was created, and the handler unsubscribes and calls the listener.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;	
	using System.Threading;
	using DevExpress.SolriNex.Diagnostics.General;
	
	public class SolutionParseController
	{
		private class SolutionParsedMarker : SourceFile
		{
			private SynchronizationContext _SyncContext;
			private SendOrPostCallback _ProcessedSender;
			public SolutionParsedMarker()
			{
				this._SyncContext = System.Threading.SynchronizationContext.Current;
				this._ProcessedSender = new SendOrPostCallback(ProcessedSender);
			}
			void ProcessedSender(object state)
			{
				OnProcessed(state);
			}
			void OnProcessed(object state)
			{
				if (Processed != null)
					Processed(this, EventArgs.Empty);
			}
			
			internal override void LoadCache()
			{
				// If no synchronization context was current at construction, Processed is never
				// raised and the listener is not told.
				if(_SyncContext != null)
					_SyncContext.Post(_ProcessedSender, null);
			}
			
			public event EventHandler Processed;
		}
		ParseWorkerThread	_WorkerThread;
		ISolutionParseControllerListener _Listener;
		public SolutionParseController() : this(null) 
		{
		}
		public SolutionParseController(ISolutionParseControllerListener listener)
		{
			this._Listener = listener;
			this._WorkerThread = ParseWorkerThread.Instance;
		}
		private void ehFinished(object sender, System.EventArgs e)
		{
			SolutionParsedMarker marker = sender as SolutionParsedMarker;
			// Detaching the handler means each marker notifies the listener at most once.
			if (marker != null)
				marker.Processed -= ehFinished;
			if (_Listener != null)
				_Listener.OnSolutionParsed();
		}
		public void ParseSolution(SolutionElement solution)
		{
			SolutionParsedMarker marker = new SolutionParsedMarker();
			marker.Processed += ehFinished;
			_WorkerThread.AddSolution(solution);
			_WorkerThread.AddFile(marker);
		}
		public void ParseProject(ProjectElement project)
		{
			_WorkerThread.AddProject(project);
		}
		public void ParseFiles(NodeList files)
		{
			_WorkerThread.AddFiles(files);
		}
	}
}
