using System;

namespace SettingsMergeTool
{
    /// <summary>
    /// Names are matched to the first argument without regard to case.
    /// </summary>
    public enum Operation
    {
        Unknown,
        Convert,        // Converts one settings folder to another (never converted)
        ConvertBase,    // Converts base folder to base settings (install folder)
        ConvertUser,    // Converts user folder to user settings (user preferred folder)
        ForceConvert,   // Converts even if the destination is already converted
        Merge,          // Merges one settings folder into another (multi settings merging)
        /// <summary>
        /// Merges the source settings into the install base settings.
        /// </summary>
        MergeBase,
        /// <summary>
        /// Takes the source's changes from the target, applies the update over them, and stores the
        /// result in the source.
        /// </summary>
        MergeDiff,
        MergeUser,
        Remove,
    }
}
