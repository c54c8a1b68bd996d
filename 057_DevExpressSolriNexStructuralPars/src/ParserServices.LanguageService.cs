namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The core's language and source model services, as ParserServices hands them to the parser;
	/// null until the core registers them.
	/// </summary>
	public static partial class ParserServices
	{
		static ILanguageService _LanguageService;
		static ISourceModelService _SourceModelService;

		public static void RegisterLanguageService(ILanguageService service)
		{
			_LanguageService = service;
		}
		public static void UnregisterLanguageService()
		{
			_LanguageService = null;
		}
		public static ILanguageService LanguageService
		{
			get { return _LanguageService; }
		}
		public static bool HasLanguageService
		{
			get { return _LanguageService != null; }
		}

		public static void RegisterSourceModelService(ISourceModelService service)
		{
			_SourceModelService = service;
		}
		public static void UnregisterSourceModelService()
		{
			_SourceModelService = null;
		}
		public static ISourceModelService SourceModelService
		{
			get { return _SourceModelService; }
		}
		public static bool HasSourceModelService
		{
			get { return _SourceModelService != null; }
		}
	}
}
