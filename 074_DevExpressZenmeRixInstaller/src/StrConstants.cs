/*
 * Shared string constants: the two GUIDs are the Visual Studio project-type identifiers for C# and
 * Visual Basic, the $(...) values are literal tokens, and ManifestPath matches this namespace.
 */
namespace DevExpress.ZenmeRix.Installer
{
    public sealed class StrConstants
    {
        private StrConstants()
        {
        }

        public const string RegCSharpProjects = @"{FAE04EC0-301F-11d3-BF4B-00C04F79EFBC}";
        public const string RegVBProjects = @"{F184B08F-C81C-45f6-A57F-5ABD9991F28F}";
        public const string LocProjectTemplatesDir = "$(ProjectTemplatesDir)";
        public const string LocItemTemplatesDir = "$(ItemTemplatesDir)";
        public const string LanguageID = "$(LanguageID)";
        public const string ManifestPath = "DevExpress.ZenmeRix.Installer";

    }
}
