/*
 * Runs the tool from command-line arguments without a window. The constructor sorts each argument
 * into flags (/u, /s) or Name=Value settings (/Version, /InstallerPath). Run then either switches
 * the installed versions to /Version or processes one installer file. Installing first uninstalls
 * the other active versions and installs this version's own installers if it is not active. It
 * then runs InstallUtil on a temp copy of the given installer. All logging and progress go to
 * no-op sinks, so failures produce no output.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.VersionTool {
    public class CommandLineParameter {
        /// <summary>
        /// Splits on every '=' and drops empty pieces, so "/Version=9.1" gives Name "/Version" and
        /// Value "9.1", and "a=b=c" keeps only "a" and "b".
        /// </summary>
        public CommandLineParameter(string arg) {
            string[] parts = arg.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
            this.Name = parts[0];
            this.Value = parts[1];
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public class VersionToolRunner {
        /// <summary>
        /// Arguments containing '=' are settings and all others are flags. A later setting
        /// overwrites an earlier one with the same name, and unrecognised names are ignored.
        /// </summary>
        public VersionToolRunner(string[] args) {
            foreach (string arg in args) {
                if (arg.Contains("="))
                    ProcessParameter(arg);
                else
                    ProcessOption(arg);
            }
        }

        bool _IsUninstaller;
        bool _SwitchMode;
        string _InstallerPath;
        string _Version;

        private void ProcessOption(string arg) {
            if (string.Compare(arg, "/u", StringComparison.OrdinalIgnoreCase) == 0)
                _IsUninstaller = true;

            if (string.Compare(arg, "/s", StringComparison.OrdinalIgnoreCase) == 0)
                _SwitchMode = true;
        }

        private void ProcessParameter(string arg) {
            CommandLineParameter parameter = new CommandLineParameter(arg);

            // Names match case-sensitively, unlike the flags, so "/version=9.1" is ignored.
            if (string.Compare(parameter.Name, "/Version") == 0)
                _Version = parameter.Value;
            if (string.Compare(parameter.Name, "/InstallerPath") == 0)
                _InstallerPath = parameter.Value;
        }

        /// <summary>
        /// Every installed version except _Version, compared ignoring case.
        /// </summary>
        private string[] GetSiblingVersions() {
            string[] allVersions = ZenmeRixVersionTool.GetInstalledVersions();
            List<string> result = new List<string>();
            foreach (string testVersion in allVersions) {
                if ((string.Compare(testVersion, _Version, StringComparison.OrdinalIgnoreCase) != 0))
                    result.Add(testVersion);
            }
            return result.ToArray();
        }

        private void UninstallSiblingVersions(ZenmeRixVersionTool tool) {
            string[] versions = GetSiblingVersions();
            tool.Uninstall(versions, new EmptyLogger(), new EmptyProgress());
        }

        /// <summary>
        /// Other versions are uninstalled first. IsActive was read when info was built, so an
        /// already active version is not reinstalled.
        /// </summary>
        private void MakeCurrentVersionAvtiveIfNeeded(ZenmeRixVersionTool tool, ZenmeRixVersionInfo info) {
            UninstallSiblingVersions(tool);

            if (info.IsActive)
                return;
            
            info.Install(new EmptyLogger(), new EmptyProgress());
        }

        private void Switch(ZenmeRixVersionTool tool) {
            string[] allVersions = ZenmeRixVersionTool.GetInstalledVersions();
            tool.SwitchTo(_Version, allVersions, new EmptyLogger(), new EmptyProgress());
        }

        private void Install(ZenmeRixVersionTool tool) {
            if (_InstallerPath == null)
                return;
            // The version folder is everything before the first "\SETUP", upper-cased:
            // "C:\Dx\Zr\Setup\Inst.dll" gives "C:\DX\ZR". A path without that segment does
            // nothing.
            string upperInstallerPath = _InstallerPath.ToUpper();
            int setupIndex = upperInstallerPath.IndexOf(@"\SETUP");
            if (setupIndex < 0)
                return;
            string dir = upperInstallerPath.Substring(0, setupIndex);
            ZenmeRixVersionInfo info = tool.GetVersionInfo(_Version, dir);

            if (info == null)
                return;

            // With /u the sibling step is skipped and InstallUtil gets the uninstall switch;
            // otherwise the other versions are cleared first.
            ZenmeRixVersionState state = ZenmeRixVersionState.Uninstalled;
            if (!_IsUninstaller) {
                MakeCurrentVersionAvtiveIfNeeded(tool, info);
                state = ZenmeRixVersionState.Installed;
            }

			// Each step returns quietly when its result is empty, so the runner exits without
			// running anything.
			string installUtilPath = info.GetInstallUtilPath();
			if (string.IsNullOrEmpty(installUtilPath))
				return;

			string installerPath = info.PrepareInstaller(_InstallerPath);
			if (string.IsNullOrEmpty(installerPath))
				return;

			string installerArgs = info.GetInstallUtilArgs(installerPath, state);
			if (string.IsNullOrEmpty(installerArgs))
				return;

			info.RunTool(installUtilPath, installerArgs);
        }
        
        /// <summary>
        /// /s takes precedence, and /InstallerPath is ignored in switch mode.
        /// </summary>
        public void Run() {
            ZenmeRixVersionTool tool = new ZenmeRixVersionTool();
            if (_SwitchMode) {
                Switch(tool);
            } else {
                Install(tool);
            }
        }

        /// <summary>
        /// No-op sinks let the shared install code run without a form.
        /// </summary>
        class EmptyLogger : ILogger {

            #region ILogger Members

            public void Log(string msg) {
            }

            public void Log(string format, params object[] args) {
            }

            public void LogLine(string msg) {
            }

            public void LogLine(string format, params object[] args) {
            }

            public void LogException(Exception ex) {
            }

            public void Clear() {
            }

            #endregion
        }

        class EmptyProgress : IProgress {

            #region IProgress Members

            public void Step() {
            }

            public void SetStep(int step) {
            }

            public void SetMinimum(int min) {
            }

            public void SetMaximum(int max) {
            }

            #endregion
        }
    }
}
