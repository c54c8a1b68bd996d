/*
 * Reorders a document's namespace references by a chosen sort mode. The public SortReferences
 * parses if needed and takes the file's reference groups. It sorts each group in place with
 * NamespaceReferenceComparer. When the order changes, it regenerates the references in the new
 * order, together with their comments, as one FileChange covering the group's span. All changes
 * are applied together, and each changed range is formatted afterwards. A private path handles a
 * loose collection differently. It writes the sorted text first, deletes the old references,
 * removes blank lines left behind, and inserts the text at the first reference's start.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using SolriNex = DevExpress.SolriNex.Core.SolriNex;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_OptimizeUsings {
	/// <summary>
	/// None makes the public SortReferences return before parsing.
	/// </summary>
	public enum NamespaceReferencesSortMode { None, ByAlphabet, ByLength }

	public class SortReferencesHelper {
		/// <summary>
		/// All members are static, so the class is not instantiated from outside.
		/// </summary>
		protected SortReferencesHelper() { }

		#region Get ranges
		/// <summary>
		/// Extends the reference's range to the end of a comment that starts after it on the same
		/// line. For example, "using A; // x" covers the text through "x". When several comments
		/// qualify, the last one in Comments order wins.
		/// </summary>
		static SourceRange GetFullReferenceRange(TextDocument document, CodeElement reference) {
			SourceRange range = reference.Range;
			Comment afterComment = null;
			SourcePoint refEnd = reference.Range.End;
			if (reference.CommentCount > 0) {
				for (int i = reference.CommentCount, j = 0; j < i; j++) {
					Comment comment = reference.Comments[j];
					SourcePoint commentStart = comment.Range.Start;
					if (commentStart.Line == refEnd.Line && commentStart.Offset > refEnd.Offset) {
						afterComment = comment;
					}
				}
			}
			if (afterComment != null) {
				range = new SourceRange(range.Start, afterComment.Range.End);
			}
			return range;
		}
		/// <summary>
		/// Returns true when any directive range fully contains the element's range. A null or
		/// empty collection returns false.
		/// </summary>
		static bool InCompilerDirective(CompilerDirectiveCollection directives, LanguageElement element) {
			if (directives == null || directives.Count == 0 || element == null)
				return false;
			for (int i = directives.Count, counter = 0; counter < i; counter++) {
				if (directives[counter].Range.Contains(element.Range))
					return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// A reference inside a region or a compiler directive block is not moved. A null reference
		/// is not moved either.
		/// </summary>
		static bool CanMoveReference(SourceFile fileNode, NamespaceReference reference) {
			if (reference == null || reference.ParentRegion != null)
				return false;
			return !InCompilerDirective(fileNode.CompilerDirectives, reference);
		}

		static LanguageElementCollection GetNamespaceReferences(SourceFile fileNode) {
			if (fileNode == null)
				return null;
			LanguageElementCollection references = NamespaceReferencesHelper.GetNamespaceReferencesFromFile(fileNode, false);
			int count = references.Count;
			// Walks backwards so that RemoveAt never shifts an index that has yet to be visited.
			for (int i = count - 1; i >= 0; i--) {
				NamespaceReference reference = references[i] as NamespaceReference;
				if (!CanMoveReference(fileNode, reference))
					references.RemoveAt(i);
			}
			return references;
		}

		/// <summary>
		/// Goes from the last line to the first, so deleting a line cannot renumber lines still to
		/// be checked. Lines that contain only whitespace count as empty.
		/// </summary>
		static void DeleteEmptyLines(TextDocument document, SourceRange range) {
			if (range.IsEmpty) return;
			range = range.LogicalRange;
			for (int i = range.End.Line; i >= range.Start.Line; i--) {
				string line = document.GetLine(i);
				if (line != null) line = line.Trim();
				if (SolriNex.StrUtil.IsNullOrEmpty(line))
					document.DeleteLine(i);
			}
		}

		/// <summary>
		/// Builds every deletion range before any text changes. All the changes are then executed
		/// together through one DocChangeElement.
		/// </summary>
		static void DeleteReferences(TextDocument document, LanguageElementCollection references) {
			CodeReplacer replacer = new CodeReplacer();
			DocChangeElement element = new DocChangeElement(document);
			for (int i = references.Count, counter = 0; counter < i; counter++) {
				NamespaceReference reference = references[counter] as NamespaceReference;
				SourceRange range = GetFullReferenceRange(document, reference);
				SetTextChange change = new SetTextChange(element, range, string.Empty);
				element.AddChange(change);
			}
			replacer.AddChangeElement(element);
			if (replacer != null) {
				replacer.ExecuteAllChanges();
			}
		}
		static SourceRange GetTotalRange(TextDocument document, LanguageElementCollection references) {
			int count = references.Count;
			if (count == 0)
				return SourceRange.Empty;
			SourceRange sourceRange = GetFullReferenceRange(document, references[0] as CodeElement);
			for (int counter = 1; counter < count; counter++) {
				SourceRange tmpRange = GetFullReferenceRange(document, references[counter] as CodeElement);
				sourceRange = SourceRange.Union(sourceRange, tmpRange);
			}
			return sourceRange;
		}
		static void DeleteReferences(TextDocument document, LanguageElementCollection references, out SourcePoint startPoint) {
			int count = references.Count;
			SourceRange sourceRange = GetTotalRange(document, references);
			// The start is read before deletion, because it becomes the point where the new text
			// is inserted.
			startPoint = sourceRange.Start;
			sourceRange.BindToCode(document);
			try {
				DeleteReferences(document, references);
			}
			finally {
				// Blank-line cleanup runs even if deletion throws, but only for a range that is
				// non-empty and of nonzero length.
				if (!sourceRange.IsEmpty && sourceRange.Start != sourceRange.End) {
					DeleteEmptyLines(document, sourceRange);
					sourceRange.RemoveBinding();
				}
			}
		}

		/// <summary>
		/// Splits comments attached to the element into those starting above it and those starting
		/// below it. Comments on the element's own lines are skipped, since GetFullReferenceRange
		/// already covers a trailing one. An empty scope accepts every comment. A non-empty scope
		/// accepts only comments inside it.
		/// </summary>
		static void GetCommets(TextDocument document, SourceRange scopeRange, CodeElement element, out string prevLinesComments, out string nextLinesComments) {
			prevLinesComments = string.Empty;
			nextLinesComments = string.Empty;
			if (document == null || element == null)
				return;
			ElementList prevLinesCommentsList = new ElementList();
			ElementList nextLinesCommentsList = new ElementList();
			for (int i = element.CommentCount, j = 0; j < i; j++) {
				Comment comment = element.Comments[j];
				if (scopeRange.IsEmpty || scopeRange.Contains(comment.Range)) {
					if (comment.Range.Start.Line < element.Range.Start.Line) {
						prevLinesCommentsList.AddNode(comment.Clone() as LanguageElement);
					}
					else if (comment.Range.Start.Line > element.Range.End.Line) {
						nextLinesCommentsList.AddNode(comment.Clone() as LanguageElement);
					}
				}
			}
			prevLinesComments = SolriNex.Language.GenerateElement(prevLinesCommentsList);
			nextLinesComments = SolriNex.Language.GenerateElement(nextLinesCommentsList);
		}

		/// <summary>
		/// Produces the preceding comments, then the reference and its trailing comment, then CRLF,
		/// then the following comments. An empty full range yields an empty string.
		/// </summary>
		static string GetReferenceExpansion(TextDocument document, SourceRange scopeRange, NamespaceReference reference) {
			SourceRange sourceRange = GetFullReferenceRange(document, reference);
			if (sourceRange.IsEmpty)
				return string.Empty;
			string referenceWithComments = document.GetText(sourceRange);
			string prevLinesComments;
			string nextLinesComments;
			GetCommets(document, scopeRange, reference, out prevLinesComments, out nextLinesComments);
			StringBuilder sb = new StringBuilder();
			if (!string.IsNullOrEmpty(prevLinesComments))
				sb.Append(prevLinesComments);
			sb.Append(referenceWithComments);
			sb.Append("\r\n");
			if (!string.IsNullOrEmpty(nextLinesComments))
				sb.Append(nextLinesComments);
			return sb.ToString();
		}
		/// <summary>
		/// Passes an empty scope, so every comment attached to each reference is carried along.
		/// </summary>
		static string GenerateReferences(TextDocument document, LanguageElementCollection references) {
			return GenerateReferences(document, SourceRange.Empty, references);
		}
		static string GenerateReferences(TextDocument document, SourceRange scopeRange, LanguageElementCollection references) {
			StringBuilder sb = new StringBuilder();
			for (int i = references.Count, counter = 0; counter < i; counter++) {
				NamespaceReference reference = references[counter] as NamespaceReference;
				string referenceExpansion = GetReferenceExpansion(document, scopeRange, reference);
				sb.Append(referenceExpansion);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Does nothing for an empty point or when there is no active view or caret.
		/// </summary>
		static void PlaceCaret(SourcePoint point) {
			if (point.IsEmpty) return;
			TextView textView = SolriNex.TextViews.Active;
			if (textView == null || textView.Caret == null) return;
			textView.Caret.MoveTo(point);
		}
		/// <summary>
		/// Prepends CRLF when the paste point needs a line break before it. The suffix is always
		/// empty.
		/// </summary>
		static void AddTerminatorsIfNeeded(TextDocument document, SourcePoint pastePoint, ref string expansion) {
			string prefix = string.Empty;
			if (SolriNex.StrUtil.IsStartLineTerminatorNeeded(document, pastePoint))
				prefix = "\r\n";
			string suffix = string.Empty;
			expansion = string.Format("{0}{1}{2}", prefix, expansion, suffix);
		}
		/// <summary>
		/// Compares the two collections position by position with !=. A null collection or a count
		/// mismatch counts as unequal.
		/// </summary>
		static bool CollectionsAreEqual(LanguageElementCollection first, LanguageElementCollection second) {
			if (first == null || second == null) return false;
			if (first.Count != second.Count) return false;
			for (int i = first.Count, counter = 0; counter < i; counter++) {
				if (first[counter] != second[counter]) return false;
			}
			return true;
		}
		/// <summary>
		/// Snapshots the order, sorts in place, and reports whether the order changed. A null
		/// comparer returns false and leaves the collection untouched.
		/// </summary>
		static bool SortReferences(LanguageElementCollection references, IComparer comparer) {
			if (comparer == null)
				return false;
			LanguageElementCollection sourceReferences = new LanguageElementCollection();
			sourceReferences.AddRange(references);
			references.Sort(comparer);
			return !CollectionsAreEqual(sourceReferences, references);
		}
		static void SortReferences(TextDocument document, LanguageElementCollection references, NamespaceReferencesSortMode sortMode, bool sortSystemReferences) {
			if (references == null || references.Count <= 1)
				return;
			// With sortPassedReferences set to true, this call sorts references in place.
			// GenerateReferences below therefore emits the new order.
			if (!CanSortReferences(references, sortMode, sortSystemReferences, true)) return;
			SourcePoint startPoint = SourcePoint.Empty;
			try {
				// The text is generated before the deletion because it is read from the
				// references' current ranges. The caret is placed even if an edit fails. If the
				// start point was never set, it stays Empty and PlaceCaret skips it.
				string expansion = GenerateReferences(document, references);
				DeleteReferences(document, references, out startPoint);
				AddTerminatorsIfNeeded(document, startPoint, ref expansion);
				document.InsertText(startPoint, expansion);
			}
			finally {
				PlaceCaret(startPoint);
			}
		}

		/// <summary>
		/// Sorts group.References in place and returns null when nothing moved. Scoping comments to
		/// the group's total range keeps comments outside the group out of the new text. The final
		/// line terminator is dropped because the range ends at the last reference, not at its line
		/// break. Any exception yields null, and that group is then skipped.
		/// </summary>
		static FileChange GetNamespaceGroupChange(TextDocument document, NamespaceReferenceGroup group, NamespaceReferencesSortMode sortMode, bool sortSystemReferences) {
			if (document == null || group == null) return null;
			SourceFile file = document.FileNode;
			if (file == null) return null;
			LanguageElementCollection references = group.References;
			if (references == null || references.Count == 0) return null;
			NamespaceReferenceComparer comparer = new NamespaceReferenceComparer(sortMode);
			comparer.SortSystemReferences = sortSystemReferences;
			if (!SortReferences(references, comparer)) return null;
			try {
				SourceRange totalRange = GetTotalRange(document, references);
				string expansion = GenerateReferences(document, totalRange, references);
				expansion = SolriNex.StrUtil.RemoveLastLineTerminator(expansion);
				return new FileChange(file.FilePath, totalRange, expansion);
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// Formats each recorded range only after every file change has been applied.
		/// </summary>
		static void ApplyChanges(FileChangeCollection changes, ArrayList formatRanges) {
			if (changes == null || changes.Count == 0) return;
			SolriNex.File.ApplyChanges(changes, false);
			for (int i = formatRanges.Count, counter = 0; counter < formatRanges.Count; counter++) {
				FormatRange formatRange = formatRanges[counter] as FormatRange;
				if (formatRange != null)
					formatRange.Format();
			}
		}
		#region Static Members
		/// <summary>
		/// When sortPassedReferences is false, a copy is sorted and the caller's order stays
		/// intact. When it is true, the passed collection is reordered. Fewer than two references
		/// returns false.
		/// </summary>
		public static bool CanSortReferences(LanguageElementCollection references, NamespaceReferencesSortMode sortMode, bool sortSystemReferences, bool sortPassedReferences) {
			if (references == null || references.Count <= 1)
				return false;
			LanguageElementCollection refs;
			if (!sortPassedReferences) {
				refs = new LanguageElementCollection();
				refs.AddRange(references);
			}
			else
				refs = references;
			NamespaceReferenceComparer comparer = new NamespaceReferenceComparer(sortMode);
			comparer.SortSystemReferences = sortSystemReferences;
			return SortReferences(refs, comparer);
		}
		public static void SortReferences(TextDocument document, NamespaceReferencesSortMode sortMode, bool sortSystemReferences) {
			if (document == null || sortMode == NamespaceReferencesSortMode.None)
				return;
			// Reparsing first makes the groups and ranges match the current text.
			SolriNex.Source.ParseIfTextChanged();
			SourceFile file = document.FileNode;
			if (file == null) return;
			NamespaceReferenceGroup[] groups = NamespaceReferencesHelper.GetNamespaceReferenceGroupsFromFile(file);
			if (groups == null || groups.Length == 0)
				return;
			ArrayList formatRanges = new ArrayList();
			FileChangeCollection changes = new FileChangeCollection();
			for (int i = 0; i < groups.Length; i++) {
				NamespaceReferenceGroup group = groups[i];
				FileChange change = GetNamespaceGroupChange(document, group, sortMode, sortSystemReferences);
				if (change != null) {
					changes.Add(change);
					// The format range is recorded from the change's range before any change is
					// applied.
					formatRanges.Add(new FormatRange(document, change.Range));
				}
			}
			ApplyChanges(changes, formatRanges);
		}
		#endregion
	}
}
