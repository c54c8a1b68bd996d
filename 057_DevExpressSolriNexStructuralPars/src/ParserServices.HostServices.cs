using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The core's services that the parser reaches through ParserServices: the open documents,
	/// the host's solution, profiling, graphics and the object that marshals calls onto the
	/// host's thread. Each is null until the core registers it.
	/// </summary>
	public static partial class ParserServices
	{
		static IDocumentServices _DocumentServices;
		static ISolutionService _SolutionService;
		static IProfilingService _ProfilingService;
		static IGraphicsService _GraphicsService;
		static ISynchronizeInvoke _Synchronization;
		static IVSSettingsService _VSSettingsService;

		public static void RegisterDocumentServices(IDocumentServices services)
		{
			_DocumentServices = services;
		}
		public static void UnregisterDocumentServices()
		{
			_DocumentServices = null;
		}
		public static IDocumentServices DocumentServices
		{
			get { return _DocumentServices; }
		}
		public static bool HasDocumentServices
		{
			get { return _DocumentServices != null; }
		}

		public static void RegisterSolutionService(ISolutionService service)
		{
			_SolutionService = service;
		}
		public static void UnregisterSolutionService()
		{
			_SolutionService = null;
		}
		public static ISolutionService SolutionService
		{
			get { return _SolutionService; }
		}
		public static bool HasSolutionService
		{
			get { return _SolutionService != null; }
		}

		public static void RegisterProfilingService(IProfilingService service)
		{
			_ProfilingService = service;
		}
		public static void UnregisterProfilingService()
		{
			_ProfilingService = null;
		}
		public static IProfilingService ProfilingService
		{
			get { return _ProfilingService; }
		}

		/// <summary>
		/// The host's version and settings, which tell the language of which version is read.
		/// </summary>
		public static void RegisterVSSettingsService(IVSSettingsService service)
		{
			_VSSettingsService = service;
		}
		public static void UnregisterVSSettingsService()
		{
			_VSSettingsService = null;
		}
		public static IVSSettingsService VSSettingsService
		{
			get { return _VSSettingsService; }
		}

		public static void RegisterGraphicsService(IGraphicsService service)
		{
			_GraphicsService = service;
		}
		public static void UnregisterGraphicsService()
		{
			_GraphicsService = null;
		}
		public static IGraphicsService GraphicsService
		{
			get { return _GraphicsService; }
		}

		/// <summary>
		/// The object that file watchers raise their events through, so they arrive on the host's
		/// thread.
		/// </summary>
		public static void RegisterSynchronizationService(ISynchronizeInvoke synchronization)
		{
			_Synchronization = synchronization;
		}
		public static void UnregisterSynchronizationService()
		{
			_Synchronization = null;
		}
		public static ISynchronizeInvoke Synchronization
		{
			get { return _Synchronization; }
		}
		public static bool HasSynchronizationService
		{
			get { return _Synchronization != null; }
		}
	}
}
