/*
 * Turns mouse input into a binding value that can be compared and turned back into text. FromEvent
 * captures an editor mouse event together with the Ctrl, Alt and Shift state at the moment of the
 * call. Parse rebuilds the same value from the text that DisplayName produces, such as
 * "Ctrl+Alt+RightClick". Matches compares two values field by field, so a binding read with Parse
 * can be tested against each event built by FromEvent.
 */
using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DX_ShortcutEngine
{
	/// <summary>
	/// A mouse binding: one mouse action with the modifier keys held down, as "Ctrl+Alt+RightClick".
	/// </summary>
	public class MouseShortcut
	{
		private bool _CtrlKeyDown;
		private bool _AltKeyDown;
		private bool _ShiftKeyDown;
		private MouseAction _MouseAction;

		/// <summary>
		/// The action of an editor mouse event: its button, or the wheel's turn when no button is
		/// given; the modifiers held down now.
		/// </summary>
		public static MouseShortcut FromEvent(EditorMouseEventArgs ea)
		{
			MouseShortcut result = new MouseShortcut();
			// The modifiers come from the keyboard state when this method runs, not from the event
			// arguments.
			Keys modifiers = Control.ModifierKeys;
			result._CtrlKeyDown = (modifiers & Keys.Control) != 0;
			result._AltKeyDown = (modifiers & Keys.Alt) != 0;
			result._ShiftKeyDown = (modifiers & Keys.Shift) != 0;
			switch (ea.Button)
			{
				case MouseButtons.Left:
					result._MouseAction = MouseAction.LeftClick;
					break;
				case MouseButtons.Middle:
					result._MouseAction = MouseAction.MiddleClick;
					break;
				case MouseButtons.Right:
					result._MouseAction = MouseAction.RightClick;
					break;
				case MouseButtons.XButton1:
					result._MouseAction = MouseAction.BrowseBack;
					break;
				case MouseButtons.XButton2:
					result._MouseAction = MouseAction.BrowseForward;
					break;
				// Any other button, including none, is read as a wheel turn. A zero Delta leaves
				// nothing to bind, so null is returned. For example, Delta 120 gives WheelUp and
				// Delta -120 gives WheelDown.
				default:
					if (ea.Delta == 0)
						return null;
					result._MouseAction = ea.Delta > 0 ? MouseAction.WheelUp : MouseAction.WheelDown;
					break;
			}
			return result;
		}

		/// <summary>
		/// Reads a binding as DisplayName writes it; null for an empty or unknown action.
		/// </summary>
		public static MouseShortcut Parse(string text)
		{
			// Text that is only whitespace counts as empty.
			if (text == null || text.Trim().Length == 0)
				return null;
			MouseShortcut result = new MouseShortcut();
			string[] parts = text.Split('+');
			// Every part before the last is a modifier, compared without regard to case. Unknown
			// words are ignored, so "ctrl+Foo+LeftClick" sets only Ctrl. The last part is always
			// taken as the action.
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string modifier = parts[i].Trim();
				result._CtrlKeyDown |= String.Compare(modifier, "Ctrl", true) == 0;
				result._AltKeyDown |= String.Compare(modifier, "Alt", true) == 0;
				result._ShiftKeyDown |= String.Compare(modifier, "Shift", true) == 0;
			}
			try
			{
				// An action name that is not in MouseAction makes Enum.Parse throw
				// ArgumentException, and that becomes null. An empty last part, as in "Ctrl+",
				// fails the same way.
				result._MouseAction = (MouseAction)Enum.Parse(typeof(MouseAction), parts[parts.Length - 1].Trim(), true);
			}
			catch (ArgumentException)
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// True only when the action and all three modifier flags are equal. A null argument never
		/// matches.
		/// </summary>
		public bool Matches(MouseShortcut other)
		{
			return other != null && other._MouseAction == _MouseAction && other._CtrlKeyDown == _CtrlKeyDown
				&& other._AltKeyDown == _AltKeyDown && other._ShiftKeyDown == _ShiftKeyDown;
		}

		public bool CtrlKeyDown
		{
			get { return _CtrlKeyDown; }
			set { _CtrlKeyDown = value; }
		}
		public bool AltKeyDown
		{
			get { return _AltKeyDown; }
			set { _AltKeyDown = value; }
		}
		public bool ShiftKeyDown
		{
			get { return _ShiftKeyDown; }
			set { _ShiftKeyDown = value; }
		}
		public MouseAction MouseAction
		{
			get { return _MouseAction; }
			set { _MouseAction = value; }
		}
		public string DisplayName
		{
			get
			{
				// The modifiers are always written in the order Ctrl, Alt, Shift, which is the
				// form Parse reads back. For example, Alt and Shift with WheelDown give
				// "Alt+Shift+WheelDown".
				return (_CtrlKeyDown ? "Ctrl+" : String.Empty) + (_AltKeyDown ? "Alt+" : String.Empty)
					+ (_ShiftKeyDown ? "Shift+" : String.Empty) + _MouseAction.ToString();
			}
		}
	}
}
