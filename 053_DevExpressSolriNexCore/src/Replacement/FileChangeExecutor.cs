/*
 * Applies FileChange collections to text buffers: changes are grouped by path, and all of them can
 * be wrapped in one multi-file compound undo action. Within a file, a clone of the changes is
 * sorted by ReverseFileChangeSorter, applied in that order, adjusted through DocumentHistory, and
 * returned in the caller's original order. Link tags, or failing those MultiLink commands, are
 * stripped from each replacement text before insertion. Their ranges travel in each result's Data
 * and are mapped to document positions from the result's start. The three-argument ApplyChanges
 * hands result and link ranges to FileBindedRangesCollection for formatting and multi-links.
 */
using System;
using System.IO;
using System.Collections;
using EnvDTE;
using DevExpress.SolriNex.Text;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
namespace DevExpress.SolriNex.Core.Replacement{
	internal sealed class FileChangeExecutor
	{
		/// <summary>
		/// Start and end delimiters of a MultiLink text command, built from the configured command
		/// markers.
		/// </summary>
		private static readonly string STR_MultiLinkStart = string.Format("{0}MultiLink(", SolriNex.Constants.TextCommandBegin);
		private static readonly string STR_MultiLinkEnd = string.Format("){0}", SolriNex.Constants.TextCommandEnd);

		/// <summary>
		/// Reuses a buffer already known for the path and opens one only when none exists.
		/// </summary>
		private static ITextBuffer GetTextBuffer(string path)
		{
			ITextBuffer textBuffer = SolriNex.TextBuffers[path];
			if (textBuffer != null)
				return textBuffer;
			return SolriNex.TextBuffers.Open(path);
		}

		/// <summary>
		/// Turns each tag's start and end indexes in text into a SourceRange, keeping tag order;
		/// null text or tags gives null.
		/// </summary>
		private static SourceRange[] TagsToRanges(string text, TagText[] tags)
		{
			if (text == null || tags == null)
				return null;
			int count = tags.Length;
			SourceRange[] ranges = new SourceRange[count];
			for (int i = 0; i < count; i++)
			{
				ranges[i] = SolriNex.StrUtil.ToSourceRange(text, tags[i].StartIndex, tags[i].EndIndex);
			}
			return ranges;
		}

		/// <summary>
		/// Null text counts as empty. Link tags are removed first; MultiLink commands are stripped
		/// only when no link tags were found. The returned ranges are positions in the stripped
		/// text, not in the document.
		/// </summary>
		private static string StripFromLinks(string text, out SourceRange[] linkRanges)
		{
			linkRanges = null;
			if (text == null)
				text = string.Empty;
			ArrayList linkTags = SolriNex.StrUtil.RemoveLinkTags(ref text);
			linkRanges = TagsToRanges(text, (TagText[])linkTags.ToArray(typeof(TagText)));
			if (linkRanges == null || linkRanges.Length == 0)
			{
				TagText[] multi = SolriNex.StrUtil.RemoveTextTags(ref text, STR_MultiLinkStart, STR_MultiLinkEnd);
				linkRanges = TagsToRanges(text, multi);
			}
			return text;
		}

		/// <summary>
		/// With no buffer for the path, the text is left alone and Empty is returned; otherwise the
		/// result is the range SetText reports.
		/// </summary>
		private static SourceRange ChangeTextBuffer(string path, FileChange change, out SourceRange[] linkRanges)
		{
			linkRanges = null;
			ITextBuffer textBuffer = GetTextBuffer(path);
			if (textBuffer == null)
				return SourceRange.Empty;
			
			string text = StripFromLinks(change.Text, out linkRanges);

			return textBuffer.SetText(change.Range, text);
		}

		private static SourceFile GetFileNode(string path)
		{
			SolutionElement solution = SolriNex.Source.ActiveSolution;
			if (solution == null)
				return null;
			return solution.FindSourceFile(path);
		}

		/// <summary>
		/// Writes each adjusted range back by index, relying on the results and oldRanges being in
		/// the same sorted order; a null answer leaves the results as they were.
		/// </summary>
		private static void UpdateRanges(FileSourceRangeCollection ranges, SourceRange[] oldRanges)
		{
			DocumentHistory history = new DocumentHistory();
			SourceRange[] newRanges = history.UpdateRanges(oldRanges, ranges.Ranges);
			if (newRanges == null)
				return;
			for (int i = 0; i < newRanges.Length; i++)
			{
				ranges[i].Range = newRanges[i];
			}
		}

		/// <summary>
		/// Each element becomes a key with a null value; Hashtable.Add throws if the same
		/// FileChange object appears twice.
		/// </summary>
		private static Hashtable HashElements(ICollection coll)
		{
			Hashtable hash = new Hashtable();
			if (coll == null)
				return hash;
			foreach (object o in coll)
			{
				hash.Add(o, null);
			}
			return hash;
		}

		/// <summary>
		/// Collects values in the order of keys, skipping keys the table lacks.
		/// </summary>
		private static ArrayList GetHashValues(Hashtable table, ICollection keys)
		{
			ArrayList arr = new ArrayList();
			foreach (object o in keys)
			{
				if (table.ContainsKey(o))
					arr.Add(table[o]);
			}
			return arr;
		}

