/*
 * At install time, finds the Visual Studio help language among the subkeys of the configuration's
 * Help registry key and maps it through a per-product table of hexadecimal locale keys to a short
 * code. It then overwrites the product's installed HxS file under INSTALLDIR\Help with the
 * matching embedded resource. Nothing is written when no subkey matches or the target file is
 * absent. Exceptions are logged and not rethrown; uninstall and rollback only log.
 */
namespace DevExpress.ZenmeRix.Installer {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using Microsoft.Win32;
	using System.IO;
	using System.Reflection;
	using System.Collections.Generic;

	public abstract class LocalaizedDocInstallerBase : BaseZenmeRixInstaller {

		const string STR_CompiledHelp = "CompiledHelp";
		const string STR_HxS = "HxS";
		const string STR_Help = "Help";
		const string STR_INSTALLDIR = "INSTALLDIR";

		public abstract Dictionary<string, string> SupportedLanguageDictionaty { get; }
		public abstract string ProductName { get; }

		/// <summary>
		/// Case-insensitive comparison; the first matching entry wins, and an empty string means no
		/// match.
		/// </summary>
		private string GetVSHelpLanguage(string subKeyName) {
			foreach(KeyValuePair<string, string> pair in this.SupportedLanguageDictionaty)
				if(subKeyName.Equals(pair.Key, StringComparison.OrdinalIgnoreCase))
					return pair.Value;
			return string.Empty;
		}
		/// <summary>
		/// The first subkey in enumeration order that has a mapping decides the language.
		/// </summary>
		private string GetVSHelpLanguage(string[] subKeyNames) {
			foreach(string subKeyName in subKeyNames) {
				string vsLanguage = GetVSHelpLanguage(subKeyName);
				if(!string.IsNullOrEmpty(vsLanguage))
					return vsLanguage;
			}
			return string.Empty;
		}
		private string GetVSHelpLanguage(VSConfiguration cfg) {
			string helpKey = this.GetVSHelpKey(cfg);
			RegistryKey help = Registry.LocalMachine.OpenSubKey(helpKey);
			try {
				string[] subKeyNames = help.GetSubKeyNames();
				string vsLanguage = GetVSHelpLanguage(subKeyNames);
				if(!string.IsNullOrEmpty(vsLanguage))
					return vsLanguage;
			} finally {
				// The key is closed even when reading subkeys throws.
				help.Close();
			}
			return string.Empty;
		}
		/// <summary>
		/// Path.Combine joins with a backslash, which also serves as the registry path separator.
		/// </summary>
		private string GetVSHelpKey(VSConfiguration configuration) { return Path.Combine(configuration.RegistryKey, STR_Help); }
		private string GetResourceName(string language) {
			string assemblyName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().ManifestModule.Name);
			// Example: assembly "Inst", ProductName "P" and language "Ru" give
			// "Inst.CompiledHelp.P.Ru.P.HxS".
			return string.Format("{5}{0}{1}{0}{2}{0}{3}{0}{2}{0}{4}", ".", STR_CompiledHelp, ProductName, language, STR_HxS, assemblyName); 
		}
		private void ReplaceFile(string resourceName) {
			string targetFile = Path.Combine(HelpDirectoryName, string.Format("{0}.{1}", ProductName, STR_HxS));
			// Only an existing help file is replaced; none is created.
			if(!File.Exists(targetFile))
				return;
			Stream docStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
			// Clears attributes such as read-only so that FileMode.Create can truncate and rewrite
			// the file.
			File.SetAttributes(targetFile, FileAttributes.Normal);
			FileStream fs = new FileStream(targetFile, FileMode.Create);
			try {
				// The whole resource is buffered in one array sized from the stream length.
				byte[] buff = new byte[docStream.Length];
				docStream.Read(buff, 0, (int)docStream.Length);
				fs.Write(buff, 0, (int)docStream.Length);
			} finally {
				docStream.Close();
				fs.Close();
			}
		}
		private void ReplaceDocs(VSConfiguration cfg) {
			string language = GetVSHelpLanguage(cfg);
			if(string.IsNullOrEmpty(language))
				return;
			LogMessage("VSLanguage:" + language);
			string resourceName = GetResourceName(language);
			this.ReplaceFile(resourceName);
		}
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			this.LogEntry();
			try {
				LogMessage("Installing localaized docs!");
				this.ReplaceDocs(cfg);
			} catch(Exception exc) {
				LogException(exc);
			} finally {
				this.LogExit();
			}
		}
		protected override void UninstallFeature(VSConfiguration cfg,
			IDictionary stateSaver) {
			this.LogEntry();
			LogMessage("Uninstall localaized docs!");
			this.LogExit();
		}
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			this.LogEntry();
			LogMessage("Rollback localaized docs!");
			this.LogExit();
		}
		protected override string FeatureName { get { return "Localaized Docs"; } }
		public string HelpDirectoryName { get { return Path.Combine(GetPropertyValue(STR_INSTALLDIR), STR_Help); } }
	}
	[RunInstaller(true)]
	public class SolriNexXpressLocalaizedDocInstaller : LocalaizedDocInstallerBase {
		const string STR_SolriNexXpress = "SolriNexXpress";
		public SolriNexXpressLocalaizedDocInstaller() {
			// Registers a single configuration, so help is localized only for that one.
			AddConfiguration(new VSConfiguration90());
		}
		private Dictionary<string, string> GetLanguageDictionary() {
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("0x0411", "Jp");
			dict.Add("0x0419", "Ru");
			return dict;
		}

		/// <summary>
		/// Builds a new dictionary on each read.
		/// </summary>
		public override Dictionary<string, string> SupportedLanguageDictionaty { get { return GetLanguageDictionary(); } }
		public override string ProductName { get { return STR_SolriNexXpress; } }
	}
}
