/*
 * Describes an IDE version by its registry paths and COM ProgIDs, with the derived keys built from
 * VersionString. Two fixed versions, 8.0 and 9.0, are provided. VSConfigurationCommon copies the
 * values of the first given configuration whose DTE ProgID is registered under HKCR.
 */
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	/// <summary>
	/// VS configuration.
	/// </summary>
	public abstract class VSConfiguration {
        /// <summary>
        /// Example: VersionString "9.0" gives "Software\Microsoft\VisualStudio\9.0"; with an empty
        /// VersionString the path ends in a backslash.
        /// </summary>
        public string RegistryKey { get { return "Software\\Microsoft\\VisualStudio\\" + this.VersionString; } }
        public string AssemblyFoldersRegistryKey { get { return @"Software\Microsoft\.NETFramework\AssemblyFolders\DevExpress.Net"; } }
        public string AssemblyFoldersVersionedRegistryKey { get { return this.RegistryKey + @"\AssemblyFolders"; } }
		public string ProjectsRegistryKey { get { return this.RegistryKey + @"\Projects"; } }
		/// <summary>
		/// A version counts as installed when its DTE ProgID key exists under HKEY_CLASSES_ROOT.
		/// </summary>
		public bool IsInstalled {
			get {
                RegistryKey r = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(this.DTEProgID);
                return (r != null);
			}
		}
		public string AddinsRegistryKey { get { return this.RegistryKey + @"\Addins"; } }
		/// <summary>
		/// Read from HKLM with a trailing backslash added; a missing key gives an empty string, and
		/// a missing InstallDir value gives just "\".
		/// </summary>
		public string InstallDir {
			get {
                RegistryKey r = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this.RegistryKey);
				if(r != null){
					return (string)r.GetValue("InstallDir") + "\\";
				}else
					return string.Empty;
			}
		}
        public abstract string ParameterName { get; }
        public abstract string VersionString { get; }
        public abstract string WizardAppIDString { get; }
        public abstract string DTEProgID { get; }
	}
    public class VSConfiguration80 : VSConfiguration {
        public override string ParameterName { get { return "VS2005"; } }
        public override string VersionString { get { return "8.0"; } }
        public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.8.0"; } }
        public override string DTEProgID { get { return "VisualStudio.DTE.8.0"; } }
    }
    public class VSConfiguration90 : VSConfiguration {
        public override string ParameterName { get { return "VSORCAS"; } }
        public override string VersionString { get { return "9.0"; } }
        public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine.9.0"; } }
        public override string DTEProgID { get { return "VisualStudio.DTE.9.0"; } }

    }
    public class VSConfigurationCommon : VSConfiguration {
        /// <summary>
        /// The default order puts 8.0 before 9.0, so 8.0 wins when both are installed.
        /// </summary>
        public VSConfigurationCommon()
            : this(new VSConfiguration[] { new VSConfiguration80(), new VSConfiguration90() }) {
        }
        /// <summary>
        /// These stay empty when no given configuration is installed, so every key derived from
        /// VersionString is then built from an empty version.
        /// </summary>
        string _DTEProgID = string.Empty;
        string _ParameterName = string.Empty;
        string _VersionString = string.Empty;
        string _WizardAppIDString = string.Empty;

        /// <summary>
        /// The first installed configuration wins and the loop returns; later ones are not checked.
        /// </summary>
        public VSConfigurationCommon(params VSConfiguration[] configs) {
            foreach (VSConfiguration cfg in configs) {
                if (cfg.IsInstalled) {
                    _ParameterName = cfg.ParameterName;
                    _VersionString = cfg.VersionString;
                    _WizardAppIDString = cfg.WizardAppIDString;
                    _DTEProgID = cfg.DTEProgID;
                    return;
                }
            }
        }

        public override string ParameterName { get { return _ParameterName; } }
        public override string VersionString { get { return _VersionString; } }
        public override string WizardAppIDString { get { return _WizardAppIDString; } }
        public override string DTEProgID { get { return _DTEProgID; } }
    }
}
