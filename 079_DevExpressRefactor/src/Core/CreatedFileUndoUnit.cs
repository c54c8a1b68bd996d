/*
 * Undoes the creation of a file by deleting it from disk, and nothing happens if the file is
 * already gone. The text the file held is kept so the reverse unit can be built from it.
 * SetFileText replaces that saved text, so the reverse unit gets whatever text was set last.
 */
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.Core;
using System.IO;

namespace DevExpress.Refactor.Core
{
	public class CreatedFileUndoUnit : UndoUnit
	{
		string _FilePath;
		string _FileText;

		public CreatedFileUndoUnit(string filePath, string fileText)
		{
			_FilePath = filePath;
			_FileText = fileText;
		}

		protected override void Execute()
		{
			if (File.Exists(_FilePath))
			{
				File.Delete(_FilePath);
			}
		}

		protected override UndoUnit ReverseUnit()
		{
			return new DeletedFileUndoUnit(_FilePath, _FileText);
		}

		protected override string Description
		{
			get
			{
				return string.Format("Created {0}", Path.GetFileName(_FilePath));
			}
		}

		public void SetFileText(string fileText)
		{
			_FileText = fileText;
		}
	}
}
