/*
 * Shared string constants (GUID strings, $(...) tokens and a manifest path prefix) plus the
 * install-state and registry-item-kind enums.
 */
using System;

namespace DevExpress.ZenmeRix.Installer {
	public sealed class StrConstants {
		public const string RegCSharpProjects = "{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}",
			RegVBProjects = "{F184B08F-C81C-45f6-A57F-5ABD9991F28F}", LocProjectTemplatesDir="$(ProjectTemplatesDir)",
			LocItemTemplatesDir="$(ItemTemplatesDir)", LanguageID="$(LanguageID)",
			ManifestPath = "DevExpress.ZenmeRix.Installer";
		
		private StrConstants() {}
	}

    public enum InstallState{
        Install,
        UnInstall
    }
    /// <summary>
    /// The type of a registry item to be install.
    /// </summary>
    public enum RegistryItemKind : int {
        Binary,
        Bool,
        Currency,
        Date,
        DateTime,
        ExpandString,
        Float,
        Integer,
        String,
        Time
    }
}
