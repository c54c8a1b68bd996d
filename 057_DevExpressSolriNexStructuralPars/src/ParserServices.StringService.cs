namespace DevExpress.SolriNex.StructuralParser
{
	public static partial class ParserServices
	{
		static IStringService _StringService;

		public static void RegisterStringService(IStringService service)
		{
			_StringService = service;
		}
		public static void UnregisterStringService()
		{
			_StringService = null;
		}
		/// <summary>
		/// The text helpers the parsers use, or null while none is registered.
		/// </summary>
		public static IStringService StringService
		{
			get { return _StringService; }
		}
		public static bool HasStringService
		{
			get { return _StringService != null; }
		}
	}
}
