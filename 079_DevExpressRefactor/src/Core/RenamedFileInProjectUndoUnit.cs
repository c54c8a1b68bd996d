/*
 * Renames a file within a named project, keeping it in the same directory. Execute joins the
 * directory of _FilePath with _NewName and passes that full path, then the old bare file name, to
 * RenameFileInProject. ReverseUnit swaps the two names. For example, C:\src\A.cs with new name
 * B.cs reverses to path C:\src\B.cs with new name A.cs. _NewName should therefore be a bare file
 * name.
 */
using System;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using System.IO;
using DevExpress.SolriNex.Core;

namespace DevExpress.Refactor.Core
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	public class RenamedFileInProjectUndoUnit : UndoUnit
	{
		string _ProjectName;
		string _FilePath;
		String _NewName;

		public RenamedFileInProjectUndoUnit(string projectName, string filePath, String newName)
		{
			_ProjectName = projectName;
			_FilePath = filePath;
			_NewName = newName;
		}

		protected override void Execute()
		{
			string directory = Path.GetDirectoryName(_FilePath);
			string fileName = Path.GetFileName(_FilePath);

			string newFileName = Path.Combine(directory, _NewName);

			SolriNex.Solution.RenameFileInProject(_ProjectName, newFileName, fileName);
		}

		protected override UndoUnit ReverseUnit()
		{
			string directory = Path.GetDirectoryName(_FilePath);
			string fileName = Path.GetFileName(_FilePath);

			string newFileName = Path.Combine(directory, _NewName);

			return new RenamedFileInProjectUndoUnit(_ProjectName, newFileName, fileName);
		}

		protected override string Description
		{
			get 
			{
				return string.Format("Renamed {0} to {1} in {2} project", Path.GetFileName(_FilePath), _NewName, _ProjectName);
			}
		}

	}
}