		/// <summary>
		/// Data holds link ranges relative to the stripped text; each is moved with
		/// RestoreToDocument from the result's start and stored back as a new array.
		/// </summary>
		private static void RestoreLinkRanges(FileSourceRange range)
		{
			if (range == null || range.Data == null)
				return;
			SourcePoint start = range.Range.Start;
			SourceRange[] newRanges = (SourceRange[])range.Data;
			ArrayList arr = new ArrayList();

			for (int i = 0; i < newRanges.Length; i++)
			{
				arr.Add(newRanges[i].RestoreToDocument(start));
			}

			range.Data = (SourceRange[])arr.ToArray(typeof(SourceRange));
		}

		private static void RestoreLinkRanges(FileSourceRangeCollection ranges)
		{
			if (ranges == null)
				return;

			for (int i = 0; i < ranges.Count; i++)
			{
				RestoreLinkRanges(ranges[i]);
			}
		}

		/// <summary>
		/// Order is written on the shared FileChange objects, so the caller's items also carry
		/// their index in the clone.
		/// </summary>
		private static void MarkOrder(FileChangeCollection changes)
		{
			if (changes == null)
				return;
			for (int i = 0, count = changes.Count; i < count; i++)
			{
				changes[i].Order = i;
			}
		}

		/// <summary>
		/// Empty path or null changes give an empty result without touching any buffer.
		/// </summary>
		private static FileSourceRangeCollection ChangeTextBuffer(string path, FileChangeCollection changes)
		{
			FileSourceRangeCollection result = new FileSourceRangeCollection();
			if (path == null || path.Length == 0 || changes == null)
				return result;

			// The mapper starts with every caller change mapped to null; each is replaced by its
			// result once applied, which lets caller order be rebuilt afterwards.
			Hashtable mapper = HashElements(changes);
			FileChangeCollection sorted = changes.Clone();
			MarkOrder(sorted);
			sorted.Sort(new ReverseFileChangeSorter());

			for (int j = 0, count1 = sorted.Count; j < count1; j++)
			{
				SourceRange[] linkRanges;
				SourceRange r = ChangeTextBuffer(path, sorted[j], out linkRanges);
				FileSourceRange res = new FileSourceRange(GetFileNode(sorted[j].Path), r);
				res.Data = linkRanges;
				if (res != null)
				{
					result.Add(res);
					mapper[sorted[j]] = res;
				}
			}
			// Adjusts the results using the ranges the changes targeted, both in sorted order.
			UpdateRanges(result, sorted.Ranges);

			FileSourceRangeCollection inCallerOrder = new FileSourceRangeCollection();
			// Results are re-read in the caller's order through the mapper.
			inCallerOrder.AddRange(GetHashValues(mapper, changes));
			RestoreLinkRanges(inCallerOrder);
			return inCallerOrder;
		}

		public static FileSourceRangeCollection ChangeFile(string path, FileChangeCollection changes)
		{
			// Null or empty input gives null, which ApplyChanges skips.
			if (changes == null || changes.Count == 0)
				return null;

			return ChangeTextBuffer(path, changes);
		}

		public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes)
		{
			return ApplyChanges(changes, true);
		}

		public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withUndo)
		{
			return ApplyChanges(changes, "Multi file change", withUndo);
		}

		public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, string description, bool withUndo)
		{
			FileSourceRangeCollection res = new FileSourceRangeCollection();
			if (changes == null)
				return res;
			GroupedFileChanges grpChanges = new GroupedFileChanges();
			grpChanges.AddRange(changes);
			ICompoundAction undoAction = null;
			if (withUndo)
				undoAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(description);
			try
			{
				// Groups is read as path keys with FileChangeCollection values; files are
				// processed in Hashtable enumeration order, not in the caller's order.
				Hashtable groups = grpChanges.Groups;
				FileSourceRangeCollection changedRanges;
				foreach (DictionaryEntry entry in groups)
				{
					changedRanges = ChangeFile((string)entry.Key, (FileChangeCollection)entry.Value);
					if (changedRanges != null)
						res.AddRange(changedRanges);
				}
			}
			finally
			{
				// The undo action is closed in finally, even when a file change throws.
				if (withUndo)
					undoAction.Close();
			}

			return res;
		}

		public static FileSourceRangeCollection ApplyChanges(FileChangeCollection changes, bool withFormat, bool withMultiLinks)
		{
			// The changes are applied with undo, because this overload calls the one that passes
			// true.
			FileBindedRangesCollection bindedRanges = new FileBindedRangesCollection();

			FileSourceRangeCollection executionResults = ApplyChanges(changes);

			foreach (FileSourceRange range in executionResults)
			{
				// Results whose path matched no source file in the active solution have no File
				// and are skipped.
				if (range.File == null)
					continue;
				bindedRanges.AddFormatRange(range.File.Name, range.Range);
			}

			// Link ranges carried in the results' Data are registered separately from the format
			// ranges.
			foreach(FileSourceRange range in executionResults.GetRangesFromData())
			{
				if (range.File == null)
					continue;
				bindedRanges.AddLinkRange(range.File.Name, range.Range);
			}

			if (withFormat)
				bindedRanges.Format();
			if (withMultiLinks)
				bindedRanges.AddMultiLinks();

			return bindedRanges.ToFileSourceRangeCollection();
		}
	}
}
