/*
 * Installs and removes assemblies in the global assembly cache through the fusion.dll cache
 * interface, and reports the outcome as a bool or a count. Each public call gets a fresh cache
 * object from Create. Every uninstall path builds a "name,processorArchitecture=arch" key and goes
 * through UnInstallAssemblyCore, which treats both "uninstalled" and "already uninstalled" as
 * success.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using DevExpress.ZenmeRix.Installer;

namespace DevExpress.ZenmeRix.Installer {
	public static class AssemblyCache {
		#region Interface Methods
		/// <summary>
		/// With PreserveSig false, a failing HRESULT from CreateAssemblyCache is raised as an
		/// exception rather than returned, so Create has no error result to check.
		/// </summary>
		[DllImport("fusion.dll", SetLastError = true, PreserveSig = false)]
		private static extern void CreateAssemblyCache(out IAssemblyCache ppAsmCache, uint dwReserved);
		private static IAssemblyCache Create() {
			IAssemblyCache result;
			CreateAssemblyCache(out result, 0);
			return result;
		}
		#endregion

		#region Private Methods
		private static bool UnInstallAssemblyCore(string name, string architecture) {
			// For example, name "Foo" and architecture "MSIL" give the key
			// "Foo,processorArchitecture=MSIL".
			string assemblyCoreKey = string.Format("{0},processorArchitecture={1}", name, architecture);
			IAssemblyCache cache = Create();
			uint deposition;
			int hr = cache.UninstallAssembly(0, assemblyCoreKey, IntPtr.Zero, out deposition);
			if (hr != DiagnosticsErrorCode.S_OK)
				return false;
			switch (deposition) {
				case DiagnosticsDispositionCode.IASSEMBLYCACHE_UNINSTALL_DISPOSITION_UNINSTALLED:
				case DiagnosticsDispositionCode.IASSEMBLYCACHE_UNINSTALL_DISPOSITION_ALREADY_UNINSTALLED:
					return true;
				default:
					return false;
			}
		}
		#endregion
		#region Public Methods
		public static bool InstallAssembly(string path) {
			IAssemblyCache cache = Create();
			int result = cache.InstallAssembly(0, path, IntPtr.Zero);
			if(result != DiagnosticsErrorCode.S_OK)
				return false;
			return true;
		}
		public static bool UnInstallAssembly(string path) {
			AssemblyName an = AssemblyName.GetAssemblyName(path);
			// This passes the full display name read from the file, so only that version is
			// targeted; UnInstallAllVersions passes just the simple name instead.
			return UnInstallAssemblyCore(an.FullName, an.ProcessorArchitecture.ToString());
		}
		public static bool UnInstallAssemblyByName(string name, string architecture) {
			return UnInstallAssemblyCore(name, architecture);
		}
		public static int UnInstallAllVersions(string path) {
			AssemblyName an = AssemblyName.GetAssemblyName(path);
			return UnInstallAllVersionsByName(an.Name, an.ProcessorArchitecture.ToString());
		}
		public static int UnInstallAllVersionsByName(string name, string architecture) {
			// Returns -1 when the first removal fails. Otherwise it keeps removing and counts the
			// calls that succeed in a row, for example 2 for two successes followed by a failure.
			int result = 0;
			bool res = UnInstallAssemblyCore(name, architecture);
			if(!res) return -1;
			while (res) {
				result++;
				res = UnInstallAssemblyCore(name, architecture);
			}
			return result;
		}
		#endregion
	}
}
