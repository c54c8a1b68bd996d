/*
 * Runs one settings operation chosen on the command line: converting old settings, merging
 * settings, or removing them. The constructor parses the arguments into the path fields and checks
 * that the operation has the paths it needs; Start then dispatches to the matching method, which
 * reads and writes settings through SettingsManager. Messages go into Log, and End saves that log
 * and kills the process, so End is the last thing that runs, whether it is reached from a failed
 * check during parsing or after Start finishes.
 */
using System;
using System.IO;
using System.Diagnostics;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core.Settings;

namespace SettingsMergeTool
{
    internal partial class MergeTool
    {
        /// <summary>
        /// Folder suffix with a backslash; RetrievePaths and GetTargetPath swap it with
        /// STR_SettingsXml to move between a settings folder and its file, e.g. "C:\App\Settings\"
        /// and "C:\App\Settings.xml".
        /// </summary>
        public const string STR_Settings = @"Settings\";
        public const string STR_SettingsXml = "Settings.xml";

        private Operation _Operation;
        /// <summary>
        /// Source, target and update are set only from non-empty arguments, so each is either null
        /// or non-empty, which is why ValidatePaths tests them against null.
        /// </summary>
        private string _SourcePath;
        private string _TargetPath;
        private string _UserPath;
        private string _InstallBasePath;
        private string _UpdatePath;

        #region Constructor

        public MergeTool()
        {
        }

        /// <summary>
        /// With no arguments End saves the log and kills the process, so parsing is never reached.
        /// Exceptions from ParseArguments are only logged, and the caller still goes on to Start
        /// with whatever fields were set.
        /// </summary>
        public MergeTool(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                Log.Write("No arguments specified.");
                End();
            }
            try
            {
                ParseArguments(args);
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }
        }

