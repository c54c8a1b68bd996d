/*
 * Installs and removes assemblies in the global assembly cache through the Fusion IAssemblyCache
 * COM interface, making a fresh cache object for each call. Results come back as a bool, or as a
 * count for the all-versions removal. Uninstalls build a display name with processorArchitecture
 * appended. Only the uninstalled and already-uninstalled dispositions count as success.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.Installer {
    public static class AssemblyCache {
        const uint UninstallDispositionUninstalled = 1;
        const uint UninstallDispositionAlreadyUninstalled = 3;

        /// <summary>
        /// PreserveSig is false, so a failing HRESULT from CreateAssemblyCache is raised as an
        /// exception rather than returned; the reserved argument is passed as zero.
        /// </summary>
        [DllImport("fusion.dll", EntryPoint = "CreateAssemblyCache", SetLastError = true, PreserveSig = false)]
        static extern void CreateAssemblyCache(out IAssemblyCache ppAsmCache, uint dwReserved);
        static IAssemblyCache Create() {
		    IAssemblyCache ppAsmCache;
		    CreateAssemblyCache(out ppAsmCache,0);
            return ppAsmCache;
        }
		static bool UnInstallAssemblyCore(String name, String architecture) {
		    string fullName = String.Format("{0},processorArchitecture={1}", name, architecture);
            IAssemblyCache ppAsmCache = Create();
		    uint result;
            int hr = ppAsmCache.UninstallAssembly(0, fullName, IntPtr.Zero, out result);
            // A nonzero HRESULT fails before the disposition is read; any disposition other than
            // the two constants also returns false.
            if (hr != 0)
                return false;
		    switch (result) {
		      case UninstallDispositionUninstalled:
		      case UninstallDispositionAlreadyUninstalled:
		        return true;
		    }
		    return false;
		}
		public static bool InstallAssembly(string path) {
            IAssemblyCache ppAsmCache = Create();
            int hr = ppAsmCache.InstallAssembly(0, path, IntPtr.Zero);
            if (hr != 0)
                return false;
            return true;
		}
		public static bool UnInstallAssembly(string path) {
		    AssemblyName an = AssemblyName.GetAssemblyName(path);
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
            // Repeats the removal while it reports success, counting each pass; -1 means the very
            // first attempt failed.
            int result = 0;
		    while (UnInstallAssemblyCore(name, architecture))
		      result++;
		    if (result == 0)
		      return -1;
		    return result;
		}
    }
}
