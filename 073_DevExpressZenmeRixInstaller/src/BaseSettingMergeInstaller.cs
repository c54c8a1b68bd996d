/*
 * Merges settings at install time by running an external merge tool as a hidden process once per
 * step and waiting for each run. MergeSettings fixes the order. It first converts the user's
 * ini-style settings folder and every older registered version's folder to the xml form. It then
 * diff-merges and merges each older version into the new install's settings, and finally merges
 * the product's update file with the new and older settings. All paths come from the INSTALLDIR
 * property, the user's ApplicationData folder and version subkeys under a fixed HKEY_LOCAL_MACHINE
 * key. Uninstall and rollback only write log lines.
 */
using System;
using System.Collections;
using System.Security;
using System.Security.Permissions;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class BaseSettingMergeInstaller : BaseZenmeRixInstaller {
		const string STR_INSTALLDIR = "INSTALLDIR";
		const string STR_SETTINGS_SUBFOLDER = @"SolriNex for VS .NET\1.1\";
		const string STR_SETTINGS_LOG_FOLDER = @"SolriNex for VS .NET\1.1\Log";
		const string STR_SETTINGS_MERGE_TOOL_FILENAME = "SettingsMergeTool.exe";
		
		const string STR_SettingsXml = "Settings.Xml";
		const string STR_Settings = "Settings";

		const string STR_Reg_SettingsFolder = "SettingsFolder";
		const string STR_LocalMachine = @"HKEY_LOCAL_MACHINE\{0}";
		const string STR_RegistryRootBase = @"Software\DorreNex\SolriNex for VS";

		/// <summary>
		/// Used both in log messages and as the folder name inside SettingsUpdatePath.
		/// </summary>
		protected abstract string ProductName { get; }

		public BaseSettingMergeInstaller() {
			AddConfiguration(new VSConfigurationCommon());
		}
		#region Process Operations
		private void ConvertUser(ProcessStartInfo info) {
			LogMessage("Convert user from product {0}", ProductName);
			// The {0} slot is a double quote, so each path stays one argument even with spaces.
			// For example, this gives: convert "<AppData>\…\1.1\Settings"
			// "<AppData>\…\1.1\Settings.Xml".
			string arguments = string.Format("convert {0}{1}{0} {0}{2}{0}", "\"", IniUserSettingsPath, XmlUserSettingsPath);
			info.Arguments = arguments;
			StartProcess(info);
		}
		private void ConvertBase(ProcessStartInfo info, string zenmeRixIniSettingsPath) {
			LogMessage("Convert base from product {0}", ProductName);
			// The output path is the input folder with a trailing "Settings" swapped for
			// "Settings.Xml", so "C:\Old\Settings" is converted to "C:\Old\Settings.Xml".
			string arguments = string.Format("convert {0}{1}{0} {0}{2}{0}", "\"", zenmeRixIniSettingsPath, SettingsToXmlSettingsPath(zenmeRixIniSettingsPath));
			info.Arguments = arguments;
			StartProcess(info);
		}
		/// <summary>
		/// The same ProcessStartInfo is reused for every run, and only Arguments changes. Each
		/// older xml folder is first passed with the user and new settings to mergediff, then
		/// merged into the new settings.
		/// </summary>
		private void MergeNewWithOldZenmeRixVersions(ProcessStartInfo info) {
			LogMessage("Merge old and new versions ZenmeRix from product {0}", ProductName);
			string[] zenmeRixVersionPathes = GetZenmeRixXmlSettingsPaths();
			foreach (string path in zenmeRixVersionPathes) {
				string arguments = string.Format("mergediff {0}{1}{0} {0}{2}{0} {0}{3}{0}", "\"", XmlUserSettingsPath, path, ZenmeRixSettingsPath);
				info.Arguments = arguments;
				StartProcess(info);
				arguments = string.Format("merge {0}{1}{0} {0}{2}{0}", "\"", path, ZenmeRixSettingsPath);
				info.Arguments = arguments;
				StartProcess(info);
			} 
		}
		private void MergeProductWithOldZenmeRixVersions(ProcessStartInfo info) {
			if(!NeedMergeBase) return;
			LogMessage("Merge product with old ZenmeRix from product {0}", ProductName);
			string[] zenmeRixXmlSettingsPaths = GetZenmeRixXmlSettingsPaths();
			// When no older versions are registered, the user settings are merged straight into
			// the product's update file instead.
			if(zenmeRixXmlSettingsPaths == null || zenmeRixXmlSettingsPaths.Length == 0) {
				LogMessage("NO ZenmeRix versions found. Merging {0} product settings with user settings...", ProductName);
				string arguments = string.Format("merge {0}{1}{0} {0}{2}{0}", "\"", XmlUserSettingsPath, SettingsUpdatePath);
				info.Arguments = arguments;
				StartProcess(info);
			} else {
				foreach (string path in zenmeRixXmlSettingsPaths) {
					string arguments = string.Format("mergediff {0}{1}{0} {0}{2}{0} {0}{3}{0}", "\"", XmlUserSettingsPath, path, SettingsUpdatePath);
					info.Arguments = arguments;
					StartProcess(info);
					arguments = string.Format("merge {0}{1}{0} {0}{2}{0}", "\"", path, SettingsUpdatePath);
					info.Arguments = arguments;
					StartProcess(info);
				}
			}
		}
		private void MergeProductWithNewZenmeRixVersion(ProcessStartInfo info) {
			if(!NeedMergeBase) return;
			LogMessage("Merge product with new ZenmeRix from product {0}", ProductName);
			// This step runs before the merge with older versions in MergeSettings, so the update
			// file first takes in the new install's settings.
			string arguments = string.Format("merge {0}{1}{0} {0}{2}{0}", "\"", ZenmeRixSettingsPath, SettingsUpdatePath);
			info.Arguments = arguments;
			StartProcess(info);
		}
		#endregion

		#region Registry Operations
		/// <summary>
		/// RegistryPermission needs the full key name, so the root is prefixed with
		/// HKEY_LOCAL_MACHINE\.
		/// </summary>
		private string GetCurrentUserSubKeyName(string registryRoot) {
			return string.Format(STR_LocalMachine, registryRoot);
		}
		private bool CheckRegistryPermission(RegistryPermissionAccess permission, string keyName) {
			try {
				// Demand throws SecurityException when the access is not granted; that becomes
				// false here, and the caller then skips the registry.
				new RegistryPermission(permission, keyName).Demand();
			} catch (SecurityException) {
				return false;
			}
			return true;
		}
		private bool IsVersionKey(string subKeyName) {
			if(string.IsNullOrEmpty(subKeyName)) return false;
			// Requires exactly two dot-separated parts and checks only their first characters. For
			// example, "1.1" passes, while "Log" and "1.1.0" do not.
			string[] subKeys = subKeyName.Split('.');
			if(subKeys.Length != 2) return false;
			return char.IsNumber(subKeys[0][0]) && char.IsNumber(subKeys[1][0]);
		}
		#endregion

		#region Utility Methods
		private string ConvertSettingsFolders(string folder, string basePath, string targetPath) {
			// A trailing separator is dropped first so that the suffix test sees the folder name.
			// For example, "C:\Old\Settings.Xml\" with base "Settings.Xml" and target "Settings"
			// gives "C:\Old\Settings". The suffix match is case-sensitive.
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
			if(settingsFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
				settingsFolder = settingsFolder.Remove(settingsFolder.Length - 1, 1);
		}
		private string[] GetZenmeRixIniSettingsPaths() {
			List<string> result = new List<string>();
			// Without read permission, or when the root key is absent, the result is an empty
			// array, and every later step then has no older versions to handle.
			if(CheckRegistryPermission(RegistryPermissionAccess.Read,
				GetCurrentUserSubKeyName(STR_RegistryRootBase))) {
				RegistryKey regKey = Registry.LocalMachine.OpenSubKey(STR_RegistryRootBase);
				if(regKey == null) return result.ToArray();
				string[] versionSubKeys = regKey.GetSubKeyNames();
				foreach (string subKeyName in versionSubKeys) {
					if(IsVersionKey(subKeyName)) {
						RegistryKey versionSubKey = regKey.OpenSubKey(subKeyName);
						string settingsFolder = versionSubKey.GetValue(STR_Reg_SettingsFolder) as string;
						if(!string.IsNullOrEmpty(settingsFolder))
							if(settingsFolder != ZenmeRixSettingsPath) {
								settingsFolder = SettingsXmlToSettingsPathIfNeeded(settingsFolder);
								result.Add(settingsFolder);
							}
					}
				}
			}
			return result.ToArray();
		}
		private string[] GetZenmeRixXmlSettingsPaths() {
			string[] paths = GetZenmeRixIniSettingsPaths();
			List<string> xmlPaths = new List<string>();
			for(int i = 0; i < paths.Length; i++) {
				string xmlPath = SettingsToXmlSettingsPath(paths[i]);
				// The new install's path is dropped again after conversion, so a folder registered
				// in ini form that maps onto it is excluded too.
				if(xmlPath != ZenmeRixSettingsPath)
					xmlPaths.Add(xmlPath);
			}
			return xmlPaths.ToArray();
		}
		private void ConvertZenmeRix(ProcessStartInfo info) {
			string[] settingsPaths = GetZenmeRixIniSettingsPaths();
			foreach(string path in settingsPaths)
				ConvertBase(info, path);
		}
		private void MergeSettings() {
			// The log folder must exist before the tool runs.
			if(!Directory.Exists(SettingsLogFolder))
				Directory.CreateDirectory(SettingsLogFolder);
			ProcessStartInfo info = GetProcessStartInfo();
			// The convert steps name as output the xml paths that the later merge steps take as
			// input, so they run first.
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
				using(Process process = new Process()) {
					process.StartInfo = info;
					process.Start();
					// Each run is waited on for at most one hour (3,600,000 ms). Any exception is
					// logged and not rethrown, so one failing step does not stop the ones after
					// it.
					process.WaitForExit((int)TimeSpan.FromHours(1).TotalMilliseconds);
				}
			} catch(Exception e) {
				LogException(e);
			}
		}
		#endregion 
		
		#region Overrides

		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				LogMessage("Merging settings!");
				// Errors are logged and swallowed so that the installer keeps going; LogExit runs
				// on every path.
				MergeSettings();
			} catch(Exception e) {
				LogException(e);
			} finally {
				LogExit();
			}
		}
		/// <summary>
		/// Nothing on disk is undone here; the method only logs entry, a message and exit.
		/// </summary>
		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			LogMessage("Uninstalling settings!");
			LogExit();
		}
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			LogMessage("Rollbacking settings!");
			LogExit();
		}

		#endregion

		#region Properties
		string InstallDir { get { return GetPropertyValue(STR_INSTALLDIR); } }
		/// <summary>
		/// For example, INSTALLDIR "C:\P" gives "C:\P\System\ZenmeRix\Bin".
		/// </summary>
		string ZenmeRixBinPath { get { return String.Format(@"{0}\System\{1}\{2}", InstallDir, "ZenmeRix", "Bin"); } }
		string ZenmeRixSettingsPath { get { return Path.Combine(ZenmeRixBinPath, STR_SettingsXml); } }
		public string MergingToolPath { get { return Path.Combine(ZenmeRixBinPath, STR_SETTINGS_MERGE_TOOL_FILENAME); } }
		/// <summary>
		/// For example, INSTALLDIR "C:\P" and ProductName "X" give
		/// "C:\P\System\X\BIN\Settings.Xml".
		/// </summary>
		public string SettingsUpdatePath { get { return string.Format(@"{0}\System\{1}\{2}\{3}", InstallDir, ProductName, "BIN", STR_SettingsXml); } }
		public string SettingsLogFolder {
			get {
				string profileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				return Path.Combine(profileFolder, STR_SETTINGS_LOG_FOLDER);
			}
		}
		public string IniUserSettingsPath {
			get {
				string profileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				// This is the ApplicationData folder plus the fixed settings subfolder plus
				// "Settings", the sibling of XmlUserSettingsPath's "Settings.Xml".
				return Path.Combine(Path.Combine(profileFolder, STR_SETTINGS_SUBFOLDER), STR_Settings);
			}
		}
		public string XmlUserSettingsPath {
			get {
				string profileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				return Path.Combine(Path.Combine(profileFolder, STR_SETTINGS_SUBFOLDER), STR_SettingsXml);
			}
		}
		protected override string FeatureName { get { return "Merge settings"; } }
		/// <summary>
		/// An override returning false skips both merges of the product update file.
		/// </summary>
		protected virtual bool NeedMergeBase { get { return true; } }
		#endregion
	}
}
