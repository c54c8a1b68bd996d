using System;
using EnvDTE;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The host asks an action for its status or its text. One instance serves each query of an
	/// action: SetValues before the handlers run; they change Status or ActionText.
	/// </summary>
	public class QueryStatusEventArgs : EventArgs
	{
		Action _Action;
		vsCommandStatusTextWanted _NeededText;
		vsCommandStatus _Status;
		object _ActionText;

		public void SetValues(Action action, vsCommandStatusTextWanted neededText, vsCommandStatus status, object actionText)
		{
			_Action = action;
			_NeededText = neededText;
			_Status = status;
			_ActionText = actionText;
		}

		public Action Action
		{
			get { return _Action; }
		}
		public vsCommandStatusTextWanted NeededText
		{
			get { return _NeededText; }
		}
		public vsCommandStatus Status
		{
			get { return _Status; }
			set { _Status = value; }
		}
		public object ActionText
		{
			get { return _ActionText; }
			set { _ActionText = value; }
		}
	}
}
