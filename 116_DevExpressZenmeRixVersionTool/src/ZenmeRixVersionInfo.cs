/*
 * Describes one installed version folder and runs its product installers through the .NET
 * InstallUtil tool. The constructor derives three values: the tools directory three levels up, the
 * assembly version of the core library, and the installer DLLs found anywhere below the folder.
 * Run copies each installer to a fresh temp folder under a versioned name and builds InstallUtil
 * arguments for it. It runs the tool hidden while pumping UI messages, copies InstallUtil's log
 * into the logger and deletes the copy.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace DevExpress.ZenmeRix.VersionTool {
	public class ZenmeRixVersionInfo {
		private const string StrInstallerPattern = "DevExpress.ZenmeRix.Installer.*.dll";
		private const string StrCore = "DevExpress.SolriNex.Core.dll";
		private const string StrInstallUtilexe = "InstallUtil.exe";
		private const string StrLogFileArg = "LogFile";
		private const string StrInstallDirArg = "InstallDir";
		private const string StrVersionArg = "Version";
	    private const string StrRunningFormat = "Running: {0}";
		private const string StrFinished = "Finished.";
		private const string StrNoProductInstallresFound = "No product installres found!";
		private const string StrCantFindInstallUtil = "Can't find InstallUtil!";
		private const string StrLogExt = ".log";
		private const string StrDllVersionFormat = "{0}-{1}.dll";

        string[] installers;
		string installDir;
		string ideToolsDir;
		string version;
        bool isActive;

		public ZenmeRixVersionInfo(string installDir)
            : this(installDir, false) {
        }
        
        /// <summary>
        /// installDir must be set first, since all three lookups read it.
        /// </summary>
        public ZenmeRixVersionInfo(string installDir, bool isActive) {
            this.isActive = isActive;
            this.installDir = installDir;
			ideToolsDir = GetIdeToolsDir();
			version = GetVersion();
			installers = GetInstallers();
		}

		/// <summary>
		/// Trailing separators are trimmed so each GetDirectoryName climbs one real level:
		/// "C:\A\B\C\D\Bin\" gives "C:\A\B".
		/// </summary>
		private string GetIdeToolsDir() {
			char[] separatorChars =  
                new char[]{
                            Path.DirectorySeparatorChar, 
                            Path.AltDirectorySeparatorChar 
                          };
			string dir = installDir.TrimEnd(separatorChars);
			dir = Path.GetDirectoryName(dir);
			dir = Path.GetDirectoryName(dir);
			return Path.GetDirectoryName(dir);
		}

		/// <summary>
		/// Searches all subfolders; Directory.GetFiles throws if path does not exist.
		/// </summary>
		private static string[] FindFiles(string path, string pattern) {
			return Directory.GetFiles(path, pattern, SearchOption.AllDirectories);
        }

		private static string FindFile(string path, string pattern) {
			string[] files = FindFiles(path, pattern);
			if (files == null || files.Length == 0)
				return null;

			return files[0];
		}

		private string GetVersion() {
			string file = FindFile(InstallDir, StrCore);
			if (string.IsNullOrEmpty(file) || !File.Exists(file))
				return string.Empty;
			AssemblyName assemblyName = AssemblyName.GetAssemblyName(file);
			Version version = assemblyName.Version;
			return version.ToString();
		}

		private string[] GetInstallers() {
			return FindFiles(InstallDir, StrInstallerPattern);
		}

		private string GetArg(Object value) {
			return string.Format("\"{0}\"", value);
		}
		/// <summary>
		/// A null value yields a bare switch such as "/u"; otherwise it yields "/LogFile=\"x.log\""
		/// with the value quoted.
		/// </summary>
		private string GetArg(string name, Object value) {
			if (value == null)
				return string.Format("/{0}", name);
			return string.Format("/{0}=\"{1}\"", name, value);
		}

		private void AppendArg(ref string args, string name, Object value) {
			args += " " + GetArg(name, value);
		}

		private void AppendArg(ref string args, Object value) {
			args += " " + GetArg(value);
		}

		private string GetLogFile(string path) {
			return Path.ChangeExtension(path, StrLogExt);
		}

        internal string GetInstallUtilArgs(string path, ZenmeRixVersionState state) {
            string args = string.Empty;

            if (state == ZenmeRixVersionState.Uninstalled)
                AppendArg(ref args, "u", null);

			if (!File.Exists(path) || string.IsNullOrEmpty(Version))
				return string.Empty;

			AppendArg(ref args, StrLogFileArg, GetLogFile(path));
			AppendArg(ref args, StrInstallDirArg, IdeToolsDir);
			AppendArg(ref args, StrVersionArg, Version);

			AppendArg(ref args, path);
			return args;
		}

		internal string PrepareInstaller(string path) {
			try {
				string tempDir = Path.GetTempPath();
				string subDir = "DX_INST" + Path.GetRandomFileName();
				string name = Path.GetFileNameWithoutExtension(path);
                string destName = String.Format(StrDllVersionFormat, name, version);
				string newDir = Path.Combine(tempDir, subDir);
				if (!Directory.Exists(newDir))
					Directory.CreateDirectory(newDir);
				string newPath = Path.Combine(newDir, destName);
				if (!File.Exists(newPath))
					File.Copy(path, newPath);
				return newPath;
			} catch {
				return string.Empty;
			}
		}

		private void CleanUpInstaller(ILogger logger, string path) {
			try {
				if (File.Exists(path))
					File.Delete(path);
			} catch(Exception e) {
				logger.LogException(e);
			}
		}

		/// <summary>
		/// Looks in the folder of the runtime's core library (the assembly defining int) and below
		/// it for InstallUtil.exe, returning null if it is absent.
		/// </summary>
		internal string GetInstallUtilPath() {
			string frameworkDir = typeof(int).Assembly.Location;
			frameworkDir = Path.GetDirectoryName(frameworkDir);
			return FindFile(frameworkDir, StrInstallUtilexe);
        }

		/// <summary>
		/// Blocks until the tool exits, polling every 40 ms and calling DoEvents so the form keeps
		/// repainting.
		/// </summary>
		internal void RunTool(string path, string args) {
			ProcessStartInfo info = new ProcessStartInfo(path, args);
            info.CreateNoWindow = true;
			info.UseShellExecute = true;
			info.WindowStyle = ProcessWindowStyle.Hidden;

			Process process = Process.Start(info);
			while (!process.WaitForExit(40)) {
					Application.DoEvents();
			}
		}
		
        /// <summary>
        /// The finally block reads the log InstallUtil wrote via /LogFile, even after a failed
        /// start. If that file is missing, the read throws and Run's catch reports it.
        /// </summary>
        private bool RunInstaller(ILogger logger, string installUtilPath, string args, string logFile) {
			logger.LogLine(args);
			try {
				RunTool(installUtilPath, args);
			} catch(Exception e)  {
				logger.LogException(e);
				return false;
			} finally {
				string result = File.ReadAllText(logFile);
				logger.Log(result);
				logger.LogLine(StrFinished);
			}
			return true;
		}

		private void DeleteLogFile(ILogger logger, string logFile) {
			try {
				if (File.Exists(logFile))
					File.Delete(logFile);
			} catch(Exception e) {
				logger.LogException(e);
			}
		}

		public bool Install(ILogger logger, IProgress progress) {
            return Run(logger, progress, ZenmeRixVersionState.Installed);
		}

		/// <summary>
		/// Only versions marked active are uninstalled; others return false without running
		/// anything.
		/// </summary>
		public bool Uninstall(ILogger logger, IProgress progress) {
            if (!isActive)
                return false;

            return Run(logger, progress, ZenmeRixVersionState.Uninstalled);
		}

		/// <summary>
		/// Returns true only if no installer that ran failed. Installers skipped for empty paths or
		/// arguments neither fail the result nor step the progress bar.
		/// </summary>
		public bool Run(ILogger logger, IProgress progress, ZenmeRixVersionState state) {
			string[] installerPaths = Installers;
			if (installerPaths == null || installerPaths.Length == 0) {
				logger.LogLine(StrNoProductInstallresFound);
				return false;
			}
			
			string installUtilPath = GetInstallUtilPath();
			if (string.IsNullOrEmpty(installUtilPath)) {
				logger.LogLine(StrCantFindInstallUtil);
				return false;
			}
			
			int length = installerPaths.Length;

			progress.SetStep(1);
			progress.SetMinimum(0);
			progress.SetMaximum(length);

			bool result = true;
			for (int i = 0; i < length; i++) {
				string installerPath = null;
				try {
					installerPath = PrepareInstaller(installerPaths[i]);
					if (string.IsNullOrEmpty(installerPath))
						continue;

					string installerArgs = GetInstallUtilArgs(installerPath, state);
					if (string.IsNullOrEmpty(installerArgs))
						continue;

					// Clearing an older log at this path keeps the text read after the run limited
					// to this run's output.
					string logFile = GetLogFile(installerPath);
					DeleteLogFile(logger, logFile);

					if (!RunInstaller(logger, installUtilPath, installerArgs, logFile)) {
						result = false;
					}

					progress.Step();
				} catch(Exception e) {
					logger.LogException(e);
					result = false;
		        } finally {
		            // Runs on every path out of the loop body, including continue; a null path is
		            // skipped by File.Exists.
		            CleanUpInstaller(logger, installerPath);					
				}
			}

			return result;
		}

		public string[] Installers {
			get { return installers; } 
        }

		public string InstallDir {
			get { return installDir; } 
		}

		public string IdeToolsDir {
			get { return ideToolsDir; } 
		}

		public string Version {
			get { return version; } 
		}

        public bool IsActive {
            get { return isActive; } 
        }
    }
}
