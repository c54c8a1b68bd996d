using System.Windows.Forms;

using EnvDTE;
using DevExpress.SolriNex.Core;

namespace DX_ShortcutEngine
{
	#region Enums
	/// <summary>
	/// Expanded or collapsed display state of a folder.
	/// </summary>
	public enum FolderState
	{
		Expanded,
		Collapsed
	}

	/// <summary>
	/// Mixed means some items inside are enabled and others are not.
	/// </summary>
	public enum FolderEnabledState
	{
		Enabled,
		Disabled,
		Mixed
    }

    public enum DisplayMode
    {
        Tree,
        Plain
    }

    /// <summary>
    /// Mixed means the context is selected for some items and ignored for others.
    /// </summary>
    public enum ContextOption
    {
        Selected,
        Ignored,
        Mixed
    }

    public enum MouseAction
    {
        LeftClick,
        MiddleClick,
        RightClick,
        WheelUp,
        WheelDown,
        BrowseForward,
        BrowseBack
    }

    public enum ShortcutKey
    {
        None,       // No key has been pressed
        FirstKey,   // The first key was pressed in a two key combination
        SecondKey   // The second key was pressed in a two key combination
    }

    /// <summary>
    /// FirstKeyMatches means the input is only a prefix of a two-key shortcut, so more input is
    /// needed before a full match.
    /// </summary>
    public enum MatchQuality
    {
        NoMatch,         // The key combination is not assigned as a shortcut
        FirstKeyMatches, // The key combination matches the first part of a complete two key combination shortcut
        FullMatch        // The key combination is complete match

    }

    public enum BindingType
    {
        Keyboard,
        Mouse
    }

    /// <summary>
    /// Persisted as an integer, so member order must stay stable. ByName sorts by the shortcut
    /// itself and is the default.
    /// </summary>
    public enum SortOrder
    {
        ByName,
        ByCommand,
        ByContext
    }
    #endregion // Enums

    #region Events
	public delegate void MouseActionChangedEventHandler(object sender, MouseActionChangedEventArgs ea);
    public delegate void KeyChangedEventHandler(object sender, KeyChangedEventArgs ea);
    #endregion // Events
}
