/*
 * Runs an external settings tool through a fixed sequence at install time. First the user's INI
 * settings, and the INI settings folder of each older version listed under a local-machine
 * registry key, are converted to XML. Then each older XML set is diff-merged and merged into this
 * install's settings file, and afterwards into the product's own settings file. All steps share
 * one ProcessStartInfo whose Arguments are rewritten before each hidden run, and each run is
 * awaited before the next. A failed run is logged and skipped, so later steps still run; uninstall
 * and rollback only log.
 */
namespace DevExpress.ZenmeRix.Installer {
	using System;
	using System.Collections;
	using System.IO;
	using System.Diagnostics;
	using Microsoft.Win32;
	using System.Collections.Generic;
	using System.Security;
	using System.Security.Permissions;


	/// <summary>
	/// Converts the user's and older ZenmeRix versions' INI settings to XML with
	/// SettingsMergeTool.exe, then merges them into this install's ZenmeRix and product Settings.Xml
	/// files.
	/// </summary>
	public abstract class BaseSettingMergeInstaller : BaseZenmeRixInstaller {
		private const string STR_INSTALLDIR = "INSTALLDIR";
		/// <summary>
		/// Relative to the roaming application data folder; the user's INI and XML settings and the
		/// log folder are built from it.
		/// </summary>
		private const string STR_SETTINGS_SUBFOLDER = @"SolriNex for VS .NET\1.1\";
		private const string STR_SETTINGS_LOG_FOLDER = @"SolriNex for VS .NET\1.1\Log";
		private const string STR_SETTINGS_MERGE_TOOL_FILENAME = "SettingsMergeTool.exe";
		private const string STR_SettingsXml = "Settings.Xml";
		private const string STR_Settings = "Settings";
		private const string STR_Reg_SettingsFolder = "SettingsFolder";
		/// <summary>
		/// Format for the permission path; {0} receives a key path relative to the local-machine
		/// root.
		/// </summary>
		private const string STR_LocalMachine = "HKEY_LOCAL_MACHINE\\{0}";
		private const string STR_RegistryRootBase = @"Software\Developer Express\SolriNex for VS";


		/// <summary>
		/// Selects the product folder in SettingsUpdatePath and appears in every log message.
		/// </summary>
		protected abstract string ProductName { get; }


