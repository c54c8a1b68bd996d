/*
 * Records each document's text insertions and deletions and, when Parse runs, reparses only the
 * parts of the existing syntax tree those edits touch, falling back to a full parse when it
 * cannot. Parse checks whether the tree is usable, finds nodes whose ranges the deletions broke,
 * turns corrupted nodes, deletions and insertions into IncrementalParseArea objects, merges
 * overlapping areas and has each one reparse its span. During a pass, range lookups go through the
 * static _ElementRanges table, which stores each element's range the first time it is read. Any
 * exception or failed validation in the incremental step triggers a full parse. HandleInsertion
 * and HandleDeletion must run as edits happen, before Parse, so the history holds the changes
 * Parse consumes and then clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.SolriNex.Diagnostics.Parser;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace SolnoLia
{
	//
	// The Incremental parser for the Structural Parser
	//

	public class IncrementalParser
	{
		/// <summary>
		/// Static, so it is shared by every instance. Parse sets it true on entry; only the
		/// exception path sets it back to false, and the early full-parse paths leave it true.
		/// </summary>
		private static bool _LastParsingIsIncremental = false;
		/// <summary>
		/// Maps each document to its DocumentHistorySlice of pending edits. GetChangeHistory
		/// creates entries on demand, and every Parse removes the entry once it has handled that
		/// document's edits.
		/// </summary>
		private RangeCollectionDictionary _Changes = new RangeCollectionDictionary();

		public IncrementalParser()
		{
		}

		//
		// Manage document changes
		//

		private DocumentHistorySlice GetChangeHistory(IDocument document)
		{
			// The first access for a document adds an empty slice, so the indexer below always
			// finds a key.
			if(!_Changes.ContainsKey(document))
			{
				DocumentHistorySlice slice = new DocumentHistorySlice();
				_Changes.Add(document, slice);
			}
			return _Changes[document];
		}

		private void ClearChangeHistory(IDocument document)
		{
			// For a document with no recorded history this returns without touching the
			// dictionary.
			if (!_Changes.ContainsKey(document))
				return;
			_Changes.Remove(document);
		}

		private TextRange[] GetDeletions(IDocument document)
		{
			// GetChangeHistory adds an entry when one is missing, so even a read for an unedited
			// document registers that document in _Changes.
			DocumentHistorySlice changes = GetChangeHistory(document);
			if (changes == null)
				return new TextRange[0];
			return changes.GetDeletions();
		}

		private TextRange[] GetInsertions(IDocument document)
		{
			DocumentHistorySlice changes = GetChangeHistory(document);
			if (changes == null)
				return new TextRange[0];
			return changes.GetInsertions();
		}

		private SourceRangeCollection RemoveIntersectedRanges(SourceRangeCollection ranges)
		{
			SourceRangeCollection cleanedRanges = new SourceRangeCollection();
			for (int i=0; i<ranges.Count; i++)
			{
				SourceRange range = ranges[i];
				bool available = true;
				for (int j=0; j<ranges.Count; j++)
				{
					SourceRange nextRange = ranges[j];
					if (nextRange.Equals(range))
						continue;
					if (nextRange.Contains(range))
					{	
						available = false;
						break;
					}
					else 
						if (nextRange.Intersects(range))
						range = SourceRange.Union(nextRange, range);
				}
				if (available && !cleanedRanges.Contains(range))	
					cleanedRanges.Add(range);
			}
			return cleanedRanges;
		}

		private SourceRange GetFirstUnitedRange(SourceRangeCollection changedRanges)
		{
			SourceRange firstRange = changedRanges[0];
			{
				for (int i=0; i<changedRanges.Count; i++)
				{
					SourceRange nextRange = changedRanges[i];
					SourcePoint end = firstRange.Bottom;
					SourcePoint start = nextRange.Top;
					if (end.Line == start.Line)
						firstRange = SourceRange.Union(firstRange, nextRange);
					else if (start.Line == end.Line + 1)
						firstRange = SourceRange.Union(firstRange, nextRange);
					else 
						return firstRange;
				}
				return firstRange;
			}
		}

		private SourceRangeCollection CompressRanges(SourceRangeCollection changedRanges)
		{
			SourceRangeCollection newRanges = new SourceRangeCollection();
			SourceRange firstRange = GetFirstUnitedRange(changedRanges);
			newRanges.Add(firstRange);

			for (int i=0; i<changedRanges.Count; i++)
			{
				SourceRange range = changedRanges[i];
				if (firstRange.Contains(range))	
					continue;	
				if (firstRange.Equals(range))
					continue;
				newRanges.Add(range);
			}
			return newRanges;
		}

		private SourceRangeCollection CombineNearByRanges(SourceRangeCollection changedRanges)
		{
			SourceRangeCollection newRanges = new SourceRangeCollection();
			if (changedRanges.Count < 2)
				return changedRanges;
			int prevCount = changedRanges.Count;
			int currentCount = 0;
			do
			{
				newRanges = CompressRanges(changedRanges);
				currentCount = newRanges.Count;
				changedRanges = newRanges;
				prevCount = currentCount;
			}
			while(currentCount < prevCount);
			return newRanges;
		}

		private SourceRangeCollection SimplifyRanges(SourceRangeCollection ranges)
		{
			ranges = RemoveIntersectedRanges(ranges);
			ranges = CombineNearByRanges(ranges);
			return ranges;
		}

		/// <summary>
		/// Counts a directive as corrupted when its start or end has a line or offset below 1. Only
		/// the direct children of the directive root are checked, and the live Range is read rather
		/// than the cached one. NeedPerformFullParse uses a true result to skip incremental
		/// parsing.
		/// </summary>
		private bool HasCorruptedCompilerDirectives(SourceFile file)
		{
			if (file == null)
				return false;
			CompilerDirective directives = file.CompilerDirectiveRootNode;
			if (directives == null)
				return false;
			foreach (LanguageElement element in directives.Nodes)
			{
				if (RangeIsCorrupted(element.Range))
					return true;
			}
			return false;
		}

		private int GetCompilerDirectiveCount(LanguageElement fileNode)
		{
			SourceFile file = fileNode as SourceFile;
			if (file == null)
				return 0;
			CompilerDirective directives = file.CompilerDirectiveRootNode;
			ElementEnumerable elements = new ElementEnumerable(directives, true);
			int count = 0;
			foreach (LanguageElement element in elements)
				count++;
			return count;
		}
	
		/// <summary>
		/// Detaches every listed element from its parent after reparsing. LiteFile nodes are
		/// skipped because GetParseAreasForCorruptedNodes keeps the file node and only resets its
		/// range to the whole document.
		/// </summary>
		private void RemoveCorruptedNodes(LanguageElementCollection nodes)
		{
			if (nodes == null)
				return;
			foreach (LanguageElement element in nodes)
			{
				if (element != null)
					if (element.ElementType == LanguageElementType.LiteFile)
						continue;
					else
						RemoveElementFromNodes(element);
			}
		}

		/// <summary>
		/// An element that no longer appears in its parent's Nodes is left alone, so a node that
		/// has already been detached is not removed a second time.
		/// </summary>
		private void RemoveElementFromNodes(LanguageElement element)
		{
			if (element == null)
				return;
			LanguageElement parent = element.Parent;
			if (parent == null)
				return;
			if (parent.Nodes.Contains(element))
				parent.RemoveNode(element);
		}

		/// <summary>
		/// All deletions are folded into one range with Union and handed to the source file in a
		/// single RemoveCorruptedRegions call, rather than one call per deletion.
		/// </summary>
		private void RemoveDeletedRegions(LanguageElement fileNode, TextRange[] deletions)
		{
			SourceFile sourceFile = fileNode as SourceFile;
			if (sourceFile == null || deletions == null)
				return;

			SourceRange totalRegion = Union(deletions);
			if (totalRegion.IsEmpty)
				return;
			sourceFile.RemoveCorruptedRegions(totalRegion);
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, this is true when there is no parent at all,
		/// or when the parent is the file node and it starts at or after the change. For example, a
		/// change at (1,1) under a file node that starts at (1,1) requests a full parse.
		/// </summary>
		private bool NeedParseFile(LanguageElement element, SourceRange changedRange)
		{
			return element == null 
				|| element.ElementType == LanguageElementType.LiteFile 
				&& element.Range.Start >= changedRange.Start;
		}

		/// <summary>
		/// File nodes are not given an area; their range is stretched to the whole document. Every
		/// other corrupted node gets one area, bounded by its nearest valid siblings or its
		/// enclosing method. A null or empty collection yields an empty list.
		/// </summary>
		private List<IncrementalParseArea> GetParseAreasForCorruptedNodes(IDocument document, LanguageElementCollection corruptedNodes)
		{
			List<IncrementalParseArea> areas = new List<IncrementalParseArea>();
			if (corruptedNodes == null || corruptedNodes.Count == 0)
				return areas;
			SourceRange updateRange = SourceRange.Empty;
			LanguageElement startNode, endNode, parent;
			int missingStartNodeCount = 0;
			foreach (LanguageElement corruptedNode in corruptedNodes)
			{
				if (corruptedNode.ElementType == LanguageElementType.LiteFile)
				{
					corruptedNode.SetRange(document.Range);
					continue;
				}
				updateRange = SourceRange.Empty;
				missingStartNodeCount = 0;
				updateRange = GetUpdateRangeForCorruptedNode(corruptedNode, out parent, out startNode, out endNode, out missingStartNodeCount);
				areas.Add(new IncrementalParseArea(parent, updateRange, startNode, endNode, missingStartNodeCount));
			}
			return areas;
		}			
		
		/// <summary>
		/// True when the character just left of the range start and the character just right of its
		/// end both trim to nothing, meaning the change is bordered by whitespace or by nothing.
		/// The result is false for non-TextDocument documents, for empty ranges, and for ranges
		/// starting at offset 1 or lower, where no left character exists.
		/// </summary>
		private bool ChangeIsOnSpace(IDocument document, SourceRange range)
		{
			TextDocument textDocument = document as TextDocument;
			if (textDocument == null)
				return false;
			if (range.IsEmpty)
				return false;
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			if (start.Offset <= 1)
				return false;
			string leftString = document.GetText(start.Line, start.Offset - 1, start.Line, start.Offset);
			string rightString = document.GetText(end.Line, end.Offset, end.Line, end.Offset + 1);
			if (leftString != null) 
				leftString = leftString.Trim();
			if (rightString != null)
				rightString = rightString.Trim();
			return (String.IsNullOrEmpty(leftString) && String.IsNullOrEmpty(rightString));
		}
	
		/// <summary>
		/// Returns null when no reparse is needed: for an empty range, or for a whitespace-bordered
		/// change when parseOnSpaces is false. Otherwise it finds the innermost node that holds the
		/// change and then the node whose children must be reparsed. If that node is missing or is
		/// the file node, doFullParse is set instead. GetUpdateRange may swap parentElement for an
		/// enclosing method or property through its ref argument.
		/// </summary>
		private IncrementalParseArea GetParseAreaForCustomeRange(IDocument document, LanguageElement fileNode, SourceRange range, bool parseOnSpaces, out bool doFullParse)
		{
			doFullParse = false;
			if (range.IsEmpty || (!parseOnSpaces && ChangeIsOnSpace(document, range)))
				return null;

			LanguageElement changedElement = GetChangedNode(fileNode, range);
			LanguageElement parentElement = GetParentElementForChange(changedElement, range);
			if (NeedParseFile(parentElement, range))
			{
				doFullParse = true;
				return null;
			}
			else
			{
				LanguageElement startElement, endElement;
				int missingStartNodeCount = 0;
				SourceRange updateRange = GetUpdateRange(ref parentElement, range, out startElement, out endElement, out missingStartNodeCount);
				if (updateRange.IsEmpty)
					return null;
				else
					return new IncrementalParseArea(parentElement, updateRange, startElement, endElement, missingStartNodeCount);
			}
		}

		/// <summary>
		/// doFullParse is overwritten on each call, but the loop returns as soon as one range asks
		/// for a full parse. The list is cleared before that return so the caller never receives a
		/// partial set of areas.
		/// </summary>
		private List<IncrementalParseArea> GetParseAreasForCustomRanges(IDocument document, LanguageElement fileNode, TextRange[] ranges, bool parseOnSpaces, out bool doFullParse)
		{
			doFullParse = false;
			List<IncrementalParseArea> list = new List<IncrementalParseArea>();
			for (int i = 0, count = ranges.Length; i < count; ++i)
			{
				SourceRange currRange = (SourceRange)ranges[i];
				IncrementalParseArea parseArea = GetParseAreaForCustomeRange(document, fileNode, currRange, parseOnSpaces, out doFullParse);
				if (doFullParse)
				{
					list.Clear();
					return list;
				}
				if (parseArea != null)
				{
					list.Add(parseArea);
				}
			}
			return list;
		}

		/// <summary>
		/// Insertions are always parsed, even when bordered by spaces, because parseOnSpaces is
		/// true.
		/// </summary>
		private List<IncrementalParseArea> GetParseAreasForInsertions(IDocument document, LanguageElement fileNode, TextRange[] insertions, out bool doFullParse)
		{
			return GetParseAreasForCustomRanges(document, fileNode, insertions, true, out doFullParse);
		}

		/// <summary>
		/// Deletions bordered on both sides by whitespace produce no area, because parseOnSpaces is
		/// false.
		/// </summary>
		private List<IncrementalParseArea> GetParseAreasForDeletions(IDocument document, LanguageElement fileNode, TextRange[] deletions, out bool doFullParse)
		{
			return GetParseAreasForCustomRanges(document, fileNode, deletions, false, out doFullParse);
		}

		/// <summary>
		/// Returns true when next can be dropped because current now covers it, and false when the
		/// two must stay separate. A null area on either side, or two ranges where one ends before
		/// the other, never merge.
		/// </summary>
		private bool MergeParseAreas(IncrementalParseArea current, IncrementalParseArea next)
		{
			if (current == null || next == null)
				return false;

			SourceRange currRange = current.ParseRange;
			SourceRange nextRange = next.ParseRange;
			LanguageElement currParent = current.Parent;
			LanguageElement nextParent = next.Parent;

			if (currRange.EndsBefore(nextRange) || nextRange.EndsBefore(currRange))
				return false;

			// When current's range already contains next and next's parent lies under current's
			// parent, next is absorbed and current is left unchanged. If the parent test fails,
			// control falls through to the cases below.
			if (currRange.Contains(nextRange))
			{
				if (nextParent.IsParentedBy(currParent))
					return true;
			}

			LanguageElement parent;
			SourceRange range;
			LanguageElement startElement;
			LanguageElement endElement;
			// When next contains current and current's parent lies under next's parent, current
			// takes over all of next's parent, range and boundary nodes.
			if (nextRange.Contains(currRange) && currParent.IsParentedBy(nextParent))
			{
				parent = nextParent; 
				range = nextRange;
				startElement = next.StartRemovingNode;
				endElement = next.EndRemovingNode;
			}
			else
			{
				// Overlapping areas under different parents cannot be joined. The exception
				// reaches Parse's catch block, which then runs a full parse.
				if (current.Parent != next.Parent)
					throw new IncrementalParseFailsException("IncParser detected intersected parse areas in different parents.");
				parent = currParent;
				range = SourceRange.Union(currRange, nextRange);
				// For siblings under one parent, the union keeps the boundary node with the lower
				// start removal index and the one with the higher end removal index. This way the
				// merged area removes every child either area would have removed.
				startElement = (current.StartNodeRemovingIndex < next.StartNodeRemovingIndex) ? current.StartRemovingNode : next.StartRemovingNode;
				endElement = (current.EndNodeRemovingIndex > next.EndNodeRemovingIndex) ? current.EndRemovingNode : next.EndRemovingNode;
			}

			// current is re-initialized in place so that the caller only has to remove next from
			// its list.
			current.Init(parent, range, startElement, endElement);
			return true;
		}

		/// <summary>
		/// Takes the first pending area and tries it against each later one. After a successful
		/// merge, the absorbed area is removed and the grown area, still at index 0, is tried
		/// again, so it can absorb more. An area that merges with nothing moves to the output. Each
		/// pass removes one list entry, so the loop ends.
		/// </summary>
		private List<IncrementalParseArea> CombineParseAreas(List<IncrementalParseArea> deletionParseAreas, List<IncrementalParseArea> insertionParseAreas)
		{
			List<IncrementalParseArea> list = new List<IncrementalParseArea>();

			list.AddRange(deletionParseAreas);
			list.AddRange(insertionParseAreas);

			List<IncrementalParseArea> newAreas = new List<IncrementalParseArea>();

			while (list.Count > 0)
			{
				IncrementalParseArea current = list[0];
				bool merged = false;
				for (int i = 1; i < list.Count; ++i)
				{
					IncrementalParseArea next = list[i];
					if (MergeParseAreas(current, next))
					{
						merged = true;
						list.RemoveAt(i);
						break;
					}
				}
				if (!merged)
				{
					list.RemoveAt(0);
					newAreas.Add(current);
				}
			}

			return newAreas;
		}

		private void LogParseException(string messageText)
		{
			Log.SendErrorWithStackTrace(messageText);
		}

		/// <summary>
		/// Builds a text listing of the pending edits for test messages, and must run before the
		/// history is cleared. Deletions are listed by range only; for insertions the text
		/// currently in the document at that range is included.
		/// </summary>
		private string SaveChangesInfo(IDocument document)
		{
			string info = String.Empty;
			if (document == null)
				return info;
			TextRange[] deletions = GetDeletions(document);
			TextRange[] insertions = GetInsertions(document);
			if (deletions != null)
			{
				for (int i = 0; i < deletions.Length; ++i)
				{
					info += String.Format("Deletion in range {0} \r\n", deletions[i]);
				}
			}
			if (insertions != null)
			{
				for (int i = 0; i < insertions.Length; ++i)
				{
					SourceRange range = (SourceRange)insertions[i];
					info += String.Format("Insertion in range {0}, text: {1} \r\n", range, document.GetText(range));
				}
			}
			return info;
		}

		/// <summary>
		/// Clones the incrementally built tree, runs a full parse, clones again, and compares the
		/// children of both clones with LiteComparer. The first clone is needed so the incremental
		/// result is still available after FullParse. The document ends up in its full-parsed
		/// state, and any mismatch is shown in a message box together with the edit listing.
		/// </summary>
		private void CheckIncParserResult(IDocument document, string changesInfo)
		{
			LanguageElement incrementalTree = document.FileNode.Clone() as LanguageElement;
			NodeList incrementalNodes = incrementalTree.Nodes;
			document.FullParse();
			LanguageElement fullTree = document.FileNode.Clone() as LanguageElement;
			NodeList fullNodes = fullTree.Nodes;
			string result;
			if (!LiteComparer.Compare(fullNodes, incrementalNodes, out result))
			{
				if (!String.IsNullOrEmpty(changesInfo))
					result = changesInfo + "\r\n" + result;
				MessageBox.Show(result);
			}
		}

		/// <summary>
		/// After the full parse, the change history and the range cache are cleared so the next
		/// Parse starts only from edits made after this one.
		/// </summary>
		private void PerformFullParse(IDocument document)
		{
			if (document == null)
				return;
			document.FullParse();
			ClearChangeHistory(document);
			_ElementRanges.Clear();
		}

		//
		// Interface with CR IncrementalParserManager
		//

		public void RemoveDocument(IDocument textDocument)
		{
		}

		public void RemoveDocumentIfEmpty(IDocument document)
		{
		}

		public void TextChanged()
		{
		}

		public void CleanUpInternalData(AfterParseEventArgs e)
		{
		}

		public void DocumentClosing(IDocument document)
		{
		}

		/// <summary>
		/// Adds one insertion to the document's pending history. Null documents and empty ranges
		/// are ignored, and the SourceRange is converted to the TextRange type the slice stores.
		/// </summary>
		public void HandleInsertion(IDocument document, SourceRange insertion)
		{
			if (document == null || insertion.IsEmpty)
				return;
			DocumentHistorySlice slice = GetChangeHistory(document);
			if (slice == null)
				return;
			slice.Insert((TextRange)insertion);
		}

		/// <summary>
		/// Adds one deletion to the history in the same way, with the same null and empty-range
		/// guards.
		/// </summary>
		public void HandleDeletion(IDocument document, SourceRange deletion)
		{
			if (document == null || deletion.IsEmpty)
				return;
			DocumentHistorySlice slice = GetChangeHistory(document);
			if (slice == null)
				return;
			slice.Delete((TextRange)deletion);
		}
		
		/// <summary>
		/// The incremental step needs an existing, well-formed tree to anchor on. A null document,
		/// a missing or childless file node, corrupted directive ranges, or a previous parse that
		/// did not reach end of file all force a full parse.
		/// </summary>
		private bool NeedPerformFullParse(IDocument document)
		{
			if (document == null)
				return true;
			LanguageElement element = document.FileNode;
			if (element == null 
				|| element.NodeCount == 0) 
				return true;
			bool hasCorruptedDirectives = HasCorruptedCompilerDirectives(element as SourceFile);
			if (hasCorruptedDirectives)
				return true;
			if (!document.Parser.LastParsingHasEOF)
				return true;
			return false;
		}

		public void Parse(IDocument document)
		{
			_LastParsingIsIncremental = true;

			if (NeedPerformFullParse(document))
			{
				PerformFullParse(document);
				return;
			}

			// The cache is emptied before any range is read, so this pass records ranges from the
			// tree as it stands after the edits and before any reparse.
			_ElementRanges.Clear();
			LanguageElement fileNode = document.FileNode;
			// In testing mode the edit listing is captured now, because the history is cleared at
			// the end of Parse.
			string changesInfo = "";
			if (Testing)
				changesInfo = SaveChangesInfo(document);
			TextRange[] deletions = GetDeletions(document);
			bool doFullParse;
			bool deletionFullParse = false;
			// When deletions broke node ranges, the areas come from those nodes, the deletion
			// ranges are not processed separately, and deletionFullParse stays false.
			LanguageElementCollection corruptedNodes = GetCorruptedNodes(fileNode, deletions);
			List<IncrementalParseArea> deletionAreas = null;
			if (corruptedNodes != null && corruptedNodes.Count > 0)
				deletionAreas = GetParseAreasForCorruptedNodes(document, corruptedNodes);
			else
				deletionAreas = GetParseAreasForDeletions(document, fileNode, deletions, out deletionFullParse);
			// A full-parse request from either the deletion pass or the insertion pass reaches
			// the check below.
			TextRange[] insertions = GetInsertions(document);
			List<IncrementalParseArea> insertionAreas = GetParseAreasForInsertions(document, fileNode, insertions, out doFullParse);
			// On this path the areas already computed are discarded, and the history and cache are
			// cleared exactly as in PerformFullParse.
			if (doFullParse || deletionFullParse)
			{
				document.FullParse();
				ClearChangeHistory(document);
				_ElementRanges.Clear();
				return;
			}

			try
			{
				// Areas are merged before the tree changes, because merging compares the parents
				// and child removal indexes of the current tree.
				List<IncrementalParseArea> parseAreas = CombineParseAreas(deletionAreas, insertionAreas);
				TextDocument textDocument = document as TextDocument;
				// The model cache is notified before any node is removed or reparsed.
				if (textDocument != null)
					textDocument.SourceModelCache.OnAboutToIncrementalParse();
				// The deleted spans are removed from the source file before the areas are
				// reparsed.
				RemoveDeletedRegions(fileNode, deletions);
				// Parsing
				foreach (IncrementalParseArea parseArea in parseAreas)
					parseArea.Parse(document, _ElementRanges);

				SourceRange newFileNodeRange = new SourceRange(1, 1, document.Range.End.Line, document.Range.End.Offset + 1);
				if (newFileNodeRange != fileNode.Range)
				{
					fileNode.ClearHistory();
					fileNode.SetRange(newFileNodeRange);
				}
				// Corrupted nodes stay in the tree until their areas have been parsed, and are
				// detached only afterwards.
				RemoveCorruptedNodes(corruptedNodes);

				// Each area checks its own result against the shared range cache. The first
				// failure throws, which sends control to the full-parse fallback below.
				foreach (IncrementalParseArea parseArea in parseAreas)
					if (parseArea.HasParseErrors(_ElementRanges))
						throw new IncrementalParseFailsException("Parse result validation fails");

				if (Testing)
					CheckIncParserResult(document, changesInfo);
			}
			catch (Exception ex)
			{
				// Any exception from merging, reparsing or validation ends up here, and the
				// document is fully reparsed so the tree is rebuilt in full.
				Log.SendException("Incremental parser fails, performing full parse", ex);
				_LastParsingIsIncremental = false;
				document.FullParse();
				if (Testing)
					MessageBox.Show("Full parse was done");
			}
			// The history and the cache are cleared on both the incremental and the fallback
			// paths.
			ClearChangeHistory(document);
			_ElementRanges.Clear();
		}

		//
		// My API
		//

		public static bool LastParsingIsIncremental
		{
			get { return _LastParsingIsIncremental; }
		}

		/// <summary>
		/// Climbs past detail nodes to the first ancestor, or the element itself, that is not a
		/// detail node. Returns null if the chain runs out first.
		/// </summary>
		static private LanguageElement GetValidParent(LanguageElement parentElement)
		{
			if (parentElement == null)
				return null;
			LanguageElement element = parentElement;
			while (element != null && element.IsDetailNode)
				element = element.Parent;
			return element;
		}

		static SourceRange GetCommonRange(IList list, int startIndex, int endIndex)
		{
			if (list == null || startIndex < 0 || endIndex < 0)
				return SourceRange.Empty;
			SourcePoint startPoint = SourcePoint.Empty;
			int i = startIndex;
			for (; i <= endIndex; i++)
			{
				LanguageElement element = list[i] as LanguageElement;
				if (element == null)
					continue;
				SourceRange range = GetRange(element);
				if (IsCorruptedRange(range))
					continue;
				startPoint = range.Start;
				break;
			}
			SourcePoint endPoint = SourcePoint.Empty;
			for (int j = endIndex; j >= startIndex; j--)
			{
				LanguageElement element = list[j] as LanguageElement;
				if (element == null)
					continue;
				SourceRange range = GetRange(element);
				if (IsCorruptedRange(range))
					continue;
				endPoint = range.End;
				break;
			}
			if (startPoint.IsEmpty || endPoint.IsEmpty)
				return SourceRange.Empty;
			return new SourceRange(startPoint, endPoint);
		}
	
		/// <summary>
		/// For a delimited block, the content span runs from the end of the opening delimiter to
		/// the start of the closing one for braces. For other block types it runs from the start of
		/// BlockRange to the start of the closing delimiter. If that span is corrupted,
		/// BlockCodeRange is used, and after that the element's own range. Elements that are not
		/// blocks return their cached range.
		/// </summary>
		static private SourceRange GetContentRange(LanguageElement parent)
		{
			DelimiterCapableBlock scopeBlock = parent as DelimiterCapableBlock;
			if (scopeBlock == null)
				return GetRange(parent);
			SourceRange range = new SourceRange(scopeBlock.BlockStart.End, scopeBlock.BlockEnd.Start);
			if (scopeBlock.BlockType != DelimiterBlockType.Brace)
				range = new SourceRange(scopeBlock.BlockRange.Start, scopeBlock.BlockEnd.Start);
			if (IsCorruptedRange(range))
				range = scopeBlock.BlockCodeRange;
			if (IsCorruptedRange(range))
				range = GetRange(parent);
			return range;
		}

		static private bool IsBadPoint(SourcePoint point)
		{
			return point.Line < 1 || point.Offset < 1;
		}

		/// <summary>
		/// A depth-first walk that collects nodes the deletion broke. A node with a bad range is
		/// added without descending into it. A node the deletion does not overlap is skipped, and
		/// if it starts after the deletion ends, aborted stops the whole walk. A node whose header
		/// holds the deletion start is added whole; otherwise the walk descends into its children.
		/// </summary>
		static private void CheckForCorruption(LanguageElementCollection corruptedElements, LanguageElement element,
			SourceRange deletion, ref bool aborted)
		{
			if (aborted || element == null || corruptedElements.Contains(element))
				return;
			SourceRange range = GetRange(element);
			if (IsCorruptedRange(range))
			{
				corruptedElements.Add(element);
				return;
			}
			if (!IsAffectedByChange(range, deletion))
			{
				if (range.Start > deletion.End)
					aborted = true;
				return;
			}
			bool signatureIsCorrupted = SignatureIsCorrupted(deletion.Start, element);
			if (signatureIsCorrupted)
			{
				corruptedElements.Add(element);
				return;
			}
			CheckForCoruptionInList(corruptedElements, element.Nodes, deletion, ref aborted);
		}

		/// <summary>
		/// True when the point lies inside the element's range but not inside its delimited block
		/// and not past its first child. That means it falls in the header part before the body.
		/// </summary>
		static private bool SignatureIsCorrupted(SourcePoint deletionStart, LanguageElement element)
		{
			return GetRange(element).Contains(deletionStart) &&
				!DeletionIsInsideNodes(element, deletionStart);
		}

		/// <summary>
		/// Begins at the last valid child that ends at or before the deletion start, or at child 0
		/// if there is none, so earlier children are not visited. It then scans forward until a
		/// child starting past the deletion sets aborted.
		/// </summary>
		static private void CheckForCoruptionInList(LanguageElementCollection corruptedElements, IList nodes, SourceRange 
			deletion, ref bool aborted)
		{
			if (nodes == null || nodes.Count == 0)
				return;
			int index = GetNodeIndexBeforePoint(nodes, deletion.Start, false);
			if (index < 0)
				index = 0;
			for (int i = nodes.Count; index < i; ++index)
			{	
				CheckForCorruption(corruptedElements, nodes[index] as LanguageElement, deletion, ref aborted);
				if (aborted)
					return;
			}
		}

		static private void CollectCorruptedNodes(LanguageElementCollection corruptedNodes,
			LanguageElement rootNode, TextRange[] deletions)
		{
			// The deletions are folded into one range so the tree is walked only once.
			SourceRange totalDeletion = Union(deletions);
			if (totalDeletion.IsEmpty)
				return;
			bool aborted = false;	// Aborted if beyond deletion is found, no sence to continue search
			CheckForCorruption(corruptedNodes, rootNode, totalDeletion, ref aborted);
		}

		/// <summary>
		/// Uses the same starting index as the corruption scan and returns the first match found in
		/// any child's subtree.
		/// </summary>
		static private LanguageElement GetChangedNodeInList(IList nodes, SourceRange change, ref bool aborted)
		{
			if (nodes == null || nodes.Count == 0)
				return null;
			int index = GetNodeIndexBeforePoint(nodes, change.Start, false);
			if (index < 0)
				index = 0;
			for (int i = nodes.Count; index < i; ++index)
			{
				LanguageElement element = GetChangedNode(nodes[index]  as LanguageElement, change, ref aborted);
				if (element != null)
					return element;
				else if (aborted)
					break;
			}
			return null;
		}

		/// <summary>
		/// Returns the deepest element whose range fully contains the change. The element itself is
		/// returned when the change starts in its header or when no child contains the change.
		/// Elements with corrupted ranges yield null, and an element starting past the change end
		/// sets aborted.
		/// </summary>
		static private LanguageElement GetChangedNode(LanguageElement element, SourceRange change, ref bool aborted)
		{
			if (element == null || aborted)
				return null;
			SourceRange range = GetRange(element);
			if (IsCorruptedRange(range))
				return null;
			if (!range.Contains(change))
			{
				if (range.Start > change.End)
					aborted = true;
				return null;
			}
			bool signatureIsCorrupted = SignatureIsCorrupted(change.Start, element);
			if (signatureIsCorrupted)
				return element;
			LanguageElement scopeElement = GetChangedNodeInList(element.Nodes, change, ref aborted);
			if (scopeElement != null)
				return scopeElement;
			return element;
		}

		static private LanguageElement GetChangedNode_Old(LanguageElement scope, SourceRange change, 
			ref bool aborted)
		{
			if (scope == null || aborted)
				return null;
			SourceRange range = GetRange(scope);
			if (!range.Contains(change))
			{
				if (scope.ElementType == LanguageElementType.LiteFile)
					return scope;
				if (range.Start > change.End)
					aborted = true;
				return null;
			}
			return 
				GetNode(scope, 
					(list, startIndex, endIndex) =>
					{
						SourceRange commonRange = GetCommonRange(list, startIndex, endIndex);
				        return !commonRange.IsEmpty && commonRange.Contains(change);
					}
				);
		}

		static private LanguageElement GetDeletionHolder(LanguageElement rootNode, 
			SourceRange deletion, out bool holderIsCorrupted)
		{
			holderIsCorrupted = false;
			LanguageElement startCorruptedElement = GetValidParent(rootNode.GetNodeAt(deletion.Start));
			LanguageElement endCorruptedElement = GetValidParent(rootNode.GetNodeAt(deletion.End));
			if(startCorruptedElement == null)
			{
				return rootNode;
			}
			if (startCorruptedElement == endCorruptedElement ||
				!NextSiblingIsCorrupted(startCorruptedElement))
			{
				holderIsCorrupted = !DeletionIsInsideNodes(startCorruptedElement, deletion.Start);
				return startCorruptedElement;
			}
			else
			{
				return GetValidParent(startCorruptedElement.Parent);
			}
		}

		static private bool NextSiblingIsCorrupted(LanguageElement deletionStart)
		{
			LanguageElement nextSibling = deletionStart.NextSibling;
			if (nextSibling == null)
				return false;
			else if (IsCorruptedNode(nextSibling) || 
				IsDeletedNode(nextSibling))
				return true;
			else
				return false;
		}

		static private bool RangeIsCorrupted(SourceRange range)
		{
			return IsBadPoint(range.Start) || IsBadPoint(range.End);
		}

		static private bool RangeIsDeleted(SourceRange range)
		{
			return IsBadPoint(range.Start) && IsBadPoint(range.End);
		}

		static private bool DeletionIsInsideNodes(LanguageElement scope, SourcePoint deletion)
		{
			if (scope.ElementType == LanguageElementType.LiteFile)
				return true;
			DelimiterCapableBlock scopeBlock = scope as DelimiterCapableBlock;
			SourceRange scopeRange = 
				(scopeBlock != null && scopeBlock.HasDelimitedBlock) 
					? scopeBlock.BlockRange 
					: SourceRange.Empty;
			if (scopeRange.IsEmpty || RangeIsCorrupted(scopeRange))
				return false;
			if (scopeRange.Contains(deletion))
				return true;
			if (scope.NodeCount == 0)
				return false;
			LanguageElement node = scope.Nodes[0] as LanguageElement;
			SourceRange nodeRange = GetRange(node);
			if (deletion > nodeRange.Start)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Skips siblings with corrupted ranges and, unless checkSupportElements is set,
		/// SupportElement siblings. Returns null when none remain.
		/// </summary>
		static private LanguageElement GetNextNonCorruptedSibling(LanguageElement element, 
			bool checkSupportElements)
		{
			LanguageElement result = element.NextSibling;
			while (result != null && (IsCorruptedNode(result) ||
				(!checkSupportElements && result is SupportElement)))
				result = result.NextSibling;
			return result;
		}

		static private LanguageElement GetPreviousNonCorruptedSibling(LanguageElement element, 
			bool checkSupportElements)
		{
			LanguageElement result = element.PreviousSibling;
			while (result != null && (IsCorruptedNode(result) ||
				(!checkSupportElements && result is SupportElement)))
				result = result.PreviousSibling;
			return result;
		}

		static private int GetIndex(IList nodes, NodesCheck check)
		{
			if (nodes == null || nodes.Count == 0)
				return -1;
			return GetIndex(nodes, 0, nodes.Count - 1, check);
		}

		/// <summary>
		/// Bisects the index range with the check. It recurses into whichever half matches, and
		/// otherwise returns mid when the pair straddling mid matches. With 8 nodes and a point in
		/// node 5: 0..3 fails, 4..7 matches, then 4..5 matches, then 4..4 fails and 5..5 matches,
		/// giving 5. A point in the gap after node 3 fails both halves, but the pair 3..4 matches,
		/// so the result is 3.
		/// </summary>
		static private int GetIndex(IList nodes, int startIndex, int endIndex, NodesCheck check)
		{
			if (startIndex == endIndex)
			{
				if (check(nodes, startIndex, endIndex))
					return startIndex;
				else
					return -1;
			}
			int mid = startIndex + (endIndex - startIndex) / 2;
			if (check(nodes, startIndex, mid))
				return GetIndex(nodes, startIndex, mid, check);
			if (check(nodes, mid + 1, endIndex))
				return GetIndex(nodes, mid + 1, endIndex, check);
			if (check(nodes, mid, mid + 1))
				return mid;
			return -1;
		}

		/// <summary>
		/// The span runs from the start of the first element to the end of the last. A bad point on
		/// either end counts as a match, so bisection steers into halves that contain corrupted
		/// nodes.
		/// </summary>
		static private int GetIndex(IList nodes, SourcePoint point)
		{
			if (nodes == null || nodes.Count == 0)
				return -1;		
			return GetIndex(nodes,
				(list, startIndex, endIndex) =>
				{
					LanguageElement startElement = list[startIndex] as LanguageElement;
					LanguageElement endElement = list[endIndex] as LanguageElement;
					SourceRange startRange = GetRange(startElement);
					SourceRange endRange = GetRange(endElement);
					SourceRange range = new SourceRange(startRange.Start, endRange.End);
					if (IsBadPoint(range.Start) || IsBadPoint(range.End))
						return true;
					return !range.IsEmpty && range.Contains(point);
				}
			);
		}	

		/// <summary>
		/// When bisection finds nothing, the last child is used if it ends at or before the point;
		/// otherwise the result is -1. From the found index it walks backward to the first child
		/// that is not corrupted, not a skipped SupportElement, and ends at or before the point.
		/// That test reads the live Range.
		/// </summary>
		static private int GetNodeIndexBeforePoint(IList nodes, SourcePoint point, bool checkSupportElements)
		{
			if (nodes == null || nodes.Count == 0)
				return -1;
			int index = GetIndex(nodes, point);
			if (index < 0)
			{
				int lastIndex = nodes.Count - 1;
				LanguageElement element = nodes[lastIndex] as LanguageElement;
				SourceRange range = GetRange(element);
				if (range.End <= point)
					index = lastIndex;
				else
					return -1;
			}
			LanguageElement rootElement = nodes[index] as LanguageElement;
			if (rootElement == null)
				return -1;
			while (index >= 0)
			{
				LanguageElement scopeElement = nodes[index] as LanguageElement;
				if (scopeElement == null || (!checkSupportElements && scopeElement is SupportElement))
				{
					index--;
					continue;
				}
				if (!IsCorruptedNode(scopeElement) && scopeElement.Range.End <= point)
					return index;
				else
				{
					index--;
					continue;
				}
			}
			return -1;
		}		

		/// <summary>
		/// The mirror of GetNodeIndexBeforePoint. The fallback is the first child if it starts at
		/// or after the point, and the walk goes forward to the first valid child that starts at or
		/// after the point.
		/// </summary>
		static private int GetNodeIndexAfterPoint(IList nodes, SourcePoint point, bool checkSupportElements)
		{
			if (nodes == null || nodes.Count == 0)
				return -1;
			int index = GetIndex(nodes, point);
			if (index < 0)
			{
				LanguageElement element = nodes[0] as LanguageElement;
				if (GetRange(element).Start >= point)
					index = 0;
				else
					return -1;
			}
			LanguageElement rootElement = nodes[index] as LanguageElement;
			if (rootElement == null)
				return -1;
			int lastIndex = nodes.Count;
			while (index <= lastIndex - 1)
			{
				LanguageElement scopeElement = nodes[index] as LanguageElement;
				if (scopeElement == null || (!checkSupportElements && scopeElement is SupportElement))
				{							 
					index++;
					continue;
				}
				if (!IsCorruptedNode(scopeElement) && scopeElement.Range.Start >= point)
					return index;
				else
				{
					index++;
					continue;
				}
			}
			return -1;
		}		

		static private LanguageElement GetNode(LanguageElement scope, NodesCheck check)
		{
			if (scope == null)
				return null;
			NodeList nodes = scope.Nodes;
			if (nodes == null)
				return scope;
			int commonIndex = GetIndex(nodes, check);
		  if (commonIndex < 0)
				return scope;
			return GetNode(scope.Nodes[commonIndex] as LanguageElement, check);
		}

		/// <summary>
		/// Returns the child just before the point, or null when the parent is null or no child
		/// qualifies.
		/// </summary>
		static private LanguageElement GetPreviousNode(LanguageElement parent, SourcePoint point,
			bool checkSupportElements)
		{
			if (parent == null)
				return null;
			IList nodes = parent.Nodes;
			int index = GetNodeIndexBeforePoint(nodes, point, checkSupportElements);
			if (index < 0)
				return null;
			return nodes[index] as LanguageElement;
		}

		/// <summary>
		/// Returns the child just after the point, with the same null cases.
		/// </summary>
		static private LanguageElement GetNextNode(LanguageElement parent, SourcePoint point, 
			bool checkSupportElements)
		{
			if (parent == null)
				return null;
			IList nodes = parent.Nodes;
			int index = GetNodeIndexAfterPoint(nodes, point, checkSupportElements);
			if (index < 0)
				return null;
			return nodes[index] as LanguageElement;
		}
		
		static private SourceRange GetRange(LanguageElement element)
		{
			return GetRange(_ElementRanges, element);
		}

		/// <summary>
		/// The first lookup for an element stores its range, and later lookups return that stored
		/// value instead of rereading the element. A null table reads the live range, and a null
		/// element gives an empty range.
		/// </summary>
		static public SourceRange GetRange(Hashtable elementRanges, LanguageElement element)
		{
			if (element == null)
				return SourceRange.Empty;
			if (elementRanges == null)
				return element.Range;
			object obj = elementRanges[element];
			if (obj != null)
				return (SourceRange)obj;
			SourceRange range = element.Range;
			elementRanges.Add(element, range);
			return range;
		}

		/// <summary>
		/// Folds the ranges left to right with SourceRange.Union. A null or empty array yields an
		/// empty range.
		/// </summary>
		static public SourceRange Union(TextRange[] ranges)
		{
			if (ranges == null || ranges.Length == 0)
				return SourceRange.Empty;
			SourceRange total = (SourceRange)ranges[0];
			for (int i = 1; i < ranges.Length; i++)
			{
				total = SourceRange.Union(total, (SourceRange)ranges[i]);
			}
			return total;
		}

		/// <summary>
		/// Deleted means both ends are bad, while corrupted means either end is bad, so every
		/// deleted node also counts as corrupted.
		/// </summary>
		static public bool IsDeletedNode(LanguageElement element)
		{
			if (element == null)
				return false;
			SourceRange range = GetRange(element);
			return IsBadPoint(range.Start) && IsBadPoint(range.End);
		}

		static public bool IsCorruptedRange(SourceRange range)
		{
			return IsBadPoint(range.Start) || IsBadPoint(range.End);
		}

		static public bool IsCorruptedNode(LanguageElement element)
		{
			if (element == null)
				return false;
			SourceRange range = GetRange(element);
			return IsCorruptedRange(range);
		}

		/// <summary>
		/// The comparison is inclusive, so touching ranges count as affected. A change ending at
		/// (5,1) affects a range that starts at (5,1).
		/// </summary>
		static public bool IsAffectedByChange(SourceRange range, SourceRange change)
		{
			if (range.IsEmpty || change.IsEmpty)
				return false;
			return change.End >= range.Start
				&& change.Start <= range.End;
		}

		/// <summary>
		/// Returns null for a null root, and otherwise a collection that may be empty. Parse
		/// handles both cases.
		/// </summary>
		static public LanguageElementCollection GetCorruptedNodes(LanguageElement rootNode, TextRange[] deletions)
		{
			if (rootNode == null)
				return null;
			LanguageElementCollection corruptedNodes = new LanguageElementCollection();
			CollectCorruptedNodes(corruptedNodes, rootNode, deletions);
			return corruptedNodes;
		}

		static public LanguageElement GetChangedNode(LanguageElement scope, SourceRange change)
		{
			bool aborted = false;
			return GetChangedNode(scope, change, ref aborted);
		}

		/// <summary>
		/// A source file is its own parent. A block whose valid delimited range contains the change
		/// becomes the parent itself, because the change lies within its body. Otherwise the
		/// element's own parent is used, lifted past detail nodes.
		/// </summary>
		static public LanguageElement GetParentElementForChange(LanguageElement changedElement, SourceRange changeRange)
		{
			if (changedElement == null)
				return null;
			if (changedElement is SourceFile)
				return changedElement;
			LanguageElement parentElement = changedElement.Parent;
			DelimiterCapableBlock changedBlock = changedElement as DelimiterCapableBlock;
			if (changedBlock != null && !RangeIsCorrupted(changedBlock.BlockRange))
			{
				if (changedBlock.BlockRange.Contains(changeRange))
					parentElement = changedElement;
			}
			return GetValidParent(parentElement);
		}

		static public int GetFirstRemovingNode(LanguageElement parent, SourceRange updateRange)
		{
			int nodeCount = parent.NodeCount;
			if (nodeCount == 0)
				return nodeCount;
			LanguageElement firstNode = parent.Nodes[0] as LanguageElement;
			if (updateRange.End <= firstNode.Range.Start)
				return nodeCount;
			if (updateRange.Start <= firstNode.Range.Start)
				return 0;
			SourceRange testRange = SourceRange.Empty;
			SourceRange currNodeRange = SourceRange.Empty;
			SourceRange prevNodeRange = SourceRange.Empty;
			LanguageElement currNode = null;
			LanguageElement prevNode = null;
			for (int i = 1; i < nodeCount; ++i)
			{
				currNode = parent.Nodes[i] as LanguageElement;
				prevNode = parent.Nodes[i - 1] as LanguageElement;
				currNodeRange = GetRange(currNode);
				prevNodeRange = GetRange(prevNode);
				testRange = new SourceRange(prevNodeRange.Start, currNodeRange.Start);
				if (testRange.Contains(updateRange))
					return nodeCount;
				if (testRange.Contains(updateRange.Start))
					return i;
			}
			return nodeCount;
		}

		/// <summary>
		/// The mirror for the last child. An update starting after the last child ends gives
		/// nodeCount, one reaching past it gives nodeCount-1, and one ending within the first child
		/// gives 0. Otherwise it returns the first i whose span, from child i-1's start to child
		/// i's end, holds the update end.
		/// </summary>
		static public int GetLastRemovingNode(LanguageElement parent, SourceRange updateRange)
		{
			int nodeCount = parent.NodeCount;
			if (nodeCount == 0)
				return nodeCount;
			LanguageElement lastNode = parent.Nodes[nodeCount - 1] as LanguageElement;
			if (updateRange.Start >= lastNode.Range.End)
				return nodeCount;
			if (updateRange.End >= lastNode.Range.End)
				return nodeCount - 1;
			LanguageElement firstNode = parent.Nodes[0] as LanguageElement;
			if (updateRange.End <= firstNode.Range.End)
				return 0;
			SourceRange testRange = SourceRange.Empty;
			SourceRange currNodeRange = SourceRange.Empty;
			SourceRange prevNodeRange = SourceRange.Empty;
			LanguageElement currNode = null;
			LanguageElement prevNode = null;
			for (int i = 1; i < nodeCount; ++i)
			{
				currNode = parent.Nodes[i] as LanguageElement;
				prevNode = parent.Nodes[i - 1] as LanguageElement;
				currNodeRange = currNode.Range;
				prevNodeRange = prevNode.Range;
				testRange = new SourceRange(prevNodeRange.Start, currNodeRange.End);
				if (testRange.Contains(updateRange))
					return i;
				if (testRange.Contains(updateRange.End))
					return i;
			}
			return nodeCount;
		}

		/// <summary>
		/// With checkScope set, the scope itself counts when it is a method or property; otherwise
		/// the search starts at its parent.
		/// </summary>
		static private DelimiterCapableBlock GetParentMethodOrProperty(LanguageElement scope, bool checkScope)
		{
			if (checkScope)
			{
				if (scope is Method || scope is Property)
					return scope as DelimiterCapableBlock;
			}
			for (LanguageElement element = scope.Parent; element != null; element = element.Parent)
			{
				if (element is Method || element is Property)
					return element as DelimiterCapableBlock;
			}
			return null;
		}

		/// <summary>
		/// Members with an empty code range or more than 300 lines are not reparsed whole. A
		/// 301-line body falls back to child-level ranges.
		/// </summary>
		static private bool MemberIsComplex(DelimiterCapableBlock member)
		{
			if (member == null)
				return false;
			SourceRange range = member.BlockCodeRange;
			return range.IsEmpty || range.LineCount > 300;
		}

		/// <summary>
		/// For void methods, the boundary nodes are the first and last children lying fully inside
		/// the content range, and missingStartNodeCount counts the leading children skipped. For
		/// other members they are simply the first and last children, with no count.
		/// </summary>
		static private SourceRange GetUpdateRangeForMemberContent(LanguageElement member, out LanguageElement startNode,
			out LanguageElement endNode, out int missingStartNodeCount)
		{
			SourceRange range = GetContentRange(member);
			Method method = member as Method;
			missingStartNodeCount = 0;
			if (method != null && method.MethodType == MethodTypeEnum.Void)
			{
				startNode = GetFirstNodeInRange(member, range, out missingStartNodeCount);
				endNode = GetLastNodeInRange(member, range);
			}
			else
			{
				int nodeCount = member.NodeCount;
				startNode = nodeCount == 0 ? null : member.Nodes[0] as LanguageElement;
				endNode = nodeCount == 0 ? null : member.Nodes[nodeCount - 1] as LanguageElement;
			}
			return range;
		}

		static private bool IsNodeInRange(LanguageElement node, SourceRange range)
		{
			SourceRange nodeRange = GetRange(node);
			if (nodeRange.IsEmpty || !range.Contains(nodeRange))
				return false;
			return true;
		}

		static public LanguageElement GetLastNodeInRange(LanguageElement member, SourceRange range)
		{
			if (member == null || range.IsEmpty)
				return null;
			int nodeCount = member.NodeCount;
			if (nodeCount == 0)
				return null;
			for (int i = nodeCount - 1; i >= 0; --i)
			{
				LanguageElement node = member.Nodes[i] as LanguageElement;
				if (IsNodeInRange(node, range))
					return node;
			}
			return null;
		}

		/// <summary>
		/// missingStartNodeCount ends equal to the returned child's index, or equal to nodeCount
		/// when no child is in range and null is returned.
		/// </summary>
		static public LanguageElement GetFirstNodeInRange(LanguageElement member, SourceRange range, 
			out int missingStartNodeCount)
		{
			missingStartNodeCount = 0;
			if (member == null || range.IsEmpty)
				return null;
			int nodeCount = member.NodeCount;
			if (nodeCount == 0)
				return null;
			for (int i = 0; i < nodeCount; ++i)
			{
				LanguageElement node = member.Nodes[i] as LanguageElement;
				if (IsNodeInRange(node, range))
					return node;
				missingStartNodeCount++;
			}
			return null;
		}

		/// <summary>
		/// When the scope sits in a method or property that is not too large, that member replaces
		/// scope through the ref argument and its whole content is reparsed. Otherwise the range
		/// starts at the content start, or at the previous valid child before the change widened to
		/// its full enclosing block such as a switch. It ends at the content end, or at the end of
		/// the next valid child after the change.
		/// </summary>
		static public SourceRange GetUpdateRange(ref LanguageElement scope, SourceRange changeRange,
			out LanguageElement startNode, out LanguageElement endNode, 
			out int missingStartNodeCount)
		{
			startNode = null;
			endNode = null;
			missingStartNodeCount = 0;
			if (scope == null)
				return SourceRange.Empty;

			// If the scope is inside a method then parsing the whole method will be faster
			DelimiterCapableBlock parentBlock = GetParentMethodOrProperty(scope, true);
			if (parentBlock != null && !MemberIsComplex(parentBlock))
			{
				scope = parentBlock;
				return GetUpdateRangeForMemberContent(parentBlock, out startNode, out endNode, out missingStartNodeCount);
			}

			// First, find the update range and parent node in this range,
			// that will be able to change or create a new biggest node
			SourceRange range = GetContentRange(scope);
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			BlockElements elementToParse = BlockElements.Scope | BlockElements.ScopeStatement |
												BlockElements.Statement;
			startNode = GetPreviousNode(scope, changeRange.Start, false);
			if (startNode != null)
			{
				SourceRange startNodeRange = GetRange(startNode);
				start = startNodeRange.Start;

				// Begin node can be in switch block - need get the whole switch block
				LanguageElement fullStartNode;
				LanguageElement prevElement;
				ElementRangeHelper.GetFullBlockNodes(startNode, elementToParse, out fullStartNode, out prevElement);
				if (fullStartNode != null && fullStartNode != startNode)
				{
					startNode = fullStartNode;
					startNodeRange = GetRange(fullStartNode);
					start = startNodeRange.Start;
				}
			}
			endNode = GetNextNode(scope, changeRange.End, false);
			if (endNode != null)
			{
				end = GetRange(endNode).End;
			}
			return new SourceRange(start, end);
		}

		/// <summary>
		/// The boundaries come from the nearest valid siblings. The range starts at the end of the
		/// previous valid sibling, with startNode being the node after it, and ends at the start of
		/// the next valid sibling, with endNode being the node before it. When that next sibling
		/// belongs to a larger block, the sibling itself is included up to its end. The containing
		/// element itself is never treated as the method here.
		/// </summary>
		static public SourceRange GetUpdateRangeForCorruptedNode(LanguageElement element, out LanguageElement parent, 
			out LanguageElement startNode, out LanguageElement endNode, out int missingStartNodeCount)
		{
			startNode = null;
			endNode = null;
			parent = element.Parent;
			missingStartNodeCount = 0;
			if (parent == null)
				return SourceRange.Empty;

			// If the scope is inside a method then parsing the whole method will be faster
			DelimiterCapableBlock parentBlock = GetParentMethodOrProperty(element, false);
			if (parentBlock != null && !MemberIsComplex(parentBlock))
			{
				parent = parentBlock;
				return GetUpdateRangeForMemberContent(parentBlock, out startNode, out endNode, out missingStartNodeCount);
			}
			
			// First, find the update range and parent node in this range,
			// that will be able to change or create a new biggest node
			SourceRange range = GetContentRange(parent);
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			BlockElements elementToParse = BlockElements.Scope | BlockElements.ScopeStatement |
												BlockElements.Statement;
			LanguageElement startElement = GetPreviousNonCorruptedSibling(element, false);
			if (startElement != null)
			{
				SourceRange startRange = GetRange(startElement);
				start = startRange.End;
				startNode = startElement.NextSibling;
			}
			LanguageElement endElement = GetNextNonCorruptedSibling(element, false);
			if (endElement != null)
			{
				SourceRange endRange = GetRange(endElement);
				end = endRange.Start;
				endNode = endElement.PreviousSibling;

				// End node can be in switch block - need get the whole switch block
				LanguageElement fullEndNode;
				LanguageElement prevElement;
				ElementRangeHelper.GetFullBlockNodes(endElement, elementToParse, out fullEndNode, out prevElement);
				if (fullEndNode != null && fullEndNode != endElement)
				{
					end = endRange.End;
					endNode = endElement;
				}
			}
			return new SourceRange(start, end);
		}

		/// <summary>
		/// The index advances only when a child is kept, because removing one shifts the following
		/// children down. Only direct children are checked.
		/// </summary>
		static public void RemoveCorruptedNodes(LanguageElement parent)
		{
			int childrenCount = 0;
			while(childrenCount < parent.NodeCount)
			{
				LanguageElement node = parent.Nodes[childrenCount] as LanguageElement;
				if (node != null && IsCorruptedNode(node))
					parent.RemoveNode(node);
				else
					childrenCount++;
			}
		}

		/// <summary>
		/// When set, Parse compares each incremental result with a full parse and reports
		/// differences and fallbacks in message boxes.
		/// </summary>
		internal static bool Testing = false;
		/// <summary>
		/// Static, so the cache is shared across instances and documents. Parse and
		/// PerformFullParse clear it at the start and end of each pass.
		/// </summary>
		private static Hashtable _ElementRanges = new Hashtable();
	}
}
