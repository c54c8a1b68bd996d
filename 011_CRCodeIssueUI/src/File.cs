using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// A source file on the solution's issue bar: its node, its name, and the worst kind of issue
	/// found in it (kept by the painters as they read it).
	/// </summary>
	public class File
	{
		private readonly SourceFile _SourceFile;
		private CodeIssueType _IssueType;

		public File(SourceFile sourceFile, CodeIssueType issueType)
		{
			_SourceFile = sourceFile;
			_IssueType = issueType;
		}

		public SourceFile SourceFile
		{
			get { return _SourceFile; }
		}
		public string FileName
		{
			get { return _SourceFile == null ? String.Empty : System.IO.Path.GetFileName(_SourceFile.Name); }
		}
		public CodeIssueType IssueType
		{
			get { return _IssueType; }
			set { _IssueType = value; }
		}
		/// <summary>
		/// True for the file of the active document.
		/// </summary>
		public bool IsActive
		{
			get
			{
				TextDocument document = SolriNex.Documents.ActiveTextDocument;
				return document != null && _SourceFile != null && String.Compare(document.FullName, _SourceFile.Name, StringComparison.OrdinalIgnoreCase) == 0;
			}
		}
	}

	/// <summary>
	/// Orders files by name, ignoring case.
	/// </summary>
	public class FileComparer : IComparer<File>
	{
		public int Compare(File x, File y)
		{
			return String.Compare(x.FileName, y.FileName, StringComparison.OrdinalIgnoreCase);
		}
	}
}
