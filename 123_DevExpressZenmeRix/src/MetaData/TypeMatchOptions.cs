using System;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// How IModuleInfo.GetType and GetTypes match: names without regard to case, and public types
	/// only.
	/// </summary>
	[Flags]
	public enum TypeMatchOptions {
		None = 0,
		IgnoreCase = 1,
		PublicOnly = 2
	}
}
