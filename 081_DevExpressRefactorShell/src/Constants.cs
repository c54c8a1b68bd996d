/*
 * Holds the GUID strings for the package, its command set, the marker service and the
 * tooltip-hiding marker type, along with resource ids and two current-user registry root paths.
 * The marker service and marker type GUIDs also get `Guid` forms, which `Package` compares
 * against.
 */
using System;
namespace DevExpress.Refactor.Shell {
    static class Constants {
        public const string guidRefactorPkg = "02BD4ECB-C032-4ced-B3C1-51AD29309225";
        public const string guidRefactorCmdSet = "AE323270-FC0D-4516-8B16-9730CDFDEBAE";
        public const string guidRefactorMarkerServiceId = "EA826A48-AC0E-45f3-B28E-4E872F6C6E28";
        public const string guidToolTipHidingMarkerType = "7988F4EF-2A99-4ec1-8245-757338A8B6AF";
		/// <summary>
		/// These are parsed once from the const strings above, so the string and `Guid` forms of
		/// each id always agree.
		/// </summary>
		public static readonly Guid IID_RefactorMarkerService = new Guid(guidRefactorMarkerServiceId);
        public static readonly Guid IID_ToolTipHidingMarkerType = new Guid(guidToolTipHidingMarkerType);

        public const int IDM_CTX_REFACTOR	= 1;
        public const int IDB_LOGO			= 101;
        public const int IDI_LOGO			= 102;
        public const int IDS_PLK			= 2000;

        public const string ZenmeRixRegRoot		= @"HKEY_CURRENT_USER\Software\Developer Express\SolriNex for VS";
        public const string RefactorRegRoot		= @"HKEY_CURRENT_USER\Software\Developer Express\Refactor for VS";
    }
}
