/*
 * Describes an IDE version by its version string and COM identifiers and derives its registry
 * paths from VersionString; concrete versions 8.0 and 9.0 are defined.
 */
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer
{
	public abstract class VSConfiguration
	{
		public abstract string ParameterName { get; }
		public abstract string VersionString { get; }
		public abstract string WizardAppIDString { get; }
		public abstract string DTEProgID { get; }

		/// <summary>
		/// For "8.0" this is Software\Microsoft\VisualStudio\8.0, and the Addins, Projects and
		/// AssemblyFolders paths append to it; AssemblyFoldersRegistryKey alone is
		/// version-independent.
		/// </summary>
		public string RegistryKey { get { return @"Software\Microsoft\VisualStudio\" + VersionString; } }
		public string AssemblyFoldersRegistryKey { get { return @"Software\Microsoft\.NETFramework\AssemblyFolders\DevExpress.Net"; } }
		public string AssemblyFoldersVersionedRegistryKey { get { return RegistryKey + @"\AssemblyFolders"; } }
		public string ProjectsRegistryKey { get { return RegistryKey + @"\Projects"; } }
		/// <summary>
		/// Installed means the DTE ProgID, for example "VisualStudio.DTE.9.0", exists as a key
		/// under HKEY_CLASSES_ROOT.
		/// </summary>
		public bool IsInstalled
		{
			get
			{
				RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(DTEProgID);
				return registryKey != null;
			}
		}

		public string AddinsRegistryKey { get { return RegistryKey + @"\Addins"; } }

		/// <summary>
		/// A missing key gives an empty string, while a missing InstallDir value gives just "\".
		/// </summary>
		public string InstallDir
		{
			get
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryKey);
				if (registryKey != null)
				{
					return (string)registryKey.GetValue("InstallDir") + @"\";
				}
				return string.Empty;
			}
		}
	}

	public class VSConfiguration80 : VSConfiguration
	{
		public override string ParameterName { get { return "VS2005"; } }
		public override string VersionString { get { return "8.0"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine." + VersionString; } }
		public override string DTEProgID { get { return "VisualStudio.DTE." + VersionString; } }
	}

	public class VSConfiguration90 : VSConfiguration
	{
		public override string ParameterName { get { return "VSORCAS"; } }
		public override string VersionString { get { return "9.0"; } }
		public override string WizardAppIDString { get { return "VsWizard.VsWizardEngine." + VersionString; } }
		public override string DTEProgID { get { return "VisualStudio.DTE." + VersionString; } }
	}
}
