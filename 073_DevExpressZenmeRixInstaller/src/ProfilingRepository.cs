/*
 * Holds the profiler's setup in static PathInfo state built from a serializable
 * LoaderProfilerConfig. BuildInfo must run first: it resolves the core and output folders against
 * the working folder, turns each ProductConfig into a ProfilingProduct with two output file paths,
 * and loads the assemblies found in the core folder. BackupLoaderSettings and
 * RestoreLoaderSettings move the loader settings files to a random temp folder and back. Both use
 * the static TempDirectoryPath, so both must run in the same process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DevExpress.ZenmeRix.Installer {
	[Serializable]
	public class LoaderProfilerConfig {
		public string WorkingFolder;
		public string CoreFolder;
		public string OutputFolder;
		public List<ProductConfig> Products = new List<ProductConfig>();
		public LoaderProfilerConfig() { }
		public LoaderProfilerConfig(string workingFolder, string coreFolder, string outputFolder) {
			WorkingFolder = workingFolder;
			CoreFolder = coreFolder;
			OutputFolder = outputFolder;
		}
	}
	public class PathInfo {
		const string STR_LoaderSettingsSubPath = @"SolriNex for VS .NET\1.1\Settings\Loader\";
		const string STR_LoaderXmlSettingsSubPath = @"SolriNex for VS .NET\1.1\Settings.xml\Loader\";

		static string _CoreFolder = null;
		static string _OutFolder = null;
		static string _TempDirectoryPath = null;
		static string _WorkingFolder = null;

		static List<ProfilingProduct> _Products;
		static Dictionary<string, Assembly> _LoaderAssemblies = null;

		public static void BuildInfo(LoaderProfilerConfig config) {
			// This must be set before the GetFolderPath calls, because they combine relative
			// folders with it.
			_WorkingFolder = config.WorkingFolder;
			_CoreFolder = GetFolderPath(config.CoreFolder);
			_OutFolder = GetFolderPath(config.OutputFolder);
			foreach (ProductConfig productConfig in config.Products) {
				productConfig.PluginsBinPath = GetFolderPath(productConfig.PluginsBinPath);
				productConfig.SystemBinPath = GetFolderPath(productConfig.SystemBinPath);
				// For example, output folder "Out" and product "P" give
				// "Out\P\system-plugin-profiles.xml" and "Out\P\plugin-profiles.xml".
				Products.Add(new ProfilingProduct(productConfig, GetOutputPath(productConfig.Name, "system-plugin-profiles.xml"), GetOutputPath(productConfig.Name, "plugin-profiles.xml")));
			}
			LoadAssemblies();
		}
		private static string GetOutputPath(string productName, string fileName) {
			return Path.Combine(Path.Combine(_OutFolder, productName), fileName);
		}
		private static string GetFolderPath(string folder) {
			string path = folder;
			// Null, empty and existing folders come back unchanged. Any other value is taken as
			// relative to the working folder, so "bin" with working folder "C:\W" gives
			// "C:\W\bin".
			if(!string.IsNullOrEmpty(folder) && !Directory.Exists(path))
				path = Path.Combine(_WorkingFolder, folder);
			return path;
		}
		private static void LoadAssemblies() {
			foreach (string path in AssemblyPathList) {
				Assembly assembly = Assembly.LoadFrom(path);
				if (assembly != null) {
					string name = Path.GetFileNameWithoutExtension(path);
					// The key is the file name without extension. Dictionary.Add throws on a
					// repeated key, so assemblies can be loaded only once per process.
					LoaderAssemblies.Add(name, assembly);
				}
			}
		}
		public static void BackupLoaderSettings() {
			if (!Directory.Exists(LoaderSettingsFolder)) return;
			// Files from every subfolder are copied flat into the temp folder by file name, and
			// then the whole settings folder is deleted.
			string[] files = Directory.GetFiles(LoaderSettingsFolder, "*.*", SearchOption.AllDirectories);
			foreach (string path in files)
				File.Copy(path, Path.Combine(TempDirectoryPath, Path.GetFileName(path)));
			Directory.Delete(LoaderSettingsFolder, true);
		}
		/// <summary>
		/// A file that fails to copy, for example because it already exists, is skipped and the
		/// temp folder is kept. A missing temp folder ends the method without deleting anything.
		/// </summary>
		public static void RestoreLoaderSettings() {
			if (!Directory.Exists(LoaderSettingsFolder))
				Directory.CreateDirectory(LoaderSettingsFolder);
			string[] files;
			try {
				files = Directory.GetFiles(TempDirectoryPath, "*.*", SearchOption.AllDirectories);
			} catch {
				return;
			}
			bool allCopied = true;
			foreach (string path in files) {
				try {
					File.Copy(path, Path.Combine(LoaderSettingsFolder, Path.GetFileName(path)));
				} catch { allCopied = false; }
			}
			if (allCopied)
				Directory.Delete(TempDirectoryPath, true);
		}
		public static Dictionary<string, Assembly> LoaderAssemblies {
			get {
				if (_LoaderAssemblies == null)
					_LoaderAssemblies = new Dictionary<string, Assembly>();
				return _LoaderAssemblies;
			}
		}
		static List<string> AssemblyPathList {
			get {
				List<string> result = new List<string>();
				// Only the top level of CoreFolder is searched, for files that match the fixed
				// pattern.
				string[] coreFiles = Directory.GetFiles(CoreFolder, "DevExpress.*.dll", SearchOption.TopDirectoryOnly);
				result.AddRange(coreFiles);
				return result;
			}
		}
		public static string CoreFolder { get { return _CoreFolder; } }
		public static string ProductModuleFolder { get { return GetFolderPath(@"bin\Modules"); } }
		public static string OutFolder { 
			get { 
				// The output folder is created on first read if it is missing.
				if (!Directory.Exists(_OutFolder)) 
					Directory.CreateDirectory(_OutFolder);
				return _OutFolder; 
			} 
		}
		public static string LoaderSettingsFolder {
			get {
				string profileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				string loaderSettingsFolder = Path.Combine(profileFolder, STR_LoaderSettingsSubPath);
				// Each read creates the settings folder if it is missing.
				if (!Directory.Exists(loaderSettingsFolder))
					Directory.CreateDirectory(loaderSettingsFolder);
				return loaderSettingsFolder;
			}
		}
		public static string LoaderXmlSettingsFolder {
			get {
				string profileFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				string loaderSettingsFolder = Path.Combine(profileFolder, STR_LoaderXmlSettingsSubPath);
				if (!Directory.Exists(loaderSettingsFolder))
					Directory.CreateDirectory(loaderSettingsFolder);
				return loaderSettingsFolder;
			}
		}
		public static List<ProfilingProduct> Products {
			get {
				if (_Products == null)
					_Products = new List<ProfilingProduct>();
				return _Products;
			}
		}
		public static string TempDirectoryPath {
			get {
				if (string.IsNullOrEmpty(_TempDirectoryPath)) {
					// A random name is built on first access and then kept for the life of the
					// process. A restore in a new process gets a new empty folder.
					_TempDirectoryPath = Path.Combine(Path.GetTempPath(), string.Format("DXSETTINGS{0}", Path.GetRandomFileName()));
					Directory.CreateDirectory(_TempDirectoryPath);
				}
				return _TempDirectoryPath;
			}
		}
	}
	[Serializable]
	public class ProductConfig {
		public string Name;
		public string PluginsBinPath;
		public string SystemBinPath;
		public ProductConfig() { }
		public ProductConfig(string name, string pluginsBinParh) {
			Name = name;
			PluginsBinPath = pluginsBinParh;
			// An empty system path stays empty after GetFolderPath.
			SystemBinPath = string.Empty;
		}
		public ProductConfig(string name, string pluginsBinParh, string systemBinPath) {
			Name = name;
			PluginsBinPath = pluginsBinParh;
			SystemBinPath = systemBinPath;
		}
	}
	public class ProfilingProduct : ProductConfig {
		public string SystemOutput;
		public string PluginsOutput;
		public ProfilingProduct() { }
		/// <summary>
		/// Copies the config's three fields and adds the two output paths that BuildInfo computed.
		/// </summary>
		public ProfilingProduct(ProductConfig config, string systemOutput, string pluginsOutput) {
			PluginsBinPath = config.PluginsBinPath;
			SystemBinPath = config.SystemBinPath;
			Name = config.Name;
			SystemOutput = systemOutput;
			PluginsOutput = pluginsOutput;
		}
	}
}