        private void RemoveReadonlyAttributes(string path)
        {

            // If path names a file or nothing at all, Exists is false and nothing changes.
            DirectoryInfo info = new DirectoryInfo(path);

            if (!info.Exists)
                return;

            // Root
            if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                info.Attributes = info.Attributes ^ FileAttributes.ReadOnly; // remove read only

            // Files
            FileInfo[] files = info.GetFiles("*.*", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                try
                {
                    if ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        file.Attributes = file.Attributes ^ FileAttributes.ReadOnly; // remove read only
                }
                catch { }

            }

            // Subdirectories
            DirectoryInfo[] subDirectories = info.GetDirectories("*", SearchOption.AllDirectories);
            // Same for subfolders at every depth; the root is handled above because GetDirectories
            // does not return it.
            foreach (var subDirectory in subDirectories)
            {
                try
                {
                    if ((subDirectory.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        subDirectory.Attributes = subDirectory.Attributes ^ FileAttributes.ReadOnly; // remove read only
                }
                catch { }
            }
        }

        #endregion

        private Operation GetOperation(string str)
        {
            // A missing first argument becomes Unknown without any log line.
            if (string.IsNullOrEmpty(str))
                return Operation.Unknown;

            Operation op;
            try
            {
                // Case is ignored, so "mergeuser" gives MergeUser; a name matching no member
                // throws, its message is logged and Unknown is returned.
                op = (Operation)Enum.Parse(typeof(Operation), str, true);
            }
            catch (Exception ex)
            {
                op = Operation.Unknown;
                Log.Write(ex.Message);
            }

            return op;

        }

        private void ParseArguments(string[] args)
        {
            // 1st argument is operation
            _Operation = GetOperation(args.Length > 0 ? args[0] : null);
            // An unknown or missing operation ends the run here, since End does not return.
            if (_Operation == Operation.Unknown)
                End();

            // Paths are read once the operation is known and checked afterwards, because which
            // paths are required depends on the operation.
            RetrievePaths(args);
            ValidatePaths();
        }

        private void RetrievePaths(string[] args)
        {
            int count = args.Length;
            // User and install paths come from ZenmeRixPaths, not the arguments; only the source,
            // target and update paths come from the command line.
            _UserPath = ZenmeRixPaths.GetInstance().SettingsPreferredPath;
            _InstallBasePath = ZenmeRixPaths.GetInstance().SettingsInstallPath;

            // append Settings folder first if needed
            if (!string.IsNullOrEmpty(_UserPath) && _UserPath.EndsWith(STR_SettingsXml))
                _UserPath = _UserPath.Substring(0, _UserPath.Length - STR_SettingsXml.Length) +
                            STR_Settings;

            // The install path gets the same rewrite as the user path above: a path ending in
            // Settings.xml, e.g. "C:\U\Settings.xml", becomes the folder "C:\U\Settings\".
            if (!string.IsNullOrEmpty(_InstallBasePath) && _InstallBasePath.EndsWith(STR_SettingsXml))
                _InstallBasePath = _InstallBasePath.Substring(0, _InstallBasePath.Length - STR_SettingsXml.Length) +
                                    STR_Settings;

            // 2nd argument is source path
            if (count > 1 && !string.IsNullOrEmpty(args[1]))
                _SourcePath = args[1];

            // 3.rd argument is target path
            if (count > 2 && !string.IsNullOrEmpty(args[2]))
                _TargetPath = args[2];

            // 4.th argument is update path
            if (count > 3 && !string.IsNullOrEmpty(args[3]))
                _UpdatePath = args[3];
        }

        private void ValidatePaths()
        {
            if (!string.IsNullOrEmpty(_UserPath))
                Log.Write("User path: " + _UserPath);

            if (!string.IsNullOrEmpty(_InstallBasePath))
                Log.Write("Install base path: " + _InstallBasePath);

            if (!string.IsNullOrEmpty(_UpdatePath))
                Log.Write("Update path: " + _UpdatePath);

            if (!string.IsNullOrEmpty(_SourcePath))
                Log.Write("Source path: " + _SourcePath);

            if (!string.IsNullOrEmpty(_TargetPath))
                Log.Write("Target path: " + _TargetPath);

            // Each case checks only the paths its operation uses; the first missing one ends the
            // process through End, so at most one "not specified" line is logged per run.
            switch (_Operation)
            {
                case Operation.Convert:
                case Operation.ForceConvert:
                case Operation.Merge:
                    if (_SourcePath == null)
                    {
                        Log.Write("Source path is not specified.");
                        End();
                    }
                    if (_TargetPath == null)
                    {
                        Log.Write("Target path is not specified.");
                        End();
                    }
                    break;
                case Operation.ConvertBase:
                    if (_InstallBasePath == null)
                    {
                        Log.Write("Install base is empty.");
                        End();
                    }
                    break;
                case Operation.ConvertUser:
                    if (_UserPath == null)
                    {
                        Log.Write("User path is empty.");
                        End();
                    }
                    break;
                // MergeBase needs the install base to write into and the source to merge from;
                // MergeUser below likewise needs the user path and the source, which it uses as
                // the update.
                case Operation.MergeBase:
                    if (_InstallBasePath == null)
                    {
                        Log.Write("Install base is empty.");
                        End();
                    }
                    if (_SourcePath == null)
                    {
                        Log.Write("Source path is not specified.");
                        End();
                    }
                    break;
                case Operation.MergeDiff:
                    if (_SourcePath == null)
                    {
                        Log.Write("Source path is not specified.");
                        End();
                    }
                    if (_TargetPath == null)
                    {
                        Log.Write("Target path is not specified.");
                        End();
                    }
                    if (_UpdatePath == null)
                    {
                        Log.Write("Update path is not specified.");
                        End();
                    }
                    break;
                case Operation.MergeUser:
                    if (_UserPath == null)
                    {
                        Log.Write("User path is empty.");
                        End();
                    }
                    if (_SourcePath == null)
                    {
                        Log.Write("Source path is not specified.");
                        End();
                    }
                   break;
                case Operation.Remove:
                    if (_SourcePath == null)
                    {
                        Log.Write("Source path is not specified.");
                        End();
                    }
                    break;
            }
        }

        /// <summary>
        /// Without forceConvert a target that HasConvertedSettings reports as converted is left
        /// untouched and only logged; ForceConvert passes true to skip that check.
        /// </summary>
        private void Convert(string sourcePath, string targetPath, bool forceConvert)
        {
            Log.Write("Converting from: " + sourcePath);
            Log.Write("Converting to: " + targetPath);

            if (!forceConvert && HasConvertedSettings(targetPath))
            {
                Log.Write("Target path already has converted settings.");
                return;
            }

            SettingsManager.ConvertOldSettings(sourcePath, targetPath, true);
        }

        /// <summary>
        /// Converts the install-base settings folder to the Settings.xml file that GetTargetPath
        /// maps it to; ConvertUser does the same for the user path.
        /// </summary>
        private void ConvertBase()
        {
            string target = GetTargetPath(_InstallBasePath);
            Convert(_InstallBasePath, target, false);
        }

        private void ConvertUser()
        {
            string target = GetTargetPath(_UserPath);
            Convert(_UserPath, target, false);
        }

        /// <summary>
        /// Maps a settings path to its Settings.xml file once a trailing separator is ensured:
        /// "C:\App\Settings" becomes "C:\App\Settings\" and then "C:\App\Settings.xml";
        /// "C:\App\Cfg" becomes "C:\App\Cfg\Settings.xml"; "C:\App\Settings.xml" becomes
        /// "C:\App\Settings.xml\" and is returned with that separator.
        /// </summary>
        private string GetTargetPath(string path)
        {
            var temp_path = path;

            // Ensure trailing separator
            if (!temp_path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path = path + Path.DirectorySeparatorChar;

            if (path.EndsWith(STR_Settings))
            {
                var target_path =
                    path.Substring(0, path.Length - STR_Settings.Length);

                //  Add Settings.xml
                target_path = Path.Combine(target_path, STR_SettingsXml);

                return target_path;
            }

            // No settings path added and no Settings.xml added
            if (!path.EndsWith(STR_SettingsXml + Path.DirectorySeparatorChar))
                path = Path.Combine(path, STR_SettingsXml);

            return path;
        }

        private bool HasConvertedSettings(string path)
        {
            return SettingsManager.HasConvertedSettings(path);
        }

        /// <summary>
        /// Reads both settings, merges them and saves the result for sourcePath; targetPath is only
        /// read. OverrideReadPath is set to each path just before its Deserialize and emptied
        /// before merging.
        /// </summary>
        private void Merge(string sourcePath, string targetPath)
        {
            SettingsManager.OverrideReadPath = sourcePath;
            var source_settings = SettingsManager.Deserialize(sourcePath);

            SettingsManager.OverrideReadPath = targetPath;
            var target_settings = SettingsManager.Deserialize(targetPath);

            SettingsManager.OverrideReadPath = "";
            var result = SettingsManager.Merge(source_settings, target_settings);

            // SettingsPath is set to sourcePath and read-only flags under sourcePath are cleared
            // before result.Save(); non-XML files are then copied from targetPath into sourcePath.
            SettingsManager.SettingsPath = sourcePath;

            RemoveReadonlyAttributes(sourcePath);
            
            result.Save();
            SettingsManager.CopyNonXmlSettingFiles(targetPath, sourcePath, false);
        }

        private void MergeBase()
        {
            string target = GetTargetPath(_InstallBasePath);
            // The install base's Settings.xml is passed as Merge's sourcePath, so it is the one
            // written; the command-line source is only read, and its non-XML files are copied into
            // the install base.
            Merge(target, _SourcePath);
        }

        /// <summary>
        /// Three-way merge saved for sourcePath: the difference between the sourcePath and
        /// targetPath settings is merged with the update settings, and that result is merged with
        /// the targetPath settings. Non-XML files are copied from targetPath first and then from
        /// updateFromPath. The log lines label targetPath as "from" and sourcePath as "to".
        /// </summary>
        private void MergeDiff(string sourcePath, string targetPath, string updateFromPath)
        {
            Log.Write("Merging from: " + targetPath);
            Log.Write("Merging with: " + updateFromPath);
            Log.Write("Merging to: " + sourcePath);

            SettingsManager.OverrideReadPath = sourcePath;
            Settings source_settings = SettingsManager.Deserialize(sourcePath);

            SettingsManager.OverrideReadPath = targetPath;
            Settings target_settings = SettingsManager.Deserialize(targetPath);

            SettingsManager.OverrideReadPath = updateFromPath;
            Settings update_settings = SettingsManager.Deserialize(updateFromPath);

            SettingsManager.OverrideReadPath = "";
            Settings diff_source = SettingsManager.GetDifference(source_settings, target_settings);
            Settings merged_diff = SettingsManager.Merge(diff_source, update_settings);
            Settings result = SettingsManager.Merge(merged_diff, target_settings);

            SettingsManager.SettingsPath = sourcePath;

            RemoveReadonlyAttributes(sourcePath);

            result.Save();

            SettingsManager.CopyNonXmlSettingFiles(targetPath, sourcePath, false);
            SettingsManager.CopyNonXmlSettingFiles(updateFromPath, sourcePath, false);
        }

        private void MergeUser()
        {
            var user = GetTargetPath(_UserPath);
            var inst = GetTargetPath(_InstallBasePath);
            // User settings are the sourcePath that gets written, the install base is the
            // targetPath, and the command-line source is the update.
            MergeDiff(user, inst, _SourcePath);
        }

        /// <summary>
        /// Deletes the settings at the source path, a settings folder with all it holds or a
        /// settings file, read-only ones included.
        /// </summary>
        private void Remove()
        {
            Log.Write("Removing: " + _SourcePath);

            // Read-only flags are cleared first because Directory.Delete and File.Delete fail on
            // read-only entries; a path that exists as neither folder nor file is left alone after
            // the log line.
            if (Directory.Exists(_SourcePath))
            {
                RemoveReadonlyAttributes(_SourcePath);
                Directory.Delete(_SourcePath, true);
            }
            else if (File.Exists(_SourcePath))
            {
                File.SetAttributes(_SourcePath, FileAttributes.Normal);
                File.Delete(_SourcePath);
            }
        }

        public void Start()
        {
            Log.Write("Starting operation: " + _Operation);

            // An exception from any operation is logged in place of "Done." and End still runs, so
            // the log is saved either way.
            try
            {
                switch (_Operation)
                {
                    case Operation.Convert:
                        Convert(_SourcePath, _TargetPath, false);
                        break;
                    case Operation.ConvertBase:
                        ConvertBase();
                        break;
                    case Operation.ConvertUser:
                        ConvertUser();
                        break;
                    case Operation.ForceConvert:
                        Convert(_SourcePath, _TargetPath, true);
                        break;
                    case Operation.Merge:
                        Merge(_SourcePath, _TargetPath);
                        break;
                    case Operation.MergeBase:
                        MergeBase();
                        break;
                    case Operation.MergeDiff:
                        MergeDiff(_SourcePath, _TargetPath, _UpdatePath);
                        break;
                    case Operation.MergeUser:
                        MergeUser();
                        break;
                    case Operation.Remove:
                        Remove();
                        break;
                }

                Log.Write("Done.");
            }
            catch (Exception ex)
            {
                Log.Write(ex.Message);
            }

            End();
        }
        
        /// <summary>
        /// Saves the log first because Kill ends the process at once, leaving no later chance to
        /// write it; the checks in ValidatePaths rely on End never returning.
        /// </summary>
        private void End()
        {
            // Save log
            Log.Save();

            // Kill the app
            Process.GetCurrentProcess().Kill();
        }
    }
}
