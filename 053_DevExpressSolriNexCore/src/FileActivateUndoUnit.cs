using System.IO;
using DevExpress.SolriNex.Interop.OLE.Helpers;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Activates its file when it is undone, and again when it is redone, so that undoing a change
	/// made over several files brings back the file the change started from.
	/// </summary>
	public class FileActivateUndoUnit : UndoUnit
	{
		readonly string _FileName;

		public FileActivateUndoUnit(string fileName)
		{
			_FileName = fileName;
		}

		protected override void Execute()
		{
			SolriNex.File.Activate(_FileName);
		}

		protected override UndoUnit ReverseUnit()
		{
			return new FileActivateUndoUnit(_FileName);
		}

		protected override string Description
		{
			get { return string.Format("Activate {0}", Path.GetFileName(_FileName)); }
		}
	}
}
