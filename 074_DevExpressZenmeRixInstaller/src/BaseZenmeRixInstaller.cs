/*
 * Base for ZenmeRix feature installers. Each Install, Uninstall or Rollback call for a Visual
 * Studio configuration first rebuilds the Parameters table from the installer context. It then
 * updates a per-feature reference count kept in a file under the setup folder, and only then hands
 * over to the derived InstallFeature, UninstallFeature or RollbackFeature. Install always raises
 * the count and proceeds unless the context switches the configuration off; uninstall and rollback
 * lower it and proceed only for the last reference. ReplaceProperties lets derived classes expand
 * [NAME] tokens from the context parameters, falling back to the table.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Installer
{
	public abstract class BaseZenmeRixInstaller : VSFeatureInstaller
	{
		const string STR_InstallDir = "installdir";
		const string STR_Setup = "Setup";
		const string STR_SetupDir = "SETUPDIR";
		const string STR_Version = "Version";
		const string STR_Dot = ".";
		const string STR_StartTag = "[";
		const string STR_EndTag = "]";

		protected abstract string FeatureName { get; }
		/// <summary>
		/// Built by CreateParameters at the start of each Install, Uninstall and Rollback; null
		/// until the first of those runs.
		/// </summary>
		protected Hashtable Parameters;

		public BaseZenmeRixInstaller()
		{
		}

		#region Private
		/// <summary>
		/// Returns an empty string when there is no context, otherwise the ZenmeRix Bin folder under
		/// the "installdir" parameter.
		/// </summary>
		protected string ZenmeRixInstallDir
		{
			get
			{
				if (Context == null || Context.Parameters == null)
					return String.Empty;
				return Context.Parameters[STR_InstallDir] + "\\System\\ZenmeRix\\Bin";
			}
		}
		protected void CreateParameters()
		{
			Parameters = new Hashtable();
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

		/// <summary>
		/// Trims, then splits on dots and drops empty pieces, so " 9..1.4 " yields {"9","1","4"}.
		/// </summary>
		static string[] GetVersionPaths(string version) {
			string vesionString = version.Trim();
			return vesionString.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
		}
		string GetAssemblyVerson() {
			Version assemblyVerson = Assembly.GetExecutingAssembly().GetName().Version;
			return string.Format("{0}.{1}.{2}", assemblyVerson.Major, assemblyVerson.Minor, assemblyVerson.Build);
		}
		string GetAssemblyMainVerson() {
			Version assemblyVerson = Assembly.GetExecutingAssembly().GetName().Version;
			return string.Format("{0}.{1}", assemblyVerson.Major, assemblyVerson.Minor);
		}
		string GetProductFullVersion(string version) {
			string [] versions = GetVersionPaths(version);
			if (versions.Length < 4)
				return GetProductVersion(version) + ".0";
			return GetProductVersion(version) + "." + versions[3];
		}
		/// <summary>
		/// Takes the first three parts; with fewer than three it falls back to Major.Minor.Build of
		/// the running assembly.
		/// </summary>
		string GetProductVersion(string version) {
			string [] versions = GetVersionPaths(version);
			if (versions.Length < 3)
				return GetAssemblyVerson();
			return versions[0] + "." + versions[1] + "." + versions[2];
		}
		/// <summary>
		/// Takes the first two parts, or the running assembly's Major.Minor when there are fewer.
		/// </summary>
		string GetProductMainVersion(string version) {
			string [] versions = GetVersionPaths(version);
			if (versions.Length < 2)
				return GetAssemblyMainVerson();
			return versions[0] + "." + versions[1];
		}
		/// <summary>
		/// Joins the product version without dots, so "9.1.4" gives 914; int.Parse throws if a part
		/// is not numeric.
		/// </summary>
		int GetVersionID(string version) {
			string productVersion = GetProductVersion(version);
			string productIDString = productVersion.Replace(".", string.Empty);
			return int.Parse(productIDString);
		}

		/// <summary>
		/// A null path or missing file means no references yet; an unreadable or non-numeric first
		/// line is logged and also counts as 0.
		/// </summary>
		int ReadRefCount(string countFile)
		{
			if (countFile == null || !File.Exists(countFile))
				return 0;
			int result = 0;
			using (StreamReader reader = new StreamReader(countFile))
			{
				try
				{
					string refCountString = reader.ReadLine();
					result = Convert.ToInt32(refCountString, 10);
				}
				catch (Exception e)
				{
					LogException(e);
				}
			}
			return result;
		}
		/// <summary>
		/// Creates the file when it does not exist yet, otherwise rewrites it.
		/// </summary>
		void WriteRefCount(string countFile, int value)
		{
			if (countFile == null)
				return;
			using (StreamWriter writer = new StreamWriter(countFile))
			{
				writer.WriteLine(value);
			}
		}
		/// <summary>
		/// Applies delta to the count in
		/// &lt;SETUPDIR&gt;\Setup\&lt;FeatureName&gt;.&lt;cfg.ParameterName&gt;, creating the Setup
		/// folder if needed, and returns the count from before the change. After two installs the
		/// file holds 2: the first uninstall reads 2, writes 1 and returns 2; the second reads 1,
		/// writes 0 and returns 1.
		/// </summary>
		int ChangeFeatureRefCount(VSConfiguration cfg, int delta)
		{
			string tempDir = Context.Parameters[STR_SetupDir];
			if (Context != null && tempDir != null)
			{
				string setupDir = Path.Combine(tempDir, STR_Setup);
				if (!Directory.Exists(setupDir))
				{
					Directory.CreateDirectory(setupDir);
				}
				string fileName = FeatureName + "." + cfg.ParameterName;
				setupDir = Path.Combine(setupDir, fileName);
				int count = ReadRefCount(setupDir);
				WriteRefCount(setupDir, count + delta);
				return count;
			}
			// With no setup folder no count is kept. A decrement reports 1, so uninstall still
			// proceeds; an increment reports 0.
			if (delta <= 0)
				return 1;
			return 0;
		}
		#endregion

		#region Protected

		/// <summary>
		/// Context parameters win over the Parameters table. An empty name or missing context gives
		/// an empty string, and a name found in neither gives null.
		/// </summary>
		protected string GetPropertyValue(string property)
		{
			if (property == null || property.Length == 0)
				return string.Empty;
			if (Context == null)
				return string.Empty;
			if (Context.Parameters[property] != null)
				return Context.Parameters[property];
			return Parameters[property] == null ? null : Parameters[property].ToString();
		}
		/// <summary>
		/// Replaces each [NAME] with GetPropertyValue(NAME) and rescans from the start after every
		/// replacement. An unknown name vanishes, because null concatenates as empty. With Version
		/// "9.1.4", "v[ProductVersion]" becomes "v9.1.4". The loop stops at a "[" with no later
		/// "]".
		/// </summary>
		protected string ReplaceProperties(string file)
		{
			if (file == null || file.Length == 0)
				return string.Empty;
			int index = file.IndexOf(STR_StartTag);
			if (index < 0)
				return file;
			do
			{
				int end_index = file.IndexOf(STR_EndTag, index);
				if (end_index < 0)
					break;
				string before_string = file.Substring(0, index);
				string replace_string = file.Substring(index + 1, end_index - index - 1);
				string after_string = file.Substring(end_index + 1);
				string replacement_string = GetPropertyValue(replace_string);
				file = before_string + replacement_string + after_string;
				index = file.IndexOf(STR_StartTag);
			} while (index >= 0);
			return file;
		}

		/// <summary>
		/// Overwrites any existing file and creates the folder first; an empty path does nothing,
		/// and IO failures are logged, not thrown.
		/// </summary>
		protected void CopyFile(string path, string contents)
		{
			try
			{
				if (path == null || path.Length == 0)
					return;
				string folderPath = Path.GetDirectoryName(path);
				if (!Directory.Exists(folderPath))
				{
					Directory.CreateDirectory(folderPath);
				}
				using (StreamWriter writer = new StreamWriter(path))
				{
					writer.Write(contents);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}
		protected void DeleteFile(string path)
		{
			try
			{
				if (path == null || path.Length == 0)
					return;
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}
		/// <summary>
		/// Enabled unless the context has a parameter named after the configuration whose value is
		/// not "1". The count is raised even when the result is false.
		/// </summary>
		protected bool IsConfigurationEnabledToInstall(VSConfiguration cfg)
		{
			bool result = true;
			if (Context != null && Context.Parameters[cfg.ParameterName] != null)
			{
				result = Context.Parameters[cfg.ParameterName] == "1";
			}
			ChangeFeatureRefCount(cfg, 1);
			return result;
		}
		/// <summary>
		/// Proceeds only when the count before this call was 0 or 1, that is, no other install
		/// still holds a reference.
		/// </summary>
		protected bool IsConfigurationEnabledToUninstall(VSConfiguration cfg)
		{
			return ChangeFeatureRefCount(cfg, -1) <= 1;
		}

		protected override void Install(VSConfiguration cfg, IDictionary stateSaver)
		{
			// Runs outside the try, so an exception here, such as a non-numeric version in
			// GetVersionID, reaches the caller unlogged by this method.
			CreateParameters();
			LogEntry();
			try
			{
				if (!IsConfigurationEnabledToInstall(cfg))
				{
					return;
				}
				InstallFeature(cfg, stateSaver);
			}
			catch (Exception e)
			{
				LogException(e);
			}
			finally
			{
				LogExit();
			}
		}
		protected override void Uninstall(VSConfiguration cfg, IDictionary stateSaver)
		{
			CreateParameters();
			LogEntry();
			try
			{
				if (!IsConfigurationEnabledToUninstall(cfg))
				{
					return;
				}
				UninstallFeature(cfg, stateSaver);
			}
			catch (Exception e)
			{
				LogException(e);
			}
			finally
			{
				LogExit();
			}
		}
		protected override void Rollback(VSConfiguration cfg, IDictionary stateSaver)
		{
			CreateParameters();
			LogEntry();
			try
			{
				if (!IsConfigurationEnabledToUninstall(cfg))
				{
					return;
				}
				RollbackFeature(cfg, stateSaver);
			}
			catch (Exception e)
			{
				LogException(e);
			}
			finally
			{
				LogExit();
			}
		}

		#region Abstract
		protected abstract void InstallFeature(VSConfiguration cfg, IDictionary stateSaver);
		protected abstract void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver);
		protected abstract void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver);
		#endregion
		#endregion
	}
}
