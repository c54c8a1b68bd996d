/*
 * Places a Visual Studio .Addin file, read from an embedded resource, into an add-in folder, or
 * deletes it again. The constructor asks the subclass for its version configuration, registers it,
 * and builds the resource name from ResourcePathPart and AddinFilePart. On install, the base class
 * first deletes SolriNex and ZenmeRix subkeys below that version's Addins key in HKCU and HKLM.
 * Then, unless the InstallAddinFile property is false, it reads the resource, passes the text
 * through ReplaceProperties and writes it out. Uninstall and rollback delete the file, and the VS
 * 8.0 and 9.0 subclasses override install to delete it as well.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class VSAddinFileInstaller : BaseZenmeRixInstaller {
		private const string STR_AddinFileInstallDir = "AddinFileInstallDir";
		private const string STR_InstallAddinFile = "InstallAddinFile";
		private const string STR_AllUsers = "AllUsers";
		private const string STR_AppData = "Application Data";
		private const string STR_AddinFileDirPart = @"Microsoft\MSEnvShared\Addins";

		private string addinFileResource;

		protected abstract string ResourcePathPart { get; }
		protected abstract string AddinFilePart { get; }
		protected abstract VSConfiguration CreateConfiguration();

		/// <summary>
		/// Abstract members run from this base constructor before any subclass constructor body, so
		/// overrides must not rely on subclass fields; the shown subclasses only return constants.
		/// </summary>
		public VSAddinFileInstaller() {
			VSConfiguration cfg = CreateConfiguration();
			AddConfiguration(cfg);
			addinFileResource = GetAddinFileResource();
		}
		protected override string FeatureName {
			get {
				return "AddinFile";
			}
		}
		protected virtual string AddinFileName {
			get {
				return AddinFilePart;
			}
		}
		private string GetAddinFileResource() {
			// For the VS 8.0 subclass this gives
			// DevExpress.ZenmeRix.Installer.ZenmeRix.VS2005.DevExpressTools.Addin.
			return StrConstants.ManifestPath + ".ZenmeRix." + ResourcePathPart + "." + AddinFilePart;
		}
		private string GetAllUsersAddinInstallDir() {
			// NOTE: GetFolderPath(CommonApplicationData) on Vista returns
			// C:\ProgramData which is hidden by default. 
			string pd = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			// The path switches to an Application Data folder beside the common data folder when
			// that folder is at least two levels deep. With C:\A\B as the common folder, the
			// result is C:\A\Application Data\Microsoft\MSEnvShared\Addins. With C:\ProgramData,
			// the grandparent is null, so the path stays under C:\ProgramData.
			string parent = Path.GetDirectoryName(pd);
			string grandParent = Path.GetDirectoryName(parent);

			string path = pd;
			if (grandParent != null && grandParent.Length > 0) {
				path = Path.Combine(parent, STR_AppData);
			}
			return Path.Combine(path, STR_AddinFileDirPart);
		}
		private string GetUserAddinInstallDir() {
			string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			return Path.Combine(appData, STR_AddinFileDirPart);
		}
		private string GetAddinFilePath() {
			// An explicit AddinFileInstallDir property wins. Otherwise an AllUsers value of
			// exactly 1 or true picks the shared folder, and any other value, True included, picks
			// the current user's folder.
			string dir = GetPropertyValue(STR_AddinFileInstallDir);
			if (dir == null || dir.Length == 0) {
				string AllUsers = GetPropertyValue(STR_AllUsers);
				if (AllUsers == "1" || AllUsers == "true") {
					dir = GetAllUsersAddinInstallDir();
				}
				else {
					dir = GetUserAddinInstallDir();
				}
			}
			// The file name comes from AddinFilePart, so the target name matches the last part of
			// the resource name.
			return Path.Combine(dir, AddinFilePart);
		}
		private void CopyAddinFile() {
			try {
				string path = GetAddinFilePath();
				string addinFileContent = ResourceUtils.GetResourceFileAsString(addinFileResource);
				addinFileContent = ReplaceProperties(addinFileContent);
				CopyFile(path, addinFileContent);
			}
			catch (Exception ex) {
				// Errors are logged and not rethrown, so the installer run goes on without the
				// add-in file.
				LogException(ex);
			}
		}
		protected void DeleteAddinFile() {
			try {
				string path = GetAddinFilePath();
				DeleteFile(path);
			}
			catch (Exception ex) {
				LogException(ex);
			}
		}

		private void ClearRegistrationInRegistry() {
			try {
				string solriNexRegInfoKey = currentCfg.AddinsRegistryKey + @"\SolriNex";
				string ZenmeRixRegInfoKey = currentCfg.AddinsRegistryKey + @"\ZenmeRix";

				// DeleteSubKey with false ignores a missing key but throws if the key has subkeys
				// or access is denied. Any exception skips the remaining deletions.
				Registry.CurrentUser.DeleteSubKey(solriNexRegInfoKey, false);
				Registry.LocalMachine.DeleteSubKey(solriNexRegInfoKey, false);

				Registry.CurrentUser.DeleteSubKey(ZenmeRixRegInfoKey, false);
				Registry.LocalMachine.DeleteSubKey(ZenmeRixRegInfoKey, false);
			}
			catch(Exception ex) {
				LogException(ex);
			}
		}

		// Install's
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			// This runs before the InstallAddinFile check, so the registry is cleared even when no
			// file is copied.
			ClearRegistrationInRegistry();
			string value = GetPropertyValue(STR_InstallAddinFile);
			// Only the value false, in any letter case, skips the copy; a missing or empty
			// property copies. For example, False skips, while no or 0 still copies.
			if (value != null && value.Length > 0 && value.ToLower() == "false") return;
			CopyAddinFile();
		}
		// Uninstall's
		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			DeleteAddinFile();
		}
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			DeleteAddinFile();
		}
	}
	/// <summary>
	/// Both registered subclasses override install to only delete the add-in file, so neither of
	/// them copies it.
	/// </summary>
	[RunInstaller(true)]
	public class VS8AddinFileUninstaller : VSAddinFileInstaller {
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration80();
		}
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			DeleteAddinFile();
		}
		protected override string AddinFilePart { 
			get { 
				return "DevExpressTools.Addin"; 
			} 
		}
		protected override string ResourcePathPart { 
			get { 
				return "VS2005"; 
			} 
		}
	}

	[RunInstaller(true)]
	public class VS9AddinFileUninstaller : VSAddinFileInstaller {
		protected override VSConfiguration CreateConfiguration() {
			return new VSConfiguration90();
		}
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			DeleteAddinFile();
		}
		protected override string AddinFilePart { 
			get { 
				return "DevExpressToolsOrcas.Addin"; 
			} 
		}
		protected override string ResourcePathPart { 
			get { 
				return "VSOrcas"; 
			} 
		}
		protected override string AddinFileName { 
			get { 
				return "DevExpressToolsOrcas.Addin"; 
			} 
		}
	}
}
