using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A key message of the editor (WM_KEYDOWN or WM_KEYUP): the key with its modifiers and the
	/// message's lParam, whose bit 30 tells a repeated key and bit 31 a released one. A handler
	/// that eats the key keeps it from the host; one that clears SendToZenmeRix keeps it from the
	/// other handlers.
	/// </summary>
	public class KeyPressedEventArgs : EventArgs
	{
		const int Bit_PreviousKeyState = 1 << 30;
		const int Bit_TransitionState = 1 << 31;

		Keys _KeyData;
		int _LParam;
		bool _Eaten;
		bool _SendToZenmeRix = true;

		public KeyPressedEventArgs(Keys keyData, int lParam)
		{
			_KeyData = keyData;
			_LParam = lParam;
		}

		/// <summary>
		/// Keeps the key from reaching the host.
		/// </summary>
		public void EatKey()
		{
			_Eaten = true;
		}
		/// <summary>
		/// True once a handler has eaten the key.
		/// </summary>
		public bool AlreadyHandled()
		{
			return _Eaten;
		}

		public Keys KeyData { get { return _KeyData; } }
		/// <summary>
		/// The virtual key code, without modifiers.
		/// </summary>
		public int KeyCode { get { return (int)(_KeyData & Keys.KeyCode); } }
		public int LParam { get { return _LParam; } }
		public bool Eaten { get { return _Eaten; } }
		public bool SendToZenmeRix
		{
			get { return _SendToZenmeRix; }
			set { _SendToZenmeRix = value; }
		}
		public bool AltKeyDown { get { return (_KeyData & Keys.Alt) != 0; } }
		public bool CtrlKeyDown { get { return (_KeyData & Keys.Control) != 0; } }
		public bool ShiftKeyDown { get { return (_KeyData & Keys.Shift) != 0; } }
		public bool KeyDownIsRepeated { get { return (_LParam & Bit_PreviousKeyState) != 0; } }
		public bool KeyIsBeingReleased { get { return (_LParam & Bit_TransitionState) != 0; } }
		public bool IsEnter { get { return KeyCode == (int)Keys.Enter; } }
		public bool IsEscape { get { return KeyCode == (int)Keys.Escape; } }
		public bool IsDelete { get { return KeyCode == (int)Keys.Delete; } }
		public bool IsBackspace { get { return KeyCode == (int)Keys.Back; } }
		/// <summary>
		/// False for a modifier pressed alone, which makes no shortcut by itself.
		/// </summary>
		public bool KeyHasSubstance
		{
			get
			{
				switch ((Keys)KeyCode)
				{
					case Keys.None:
					case Keys.ShiftKey:
					case Keys.ControlKey:
					case Keys.Menu:
					case Keys.LShiftKey:
					case Keys.RShiftKey:
					case Keys.LControlKey:
					case Keys.RControlKey:
					case Keys.LMenu:
					case Keys.RMenu:
					case Keys.LWin:
					case Keys.RWin:
						return false;
				}
				return true;
			}
		}
		/// <summary>
		/// True for Tab, which moves the input focus to the next control.
		/// </summary>
		public bool KeyShiftsInputFocus { get { return KeyCode == (int)Keys.Tab; } }
		/// <summary>
		/// The key as a shortcut reads, e.g. "Ctrl+Shift+F2".
		/// </summary>
		public string DisplayName
		{
			get
			{
				string result = string.Empty;
				if (CtrlKeyDown)
					result += "Ctrl+";
				if (ShiftKeyDown)
					result += "Shift+";
				if (AltKeyDown)
					result += "Alt+";
				return result + ((Keys)KeyCode).ToString();
			}
		}
	}
}
