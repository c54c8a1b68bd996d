/*
 * Deletes the loader's *.xml settings files from two folders under the current user's roaming
 * application data folder. Install and uninstall both run the same cleanup: DeleteLoaderSettings
 * hands each folder to DeleteSettings, which passes existing folders to DeleteXmlFiles. Rollback
 * only writes log entries. Exceptions are caught and logged instead of being rethrown, so a failed
 * deletion does not stop the surrounding installer run.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;

namespace DevExpress.ZenmeRix.Installer {
	/// <summary>
	/// RunInstaller(false) keeps installer tools that scan the assembly for installers from running
	/// this class on their own.
	/// </summary>
	[RunInstaller(false)]
	public class LoaderSettingsInstaller : BaseZenmeRixInstaller {
		private const string STR_LoaderSettingsSubPath   = @"SolriNex for VS .NET\1.1\Settings\Loader\";
		private const string STR_LoaderXmlSettingsSubPath = @"SolriNex for VS .NET\1.1\Settings.xml\Loader\";

		public LoaderSettingsInstaller() {
			// Registers a configuration built from whichever supported Visual Studio version is
			// found installed first.
			AddConfiguration(new VSConfigurationCommon());
		}
		protected override string FeatureName {
			get {
				return "Loader settings";
			}
		}
		private void DeleteXmlFiles(string path) {
			try {
				string[] files = Directory.GetFiles(path, "*.xml");
				// An empty folder ends here without any log entry.
				if (files == null || files.Length == 0) {
					return;
				}
				foreach (string fileName in files) {
					LogMessage(string.Format("Deleting {0}", fileName));
					// Clearing the attributes first lets a read-only settings file be deleted
					// instead of File.Delete throwing.
					File.SetAttributes(fileName, FileAttributes.Normal);
					File.Delete(fileName);
				}
			}
			catch(Exception ex) {
				// An exception ends the loop, so files after the failing one stay in place; the
				// error is only logged.
				LogException(ex);
			}
		}
		private void DeleteLoaderSettings() {
			string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string loaderSettingsFolder = Path.Combine(appData, STR_LoaderSettingsSubPath);
			// The plain folder and the .xml folder variant are cleaned independently, and a folder
			// that does not exist is skipped.
			DeleteSettings(loaderSettingsFolder);
            loaderSettingsFolder = Path.Combine(appData, STR_LoaderXmlSettingsSubPath);
			DeleteSettings(loaderSettingsFolder);
		}
		private void DeleteSettings(string loaderSettingsFolder) {
			if (string.IsNullOrEmpty(loaderSettingsFolder)) return;
			if (Directory.Exists(loaderSettingsFolder)) {
				DeleteXmlFiles(loaderSettingsFolder);
			}
		}
		
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				try {
					LogMessage("Installing loader settings!");
					DeleteLoaderSettings();
				}
				catch (Exception ex) {
					LogException(ex);
				}
			}
			finally {
				LogExit();
			}
		}
		
		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				try {
					LogMessage("Uninstall loader settings!");
					DeleteLoaderSettings();
				}
				catch (Exception ex) {
					LogException(ex);
				}
			}
			finally {
				LogExit();
			}
		}
	
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			LogMessage("Rollback loader settings!");
			LogExit();
		}

	}
}
