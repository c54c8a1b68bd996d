using System;
using EnvDTE;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for commands (SolriNex.Command): it files the plug-ins' actions, names
	/// them to the IDE as the add-in's commands ("SolriNex.Name"), answers the IDE's status queries
	/// and runs them, and runs the IDE's own commands by name or by guid and id.
	/// </summary>
	public sealed class CommandServices : Service
	{
		internal CommandServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Command"; }
		}

		static string FullCommandName(string actionName)
		{
			return SolriNex.AddInInstance.ProgID + "." + actionName;
		}

		/// <summary>
		/// Files an action with the core (once by its name) and, once the core runs, names it to
		/// the IDE when it asks to be a command there.
		/// </summary>
		public void Register(Action action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			if (SolriNex.Actions.Get(action.ActionName) == null)
				SolriNex.Actions.Add(action);
			action.Registered = true;
			if (SolriNex.ApplicationObject != null)
				RegisterWithIDE(action);
		}

		/// <summary>
		/// Names the action to the IDE as the add-in's command, unless it is not to be one or the
		/// IDE already knows it, and puts its menu button in its parent menu (ParentMenu by name,
		/// else CommonMenu; none for VsCommonBar.None): the command's button, or a plain one for an
		/// action that is no command.
		/// </summary>
		public void RegisterWithIDE(Action action)
		{
			if (action == null)
				return;
			Command command = null;
			if (action.RegisterInVS)
			{
				if (Get(FullCommandName(action.ActionName)) != null)
					return;
				object[] contextGUIDs = new object[0];
				command = SolriNex.ApplicationObject.Commands.AddNamedCommand(SolriNex.AddInInstance, action.ActionName, action.ButtonText,
					action.Description, true, 0, ref contextGUIDs,
					(int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
				if (!action.RegisterMenuButton)
					return;
			}
			if (action.MenuButton == null)
				action.CreateMenuButton(command, String.IsNullOrEmpty(action.ParentMenu) ? SolriNex.Menus.Bars[action.CommonMenu] : SolriNex.Menus.Bars[action.ParentMenu], action.Position);
		}

		public void RegisterAllWithIDE()
		{
			foreach (Action action in SolriNex.Actions.ToArray())
				RegisterWithIDE(action);
		}

		/// <summary>
		/// Takes the add-in's commands whose names start with the prefix out of the IDE, all but
		/// the ones named in exceptions (full names).
		/// </summary>
		public void DeleteAllStartingWith(string prefix, string[] exceptions)
		{
			string start = SolriNex.AddInInstance.ProgID + "." + prefix;
			System.Collections.Generic.List<Command> toDelete = new System.Collections.Generic.List<Command>();
			foreach (Command command in SolriNex.ApplicationObject.Commands)
				if (command.Name != null && command.Name.StartsWith(start, StringComparison.OrdinalIgnoreCase)
					&& Array.IndexOf(exceptions, command.Name) < 0)
					toDelete.Add(command);
			foreach (Command command in toDelete)
				command.Delete();
		}

		/// <summary>
		/// The IDE's command of that name, null when the IDE has none.
		/// </summary>
		public Command Get(string commandName)
		{
			try
			{
				return SolriNex.ApplicationObject.Commands.Item(commandName, -1);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// The IDE asks for the state of one of the add-in's commands (its name without the
		/// add-in's prefix); an action that the core does not hold leaves the status as it is.
		/// </summary>
		public void QueryStatus(string actionName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			Action action = SolriNex.Actions.Get(actionName);
			if (action != null)
				action.DoQueryStatus(neededText, ref status, ref commandText);
		}

		/// <summary>
		/// The IDE runs one of the add-in's commands (its name without the add-in's prefix).
		/// </summary>
		public void ExecuteAction(string actionName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			Action action = SolriNex.Actions.Get(actionName);
			if (action == null)
				return;
			// The IDE hands the command's arguments (the text after its name in the command window) in varIn.
			action.Parameters.AssignValues(varIn as string);
			action.DoExecute(executeOption, ref varIn, ref varOut, ref handled);
		}

		public void Execute(string commandName)
		{
			Execute(commandName, String.Empty);
		}

		/// <summary>
		/// Runs an action of the core by its name with the parameters, or else the IDE's command
		/// of that name with them as its arguments.
		/// </summary>
		public void Execute(string commandName, string parameters)
		{
			Action action = SolriNex.Actions.Get(commandName);
			if (action != null)
			{
				action.DoExecute(parameters);
				return;
			}
			SolriNex.ApplicationObject.ExecuteCommand(commandName, parameters);
		}

		/// <summary>
		/// Runs the IDE's command of that guid and id.
		/// </summary>
		public bool Execute(string guid, int id)
		{
			object customIn = null;
			object customOut = null;
			SolriNex.ApplicationObject.Commands.Raise(guid, id, ref customIn, ref customOut);
			return true;
		}
	}
}
