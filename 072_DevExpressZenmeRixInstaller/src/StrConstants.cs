/*
 * Shared constants: the C# and Visual Basic project type GUIDs, $(...) placeholder tokens for
 * template locations and language, and the prefix of this assembly's manifest resource names.
 */
namespace DevExpress.ZenmeRix.Installer
{
	public sealed class StrConstants 
	{
		private StrConstants() {
		}

		public const string RegCSharpProjects       = "{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}";
		public const string RegVBProjects           = "{F184B08F-C81C-45f6-A57F-5ABD9991F28F}";

		public const string LocProjectTemplatesDir  = "$(ProjectTemplatesDir)";
		public const string LocItemTemplatesDir     = "$(ItemTemplatesDir)";
		/// <summary>
		/// VSWizardsInstaller replaces this token in relative template paths with a detected folder
		/// name.
		/// </summary>
		public const string LanguageID              = "$(LanguageID)";
		/// <summary>
		/// Resource names are built from this prefix followed by .ZenmeRix and further dotted
		/// parts.
		/// </summary>
		public const string ManifestPath            = "DevExpress.ZenmeRix.Installer";
	}
}
