using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.SolriNex.Core.Replacement
{
	/// <summary>
	/// The ranges that a run of file changes left, bound to their files' buffers so that they
	/// follow the edits made afterwards: the changed ranges to format and the link ranges in
	/// them.
	/// </summary>
	internal class FileBindedRangesCollection
	{
		private ArrayList _FormatRanges = new ArrayList();
		private ArrayList _LinkRanges = new ArrayList();

		private class FileBindedRange
		{
			public string Path;
			public ITextBuffer Buffer;
			public BindedRange Range;
		}

		private static void Add(ArrayList ranges, string path, SourceRange range)
		{
			ITextBuffer buffer = SolriNex.TextBuffers[path];
			if (buffer == null)
				buffer = SolriNex.TextBuffers.Open(path);
			if (buffer == null)
				return;
			FileBindedRange entry = new FileBindedRange();
			entry.Path = path;
			entry.Buffer = buffer;
			entry.Range = new BindedRange(buffer, range);
			ranges.Add(entry);
		}
		private static SourceFile GetFileNode(string path)
		{
			SolutionElement solution = SolriNex.Source.ActiveSolution;
			return solution == null ? null : solution.FindSourceFile(path);
		}

		public void AddFormatRange(string path, SourceRange range)
		{
			Add(_FormatRanges, path, range);
		}
		public void AddLinkRange(string path, SourceRange range)
		{
			Add(_LinkRanges, path, range);
		}
		public void Format()
		{
			foreach (FileBindedRange entry in _FormatRanges)
				entry.Buffer.Format(entry.Range.Range);
		}
		/// <summary>
		/// Links the text of every link range with the text equal to it in the other files.
		/// </summary>
		public void AddMultiLinks()
		{
			foreach (FileBindedRange entry in _LinkRanges)
			{
				SourceRange range = entry.Range.Range;
				SolriNex.LinkedIdentifiers.AddMultiLink(entry.Buffer, range, entry.Buffer.GetText(range));
			}
		}
		/// <summary>
		/// The changed ranges as they stand now, each with the link ranges inside it as its Data.
		/// </summary>
		public FileSourceRangeCollection ToFileSourceRangeCollection()
		{
			FileSourceRangeCollection result = new FileSourceRangeCollection();
			foreach (FileBindedRange entry in _FormatRanges)
			{
				SourceRange range = entry.Range.Range;
				ArrayList links = new ArrayList();
				foreach (FileBindedRange link in _LinkRanges)
				{
					if (string.Compare(link.Path, entry.Path, StringComparison.OrdinalIgnoreCase) == 0 && range.Contains(link.Range.Range))
						links.Add(link.Range.Range);
				}
				FileSourceRange fileRange = new FileSourceRange(GetFileNode(entry.Path), range);
				fileRange.Data = (SourceRange[])links.ToArray(typeof(SourceRange));
				result.Add(fileRange);
			}
			return result;
		}
	}
}
