/*
 * Declares lookups from actions and commands to key bindings, an enabled-shortcut check and an
 * Updated event; CommandToKeyNames is obsolete and hidden in favour of ActionToKeyNames.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	public interface IShortcutEngine
	{
		string[] ActionToKeyNames(string actionName);
		NameValueCollection GetAllBindings(string command);
		ICommandKeyBinding[] GetAllBindings();
		bool HasEnabledShortcut(string command, string parameters, bool ignoreCase);
		event EventHandler Updated;
		[Obsolete("Use IShortcutEngine.ActionToKeyNames")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		StringCollection CommandToKeyNames(string commandName);
	}
}
