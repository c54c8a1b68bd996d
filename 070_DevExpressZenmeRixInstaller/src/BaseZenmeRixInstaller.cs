/*
 * Acts as the shared base for feature installers that run once per VSConfiguration. For each
 * configuration, the Install, Uninstall and Rollback overrides rebuild a table of setup properties
 * from the installer context, consult a per-feature reference-count file, and only then call the
 * abstract feature hook that a derived class implements. The property table and the context
 * parameters together feed GetPropertyValue, which ReplaceProperties uses to expand bracketed
 * tokens in paths. The count file sits in a Setup folder under the SETUPDIR parameter. Install
 * raises the count, uninstall or rollback lowers it, and the feature hook for removal runs only
 * when the count before lowering is at most one.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.IO;

namespace DevExpress.ZenmeRix.Installer
{
    public abstract class BaseZenmeRixInstaller : VSFeatureInstaller
    {
        public BaseZenmeRixInstaller()
        {
        }

        private const string STR_InstallDir = "installdir";
        private const string STR_Setup = "Setup";
        private const string STR_SetupDir = "SETUPDIR";
        private const string STR_Version = "Version";
        private const string STR_Dot = ".";
        private const string STR_StartTag = "[";
        private const string STR_EndTag = "]";

        /// <summary>
        /// Overrided in descendants to deside wich feature user install with this installer
        /// </summary>
        protected abstract string FeatureName { get; }
        /// <summary>
        /// CreateParameters builds this table anew at the start of each Install, Uninstall and
        /// Rollback. GetPropertyValue reads it, so it must be filled before ReplaceProperties runs.
        /// </summary>
        protected Hashtable Parameters;
        protected abstract void InstallFeature(VSConfiguration cfg, IDictionary stateSaver);
        protected abstract void UninstallFeature(VSConfiguration cfg, IDictionary stateSaver);
        protected abstract void RollbackFeature(VSConfiguration cfg, IDictionary stateSaver);
        protected void CreateParameters()
        {
            Parameters = new Hashtable();
            Parameters.Add(STR_SetupDir, Context.Parameters[STR_InstallDir]);
            Parameters.Add("IDEVERSION",GetProductVersion(Context.Parameters[STR_Version]) + ".0");
            Parameters.Add("ProductVersion",GetProductVersion(Context.Parameters[STR_Version]));
            Parameters.Add("ProductMainVersion",GetProductMainVersion(Context.Parameters[STR_Version]));
            Parameters.Add("VersionID",GetVersionID(Context.Parameters[STR_Version]));
            Parameters.Add("VS2005","1");
            Parameters.Add("VSORCAS","1");
            Parameters.Add("AllUsers","1");
            Parameters.Add("ShellDllPath",Path.Combine(this.ZenmeRixInstallDir, "DevExpress.SolriNex.Shell.dll"));
            Parameters.Add("LoadBehavior","1");
            Parameters.Add("InstallWizards","1");

        }

        /// <summary>
        /// Empty parts are dropped, so "10..1" yields two parts, not three. The helpers below fall
        /// back to other values when too few parts remain.
        /// </summary>
        static private string[] GetVersionPaths(string version)
        {
            return version.Trim().Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        }
        private string GetAssemblyVerson()
        {
            Version v=Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}.{2}", v.Major, v.Minor, v.Build);
        }

        private string GetAssemblyMainVerson()
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            return string.Format("{0}.{1}", v.Major, v.Minor);
        }

        private string GetProductFullVersion(string version)
        {
            string[] versionPaths=GetVersionPaths(version);
            if(versionPaths.Length<4)
                return GetProductVersion(version) + ".0";
            return GetProductVersion(version) + "." + versionPaths[3];
        }
        /// <summary>
        /// Fewer than three parts falls back to the executing assembly's Major.Minor.Build. Parts
        /// beyond the third are ignored.
        /// </summary>
        private string GetProductVersion(string version)
        {
            string[] versionPaths=GetVersionPaths(version);
            if(versionPaths.Length<3)
                return this.GetAssemblyVerson();
            return versionPaths[0] + "." + versionPaths[1] + "." + versionPaths[2];
        }
        private string GetProductMainVersion(string version)
        {
            string[] versionPaths=GetVersionPaths(version);
            if(versionPaths.Length<2)
                return this.GetAssemblyMainVerson();
            return versionPaths[0] + "." + versionPaths[1];
        }
        /// <summary>
        /// Dots are removed and the digits parsed, so "10.1.5" becomes 1015. A non-numeric part
        /// makes int.Parse throw.
        /// </summary>
        private int GetVersionID(string version)
        {
            string productVersion=GetProductVersion(version); //10.1.5
            string strVersionID=productVersion.Replace(STR_Dot,string.Empty); //1015
            return int.Parse(strVersionID);
        }
        /// <summary>
        /// Returns empty when there is no context. Otherwise it returns the installdir parameter
        /// with \System\ZenmeRix\Bin appended, without checking that the folder exists.
        /// </summary>
        protected string ZenmeRixInstallDir
        {
            get
            {
                if (Context == null || Context.Parameters == null)
                    return string.Empty;
                return Context.Parameters[STR_InstallDir] + "\\System\\ZenmeRix\\Bin";
            }
        }

        /// <summary>
        /// A missing file counts as zero. Unreadable or non-numeric content is logged and also
        /// yields zero, so a damaged file restarts the count.
        /// </summary>
        private int ReadRefCount(string countFile)
        {
            if (countFile == null || !File.Exists(countFile))
                return 0;
            int result = 0;
            using (StreamReader sr = new StreamReader(countFile))
            {
                try
                {
                    string value = sr.ReadLine();
                    result = Convert.ToInt32(value, 10);
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            return result;
        }

        private void WriteRefCount(string countFile, int value)
        {
            if (countFile == null)
                return;
            using (StreamWriter sw = new StreamWriter(countFile))
            {
                sw.WriteLine(value);
            }
        }
        /// <summary>
        /// Returns the count before the change and stores count plus delta. For example, two
        /// installs move the file from 0 to 1 to 2. The first uninstall reads 2, stores 1 and
        /// returns 2; the second reads 1, stores 0 and returns 1. Without a SETUPDIR parameter
        /// nothing is stored, and the result is 1 when lowering and 0 when raising, so uninstall
        /// still proceeds.
        /// </summary>
        private int ChangeFeatureRefCount(VSConfiguration cfg, int delta)
        {
            string setupDir = Context.Parameters[STR_SetupDir];
            if (Context != null && setupDir!=null)
            {
                string setupPath = Path.Combine(setupDir, STR_Setup);
                if (!Directory.Exists(setupPath))
                    Directory.CreateDirectory(setupPath);
                string countFile = FeatureName + "." + cfg.ParameterName;
                setupPath = Path.Combine(setupPath, countFile);
                int count = ReadRefCount(setupPath);
                WriteRefCount(setupPath, count + delta);
                return count;
            }
            else if (delta <= 0)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Context parameters take precedence over the Parameters table. A name found in neither
        /// gives null, which ReplaceProperties concatenates as an empty string.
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
        /// Each [name] token is replaced by its property value. The search restarts from the
        /// beginning after every replacement, so text brought in by a value is scanned too. For
        /// example, "[SETUPDIR]\Bin\A.dll" with SETUPDIR "C:\P" becomes "C:\P\Bin\A.dll". An
        /// unclosed "[" stops the expansion and leaves the rest as it is.
        /// </summary>
        protected string ReplaceProperties(string file)
        {
            if (file == null || file.Length == 0)
                return string.Empty;
            int s = file.IndexOf(STR_StartTag);

            while (s >= 0)
            {
                int e = file.IndexOf(STR_EndTag, s);
                if (e < 0)
                    break;
                string start = file.Substring(0, s);
                string property = file.Substring(s + 1, e - s - 1);
                string end = file.Substring(e + 1);
                string value = GetPropertyValue(property);
                file = start + value + end;
                s = file.IndexOf(STR_StartTag);
            }
            return file;
        }

        /// <summary>
        /// Writes contents as the whole file, replacing any existing one and creating the folder
        /// first. Failures are logged, not thrown.
        /// </summary>
        protected void CopyFile(string path,string contents)
        {
            try
            {
                if (path == null || path.Length == 0)
                    return;
                string dir=Path.GetDirectoryName(path);
                if(!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                using (StreamWriter sw = new StreamWriter(path))
                {
                    sw.Write(contents);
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
                    File.Delete(path);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }
        /// <summary>
        /// A context parameter named after the configuration disables it unless its value is
        /// exactly "1"; when the parameter is absent, the configuration is enabled. The reference
        /// count is raised even when the result is false.
        /// </summary>
        protected bool IsConfigurationEnabledToInstall(VSConfiguration cfg)//return true if we should proceed installation
        {
            bool enabled = true;
            if (Context != null && Context.Parameters[cfg.ParameterName] != null)
            {
                enabled = Context.Parameters[cfg.ParameterName] == "1";
            }
            ChangeFeatureRefCount(cfg, +1);
            return enabled;
        }

        /// <summary>
        /// Proceeds only when the count before lowering was at most 1, either because this was the
        /// last recorded install or because no count file could be kept.
        /// </summary>
        protected bool IsConfigurationEnabledToUninstall(VSConfiguration cfg)//return true if we should proceed installation
        {
            return ChangeFeatureRefCount(cfg, -1) <= 1;
        }

        #region BaseInstaller Overridden

        /// <summary>
        /// CreateParameters runs before the try block. Errors from the feature hook are logged and
        /// swallowed, so one configuration's failure does not stop the loop over configurations.
        /// </summary>
        protected override void Install(VSConfiguration cfg, IDictionary stateSaver)
        {
            CreateParameters();
            LogEntry();
            try
            {
                if (!IsConfigurationEnabledToInstall(cfg))
                    return;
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
                    return;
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

        /// <summary>
        /// Rollback uses the uninstall check, so it lowers the same reference count.
        /// </summary>
        protected override void Rollback(VSConfiguration cfg, IDictionary stateSaver)
        {
            CreateParameters();
            LogEntry();
            try
            {
                if (!IsConfigurationEnabledToUninstall(cfg))
                    return;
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

        #endregion BaseInstaller Overridden
    }
}
