using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A key released in the editor (EventNexus.KeyUp): its virtual key code and the modifier
	/// keys still held.
	/// </summary>
	public class KeyUpEventArgs : EventArgs
	{
		private int _KeyCode;
		private Keys _Modifiers;

		public KeyUpEventArgs(int keyCode, Keys modifiers)
		{
			_KeyCode = keyCode;
			_Modifiers = modifiers;
		}

		public int KeyCode
		{
			get { return _KeyCode; }
		}
		public bool CtrlKeyDown
		{
			get { return (_Modifiers & Keys.Control) != 0; }
		}
		public bool ShiftKeyDown
		{
			get { return (_Modifiers & Keys.Shift) != 0; }
		}
		public bool IsEnter
		{
			get { return _KeyCode == (int)Keys.Enter; }
		}
	}
}
