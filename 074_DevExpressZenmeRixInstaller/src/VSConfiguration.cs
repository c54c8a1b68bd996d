/*
 * Describes a Visual Studio version through its registry paths and ProgIDs. Concrete versions
 * supply four identifiers, and VSConfigurationCommon copies them from the first installed
 * candidate.
 */
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer
{
    public enum InstallState { Install, UnInstall };

    public abstract class VSConfiguration
    {
        public string RegistryKey
        {
            // With VersionString "9.0", this is "Software\Microsoft\VisualStudio\9.0", and
            // AddinsRegistryKey adds "\Addins".
            get { return @"Software\Microsoft\VisualStudio\" + VersionString; }
        }
        public string AssemblyFoldersRegistryKey
        {
            get { return @"Software\Microsoft\.NETFramework\AssemblyFolders\DevExpress.Net"; }
        }

        public string AssemblyFoldersVersionedRegistryKey
        {
            get { return RegistryKey + @"\AssemblyFolders"; }
        }
        public string ProjectsRegistryKey
        {
            get { return RegistryKey + @"\Projects"; }
        }

        public bool IsInstalled
        {
            get
            {
                // Presence is judged only by the DTE ProgID being registered under
                // HKEY_CLASSES_ROOT.
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(DTEProgID);
                return key != null;
            }
        }

        public string AddinsRegistryKey
        {
            get { return RegistryKey + @"\Addins"; }
        }

        public string InstallDir
        {
            get
            {
                // Returns the InstallDir value from HKEY_LOCAL_MACHINE plus a trailing backslash,
                // or an empty string when the key is missing.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(this.RegistryKey);
	            if (key != null)
		            return (string)key.GetValue("InstallDir") + @"\";
 				return string.Empty;
            }
        }

        public abstract string ParameterName { get; }
        public abstract string VersionString { get; }
        public abstract string WizardAppIDString { get; }
        public abstract string DTEProgID { get; }
    }

    public class VSConfigurationCommon : VSConfiguration
    {
        public VSConfigurationCommon()
            : this(new VSConfiguration[] { new VSConfiguration80(), new VSConfiguration90() })
        {
        }

        string _DTEProgID = string.Empty;
        string _ParameterName = string.Empty;
        string _VersionString = string.Empty;
        string _WizardAppIDString = string.Empty;

        /// <summary>
        /// Copies the first installed configuration in argument order. The default order checks 8.0
        /// before 9.0, so with both installed 8.0 wins; with none installed, every string stays
        /// empty.
        /// </summary>
        public VSConfigurationCommon(params VSConfiguration[] configs)
        {
            foreach (VSConfiguration cfg in configs)
            {
                if (cfg.IsInstalled)
                {
                    _ParameterName = cfg.ParameterName;
                    _VersionString = cfg.VersionString;
                    _WizardAppIDString = cfg.WizardAppIDString;
                    _DTEProgID = cfg.DTEProgID;
                    return;
                }
            }
        }

        public override string ParameterName
        {
            get { return _ParameterName; }
        }

        public override string VersionString
        {
            get { return _VersionString; }
        }

        public override string WizardAppIDString
        {
            get { return _WizardAppIDString; }
        }

        public override string DTEProgID
        {
            get { return _DTEProgID; }
        }
    }
}
