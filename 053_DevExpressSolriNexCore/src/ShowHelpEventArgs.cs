using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The host asks an action to show its help; VarIn and VarOut are the command's arguments.
	/// </summary>
	public class ShowHelpEventArgs : EventArgs
	{
		Action _Action;
		object _VarIn;
		object _VarOut;
		bool _Handled;

		public Action Action
		{
			get { return _Action; }
			set { _Action = value; }
		}
		public object VarIn
		{
			get { return _VarIn; }
			set { _VarIn = value; }
		}
		public object VarOut
		{
			get { return _VarOut; }
			set { _VarOut = value; }
		}
		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
	}
}
