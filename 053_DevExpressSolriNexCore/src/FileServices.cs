using System;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for files of the solution (SolriNex.File).
	/// </summary>
	public sealed partial class FileServices : Service
	{
		internal FileServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "File"; }
		}

		/// <summary>
		/// The full name of the active document's file; empty when no document is active.
		/// </summary>
		public string Active
		{
			get { return SolriNex.Documents.ActiveFileName; }
		}

		/// <summary>
		/// Brings the file's document to the front, opening it in the host's text editor when it is
		/// not open; the document, null when the host opens none.
		/// </summary>
		public Document Activate(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
				return null;
			Document document = SolriNex.Documents.Find(filePath);
			if (document != null)
			{
				SolriNex.Documents.Activate(document);
				return document;
			}
			EnvDTE.Window window = SolriNex.ApplicationObject.ItemOperations.OpenFile(filePath, EnvDTE.Constants.vsViewKindTextView);
			if (window != null)
				window.Activate();
			return SolriNex.Documents.Find(filePath);
		}

		/// <summary>
		/// Brings the file's document to the front in the host's HTML editor, opening it there
		/// when it is not open.
		/// </summary>
		public Document ActivateHtmlView(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
				return null;
			Document document = SolriNex.Documents.Find(filePath);
			if (document != null)
			{
				SolriNex.Documents.Activate(document);
				return document;
			}
			EnvDTE.Window window = SolriNex.ApplicationObject.ItemOperations.OpenFile(filePath, EnvDTE.Constants.vsViewKindAny);
			if (window != null)
				window.Activate();
			return SolriNex.Documents.Find(filePath);
		}

		/// <summary>
		/// Makes the changes in the file's text buffer; the ranges of the changed text.
		/// </summary>
		public FileSourceRangeCollection ChangeFile(string path, FileChangeCollection changes)
		{
			return FileChangeExecutor.ChangeFile(path, changes);
		}
		/// <summary>
		/// Puts newText in place of each of the ranges of the file.
		/// </summary>
		public FileSourceRangeCollection ChangeFile(string path, SourceRange[] ranges, string newText)
		{
			FileChangeCollection changes = new FileChangeCollection();
			if (ranges != null)
				foreach (SourceRange range in ranges)
					changes.Add(new FileChange(path, range, newText));
			return ChangeFile(path, changes);
		}
		public FileSourceRangeCollection ChangeFile(SourceFile file, SourceRangeCollection ranges, string newText)
		{
			if (file == null || ranges == null)
				return new FileSourceRangeCollection();
			SourceRange[] rangeArray = new SourceRange[ranges.Count];
			for (int i = 0; i < ranges.Count; i++)
				rangeArray[i] = ranges[i];
			return ChangeFile(file.Name, rangeArray, newText);
		}
		public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes)
		{
			return FileChangeExecutor.ApplyChanges(changes);
		}
		/// <summary>
		/// Makes the changes in their files, as one undo step when withUndo is set.
		/// </summary>
		public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withUndo)
		{
			return FileChangeExecutor.ApplyChanges(changes, withUndo);
		}
		public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, string description, bool withUndo)
		{
			return FileChangeExecutor.ApplyChanges(changes, description, withUndo);
		}
		/// <summary>
		/// Makes the changes in their files, formatting the changed text when withFormat is set and
		/// linking the marked identifiers across the files when withMultiLinks is set.
		/// </summary>
		public FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withFormat, bool withMultiLinks)
		{
			return FileChangeExecutor.ApplyChanges(changes, withFormat, withMultiLinks);
		}
	}
}
