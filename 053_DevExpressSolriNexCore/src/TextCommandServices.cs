using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The text commands that plug-ins register (SolriNex.TextCommands), by name without regard to
	/// case; a name not registered yet has the loader load the plug-in that declares it. Passes
	/// BeforeExpand and AfterExpand to the commands that the expanded text holds.
	/// </summary>
	public class TextCommandServices : Service
	{
		private Dictionary<string, TextCommand> _Commands = new Dictionary<string, TextCommand>(StringComparer.OrdinalIgnoreCase);

		protected internal override void InitializeService(InitializeCause cause)
		{
			EventNexus.BeforeTextExpansion += new BeforeTextExpansionEventHandler(ehBeforeTextExpansion);
			EventNexus.AfterTextExpansion += new AfterTextExpansionEventHandler(ehAfterTextExpansion);
		}
		protected internal override void FinalizeService(FinalizeCause cause)
		{
			EventNexus.BeforeTextExpansion -= new BeforeTextExpansionEventHandler(ehBeforeTextExpansion);
			EventNexus.AfterTextExpansion -= new AfterTextExpansionEventHandler(ehAfterTextExpansion);
			_Commands.Clear();
		}
		protected internal override string Name
		{
			get { return "TextCommands"; }
		}

		/// <summary>
		/// The commands whose name stands, as a command, in one of the expansions.
		/// </summary>
		private List<TextCommand> GetCommandsIn(string[] expansions)
		{
			List<TextCommand> commands = new List<TextCommand>();
			foreach (TextCommand command in _Commands.Values)
				foreach (string expansion in expansions)
					if (expansion != null && Holds(expansion, command.CommandName))
					{
						commands.Add(command);
						break;
					}
			return commands;
		}
		private static bool Holds(string expansion, string name)
		{
			string start = SolriNex.Constants.TextCommandBegin + name;
			for (int index = expansion.IndexOf(start, StringComparison.OrdinalIgnoreCase); index >= 0; index = expansion.IndexOf(start, index + 1, StringComparison.OrdinalIgnoreCase))
			{
				int after = index + start.Length;
				if (after < expansion.Length && (expansion[after] == '(' || expansion[after] == SolriNex.Constants.TextCommandEnd))
					return true;
			}
			return false;
		}
		private void ehBeforeTextExpansion(BeforeTextExpansionEventArgs ea)
		{
			foreach (TextCommand command in GetCommandsIn(ea.Expansions))
				command.OnBeforeExpand(ea);
		}
		private void ehAfterTextExpansion(AfterTextExpansionEventArgs ea)
		{
			foreach (TextCommand command in GetCommandsIn(ea.Expansions))
				command.OnAfterExpand(ea);
		}

		internal void Register(TextCommand command)
		{
			_Commands[command.CommandName] = command;
		}
		internal void Unregister(TextCommand command)
		{
			TextCommand registered;
			if (_Commands.TryGetValue(command.CommandName, out registered) && registered == command)
				_Commands.Remove(command.CommandName);
		}
		/// <summary>
		/// The command as an expansion writes it: «name» or «name(parameter,...)».
		/// </summary>
		public string Format(string name, params string[] parameters)
		{
			string call = parameters == null || parameters.Length == 0 ? name : name + "(" + String.Join(",", parameters) + ")";
			return SolriNex.Constants.TextCommandBegin + call + SolriNex.Constants.TextCommandEnd;
		}
		/// <summary>
		/// All registered commands; sorted by name when asked.
		/// </summary>
		public string Format(TextCommand command)
		{
			return Format(command.CommandName);
		}
		public TextCommand[] GetAll(bool sorted)
		{
			List<TextCommand> commands = new List<TextCommand>(_Commands.Values);
			if (sorted)
				commands.Sort(delegate(TextCommand a, TextCommand b) { return String.Compare(a.CommandName, b.CommandName, StringComparison.OrdinalIgnoreCase); });
			return commands.ToArray();
		}

		/// <summary>
		/// The command of that name; null when no plug-in has it.
		/// </summary>
		public TextCommand this[string name]
		{
			get
			{
				TextCommand command;
				if (_Commands.TryGetValue(name, out command))
					return command;
				if (SolriNex.LoaderEngine == null || SolriNex.LoaderEngine.Demand(DemandType.TextCommand, name) != DemandResult.Available)
					return null;
				_Commands.TryGetValue(name, out command);
				return command;
			}
		}
	}
}
