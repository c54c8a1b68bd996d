using System;

namespace DevExpress.ZenmeRix.Shell {
	/// <summary>
	/// Holds identifiers shared between the package code and its command table, so the two must
	/// stay in step. The private constructor keeps it from being created.
	/// </summary>
	internal sealed class Constants {
		#region CommandBar Ids, UI contexts
		/// <summary>
		/// Same GUID as guidZenmeRixCmd below; a change to one must be made to the other.
		/// </summary>
		public static readonly Guid CommandGroup = new Guid("8A876EF1-D6CA-45f1-9F2A-8E26153BDB37");
		/// <summary>
		/// Same GUID as UICONTEXT_ZenmeRixLoaded below; the Guid and string forms are kept
		/// separately and must match.
		/// </summary>
		public static readonly Guid ZenmeRixLoadedContext = new Guid("62D848BD-D2B1-4dca-A92B-8E15762B6F02");
		public static readonly Guid ZenmeRixUnloadedContext = new Guid("8BFCCBD5-4911-4ec2-A934-09628034F483");
		#endregion
		#region CommandBar Menu Ids
		/// <summary>
		/// Kept as strings so they can be used in const expressions and attributes, where a Guid
		/// cannot.
		/// </summary>
		private const string	guidZenmeRixPkg =         "BD359A86-BF88-4c4e-A7D2-6CDDA36C3B79";
		private const string	guidZenmeRixCmd =         "8A876EF1-D6CA-45f1-9F2A-8E26153BDB37";
		private const string	UICONTEXT_ZenmeRixLoaded =   "62D848BD-D2B1-4dca-A92B-8E15762B6F02";
		private const string	UICONTEXT_ZenmeRixUnloaded = "8BFCCBD5-4911-4ec2-A934-09628034F483";

		private const int		IDB_LOGO               = 101;
		private const int		IDI_LOGO               = 102;

		/// <summary>
		/// The two load commands use adjacent IDs, 0x105 and 0x106, which is 261 and 262 in
		/// decimal.
		/// </summary>
		private const int		cmdidLoad              = 0x105;
		private const int		cmdidToolsLoad         = 0x106;
		#endregion

		#region Public Constants
		public const int		IdBmpSplash            = IDB_LOGO;
		public const int		IdIcoLogoForAboutBox   = IDI_LOGO;
		public const int		LoadCmdId              = cmdidLoad;
		public const int		ToolsLoadCmdId         = cmdidToolsLoad;
		public const string		PackageId              = guidZenmeRixPkg;
		/// <summary>
		/// Despite its name this holds a version-like string, not a GUID.
		/// </summary>
		public const string		ProjectId              = "2.0";
		#endregion
		#region Product name
		public const string OfficialName = "ZenmeRix for Visual Studio";
		public const string ProductDetails = "ZenmeRix for Visual Studio";
		#endregion

		private Constants() {
			//  Private constructor ensures this class can never be instantiated
		} // Constants
	}
}
