using System;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DX_ShortcutEngine
{
	/// <summary>
	/// One key of a binding: the key code with its modifiers, as a key press gives it or as the
	/// shortcuts page stores it ("Ctrl+Shift+F2"). Unassigned while it has no key code.
	/// </summary>
	public class Shortcut : ShortcutBase, IShortcut, ICloneable
	{
		const int Bit_Extended = 1 << 24;
		private bool _RightSide;

		public Shortcut()
		{
		}

		public Shortcut(KeyPressedEventArgs ea)
		{
			Assign(ea);
		}

		public void Assign(KeyPressedEventArgs ea)
		{
			Alt = ea.AltKeyDown;
			Ctrl = ea.CtrlKeyDown;
			Shift = ea.ShiftKeyDown;
			Extended = (ea.LParam & Bit_Extended) != 0;
			KeyState = ea.LParam;
			KeyCode = ea.KeyCode;
		}

		public void Clear()
		{
			Alt = false;
			Ctrl = false;
			Shift = false;
			Extended = false;
			RightSide = false;
			KeyState = 0;
			KeyCode = 0;
		}

		public object Clone()
		{
			Shortcut clone = new Shortcut();
			clone._Alt = _Alt;
			clone._Ctrl = _Ctrl;
			clone._Shift = _Shift;
			clone._Extended = _Extended;
			clone._RightSide = _RightSide;
			clone._KeyState = _KeyState;
			clone._KeyCode = _KeyCode;
			return clone;
		}

		/// <summary>
		/// The same key with the same modifiers; where it was pressed (key state) does not count.
		/// </summary>
		public bool Matches(Shortcut other)
		{
			if (other == null || !other.Assigned)
				return !Assigned;
			return _KeyCode == other._KeyCode && _Alt == other._Alt && _Ctrl == other._Ctrl && _Shift == other._Shift;
		}

		/// <summary>
		/// Reads a key as DisplayName writes it; an empty or unknown name gives an unassigned key.
		/// </summary>
		public static Shortcut Parse(string text)
		{
			Shortcut result = new Shortcut();
			if (text == null || text.Trim().Length == 0)
				return result;
			string[] parts = text.Split('+');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string modifier = parts[i].Trim();
				result.Ctrl |= String.Compare(modifier, "Ctrl", true) == 0;
				result.Alt |= String.Compare(modifier, "Alt", true) == 0;
				result.Shift |= String.Compare(modifier, "Shift", true) == 0;
			}
			string name = parts[parts.Length - 1].Replace(" ", String.Empty);
			if (name.Length == 1 && Char.IsDigit(name[0]))
				name = "D" + name;
			else if (String.Compare(name, "Esc", true) == 0)
				name = "Escape";
			else if (String.Compare(name, "Backspace", true) == 0)
				name = "Back";
			try
			{
				result.KeyCode = (int)(Keys)Enum.Parse(typeof(Keys), name, true);
			}
			catch (ArgumentException)
			{
				result.Clear();
			}
			return result;
		}

		public bool RightSide
		{
			get { return _RightSide; }
			set
			{
				if (_RightSide == value)
					return;
				_RightSide = value;
				OnChanged();
			}
		}

		public bool Assigned
		{
			get { return _KeyCode != 0; }
		}

		public string DisplayName
		{
			get
			{
				if (!Assigned)
					return String.Empty;
				return SolriNex.Key.GetName(_KeyState, _KeyCode, _Ctrl, _Shift, _Alt);
			}
		}
	}
}
