using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the keyboard and its bindings (SolriNex.Key): the bindings come from
	/// the shortcut engine that a plug-in registers (SolriNex.Interfaces.RegisterShortcutEngine);
	/// with none registered nothing is bound.
	/// </summary>
	public sealed class KeyboardServices : Service
	{
		internal KeyboardServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Key"; }
		}

		bool _SendShortcutToIDE;

		/// <summary>
		/// Set by the handler of a key press: whether the host gets the key after the handler ran
		/// (else the key is eaten).
		/// </summary>
		public bool SendShortcutToIDE
		{
			get { return _SendShortcutToIDE; }
			set { _SendShortcutToIDE = value; }
		}

		/// <summary>
		/// Whether the host waits for the second key of a chord; it tells so on its status bar
		/// ("... Waiting for second key of chord...").
		/// </summary>
		public bool WaitingForSecondKeyOfChord
		{
			get
			{
				EnvDTE.StatusBar statusBar = SolriNex.ApplicationObject == null ? null : SolriNex.ApplicationObject.StatusBar;
				string text = statusBar == null ? null : statusBar.Text;
				return text != null && text.IndexOf("second key of chord", StringComparison.OrdinalIgnoreCase) >= 0;
			}
		}

		/// <summary>
		/// The name of the key with its modifiers, as "Ctrl+Alt+Shift+Page Up": the key named as the
		/// keyboard names it (its virtual key code; the key state adds nothing the code does not
		/// tell here).
		/// </summary>
		public string GetName(int keyState, int keyCode, bool ctrl, bool shift, bool alt)
		{
			System.Windows.Forms.Keys key = (System.Windows.Forms.Keys)keyCode & System.Windows.Forms.Keys.KeyCode;
			string name;
			if (key >= System.Windows.Forms.Keys.D0 && key <= System.Windows.Forms.Keys.D9)
				name = (key - System.Windows.Forms.Keys.D0).ToString();
			else if (key == System.Windows.Forms.Keys.PageUp)
				name = "Page Up";
			else if (key == System.Windows.Forms.Keys.PageDown)
				name = "Page Down";
			else if (key == System.Windows.Forms.Keys.Return)
				name = "Enter";
			else if (key == System.Windows.Forms.Keys.Escape)
				name = "Esc";
			else if (key == System.Windows.Forms.Keys.Back)
				name = "Backspace";
			else
				name = key.ToString();
			return (ctrl ? "Ctrl+" : String.Empty) + (alt ? "Alt+" : String.Empty) + (shift ? "Shift+" : String.Empty) + name;
		}

		static IShortcutEngine Engine
		{
			get { return SolriNex.Interfaces.ShortcutEngine; }
		}

		/// <summary>
		/// The names of the keys bound to the action, such as "Ctrl+Shift+A".
		/// </summary>
		public string[] ActionToKeyNames(string actionName)
		{
			return Engine != null ? Engine.ActionToKeyNames(actionName) : new string[0];
		}

		/// <summary>
		/// The bindings of the command: each key's name with the binding's parameters.
		/// </summary>
		public NameValueCollection GetAllBindings(string command)
		{
			return Engine != null ? Engine.GetAllBindings(command) : new NameValueCollection();
		}
	}
}