		public BaseSettingMergeInstaller()
		{
			this.AddConfiguration(new VSConfigurationCommon());
		}
		private void ConvertUser(ProcessStartInfo info) {
			LogMessage("Convert user from product {0}", this.ProductName);
			// The {0} argument is a double quote, so each path is quoted and may contain spaces,
			// e.g. convert "D:\AD\...\Settings" "D:\AD\...\Settings.Xml".
			string arguments = string.Format("convert {0}{1}{0} {0}{2}{0}", "\"", IniUserSettingsPath, XmlUserSettingsPath);
			info.Arguments = arguments;
			this.StartProcess(info);
		}
		private void ConvertBase(ProcessStartInfo info, string zenmeRixIniSettingsPath) {
			LogMessage("Convert base from product {0}", this.ProductName);
			// The output path swaps a trailing "Settings" for "Settings.Xml", e.g. "C:\V\Settings"
			// becomes "C:\V\Settings.Xml", which is the form GetZenmeRixXmlSettingsPaths later
			// passes to the merge steps.
			string arguments = string.Format("convert {0}{1}{0} {0}{2}{0}", "\"", zenmeRixIniSettingsPath, SettingsToXmlSettingsPath(zenmeRixIniSettingsPath));
			info.Arguments = arguments;
			this.StartProcess(info);
		}
		private void MergeNewWithOldZenmeRixVersions(ProcessStartInfo info) {
			LogMessage("Merge old and new versions ZenmeRix from product {0}", this.ProductName);
			string[] xmlPaths = GetZenmeRixXmlSettingsPaths();
			foreach(string xmlPath in xmlPaths) {
				// For each older version, mergediff receives the user XML, that version's XML and
				// this install's file, then merge folds the older XML into the same file; pairs
				// run in registry enumeration order.
				string arguments = string.Format("mergediff {0}{1}{0} {0}{2}{0} {0}{3}{0}", "\"", XmlUserSettingsPath, xmlPath, ZenmeRixSettingsPath);
				info.Arguments = arguments;
				this.StartProcess(info);
				arguments = string.Format("merge {0}{1}{0} {0}{2}{0}", "\"", xmlPath, ZenmeRixSettingsPath);
				info.Arguments = arguments;
				this.StartProcess(info);
			}
		}
		private void MergeProductWithOldZenmeRixVersions(ProcessStartInfo info) {
			if(!this.NeedMergeBase)
				return;
			LogMessage("Merge product with old ZenmeRix from product {0}", this.ProductName);
			string[] xmlPaths = GetZenmeRixXmlSettingsPaths();
			// GetZenmeRixXmlSettingsPaths returns an empty array rather than null, so the empty
			// case is the one that actually occurs here.
			if(xmlPaths == null || xmlPaths.Length == 0) {
				LogMessage("NO ZenmeRix versions found. Merging {0} product settings with user settings...", this.ProductName);
				// With no older versions, the user's XML settings are merged straight into the
				// product file.
				string arguments = string.Format("merge {0}{1}{0} {0}{2}{0}", "\"", XmlUserSettingsPath, SettingsUpdatePath);
				info.Arguments = arguments;
				this.StartProcess(info);

			} else
				foreach(string xmlPath in xmlPaths) {
					string arguments = string.Format("mergediff {0}{1}{0} {0}{2}{0} {0}{3}{0}", "\"", XmlUserSettingsPath, xmlPath, SettingsUpdatePath);
					info.Arguments = arguments;
					this.StartProcess(info);
					arguments = string.Format("merge {0}{1}{0} {0}{2}{0}", "\"", xmlPath, SettingsUpdatePath);
					info.Arguments = arguments;
					this.StartProcess(info);
				}
		}
		private void MergeProductWithNewZenmeRixVersion(ProcessStartInfo info) {
			if(!this.NeedMergeBase)
				return;
			LogMessage("Merge product with new ZenmeRix from product {0}", this.ProductName);
			// MergeSettings calls this before MergeProductWithOldZenmeRixVersions, so the product
			// file receives this install's settings before any older version's.
			string arguments = string.Format("merge {0}{1}{0} {0}{2}{0}", "\"", ZenmeRixSettingsPath, SettingsUpdatePath);
			info.Arguments = arguments;
			this.StartProcess(info);
		}
		/// <summary>
		/// Builds an HKEY_LOCAL_MACHINE path, e.g. "HKEY_LOCAL_MACHINE\Software\Developer
		/// Express\SolriNex for VS", which is what the permission demand needs.
		/// </summary>
		private string GetCurrentUserSubKeyName(string registryRoot) {
			return string.Format(STR_LocalMachine, registryRoot);
		}
		/// <summary>
		/// Demand throws SecurityException when the caller lacks the access, which becomes false;
		/// any other exception propagates.
		/// </summary>
		private bool CheckRegistryPermission(RegistryPermissionAccess permission, string keyName) {
			try {
				RegistryPermission perm = new RegistryPermission(permission, keyName);
				perm.Demand();
			} catch(SecurityException) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// "7.3" passes; "Settings" (one part) and "a.1" (non-digit start) do not.
		/// </summary>
		private bool IsVersionKey(string subKeyName) {
			if(String.IsNullOrEmpty(subKeyName))
				return false;
			string[] ver = subKeyName.Split('.');
			if(ver.Length != 2)
				return false;
			return Char.IsNumber(ver[0][0]) && Char.IsNumber(ver[1][0]);
		}
		/// <summary>
		/// Example: "C:\X\Settings.Xml\" loses its trailing separator, ends with "Settings.Xml",
		/// and becomes "C:\X\Settings"; a folder not ending in basePath is returned with only the
		/// separator trimmed.
		/// </summary>
		private string ConvertSettingsFolders(string folder, string basePath, string targetPath) {
			RemoveLastDirectorySeparator(ref folder);
			if(folder.EndsWith(basePath))
				return folder.Substring(0, folder.Length - basePath.Length) + targetPath;
			return folder;
		}
		private string SettingsToXmlSettingsPath(string zenmeRixIniSettingsPath) {
			return ConvertSettingsFolders(zenmeRixIniSettingsPath, STR_Settings, STR_SettingsXml);
		}
		private string SettingsXmlToSettingsPathIfNeeded(string settingsFolder) {
			return ConvertSettingsFolders(settingsFolder, STR_SettingsXml, STR_Settings);
		}
		private void RemoveLastDirectorySeparator(ref string settingsFolder) {
			// Only a single trailing separator is removed.
			if(settingsFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
				settingsFolder = settingsFolder.Remove(settingsFolder.Length - 1, 1);
		}
		private string[] GetZenmeRixIniSettingsPaths() {
			List<string> foldersList = new List<string>();
			// Without read permission, or when the root key is missing, an empty array is
			// returned.
			if(this.CheckRegistryPermission(RegistryPermissionAccess.Read, GetCurrentUserSubKeyName(STR_RegistryRootBase))) {
				RegistryKey devExpress = Registry.LocalMachine.OpenSubKey(STR_RegistryRootBase);
				if(devExpress == null) return foldersList.ToArray();
				foreach(string subKeyName in devExpress.GetSubKeyNames())
					if(IsVersionKey(subKeyName)) {
						RegistryKey version = devExpress.OpenSubKey(subKeyName);
						string settingsFolder = version.GetValue(STR_Reg_SettingsFolder) as string;
						// Values equal to this install's settings file are skipped; the rest are
						// normalized to the INI form.
						if(!string.IsNullOrEmpty(settingsFolder) && settingsFolder != ZenmeRixSettingsPath) {
							settingsFolder = SettingsXmlToSettingsPathIfNeeded(settingsFolder);
							foldersList.Add(settingsFolder);
						}
					}
			}
			return foldersList.ToArray();
		}
		/// <summary>
		/// Reads the registry again on every call; entries whose XML form equals this install's
		/// file are dropped.
		/// </summary>
		private string[] GetZenmeRixXmlSettingsPaths() {
			string[] iniPaths = GetZenmeRixIniSettingsPaths();
			List<string> paths = new List<string>();
			for(int i = 0; i < iniPaths.Length; i++) {
				string xmlPath = SettingsToXmlSettingsPath(iniPaths[i]);
				if(xmlPath != ZenmeRixSettingsPath)
					paths.Add(xmlPath);
			}
			return paths.ToArray();
		}
		private void ConvertZenmeRix(ProcessStartInfo info) {
			string[] iniPaths = this.GetZenmeRixIniSettingsPaths();
			foreach(string iniPath in iniPaths) {
				ConvertBase(info, iniPath);
			}
		}
		private void MergeSettings() {
			// Log folder is created before any tool run.
			if(!Directory.Exists(SettingsLogFolder))
				Directory.CreateDirectory(SettingsLogFolder);
			ProcessStartInfo info = GetProcessStartInfo();
			// Conversions come first because the merge steps read the .Xml files they produce.
			ConvertUser(info);
			ConvertZenmeRix(info);
			MergeNewWithOldZenmeRixVersions(info);
			MergeProductWithNewZenmeRixVersion(info);
			MergeProductWithOldZenmeRixVersions(info);
		}
		private ProcessStartInfo GetProcessStartInfo() {
			ProcessStartInfo info = new ProcessStartInfo(MergingToolPath);
			info.WindowStyle = ProcessWindowStyle.Hidden;
			return info;
		}
		private void StartProcess(ProcessStartInfo info) {
			try {
				LogMessage("Parameters: {0}", info.Arguments);
				using(Process p = new Process()) {
					p.StartInfo = info;
					p.Start();
					// Waits at most 3,600,000 ms (one hour); after a timeout the sequence
					// continues without killing the process, and the exit code is not checked.
					p.WaitForExit(3600000);
				}
			} catch(Exception exc) {
				// Any failure, such as a missing tool executable, is logged and swallowed so the
				// remaining steps still run.
				this.LogException(exc);
			}
		}
		#region install
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			this.LogEntry();
			try {
				LogMessage("Merging settings!");
				// The cfg argument is not read; exceptions are logged and not rethrown.
				MergeSettings();
			} catch(Exception exc) {
				LogException(exc);
			} finally {
				this.LogExit();
			}
		}
		protected override void UninstallFeature(VSConfiguration cfg,
			IDictionary stateSaver) {
			this.LogEntry();
			LogMessage("Uninstalling settings!");
			this.LogExit();
		}
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			this.LogEntry();
			LogMessage("Rollbacking settings!");
			this.LogExit();
		}
		#endregion

