/*
 * Manages the folder for community plug-ins. It checks and creates that folder along with its
 * PlugIns and System subfolders, records it through ZenmeRixPaths, and offers to copy DLLs from
 * the previous location. SetCommunityOptions drives the main flow: it keeps an unchanged folder
 * whose subfolders already exist, asks before using a folder under the install path, then calls
 * SetCommunityPath, which creates the folder or falls back to the default, and SetPath, which
 * creates the subfolders before storing the path. Filesystem checks go through IsValidPath and
 * CheckDirectoryAccess. Most failures return false or are logged rather than thrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Settings;
namespace MelmeTix
{
    internal class CommunityFolderHelper
    {
        const string STR_System = "System";
        const string STR_PlugIns = "PlugIns";
        const string STR_AssemblyPattern = "*.dll";
        /// <summary>
        /// Returns false with an empty array when the folder is invalid or missing. Otherwise it
        /// returns true only if at least one *.dll sits directly in it, and the found paths come
        /// back through files.
        /// </summary>
        static bool ContainsPlugins(string path, out string[] files)
        {
            files = new string[0];
            if (!CheckDirectoryAccess(path))
                return false;
            files = Directory.GetFiles(path, STR_AssemblyPattern);
            return files.Length > 0;
        }
        static bool MustCopyFiles(string folder)
        {
            string message = string.Format("The folder {0} contains plug-ins. Do you want to copy these plug-ins to the new destination folder?", folder);
            string capture = "Warning!";
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            // Answering Yes means the caller copies the old plug-ins; No leaves them where they
            // are.
            return MessageBox.Show(message, capture, buttons) == DialogResult.Yes;
        }
        static bool InInstallFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            // A plain case-insensitive prefix comparison against the install path; neither path is
            // normalised first.
            return path.StartsWith(ZenmeRixPaths.GetInstance().InstallPath, StringComparison.OrdinalIgnoreCase);
        }
        static bool NotToRemoveWhileUninstall(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            string message = "The selected folder is located in the installation directory and will be removed during uninstall. Are you sure you want to install plugins to this folder?";
            string capture = "Warning!";
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            // Returns true when the user answers No, meaning they decline the install-folder
            // location; the caller then keeps the options page open.
            return MessageBox.Show(message, capture, buttons) == DialogResult.No;
        }
        internal static bool IsValidPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            try
            {
                // The FileIOPermission constructor rejects malformed or relative paths by
                // throwing, and Demand throws when read access is denied. The catch-all turns any
                // of these into false.
                FileIOPermission perm = new FileIOPermission(FileIOPermissionAccess.Read, path);
                perm.Demand();
            }
            catch
            {
                return false;
            }
            return true;
        }
        internal static bool CheckDirectoryAccess(string path)
        {
            if (!IsValidPath(path))
                return false;
            return Directory.Exists(path);
        }
        /// <summary>
        /// True when the folder already exists or was created. An exception from CreateDirectory is
        /// logged, and false is returned.
        /// </summary>
        internal static bool CreateDirectoryIfNeeded(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            if (!IsValidPath(path))
                return false;
            if (Directory.Exists(path))
                return true;
            try
            {
                DirectoryInfo dir = Directory.CreateDirectory(path);
                // Checks the returned DirectoryInfo as well, so a call that returns without
                // creating the folder still yields false.
                if (!dir.Exists)
                    return false;
            }
            catch (Exception exc)
            {
                Log.SendException(string.Format("Exception while creating folder: {0}", path), exc);
                return false;
            }
            return true;
        }
        internal static bool SetCommunityPath(string path)
        {
            string userPath = path;
            if (!CreateDirectoryIfNeeded(userPath))
            {
                // If the requested folder cannot be used, the default community path is tried;
                // only if that also fails does the method give up.
                userPath = ZenmeRixPaths.GetInstance().GetDefaultCommunityPath();
                if (!CreateDirectoryIfNeeded(userPath))
                    return false;
            }
            // userPath may now be the default path, so the subfolders are created under whichever
            // folder succeeded.
            return SetPath(userPath);
        }
        static bool SetPath(string path)
        {
            string plugInsPath = Path.Combine(path, STR_PlugIns);
            string systemPath = Path.Combine(path, STR_System);

            // Both subfolders must exist before the path is stored. If PlugIns is created but
            // System fails, PlugIns stays on disk and the stored path is unchanged.
            if (!CreateDirectoryIfNeeded(plugInsPath))
                return false;
            if (!CreateDirectoryIfNeeded(systemPath))
                return false;
            ZenmeRixPaths.GetInstance().SetCommunityPath(path);
            return true;
        }
        internal static void CopyFilesIfNeeded(string sourcePath, string targetPath, string[] files)
        {
            if (files == null || files.Length == 0)
                return;
            // Skips copying when source and target name the same folder, which would otherwise
            // copy each file onto itself.
            if (PathEquals(sourcePath, targetPath))
                return;
            if (!CheckDirectoryAccess(targetPath))
                return;
            CopyFilesTo(files, targetPath);
        }
        internal static bool PathEquals(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
                return false;
            return string.Equals(path1, path2, StringComparison.OrdinalIgnoreCase);
        }
        internal static void CopyFilesTo(string[] files, string targetPath)
        {
            try
            {
                // Existing target files are overwritten. The first exception ends the loop, so
                // files copied before it stay copied and the rest are skipped.
                for (int i = 0; i < files.Length; i++)
                {
                    string fileName = Path.GetFileName(files[i]);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        fileName = Path.Combine(targetPath, fileName);
                        File.Copy(files[i], fileName, true);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.SendException(exc);
            }
        }
        /// <summary>
        /// closeOptionsPage becomes false only when the user turns down an install-folder location.
        /// The returned path is userPath when it is unchanged, declined or could not be set up, and
        /// otherwise the path ZenmeRixPaths now holds.
        /// </summary>
        internal static string SetCommunityOptions(out bool closeOptionsPage, string userPath, string oldPath)
        {
            closeOptionsPage = true;
            if (PathEquals(userPath, oldPath))
            {
                // not to change settings path
                string systemPath = Path.Combine(userPath, STR_System);
                string plugInsPath = Path.Combine(userPath, STR_PlugIns);
                if (CheckDirectoryAccess(systemPath) && CheckDirectoryAccess(plugInsPath))
                    return userPath;
            }
            // Because of short-circuit evaluation, the warning dialog appears only for paths
            // inside the install folder.
            if (InInstallFolder(userPath) && NotToRemoveWhileUninstall(userPath))
            {
                closeOptionsPage = false;
                return userPath;
            }
            // SetCommunityPath may fall back to the default path, so the result is read back from
            // ZenmeRixPaths rather than taken from userPath.
            if (!SetCommunityPath(userPath))
                return userPath;
            string oldSystemPath = Path.Combine(oldPath, STR_System);
            string oldPlugInsPath = Path.Combine(oldPath, STR_PlugIns);
            string newSystemPath = Path.Combine(userPath, STR_System);
            string newPlugInsPath = Path.Combine(userPath, STR_PlugIns);
            string[] oldSystemFiles = null;
            string[] oldPlugInsFiles = null;

            // True when the old subfolder contains DLLs and differs from the new one. For example,
            // oldPath D:\Old and userPath D:\New compare D:\Old\System with D:\New\System, so any
            // DLLs there qualify.
            bool canRemoveSystemFiles = ContainsPlugins(oldSystemPath, out oldSystemFiles) && !PathEquals(oldSystemPath, newSystemPath);
            bool canRemovePlugInsFiles = ContainsPlugins(oldPlugInsPath, out oldPlugInsFiles) && !PathEquals(oldPlugInsPath, newPlugInsPath);
            if (canRemovePlugInsFiles || canRemoveSystemFiles)
            {
                // check old folder for plugins
                if (MustCopyFiles(oldPath))
                {
                    if (canRemoveSystemFiles)
                        CopyFilesIfNeeded(oldSystemPath, newSystemPath, oldSystemFiles);
                    if (canRemovePlugInsFiles)
                        CopyFilesIfNeeded(oldPlugInsPath, newPlugInsPath, oldPlugInsFiles);
                }
            }
            return ZenmeRixPaths.GetInstance().CommunityPath;
        }
        /// <summary>
        /// True only when the stored community path passes the permission check and the directory
        /// exists on disk.
        /// </summary>
        internal static bool IsFoderDefined()
        {
            ZenmeRixPaths paths = ZenmeRixPaths.GetInstance();
            string path = paths.GetCommunityPath();
            return CheckDirectoryAccess(path);
        }
        internal static bool SetDefaultPath()
        {
            string path = ZenmeRixPaths.GetInstance().GetDefaultCommunityPath();
            // Unlike SetCommunityPath, there is no further fallback here: if the default folder
            // cannot be created, nothing is stored.
            if (!CreateDirectoryIfNeeded(path))
                return false;
            return SetPath(path);
        }
        internal static void SetSettingsPath(string path)
        {
            ZenmeRixPaths.GetInstance().UpdateUserPath(path);
            // SettingsPreferredPath is read after UpdateUserPath, so SettingsManager takes the
            // value as it stands after that call.
            SettingsManager.SettingsPath = ZenmeRixPaths.GetInstance().SettingsPreferredPath;
        }
    }
}
