namespace DevExpress.SolriNex.StructuralParser
{
	public static partial class ParserServices
	{
		static IContentService _ContentService;

		public static void RegisterContentService(IContentService service)
		{
			_ContentService = service;
		}
		public static void UnregisterContentService()
		{
			_ContentService = null;
		}
		/// <summary>
		/// The service that tells whether a content provider, or the fix of a code issue, is
		/// available at an element; null while none is registered.
		/// </summary>
		public static IContentService ContentService
		{
			get { return _ContentService; }
		}
		public static bool HasContentService
		{
			get { return _ContentService != null; }
		}
	}
}
