/*
 * Records that a file was added to a project, so undoing removes the file from the project and
 * redoing adds it back through the reverse unit.
 */
using System;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// Undoes the adding of a file to a project: undone, the file leaves the project (it stays on
	/// disk); redone, it is added again.
	/// </summary>
	public class AddedProjectFileUndoUnit : UndoUnit
	{
		string _ProjectName;
		string _FilePath;
		/// <summary>
		/// False for units built by the public constructors, so executing one removes the file;
		/// true for a reverse unit, which adds the file back.
		/// </summary>
		bool _AddsFile;

		public AddedProjectFileUndoUnit(string projectName, string filePath)
			: this(projectName, filePath, false)
		{
		}
		public AddedProjectFileUndoUnit(ProjectElement project, string filePath)
			: this(project == null ? null : project.Name, filePath, false)
		{
		}
		AddedProjectFileUndoUnit(string projectName, string filePath, bool addsFile)
		{
			_ProjectName = projectName;
			_FilePath = filePath;
			_AddsFile = addsFile;
		}

		protected override void Execute()
		{
			if (_AddsFile)
				SolutionHelper.AddFileToProject(_ProjectName, _FilePath);
			else
				SolutionHelper.RemoveFileFromProject(_ProjectName, _FilePath);
		}

		protected override UndoUnit ReverseUnit()
		{
			// Each reversal flips the direction, so undo and redo alternate between removing and
			// adding the same file in the same project.
			return new AddedProjectFileUndoUnit(_ProjectName, _FilePath, !_AddsFile);
		}

		protected override string Description
		{
			get
			{
				return string.Format(_AddsFile ? "Removed {0} from {1} project" : "Added {0} to {1} project", Path.GetFileName(_FilePath), _ProjectName);
			}
		}
	}
}
