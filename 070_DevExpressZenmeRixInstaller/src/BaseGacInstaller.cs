/*
 * Installs and removes a fixed set of assemblies in the global assembly cache for each
 * VSConfiguration the base installer processes. A derived class supplies GacDocuments.
 * InstallFeature walks every document, lets it process its properties, expands bracketed tokens in
 * each assembly path through ReplaceProperties, then clears cached versions of that assembly
 * before installing it. UninstallFeature and RollbackFeature take the same path but only
 * uninstall. Each single-assembly step logs and swallows its own failures, so one bad assembly
 * does not stop the rest of the list.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.IO;

namespace DevExpress.ZenmeRix.Installer
{
    public abstract class BaseGacInstaller : BaseZenmeRixInstaller
    {
        /// <summary>
        /// specific members of this descendant
        /// </summary>
        protected abstract GacDocument[] GacDocuments { get; }
        /// <summary>
        /// This name forms part of the reference-count file name built by the base class, which
        /// keeps GAC counts apart from other features: the file is GACAssemblies, then a dot, then
        /// the configuration's ParameterName, inside the Setup folder.
        /// </summary>
        protected override string FeatureName { get { return "GACAssemblies"; } }

        #region GAC installer routine
        /// <summary>
        /// The test ignores case: "Foo.DLL" comes back unchanged, while "Foo" becomes "Foo.dll". A
        /// path ending in any other extension also gets ".dll" appended.
        /// </summary>
        private string AddDllExtensionIfNeeded(string path)
        {
            string lowerCase = path.ToLower();
            if (lowerCase.EndsWith(".dll"))
                return path;
            return path + ".dll";
        }

        protected void CleanAllVersions(string path)
        {
            LogEntry();
            try
            {
                path = AddDllExtensionIfNeeded(path);
                LogMessage("Cleaning {0} all versions from GAC", path);
                int versions = AssemblyCache.UnInstallAllVersions(path);
                // A negative count from UnInstallAllVersions is treated as failure; zero is logged
                // as a normal result.
                if (versions < 0)
                {
                    LogMessage("Failed to clean assembly {0} from GAC", path);
                    return;
                }

                LogMessage("Cleaned {0} versions of {1} from GAC", versions.ToString(), path);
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
        
        protected void InstallAssembly(string path)
        {
            LogEntry();
            bool result = false;
            try
            {
                path = AddDllExtensionIfNeeded(path);
                LogMessage("Installing {0} to GAC", path);

                // A false result is only logged. The caller is not told, and InstallAssemblies
                // moves on to the next assembly.
                result = AssemblyCache.InstallAssembly(path);
                if (result)
                {
                    LogMessage("Assembly {0} installed to GAC", path);
                }
                else
                {
                    LogMessage("Failed to install assembly {0} to GAC", path);
                }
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
        protected void UnInstallAssembly(string path)
        {
            LogEntry();
            bool result = false;
            try
            {
                path = AddDllExtensionIfNeeded(path);
                LogMessage("Uninstalling {0} from GAC", path);
                result = AssemblyCache.UnInstallAssembly(path);
                if (result)
                {
                    LogMessage("Assembly {0} uninstalled from GAC", path);
                }
                else
                {
                    LogMessage("Failed to uninstall assembly {0} from GAC", path);
                }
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
        protected void InstallAssemblies()
        {
            LogEntry();
            try
            {
                // A null GacDocuments means there is no work. ProcessProperties runs before
                // Assemblies is read. Exceptions here are not caught, so they reach the base
                // Install, which logs them.
                GacDocument[] gacDocuments = this.GacDocuments;
                if (gacDocuments == null)
                    return;
                foreach (GacDocument gacDocument in gacDocuments)
                {
                    gacDocument.ProcessProperties();
                    foreach (AssemblyItem assembly in gacDocument.Assemblies)
                    {
                        // Tokens such as [SETUPDIR] are replaced with values from the installer
                        // context or the Parameters table. Cleaning runs before installing, so
                        // whatever UnInstallAllVersions removes is gone before InstallAssembly
                        // adds the new copy.
                        string helperPath = ReplaceProperties(assembly.Path);
                        CleanAllVersions(helperPath);
                        InstallAssembly(helperPath);
                    }
                }
            }
            finally
            {
                LogExit();
            }
        }
        protected void UnInstallAssemblies()
        {
            LogEntry();
            try
            {
                GacDocument[] gacDocuments = this.GacDocuments;
                if (gacDocuments == null)
                    return;
                foreach (GacDocument gacDocument in gacDocuments)
                {
                    gacDocument.ProcessProperties();
                    foreach (AssemblyItem assembly in gacDocument.Assemblies)
                    {
                        // Uninstall removes only the assembly named by the expanded path, while
                        // the install pass clears all versions.
                        string helperPath = ReplaceProperties(assembly.Path);
                        UnInstallAssembly(helperPath);
                    }
                }
            }
            finally
            {
                LogExit();
            }
        }

        #endregion

        protected override void InstallFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                LogMessage("Installing assemblies to GAC!");
                InstallAssemblies();
            }
            finally
            {
                LogExit();
            }
        }

        protected override void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();
            try
            {
                LogMessage("Uninstalling assemblies from GAC!");
                UnInstallAssemblies();
            }
            finally
            {
                LogExit();
            }
        }
        /// <summary>
        /// Rollback does the same work as uninstall. The base Rollback decides per configuration
        /// whether this runs, using the same reference count as Uninstall.
        /// </summary>
        protected override void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver)
        {
            LogEntry();    
            try
            {
                LogMessage("Rolling back assemblies GAC installation!");
                UnInstallAssemblies();
            }
            finally
            {
                LogExit();
            }
        }
    }
}