		private string InstallDir { get { return GetPropertyValue(STR_INSTALLDIR); } }
		/// <summary>
		/// With INSTALLDIR "C:\P" this gives "C:\P\System\ZenmeRix\Bin".
		/// </summary>
		private string ZenmeRixBinPath { get { return string.Format(@"{0}\{1}\{2}\{3}", InstallDir, "System", "ZenmeRix", "Bin"); } }
		private string ZenmeRixSettingsPath { get { return Path.Combine(ZenmeRixBinPath, STR_SettingsXml); } }
		public string MergingToolPath { get { return Path.Combine(ZenmeRixBinPath, STR_SETTINGS_MERGE_TOOL_FILENAME); } }
		/// <summary>
		/// With INSTALLDIR "C:\P" and ProductName "X", this gives "C:\P\System\X\BIN\Settings.Xml".
		/// </summary>
		public string SettingsUpdatePath { get { return string.Format(@"{0}\{1}\{2}\{3}\{4}", InstallDir, "System", ProductName, "BIN", STR_SettingsXml); } }
		public string SettingsLogFolder { get { string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); return Path.Combine(specialFolder, STR_SETTINGS_LOG_FOLDER); } }
		/// <summary>
		/// With application data at "D:\AD", this gives "D:\AD\" plus the subfolder constant plus
		/// "Settings"; the XML variant below ends in "Settings.Xml".
		/// </summary>
		public string IniUserSettingsPath { get { string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); return Path.Combine(Path.Combine(specialFolder, STR_SETTINGS_SUBFOLDER), STR_Settings); } }
		public string XmlUserSettingsPath { get { string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); return Path.Combine(Path.Combine(specialFolder, STR_SETTINGS_SUBFOLDER), STR_SettingsXml); } }
		protected override string FeatureName { get { return "Merge settings"; } }
		/// <summary>
		/// Derived installers return false to skip both product merges; the user and version merges
		/// still run.
		/// </summary>
		protected virtual bool NeedMergeBase { get { return true; } }
	}
}
