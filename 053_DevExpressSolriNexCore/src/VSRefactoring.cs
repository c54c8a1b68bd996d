using System;
using EnvDTE;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Runs one of the IDE's own refactorings: its command in the IDE's text editor command group
	/// (the group and ids of the IDE's rename, extract method, ... commands).
	/// </summary>
	public abstract class VSRefactoring
	{
		public const string CommandGroup = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
		public static readonly Guid CommandGUID = new Guid(CommandGroup);

		protected abstract int CommandID { get; }

		/// <summary>
		/// True when the IDE has the command and it can run now.
		/// </summary>
		public bool IsAvailable()
		{
			try
			{
				Command command = SolriNex.ApplicationObject.Commands.Item(CommandGroup, CommandID);
				return command != null && command.IsAvailable;
			}
			catch (ArgumentException)
			{
				return false;
			}
		}

		public bool Execute()
		{
			if (SolriNex.Refactoring.IsSmartTagActive)
				SolriNex.Refactoring.HideSmartTag();
			return SolriNex.Command.Execute(CommandGroup, CommandID);
		}
	}

	public sealed class VSRefactorRename : VSRefactoring
	{
		protected override int CommandID { get { return 1550; } }
	}

	public sealed class VSRefactorExtractMethod : VSRefactoring
	{
		protected override int CommandID { get { return 1551; } }
	}

	public sealed class VSRefactorEncapsulateField : VSRefactoring
	{
		protected override int CommandID { get { return 1552; } }
	}

	public sealed class VSRefactorExtractInterface : VSRefactoring
	{
		protected override int CommandID { get { return 1553; } }
	}

	public sealed class VSRefactorPromoteLocalVariable : VSRefactoring
	{
		protected override int CommandID { get { return 1554; } }
	}

	public sealed class VSRefactorRemoveParameters : VSRefactoring
	{
		protected override int CommandID { get { return 1555; } }
	}

	public sealed class VSRefactorReorderParameters : VSRefactoring
	{
		protected override int CommandID { get { return 1556; } }
	}
}
