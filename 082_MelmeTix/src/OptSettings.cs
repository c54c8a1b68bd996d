/*
 * Lets the user pick two folders, one for user settings, log and cache files and one for community
 * plug-ins, and applies them when the options dialog commits. PreparePage loads the current paths
 * into the two editors and remembers the starting values. Both browse buttons go through
 * GetPathFromUser, which validates the chosen folder. CommitChanges stores the settings path,
 * migrates settings if that path changed, then applies the community path and keeps the dialog
 * open if that fails.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;

namespace MelmeTix
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptSettings : OptionsPage
    {
        /// <summary>
        /// The settings path shown when the page was prepared; CommitChanges compares the edited
        /// path against it to decide whether to migrate.
        /// </summary>
        private string _OriginalPath;
        private ZenmeRixPaths _ZenmeRixPaths;
        /// <summary>
        /// The community path at prepare time, handed to SetCommunityOptions at commit.
        /// </summary>
        private string _CommunityPath;

        protected override void Initialize()
        {
            base.Initialize();
            // PreparePage and RestoreDefaults read community paths through this instance, so it
            // must be set here before they run.
            _ZenmeRixPaths = ZenmeRixPaths.GetInstance();
        }

        /// <summary>
        /// Joined with GetPageName into FullPath, for example "Core\Settings", which Show and
        /// Storage use.
        /// </summary>
        public static string GetCategory()
        {
            return "Core";
        }

        public static string GetPageName()
        {
            return "Settings";
        }

        /// <summary>
        /// Returns an empty string when the user cancels or picks a folder that fails validation,
        /// so callers leave the editor unchanged in either case.
        /// </summary>
        private string GetPathFromUser(string userPath)
        {
            string Path = string.Empty;
            if (CommunityFolderHelper.IsValidPath(userPath))
            {
                folderBrowserDialog.SelectedPath = userPath;
            }
            else
            {
                // An invalid or empty current path opens the dialog at the user's Personal folder
                // instead.
                folderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            if (folderBrowserDialog.ShowDialog(this) != DialogResult.OK)
            {
                return string.Empty;
            }
            Path = folderBrowserDialog.SelectedPath;
            if (CommunityFolderHelper.IsValidPath(Path))
            {
                return Path;
            }
            else
            {
                MessageBox.Show(
                    string.Format("The \"{0}\" path is wrong. Please check write permissions.", Path));
                return string.Empty;
            }

        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            string Path = GetPathFromUser(txtUserFolderPath.Text);
            if (string.IsNullOrEmpty(Path))
            {
                return;
            }
            txtUserFolderPath.Text = Path;
        }

        private void OptSettings_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            // An override path takes precedence; the default user path is used only when no
            // override is set.
            string Path = ZenmeRixPaths.GetInstance().UserOverridePath;
            if (string.IsNullOrEmpty(Path))
            {
                Path = ZenmeRixPaths.GetInstance().UserPath;
            }
            _OriginalPath = Path;
            txtUserFolderPath.Text = Path;
            _CommunityPath = _ZenmeRixPaths.CommunityPath;
            btnEditCommunityFolder.Text = _CommunityPath;
        }

        private void OptSettings_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            string Path;
            string OldPath;
            // Invalid text skips the settings update silently, but the community options below are
            // still applied.
            if (CommunityFolderHelper.IsValidPath(txtUserFolderPath.Text))
            {
                // Read before SetSettingsPath is called, so migration receives the folder that was
                // in use before this commit.
                OldPath = ZenmeRixPaths.GetInstance().UserPath;
                Path = txtUserFolderPath.Text;
                CommunityFolderHelper.SetSettingsPath(Path);
                // The comparison ignores case, so "C:\Data" against "c:\data" triggers no
                // migration.
                if (string.Compare(_OriginalPath, Path, true) != 0)
                {
                    FrmSettingsCopyMove.MigrateSettings(this, OldPath, Path);
                }
            }
            bool success;
            btnEditCommunityFolder.Text = CommunityFolderHelper.SetCommunityOptions(out success, 
                btnEditCommunityFolder.Text, this._CommunityPath);
            if (!success)
            {
                // Keeps the dialog open so the user can correct the community path.
                if (ea != null) ea.CloseAfterCommitChanges = false;
            }
        }

        void OptSettings_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {	
            // Defaults only fill the editors; nothing is stored until CommitChanges runs.
            string Path = ZenmeRixPaths.GetInstance().GetUserDefaultPath();
            txtUserFolderPath.Text = Path;
            // Community path
            btnEditCommunityFolder.Text = _ZenmeRixPaths.GetDefaultCommunityPath();
        }

        private void btnEditCommunityFolder_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            string Path = GetPathFromUser(btnEditCommunityFolder.Text);
            if (string.IsNullOrEmpty(Path))
            {
                return;
            }
            btnEditCommunityFolder.Text = Path;
        }

        private void txtUserFolderPath_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            string Path = GetPathFromUser(txtUserFolderPath.Text);
            if (string.IsNullOrEmpty(Path))
            {
                return;
            }
            txtUserFolderPath.Text = Path;
        }

        #region Sample
        private void btnSynchronize_Click(object sender, EventArgs e)
        {
            SolriNex.VSSettings.ReloadEditorFont();
            MessageBox.Show("Synchronization complete.", "Font and color settings", MessageBoxButtons.OK);
        }
        #endregion Sample 
    }
}
