using System;

namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// How GetDisplayText writes names: full or short type names, the assembly in brackets, custom
	/// modifiers, and generic parameters by name rather than as !0 and !!0.
	/// </summary>
	[Flags]
	public enum DisplayTextOptions {
		None = 0,
		FullNames = 1,
		QualifyNames = 2,
		IncludeCustomModifiers = 4,
		UseGenericParameterNames = 8
	}
}
