using System;

namespace DevExpress.SolriNex.Core
{
	public delegate void CommandExecuteEventHandler(ExecuteEventArgs ea);
	public delegate void CheckActionAvailabilityEventHandler(CheckActionAvailabilityEventArgs ea);

	/// <summary>
	/// Whether the host asked for the user to be prompted when an action runs.
	/// </summary>
	public enum ActionPromptOption
	{
		Default,
		PromptUser,
		DoNotPrompt
	}

	/// <summary>
	/// Raised when an action runs: the action (with its parameters), the values the host passed in
	/// and out, and whether the command was handled.
	/// </summary>
	public class ExecuteEventArgs : EventArgs
	{
		private ActionPromptOption _PromptOption;
		private Action _Action;
		private object _VarIn;
		private object _VarOut;
		private bool _Handled;

		public void SetValues(ActionPromptOption promptOption, Action action, object varIn, object varOut, bool handled)
		{
			_PromptOption = promptOption;
			_Action = action;
			_VarIn = varIn;
			_VarOut = varOut;
			_Handled = handled;
		}

		public ActionPromptOption PromptOption
		{
			get { return _PromptOption; }
		}
		public Action Action
		{
			get { return _Action; }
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

	/// <summary>
	/// Asks whether an action can run now, with the parameters it would run with.
	/// </summary>
	public class CheckActionAvailabilityEventArgs : EventArgs
	{
		private Action _Action;
		private bool _Available = true;
		private readonly ParameterCollection _Parameters = new ParameterCollection();

		public CheckActionAvailabilityEventArgs(Action action)
		{
			_Action = action;
		}

		public void SetParameters(string parameters)
		{
			_Parameters.Assign(parameters);
		}

		public void ClearValues()
		{
			_Parameters.ClearValues();
		}

		public Action Action
		{
			get { return _Action; }
			set { _Action = value; }
		}
		public bool Available
		{
			get { return _Available; }
			set { _Available = value; }
		}
		public ParameterCollection Parameters
		{
			get { return _Parameters; }
		}
	}
}
