/*
 * Applies a rename's replacement text to source files and maps file ranges onto open text
 * documents. ChangeFiles groups ranges by file, strips each group down to plain SourceRanges, and
 * passes every file with its ranges and the shared text to SolriNex.File.ChangeFile. The
 * GetTextDocument overloads turn a range, file node or path into a TextDocument, falling back from
 * the file's own document to a lookup by name. GetDocumentRanges splits a range list into those
 * belonging to one document and the rest.
 */
using System;
using System.Collections;
using System.IO;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Renaming
{
	public class RenameHelper
	{
		#region Helper
		/// <summary>
		/// The file part of each range is dropped, since ChangeFile already receives the file
		/// separately.
		/// </summary>
		private SourceRangeCollection GetSourceRangeCollection(FileSourceRangeCollection ranges)
		{
			if (ranges == null) return new SourceRangeCollection();
			SourceRangeCollection result = new SourceRangeCollection();
			foreach (FileSourceRange range in ranges)
			{
				result.Add(range.Range);
			}
			return result;
		}

		/// <summary>
		/// Only the read-only flag is cleared; every other attribute is kept, and Refresh reloads
		/// the cached attribute state.
		/// </summary>
		private void MakeFileWritableIfNeeded(string path)
		{
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
			System.IO.FileAttributes attribs = fileInfo.Attributes;
			if ((attribs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				fileInfo.Attributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
				fileInfo.Refresh();
			}
		}
		private string ReadFile(string path)
		{
			if (path == null || path.Length == 0) return string.Empty;
			string result = string.Empty;
			using (StreamReader reader = new StreamReader(path))
			{
				result = reader.ReadToEnd();
			}
			return result;
		}
		/// <summary>
		/// Null or empty text skips the write entirely, so a file is never truncated to nothing;
		/// otherwise the file is overwritten, not appended to.
		/// </summary>
		private void SaveFile(string path, string text)
		{
			if (path == null || path.Length == 0 || text == null || text.Length == 0) return ;
			MakeFileWritableIfNeeded(path);
			using (StreamWriter writer = new StreamWriter(path, false))
			{
				writer.Write(text);
			}
		}

		private void ChangeFile(SourceFile file, FileSourceRangeCollection ranges, string newText)
		{
			if (file == null || ranges == null) return;
			SourceRangeCollection scoped = GetSourceRangeCollection(ranges);
			SolriNex.File.ChangeFile(file, scoped, newText);
		}

		private void ChangeFiles(Hashtable rangesGroup, string text)
		{
			foreach (SourceFile file in rangesGroup.Keys)
			{
				FileSourceRangeCollection ranges = rangesGroup[file] as FileSourceRangeCollection;
				ChangeFile(file, ranges, text);
			}
		}
		/// <summary>
		/// The same text replaces every range in every file; an empty or null collection changes
		/// nothing.
		/// </summary>
		public void ChangeFiles(FileSourceRangeCollection ranges, string text)
		{
			if (ranges == null || ranges.Count == 0) return;
			Hashtable rangesGroup = ranges.GroupByFile();
			ChangeFiles(rangesGroup, text);
		}

		#endregion
		public static TextDocument GetTextDocument(FileSourceRange range)
		{
			return GetTextDocument(range.File);
		}
		/// <summary>
		/// When the file node has no Document, the lookup falls back to its name; a document that
		/// is not a TextDocument gives null.
		/// </summary>
		public static TextDocument GetTextDocument(SourceFile fileNode)
		{
			if (fileNode == null) return null;
			IDocument document = fileNode.Document;
			if (document == null)
				return GetTextDocument(fileNode.Name);
			return document as TextDocument;
		}
		public static TextDocument GetTextDocument(string path)
		{
			if (path == null || path.Length == 0) return null;
			TextDocument result = SolriNex.Documents.Get(path) as TextDocument;
			if (result != null) return result;
			return null;
		}
		public static SourceRangeCollection GetDocumentRanges(TextDocument document, FileSourceRangeCollection ranges)
		{
			FileSourceRangeCollection outer;
			return GetDocumentRanges(document, ranges, out outer);
		}
		/// <summary>
		/// The returned collection is bound to the document even when empty. Ranges whose document
		/// is missing or is a different instance by reference go to nonDocumentRanges; with a null
		/// document or null ranges both results stay empty.
		/// </summary>
		public static SourceRangeCollection GetDocumentRanges(TextDocument document, FileSourceRangeCollection ranges, out FileSourceRangeCollection nonDocumentRanges)
		{
			nonDocumentRanges = new FileSourceRangeCollection();
			SourceRangeCollection result = new SourceRangeCollection(document);
			if (document == null || ranges == null) return result;
			foreach (FileSourceRange range in ranges)
			{
				TextDocument testDocument = GetTextDocument(range);
				if (testDocument == null || testDocument != document)
					nonDocumentRanges.Add(range);
				else
					result.Add(range.Range);
			}
			return result;
		}
	}
}
