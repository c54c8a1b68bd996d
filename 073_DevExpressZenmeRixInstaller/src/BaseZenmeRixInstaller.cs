/*
 * Shared base for the feature installers. It builds a property table from the installer context,
 * expands "[NAME]" placeholders in paths, and keeps a reference count on disk for each feature and
 * configuration. Install, Uninstall and Rollback first rebuild the property table and then consult
 * the reference count. They call the subclass's InstallFeature, UninstallFeature or
 * RollbackFeature only when the count allows. Each install increments the count, while uninstall
 * and rollback decrement it and proceed only for the last reference, so a feature shared by
 * several installs stays until the final removal. Exceptions thrown by a feature are logged and
 * not rethrown.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Configuration.Install;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class BaseZenmeRixInstaller : VSFeatureInstaller {
		const string STR_InstallDir = "installdir";
		const string STR_Setup = "Setup";
		const string STR_SetupDir = "SETUPDIR";
		const string STR_Version = "Version";
		const string STR_Dot = ".";
		const string STR_StartTag = "[";
		const string STR_EndTag = "]";
		/// <summary>
		/// Filled by CreateParameters on every Install, Uninstall and Rollback call;
		/// GetPropertyValue falls back to it after the context parameters.
		/// </summary>
		protected Hashtable Parameters;
		abstract protected string FeatureName { get; }
		#region Constructor
		public BaseZenmeRixInstaller() {
		}
		#endregion
		#region Replacement
		protected void CreateParameters() {
			Parameters = new Hashtable();
			// InstallDir
			Parameters.Add(STR_SetupDir, Context.Parameters[STR_InstallDir]);
			Parameters.Add("IDEVERSION", GetProductVersion(Context.Parameters[STR_Version]) + ".0");
			Parameters.Add("ProductVersion", GetProductVersion(Context.Parameters[STR_Version]));
			Parameters.Add("ProductMainVersion", GetProductMainVersion(Context.Parameters[STR_Version]));
			Parameters.Add("VersionID", GetVersionID(Context.Parameters[STR_Version]));
			Parameters.Add("VS2005", "1");
			Parameters.Add("VSORCAS", "1");
			Parameters.Add("AllUsers", "1");
			Parameters.Add("ShellDllPath", Path.Combine(ZenmeRixInstallDir, "DevExpress.SolriNex.Shell.dll"));
			Parameters.Add("LoadBehavior", "1");
			Parameters.Add("InstallWizards", "1");
		}
		static string[] GetVersionPaths(string version) {
			string trimmedVersion = version.Trim();
			// Empty parts are dropped, so "12..1" yields two parts, not three.
			return trimmedVersion.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		}
		string GetAssemblyVerson() {
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
		}
		string GetAssemblyMainVerson() {
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			return string.Format("{0}.{1}", version.Major, version.Minor);
		}
		string GetProductFullVersion(string version) {
			string[] paths = GetVersionPaths(version);
			if (paths.Length < 4)
				return GetProductVersion(version) + ".0";
			return GetProductVersion(version) + "." + paths[3];
		}
		string GetProductVersion(string version) {
			string[] paths = GetVersionPaths(version);
			// With fewer than three parts the version falls back to the executing assembly's
			// Major.Minor.Build.
			if (paths.Length < 3)
				return GetAssemblyVerson();
			return paths[0] + "." + paths[1] + "." + paths[2];
		}
		string GetProductMainVersion(string version) {
			string[] paths = GetVersionPaths(version);
			if (paths.Length < 2)
				return GetAssemblyMainVerson();
			return paths[0] + "." + paths[1];
		}
		int GetVersionID(string version) {
			string productVersion = GetProductVersion(version);
			// Drops the dots and parses the rest, e.g. "12.1.5" becomes 1215; a non-numeric part
			// makes Int32.Parse throw.
			string intValue = productVersion.Replace(".", string.Empty);
			return Int32.Parse(intValue);
		}
		protected string ZenmeRixInstallDir {
			get {
				if (Context == null || Context.Parameters == null)
					return string.Empty;
				return Context.Parameters[STR_InstallDir] + "\\System\\ZenmeRix\\Bin";
			}
		}
		int ReadRefCount(string countFile) {
			if (countFile == null || !File.Exists(countFile))
				return 0;
			int count = 0;
			using (StreamReader reader = new StreamReader(countFile)) {
				try {
					string line = reader.ReadLine();
					// A missing or unparsable first line is logged, and the count is taken as 0.
					count = Convert.ToInt32(line, 10);
				} catch (Exception e) {
					LogException(e);
				}
			}
			return count;
		}
		void WriteRefCount(string countFile, int value) {
			if (countFile == null)
				return;
			using (StreamWriter writer = new StreamWriter(countFile)) {
				writer.WriteLine(value);
			}
		}
		/// <summary>
		/// Changes FeatureRefCount and returns old value
		/// </summary>
		int ChangeFeatureRefCount(VSConfiguration cfg, int delta) {
			string setupDir = Context.Parameters[STR_SetupDir];
			if (Context != null && setupDir != null) {
				string dir = Path.Combine(setupDir, STR_Setup);
				if (!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				// One count file per feature and configuration, e.g.
				// "GACAssemblies.<ParameterName>" in SETUPDIR\Setup.
				string countFile = FeatureName + "." + cfg.ParameterName;
				dir = Path.Combine(dir, countFile);
				int refCount = ReadRefCount(dir);
				WriteRefCount(dir, refCount + delta);
				// Returns the count before the change, which the two IsConfigurationEnabled
				// methods compare.
				return refCount;
			} else
				return (delta > 0) ? 0 : 1;
		}
		#endregion
		protected string GetPropertyValue(string property) {
			if (property == null || property.Length == 0 || Context == null)
				return string.Empty;
			// Context parameters win over the computed Parameters; a name found in neither gives
			// null.
			if (Context.Parameters[property] != null)
				return Context.Parameters[property];
			return Parameters[property] == null ? null : Parameters[property].ToString();
		}
		protected string ReplaceProperties(string file) {
			if (file == null || file.Length == 0)
				return string.Empty;
			int indexBracket = file.IndexOf("[");
			// Each pass replaces the first "[...]" pair and rescans from the start. E.g.
			// "[SETUPDIR]\a.dll" with SETUPDIR "C:\X" becomes "C:\X\a.dll". An unknown name
			// expands to empty text. A "[" with no later "]" ends the loop and leaves the rest of
			// the text as it is.
			while (indexBracket >= 0) {
				int indexCloseB = file.IndexOf("]", indexBracket);
				if (indexCloseB < 0)
					break;
				string prefix = file.Substring(0, indexBracket);
				string propName = file.Substring(indexBracket + 1, indexCloseB - indexBracket - 1);
				string postfix = file.Substring(indexCloseB + 1);
				string propValue = GetPropertyValue(propName);
				file = prefix + propValue + postfix;
				indexBracket = file.IndexOf("[");
			}
			return file;
		}
		protected void CopyFile(string path, string contents) {
			try {
				if (path == null || path.Length == 0)
					return;
				string directory = Path.GetDirectoryName(path);
				if (!Directory.Exists(directory))
					Directory.CreateDirectory(directory);
				using (StreamWriter writer = new StreamWriter(path)) {
					writer.Write(contents);
				}
			} catch (Exception e) {
				LogException(e);
			}
		}
		protected void DeleteFile(string path) {
			try {
				if (path == null || path.Length == 0)
					return;
				if (File.Exists(path)) {
					File.Delete(path);
				}
			} catch (Exception e) {
				LogException(e);
			}
		}
		protected bool IsConfigurationEnabledToInstall(VSConfiguration cfg) {
			bool enabled = true;
			if (Context != null && Context.Parameters[cfg.ParameterName] != null)
				enabled = Context.Parameters[cfg.ParameterName] == "1";
			// The count is incremented even when the configuration is disabled.
			ChangeFeatureRefCount(cfg, 1);
			return enabled;
		}
		protected bool IsConfigurationEnabledToUninstall(VSConfiguration cfg) {
			// Proceeds only when the old count was 0 or 1. After two installs, the first uninstall
			// reads 2 and skips, and the second reads 1 and runs.
			return ChangeFeatureRefCount(cfg, -1) <= 1;
		}
		protected override void Install(VSConfiguration cfg, IDictionary stateSaver) {
			// Rebuilt before anything else so that the property table matches this call's context.
			CreateParameters();
			LogEntry();
			try {
				if (!IsConfigurationEnabledToInstall(cfg))
					return;
				InstallFeature(cfg, stateSaver);
			} catch (Exception e) {
				LogException(e);
			} finally {
				LogExit();
			}
		}
		protected override void Uninstall(VSConfiguration cfg, IDictionary stateSaver) {
			CreateParameters();
			LogEntry();
			try {
				if (!IsConfigurationEnabledToUninstall(cfg))
					return;
				UninstallFeature(cfg, stateSaver);
			} catch (Exception e) {
				LogException(e);
			} finally {
				LogExit();
			}
		}
		protected override void Rollback(VSConfiguration cfg, IDictionary stateSaver) {
			CreateParameters();
			LogEntry();
			try {
				if (!IsConfigurationEnabledToUninstall(cfg))
					return;
				RollbackFeature(cfg, stateSaver);
			} catch (Exception e) {
				LogException(e);
			} finally {
				LogExit();
			}
		}
		protected abstract void InstallFeature(VSConfiguration cfg, IDictionary stateSaver);
		protected abstract void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver);
		protected abstract void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver);
	}
}
