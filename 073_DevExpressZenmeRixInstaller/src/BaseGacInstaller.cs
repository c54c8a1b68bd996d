/*
 * Puts assemblies into the global assembly cache on install and removes them on uninstall and
 * rollback, once for each configuration the base class passes in. Subclasses supply GacDocuments.
 * Each document resolves its own properties first. Then every listed path has its bracketed
 * properties replaced and a ".dll" suffix ensured before it reaches AssemblyCache. Install first
 * removes all cached versions of a name and then installs the file, while uninstall and rollback
 * only remove the given assembly. Each single-assembly step catches and logs its own exceptions,
 * so one failing assembly does not stop the others.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;

namespace DevExpress.ZenmeRix.Installer {
	public abstract class BaseGacInstaller : BaseZenmeRixInstaller {
		protected BaseGacInstaller() {
		}
		protected override string FeatureName {
			get { return "GACAssemblies"; }
		}
		protected abstract GacDocument[] GacDocuments { get; }
		#region GAC
		/// <summary>
		/// The check ignores case, so "Foo.DLL" is kept as is and "Foo" becomes "Foo.dll".
		/// </summary>
		string AddDllExtensionIfNeeded(string path) {
			string lowerFullName = path.ToLower();
			if (lowerFullName.EndsWith(".dll"))
				return path;
			return path + ".dll";
		}
		protected void CleanAllVersions(string path) {
			LogEntry();
			try {
				path = AddDllExtensionIfNeeded(path);
				LogMessage("Cleaning {0} all versions from GAC", path);
				// A negative count is the failure signal; zero or more is the number of versions
				// removed.
				int versions = AssemblyCache.UnInstallAllVersions(path);
				if (versions < 0)
					LogMessage("Failed to clean assembly {0} from GAC", path);
				else
					LogMessage("Cleaned {0} versions of {1} from GAC", versions.ToString(), path);
			} catch (Exception e) {
				LogException(e);
			} finally {
				LogExit();
			}
		}
		protected void InstallAssembly(string path) {
			LogEntry();
			bool result = false;
			try {
				path = AddDllExtensionIfNeeded(path);
				LogMessage("Installing {0} to GAC", path);
				result = AssemblyCache.InstallAssembly(path);
				if (result)
					LogMessage("Assembly {0} installed to GAC", path);
				else
					LogMessage("Failed to install assembly {0} to GAC", path);
			} catch (Exception e) {
				LogException(e);
			} finally {
				LogExit();
			}
		}
		protected void UnInstallAssembly(string path) {
			LogEntry();
			bool result = false;
			try {
				path = AddDllExtensionIfNeeded(path);
				LogMessage("Uninstalling {0} from GAC", path);
				result = AssemblyCache.UnInstallAssembly(path);
				if (result)
					LogMessage("Assembly {0} uninstalled from GAC", path);
				else
					LogMessage("Failed to uninstall assembly {0} from GAC", path);
			} catch (Exception e) {
				LogException(e);
			} finally {
				LogExit();
			}
		}
		protected void InstallAssemblies() {
			LogEntry();
			try {
				GacDocument[] documents = GacDocuments;
				// A null array means the subclass has nothing to register, so the method returns
				// and only LogExit runs.
				if (documents == null)
					return;
				foreach (GacDocument document in documents) {
					// Called before reading Assemblies so that each item path can use the
					// document's resolved values.
					document.ProcessProperties();
					foreach (AssemblyItem item in document.Assemblies) {
						string processedPath = ReplaceProperties(item.Path);
						// Removing every cached version first leaves only the newly installed
						// build under that name.
						CleanAllVersions(processedPath);
						InstallAssembly(processedPath);
					}
				}
			} finally {
				LogExit();
			}
		}
		protected void UnInstallAssemblies() {
			LogEntry();
			try {
				GacDocument[] documents = GacDocuments;
				if (documents == null)
					return;
				foreach (GacDocument document in documents) {
					document.ProcessProperties();
					foreach (AssemblyItem item in document.Assemblies) {
						string processedPath = ReplaceProperties(item.Path);
						UnInstallAssembly(processedPath);
					}
				}
			} finally {
				LogExit();
			}
		}
		#endregion
		protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				LogMessage("Installing assemblies to GAC!");
				InstallAssemblies();
			} finally {
				LogExit();
			}
		}
		protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				LogMessage("Uninstalling assemblies from GAC!");
				UnInstallAssemblies();
			} finally {
				LogExit();
			}
		}
		protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver) {
			LogEntry();
			try {
				LogMessage("Rolling back assemblies GAC installation!");
				// Rollback removes the same assemblies that uninstall does.
				UnInstallAssemblies();
			} finally {
				LogExit();
			}
		}
	}
}
