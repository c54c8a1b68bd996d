/*
 * Registers a product's loader plugin profiles with the loader's settings files and removes them
 * again. On install it first checks the version recorded in Options.ini and Options.xml. When
 * either is missing or differs from ProductVersion, it deletes the old profile files in that
 * folder and records the new version. It then takes the product's profile templates under
 * INSTALLDIR\System\<ProductName>\BIN\SETUP\LoaderProfileTemplates, patches them in place, and
 * merges their plugin entries into same-named files in both loader settings folders. Uninstall and
 * rollback remove those entries. Subclasses choose which of the two profile kinds apply and
 * whether the sourcepath attribute is written.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class BaseLoaderProfileInstaller : BaseZenmeRixInstaller {
		#region consts
		const string STR_PROFILE_TEMPLATES_SUBPATH = "BIN\\SETUP\\LoaderProfileTemplates";
		const string STR_OPTIONS_XML = "Options.xml";
		const string STR_PLUGINS_FILE_NAME = "plugin-profiles.xml";
		const string STR_SYSTEM_PLUGINS_FILE_NAME = "system-plugin-profiles.xml";
		const string STR_INSTALLDIR = "INSTALLDIR";
		const string STR_ProductVersion = "ProductVersion";
		const string STR_LastZenmeRixVersion = "LastZenmeRixVersion";
		const string STR_OPTIONS_INI = "Options.ini";
		/// <summary>
		/// INI body that WriteNewVersion completes by appending ProductVersion, e.g.
		/// "[General]\r\nLastZenmeRixVersion=12.1.5".
		/// </summary>
		const string STR_LOADER_OPTIONS_TEMPLATE =
"[General]\r\n" +
"LastZenmeRixVersion=";
		/// <summary>
		/// XML body that WriteNewVersionXml saves as is; the "[VERSION]" placeholder is then
		/// overwritten through an attribute patch.
		/// </summary>
		const string STR_LOADER_OPTIONS_XML_TEMPLATE =
"<!-- This is a ZenmeRix settings file-->\r\n" +
"<Page Name=\"Options\">\r\n" +
"<Language Name=\"*Neutral*\">\r\n" +
"<Section Name=\"General\">\r\n" +
"<Option Name=\"LastZenmeRixVersion\" Value=\"[VERSION]\"/>\r\n" +
"</Section>\r\n" +
"</Language>\r\n" +
"</Page>";		
		#endregion
		protected abstract string ProductName { get; }
		#region Constructor
		public BaseLoaderProfileInstaller() {
			// AddConfiguration keeps the common configuration only if it reports itself installed;
			// otherwise the configuration list stays empty and no per-configuration work runs.
			AddConfiguration(new VSConfigurationCommon());
		}
		#endregion
		string GetTemplateFileName(string fileName) {
			// Returns an empty name when the product folder is absent; callers treat empty as "no
			// template" and skip.
			if (string.IsNullOrEmpty(ProductFolder)||!Directory.Exists(ProductFolder))
				return string.Empty;
			return Path.Combine(Path.Combine(ProductFolder, STR_PROFILE_TEMPLATES_SUBPATH), fileName);
		}
		void PatchFile(string targetFile, List<PatchInfo> patches) {
			XmlPatcher patcher = new XmlPatcher(patches, targetFile);
			patcher.Patch();
		}
		void ReplaceTemplatesInFile(bool isSystemProfile, string templateFileName) {
			if (string.IsNullOrEmpty(templateFileName) || !File.Exists(templateFileName))
				return;
			List<PatchInfo> patches = new List<PatchInfo>();
			// Targets the file_name and load_time text of every plugin element in the template;
			// the exact replacement is up to InnerTextPatchInfo.
			PatchInfo filePatch = new InnerTextPatchInfo("plugins/plugin/file_name", string.Format("{0}\\Bin",ProductFolder), "[INSTALLDIR]");
			PatchInfo timePatch = new InnerTextPatchInfo("plugins/plugin/load_time", "0");
			patches.AddRange(new PatchInfo[] { filePatch, timePatch });
			PatchFile(templateFileName, patches);

			// The last_write_time patch runs as a second, separate Patch call, after the first set
			// has been written to the file.
			patches.Clear();
			patches.Add(new LastWriteTimePatchInfo("plugins/plugin/last_write_time"));
			PatchFile(templateFileName, patches);
		}
		string GetSourcePath(bool isSystemProfile) {
			// E.g. INSTALLDIR "C:\X" and product "P" give "C:\X\System\P\Bin\Plugins", or
			// "C:\X\System\P\Bin\System" for system profiles.
			return string.Format("{0}\\Bin\\{1}", ProductFolder, isSystemProfile ? "System" : "Plugins");
		}
		void MergeWithMainFile(InstallAction action, string templateFilePath, bool isSystemProfile) {
			if (string.IsNullOrEmpty(templateFilePath))
				return;
			if (!Directory.Exists(PathInfo.LoaderSettingsFolder))
				Directory.CreateDirectory(PathInfo.LoaderSettingsFolder);
			PatchInfo fileMergePatch;
			// Install appends the template's plugin entries to the target file; any other action
			// removes them.
			if (action == InstallAction.Install)
				fileMergePatch = new AppendMergePatchInfo("plugins/plugin/file_name", templateFilePath);
			else
				fileMergePatch = new RemoveMergePatchInfo("plugins/plugin/file_name", templateFilePath);
			PatchInfo sourcePathAttr = null;
			if (NeedsPatchSourcePath && Directory.Exists(ProductFolder))
				sourcePathAttr = new AttributeValuePatchInfo("plugins/@sourcepath", GetSourcePath(isSystemProfile));
			List<PatchInfo> patches = new List<PatchInfo>();
			patches.Add(fileMergePatch);
			if (sourcePathAttr != null)
				patches.Add(sourcePathAttr);
			// The target keeps the template's file name, so plugin-profiles.xml merges into
			// plugin-profiles.xml in each settings folder.
			string targetFilePath = Path.Combine(PathInfo.LoaderSettingsFolder, Path.GetFileName(templateFilePath));
			PatchFile(targetFilePath, patches);

			// The same patch list is then applied to the copy in the XML settings folder.
			targetFilePath = Path.Combine(PathInfo.LoaderXmlSettingsFolder, Path.GetFileName(templateFilePath));
			PatchFile(targetFilePath, patches);			
		}
		void ProcessProfiles(InstallAction action, bool isSystemProfile) {
			string templateFilePath = GetTemplateFileName(isSystemProfile ? STR_SYSTEM_PLUGINS_FILE_NAME : STR_PLUGINS_FILE_NAME);
			// Order matters: the template is patched in place first, so the merge copies entries
			// that are already patched.
			ReplaceTemplatesInFile(isSystemProfile, templateFilePath);
			MergeWithMainFile(action, templateFilePath, isSystemProfile);
		}
		void ProcessProfiles(InstallAction action) {
			if (HasPluginsProfiles)
				ProcessProfiles(action, false);
			if (HasSystemProfiles)
				ProcessProfiles(action, true);
		}
		void DeleteSettingsFile(string filePath) {
			if (!File.Exists(filePath))
				return;
			// Clearing the attributes first lets a read-only settings file be deleted.
			File.SetAttributes(filePath, FileAttributes.Normal);
			File.Delete(filePath);
		}
		string TryReadOldVersion(string loaderSettingsFilePath) {
			if (!File.Exists(loaderSettingsFilePath)) {
				// A missing INI file is created and treated as already current, so the caller
				// deletes nothing for it.
				WriteNewVersion(loaderSettingsFilePath);
				return Version;
			}
			string[] lines = File.ReadAllLines(loaderSettingsFilePath);
			foreach (string line in lines) {
				// Matches any line that contains the key, ignoring case, and returns whatever
				// follows the last '='. E.g. "LastZenmeRixVersion=12.1.5" gives "12.1.5". No match
				// returns empty, which makes the caller reset the profiles.
				if (line.ToUpper().Contains(STR_LastZenmeRixVersion.ToUpper())) {
					return line.Substring(line.LastIndexOf("=") + 1).Trim();
				}
			}
			return string.Empty;
		}
		void WriteNewVersion(string loaderSettingsFilePath) {
			DeleteSettingsFile(loaderSettingsFilePath);
			File.WriteAllText(loaderSettingsFilePath, string.Format("{0}{1}", STR_LOADER_OPTIONS_TEMPLATE, Version));
		}
		void WriteNewVersionXml(string loaderSettingsFilePath) {
			DeleteSettingsFile(loaderSettingsFilePath);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(STR_LOADER_OPTIONS_XML_TEMPLATE);
			doc.Save(loaderSettingsFilePath);

			// This XPath matches the Value attribute of every Option; the template holds only one.
			PatchInfo versionPatch = new AttributeValuePatchInfo("Page/Language/Section/Option/@Value", Version);
			List<PatchInfo> patches = new List<PatchInfo>();
			patches.Add(versionPatch);

			XmlPatcher patcher = new XmlPatcher(patches, loaderSettingsFilePath);
			patcher.Patch();
		}
		/// <summary>
		/// Same rule as the INI reader. Only an Option whose Name exactly equals LastZenmeRixVersion
		/// counts.
		/// </summary>
		string TryReadOldVersionXml(string loaderSettingsFilePath) {
			if (!File.Exists(loaderSettingsFilePath)) {
				WriteNewVersionXml(loaderSettingsFilePath);
				return Version;
			}
			XmlDocument doc = new XmlDocument();
			// Turns off the resolving of external resources while the file loads.
			doc.XmlResolver = null;
			doc.Load(loaderSettingsFilePath);
			XmlNodeList options = doc.SelectNodes("Page/Language/Section/Option");
			foreach (XmlNode option in options) {
				XmlAttribute nameAttribute = option.Attributes["Name"];
				// This name match is exact and case-sensitive, unlike the INI reader.
				if (nameAttribute == null || nameAttribute.Value != STR_LastZenmeRixVersion)
					continue;
				return option.Attributes["Value"].Value;
			}
			return string.Empty;
		}
		void DeleteOldProfiles(string settingsFolder) {
			string pluginsFilePath = Path.Combine(settingsFolder, STR_PLUGINS_FILE_NAME);
			DeleteSettingsFile(pluginsFilePath);
			string systemPluginsFilePath = Path.Combine(settingsFolder, STR_SYSTEM_PLUGINS_FILE_NAME);
			DeleteSettingsFile(systemPluginsFilePath);
		}
		void DeleteOldSettingsIfNeeded(IDictionary stateSaver) {
			string loaderSettingsFilePath = Path.Combine(PathInfo.LoaderSettingsFolder, STR_OPTIONS_INI);
			string iniVersion = TryReadOldVersion(loaderSettingsFilePath);

			string loaderSettingsFilePathXml = Path.Combine(PathInfo.LoaderXmlSettingsFolder, STR_OPTIONS_XML);
			string xmlVersion = TryReadOldVersionXml(loaderSettingsFilePathXml);

			// Case-sensitive comparison. An empty or different recorded version deletes both
			// profile files beside Options.ini and rewrites the version. The INI and XML folders
			// are checked independently.
			if (string.IsNullOrEmpty(iniVersion) || string.Compare(iniVersion, Version, false) != 0) {
				DeleteOldProfiles(Path.GetDirectoryName(loaderSettingsFilePath));
				WriteNewVersion(loaderSettingsFilePath);
			}
			if (string.IsNullOrEmpty(xmlVersion) || string.Compare(xmlVersion, Version, false) != 0) {
				DeleteOldProfiles(Path.GetDirectoryName(loaderSettingsFilePathXml));
				WriteNewVersionXml(loaderSettingsFilePathXml);
			}
		}
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				LogMessage("Installing loader profiles!");
				// Stale profiles are removed before merging, so new entries do not go into an
				// older version's files.
				DeleteOldSettingsIfNeeded(stateSaver);
				ProcessProfiles(InstallAction.Install);
			} finally {
				LogExit();
			}
		}
		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				LogMessage("Uninstalling loader profiles!");
				ProcessProfiles(InstallAction.Uninstall);
			} finally {
				LogExit();
			}
		}
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				LogMessage("Rolling back  loader profiles!");
				ProcessProfiles(InstallAction.Uninstall);
			} finally {
				LogExit();
			}
		}
		string InstallDir { get { return GetPropertyValue(STR_INSTALLDIR); } }
		string ProductFolder { get { return string.Format("{0}\\System\\{1}", InstallDir, ProductName); } }
		protected override string FeatureName {
			get { return "LoaderProfiles"; }
		}
		protected string Version {
			get { return GetPropertyValue(STR_ProductVersion); }
		}
		/// <summary>
		/// Defaults: plugin profiles only, no system profiles, and no sourcepath attribute.
		/// </summary>
		protected virtual bool HasPluginsProfiles {
			get { return true; }
		}
		protected virtual bool HasSystemProfiles {
			get { return false; }
		}
		protected virtual bool NeedsPatchSourcePath {
			get { return false; }
		}
	}
}
