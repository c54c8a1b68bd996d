using DevExpress.SolriNex.Interop.OLE.Helpers;
using System.IO;

namespace DevExpress.Refactor.Core
{
	/// <summary>
	/// Undoing the deletion of a file writes it again with the text it had; its reverse deletes
	/// it again.
	/// </summary>
	public class DeletedFileUndoUnit : UndoUnit
	{
		string _FilePath;
		string _FileText;

		public DeletedFileUndoUnit(string filePath, string fileText)
		{
			_FilePath = filePath;
			_FileText = fileText;
		}

		protected override void Execute()
		{
			File.WriteAllText(_FilePath, _FileText);
		}

		protected override UndoUnit ReverseUnit()
		{
			return new CreatedFileUndoUnit(_FilePath, _FileText);
		}

		protected override string Description
		{
			get
			{
				return string.Format("Deleted {0}", Path.GetFileName(_FilePath));
			}
		}
	}
}
