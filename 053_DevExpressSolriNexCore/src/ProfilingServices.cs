using System;
using System.Diagnostics;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the profiling of the core's tasks (SolriNex.Profiling). The parser
	/// reaches it through ParserServices: while profiling of parsing or resolving is on, each task
	/// is timed and its time sent to the parser log (and so to disk while the log writes there).
	/// </summary>
	public sealed class ProfilingServices : Service, IProfilingService
	{
		bool _NeedProfileParsing;
		bool _NeedProfileResolving;
		bool _NeedProfileContentProviders;
		bool _NeedProfileTemplates;

		internal ProfilingServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Profiling"; }
		}

		protected internal override void InitializeService(InitializeCause cause)
		{
			ParserServices.RegisterProfilingService(this);
		}

		protected internal override void FinalizeService(FinalizeCause cause)
		{
			ParserServices.UnregisterProfilingService();
		}

		public IProfilingTask StartTask(string name)
		{
			return new ProfilingTask(name);
		}

		/// <summary>
		/// The same as StartTask, as the content providers call it.
		/// </summary>
		public IProfilingTask Task(string name)
		{
			return StartTask(name);
		}

		public void EndTask(IProfilingTask task)
		{
			ProfilingTask profilingTask = task as ProfilingTask;
			if (profilingTask == null)
				return;
			profilingTask.Watch.Stop();
			DevExpress.SolriNex.Diagnostics.Parser.Log.SendMsg(String.Format("{0}: {1} ms", profilingTask.Name, profilingTask.Watch.ElapsedMilliseconds));
		}

		public bool NeedProfileParsing
		{
			get { return _NeedProfileParsing; }
			set { _NeedProfileParsing = value; }
		}

		public bool NeedProfileResolving
		{
			get { return _NeedProfileResolving; }
			set { _NeedProfileResolving = value; }
		}

		public bool NeedProfileTemplates
		{
			get { return _NeedProfileTemplates; }
			set { _NeedProfileTemplates = value; }
		}

		public bool NeedProfileContentProviders
		{
			get { return _NeedProfileContentProviders; }
			set { _NeedProfileContentProviders = value; }
		}

		public bool LogToDisk
		{
			get { return DevExpress.SolriNex.Diagnostics.MasterLog.LogToDisk; }
		}

		class ProfilingTask : IProfilingTask
		{
			readonly string _Name;
			readonly Stopwatch _Watch = Stopwatch.StartNew();

			public ProfilingTask(string name)
			{
				_Name = name;
			}
			public string Name
			{
				get { return _Name; }
			}
			public Stopwatch Watch
			{
				get { return _Watch; }
			}
		}
	}
}
