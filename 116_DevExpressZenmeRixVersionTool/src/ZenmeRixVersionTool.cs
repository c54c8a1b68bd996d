/*
 * Adds a progress contract and a front end that maps version strings to ZenmeRixVersionInfo
 * objects via ZenmeRixPaths. Listing keeps only registered versions whose install folder exists.
 * Switching uninstalls every other listed version and then installs the chosen one, and the shared
 * IProgress receives a fresh range for each version processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.VersionTool {
    /// <summary>
    /// Run sets step, minimum and maximum before stepping once per installer run.
    /// </summary>
    public interface IProgress {
        void Step();
        void SetStep(int step);
        void SetMinimum(int min);
        void SetMaximum(int max);
    }

    /// <summary>
    /// Front end for listing, uninstalling and installing versions. Each call looks up the
    /// version's folder through ZenmeRixPaths again and keeps no state.
    /// </summary>
    public class ZenmeRixVersionTool {
        private const string StrCantFindZenmeRixVersionInformation = "Can't find ZenmeRix {0} version information!";

        public ZenmeRixVersionTool() {
        }

        /// <summary>
        /// Every version except the given one, compared ignoring case.
        /// </summary>
        private string[] GetVersionsToUninstall(string[] allVersions, string version) {
            List<string> versionsToDelete = new List<string>();
            foreach (string testedVersion in allVersions) {
                if (string.Compare(testedVersion, version, true) != 0)
                    versionsToDelete.Add(testedVersion);
            }

            return versionsToDelete.ToArray();
        }

        /// <summary>
        /// A version whose path is empty or whose folder is gone is left out, so the result may be
        /// shorter than the registered list.
        /// </summary>
        internal static string[] GetInstalledVersions() {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();

            string[] allVersions = paths.GetInstalledZenmeRixVersions();
            List<string> availableVersions = new List<string>();
            
            foreach (string version in allVersions) {
                string installPath = paths.GetZenmeRixInstallPath(version);
                if (string.IsNullOrEmpty(installPath))
                    continue;

                if (Directory.Exists(installPath))
                    availableVersions.Add(version);
            }

            return availableVersions.ToArray();
        }

        /// <summary>
        /// A missing folder is logged and reported as failure before any installer runs.
        /// </summary>
        private bool Install(string version, ILogger logger, IProgress progress) {
            ZenmeRixVersionInfo info = GetVersionInfo(version);
            if (info == null) {
                logger.LogLine(StrCantFindZenmeRixVersionInformation, version);
                return false;
            }

            return info.Install(logger, progress);
        }

        /// <summary>
        /// Keeps going after a failure and returns false if any version failed, including inactive
        /// ones, which Uninstall reports as false.
        /// </summary>
        public bool Uninstall(string[] versions, ILogger logger, IProgress progress) {
            bool result = true;
            foreach (string version in versions) {
                if (!Uninstall(version, logger, progress))
                    result = false;
            }

            return result;
        }

        public bool Uninstall(string version, ILogger logger, IProgress progress) {
            ZenmeRixVersionInfo info = GetVersionInfo(version);
            if (info == null) {
                logger.LogLine(StrCantFindZenmeRixVersionInformation, version);
                return false;
            }

            return info.Uninstall(logger, progress);
        }

        /// <summary>
        /// Uses exact, case-sensitive string comparison. Uninstall results are ignored, so the
        /// return value reflects only installing the chosen version.
        /// </summary>
        public bool SwitchTo(string version, string[] allVersions, ILogger logger, IProgress progress) {
            foreach (string testVersion in allVersions) {
                if (testVersion != version)
                    Uninstall(testVersion, logger, progress);
            }

            return Install(version, logger, progress);
        }

        public ZenmeRixVersionInfo GetVersionInfo(string version) {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            string installPath = paths.GetZenmeRixInstallPath(version);

            return GetVersionInfo(version, installPath);
        }

        /// <summary>
        /// Activity comes from ZenmeRixPaths, not the folder. A missing or null path returns null,
        /// which callers log or skip.
        /// </summary>
        public ZenmeRixVersionInfo GetVersionInfo(string version, string path) {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            bool isActive = paths.IsVersionActive(version);

            if (Directory.Exists(path))
                return new ZenmeRixVersionInfo(path, isActive);

            return null;
        }
    }
}
