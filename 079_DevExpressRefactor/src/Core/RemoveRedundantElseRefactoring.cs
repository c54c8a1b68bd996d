/*
 * Removes an else branch that is not needed and moves its statements after the matching if.
 * TestAvailability offers this only when the caret is on the if or else keyword, and only when the
 * if branch already breaks the flow, nothing follows the else in its method or loop, or the else
 * is empty. Apply fills the per-call fields, builds one change list through GetChangeCollection,
 * runs it with a CodeReplacer, formats the touched range and then clears the fields.
 * PrepareForPreview builds the same list into _Changes without running it. The preview then shows
 * inserted text in preview windows and strikes through the text that will be deleted, until
 * HidePreview clears both.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.UserControls;

namespace DevExpress.Refactor.Core {
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	
    /// <summary>
    /// The document, element, language and caret fields hold state for one Apply call only:
    /// InitializeVariables sets them and FreeVariables resets them. _Changes and
    /// _CodePreviewWindows hold state from PrepareForPreview until HidePreview.
    /// </summary>
    public class RemoveRedundantElseRefactoring : BaseRefactoring {
		private const string STR_EndIfKeyword = "End If";
		private TextDocument _Document;
		private LanguageElement _ActiveElement;
		private string _ActiveLanguage;
        /// <summary>
        /// Edit point at the start of the else block's code, created before any edit so PlaceCaret
        /// can move the caret there; it stays null when there is no else or its block is empty.
        /// </summary>
        private EditPoint _CaretPos;
        /// <summary>
        /// Change list built by PrepareForPreview and read by both PaintPreview overloads and
        /// HidePreview; HidePreview and FreeVariables set it back to null.
        /// </summary>
        private ChangeCollection _Changes;
        private ArrayList _CodePreviewWindows;

        /// <summary>
        /// Must run before ApplyRefactoring, because RemoveElseStatement edits _Document and
        /// GetFormatRange reads _ActiveElement.
        /// </summary>
        private void InitializeVariables(RefactoringContext context) {
			_Document = context.Document;
			_ActiveElement = context.CodeActive;
			_ActiveLanguage = SolriNex.Language.Active;
            _CaretPos = GetCaretPos(_ActiveElement, _Document);
        }
        private void FreeVariables() {
			_Document = null;
			_ActiveElement = null;
			_CaretPos = null;
			_ActiveLanguage = string.Empty;
            _Changes = null;
        }
        /// <summary>
        /// The tested range runs from the start of the if to the start of its condition, so only
        /// the keyword and the text before the condition count; an if with no condition accepts the
        /// caret anywhere.
        /// </summary>
        private bool CaretOnIfStatement(SourcePoint caret, If aIf) {
			if (aIf == null || caret.IsEmpty == true)
				return false;
			if (aIf.Expression == null)
				return true;
			SourceRange range = new SourceRange(aIf.Range.Start, aIf.Expression.Range.Start);
			return range.Contains(caret);
		}
		/// <summary>
		/// The tested range is the first four characters of the else, the length of "else"; an else
		/// with no child nodes accepts the caret anywhere.
		/// </summary>
		private bool CaretOnElseStatement(SourcePoint caret, Else aElse) {
			if (aElse == null || caret.IsEmpty == true)
				return false;
			if (aElse.NodeCount == 0)
				return true;

            string keyword = "else";
			SourcePoint end = aElse.Range.Start.OffsetPoint(0, keyword.Length);
            SourceRange range = new SourceRange(aElse.Range.Start, end);
			return range.Contains(caret);
		}
		/// <summary>
		/// For an else, the if is taken from the sibling just before it; any other element kind
		/// yields null.
		/// </summary>
		private If GetValidIfStatement(LanguageElement element) {
			if (element == null)
				return null;
			if (element is If)
				return element as If;
			if (element is Else)
				return (If)(element as Else).PreviousSibling;
			return null;
		}
		private Else GetValidElseStatement() {
			return GetValidElseStatement(_ActiveElement);
		}
		/// <summary>
		/// Maps either half of an if/else pair to its Else, so the caret may sit on either keyword.
		/// </summary>
		private Else GetValidElseStatement(LanguageElement element) {
			if (element == null)
				return null;
			if (element is If)
				return (element as If).ElseStatement as Else;
            if (element is Else)
                return element as Else;
            return null;
		}
        /// <summary>
        /// Returns null when there is no else, no document, or the else block holds no code range.
        /// </summary>
        private EditPoint GetCaretPos(LanguageElement element, TextDocument document) {
            Else aElse = GetValidElseStatement(element);
            if (aElse == null || document == null)
                return null;
            SourceRange range = aElse.BlockCodeRange;
            if (range.IsEmpty == true)
                return null;
            return SolriNex.EditPoints.New(document, range.Start);
        }
		/// <summary>
		/// Walks up through parenting statements and skips any else and any if without an else.
		/// Reaching null or a method, property, event or one of their accessors returns true.
		/// Otherwise the walk stops at the first other statement, and the result is true only if
		/// the language reports that this statement needs no block start or end inserted.
		/// </summary>
		private bool HasOnlyIfOrElseParents(LanguageElement element) {
			if (element == null)
				return false;
            LanguageElement lastElementInChain = element;
            while (true) {
                lastElementInChain = lastElementInChain.GetParentParentingStatement();
                if ((lastElementInChain == null) ||
                    (lastElementInChain is Method) ||
                    (lastElementInChain is Property) ||
                    (lastElementInChain is PropertyAccessor) ||
                    (lastElementInChain is Event) ||
                    (lastElementInChain is EventAccessor)) {
                    return true;
                }
                else if (lastElementInChain is If && !(lastElementInChain as If).HasElseStatement)
                    continue;
                else if (lastElementInChain is Else)
                    continue;
                else break;
            }

            BlockInformationArgs tmpInfo  = SolriNex.Language.GetBlockNecessityInformation(lastElementInChain as ParentingStatement);
            if ((tmpInfo.BlockStartPoint.IsEmpty == true) && ( tmpInfo.BlockEndPoint.IsEmpty == true))
                return true;
            return false;
		}
		/// <summary>
		/// Follows LastChild down until it reaches a node with no children. For an else, this is
		/// its deepest last descendant, so that node's NextNode is the first node after the whole
		/// else.
		/// </summary>
		private LanguageElement GetLastDippest(LanguageElement element) {
			if (element == null)
				return null;
			if (element.NodeCount == 0)
				return element;
			return GetLastDippest(element.LastChild);
		}

        /// <summary>
        /// The nearer of the loop and the method or accessor that hold element.
        /// </summary>
        private LanguageElement GetParentLoopOrMethod(LanguageElement element) {
            LanguageElement loop = element.ParentLoop;
            LanguageElement method = element.GetParentMethodOrAccessor();
            // When only one of the two exists, that one is returned; when neither exists, the
            // result is null.
            if (loop == null || method == null)
                return loop == null ? method : loop;
            // When both exist, the loop wins only if it lies inside the method.
            return loop.IsParentedBy(method) ? loop : method;
        }
        /// <summary>
        /// True when nothing in the nearest loop or method follows the else. In that case control
        /// leaves the scope after the else anyway, so moving the else's code out of it keeps the
        /// behaviour.
        /// </summary>
        private bool ElementIsLastInBlock(If element) {
            if (element == null)
                return false;
            LanguageElement scope = GetParentLoopOrMethod(element);
            if (scope == null)
                return false;
            Else tmpElse = element.ElseStatement as Else;
            if (tmpElse == null)
                return false;
            LanguageElement tmp = GetLastDippest(tmpElse);
			LanguageElement node = tmp.NextNode;
            // A null next node means the else ends the document's tree; a next node outside the
            // scope means the else ends the loop or method body.
            if (node == null || !node.IsParentedBy(scope))
                return true;
            return false;
        }

        /// <summary>
        /// Empty means no detail nodes and no child nodes; a null element is not empty.
        /// </summary>
        private bool ElementIsEmpty(LanguageElement e) {
            return ((e != null) && (e.DetailNodeCount == 0) && (e.NodeCount == 0));
        }
        /// <summary>
        /// Gives a default-value snippet for a method or getter whose member type is set and is not
        /// void. The void check ignores case, so "Void" also counts. A getter is replaced by its
        /// property so the property's type is used. Setters, void members and members with no type
        /// get null.
        /// </summary>
        private Expression GetReturnExpression(LanguageElement parent) {
			if (!(parent is Method) && !(parent is PropertyAccessor))
				return null;
			if (parent is Set)
				return null;
			if (parent is Get)
				parent = parent.GetParentProperty();
			string memberType = (parent as Member).MemberType;
			if (memberType != null && memberType != string.Empty && memberType.ToLower() != "void") {
                string defValue = DefaultValueGenerator.GenerateDefaultValueForType(memberType);
				return new SnippetExpression(defValue);
			}
			return null;
		}
		/// <summary>
		/// A scope without a return value, or one that GetReturnExpression rejects, gets a bare
		/// return.
		/// </summary>
		private Return BuildReturnStatement(LanguageElement scope) {
			if (scope == null)
				return null;
			Expression expr = GetReturnExpression(scope);
			if (expr == null)
				return new Return();
			return new Return(expr);
		}
		/// <summary>
		/// Picks the statement that leaves the nearest scope: a return for a method or accessor,
		/// and a continue for a loop. For an accessor that GetReturnExpression rejects, such as a
		/// setter, the result is a bare return.
		/// </summary>
		private LanguageElement GetBreakForElement(LanguageElement element) {
			if (element == null)
				return null;
			LanguageElement parent = GetParentLoopOrMethod(element);
			if (parent == null)
				return null;
			if (parent is Method || parent is Accessor)
				return BuildReturnStatement(parent);
			return new Continue();
		}
        /// <summary>
        /// Skips empty and zero-width ranges, and disposes the StrikeThrough right after painting
        /// it.
        /// </summary>
        private void PaintRange(TextView view, SourceRange range) {
            if (view == null || range.IsEmpty || range.Start == range.End)
                return;
            using (StrikeThrough strike = new StrikeThrough()) {
                strike.TextView = view;
                strike.Range = range;
                strike.Paint(view.Graphics);
            }
        }
        /// <summary>
        /// Strikes through only the deletion changes: SetTextChanges whose range is not a point and
        /// whose new text trims to empty. The old smoothing mode is restored even if painting
        /// throws.
        /// </summary>
        private void PaintPreview(TextView view, ChangeCollection changes) {
            if (view == null || changes == null || changes.Count == 0)
                return;
            SmoothingMode oldMode = view.Graphics.SmoothingMode;
            view.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            try {
				for (int i = 0; i < changes.Count; i++) {
					if (changes[i] is SetTextChange) {
						SetTextChange sChange = changes[i] as SetTextChange;
						if (sChange.Range.IsEmpty)
							continue;
						if (sChange.Range.IsPoint)
							continue;
						string tmpText = sChange.NewText.Trim();
						if (SolriNex.StrUtil.IsNullOrEmpty(tmpText) == false)
							continue;
						PaintRange(view, sChange.Range);
					}
				}
            }
            finally {
                view.Graphics.SmoothingMode = oldMode;
            }
        }
        /// <summary>
        /// Unions the same deletion ranges that PaintPreview strikes through, so invalidating the
        /// result repaints each struck region.
        /// </summary>
        private SourceRange GetTotalRange(ChangeCollection changes) {
			SourceRange totalRange = SourceRange.Empty;
			if (changes == null || changes.Count == 0)
				return totalRange;
			for (int i = 0; i < changes.Count; i++) {
				if (changes[i] is SetTextChange) {
					SetTextChange sChange = changes[i] as SetTextChange;
					if (sChange.Range.IsEmpty)
						continue;
					if (sChange.Range.IsPoint)
						continue;
					string tmpText = sChange.NewText.Trim();
					if (SolriNex.StrUtil.IsNullOrEmpty(tmpText) == false)
						continue;
					// The first match seeds the union; SourceRange.Union is then applied to the
					// running total and each later range.
					if (totalRange.IsEmpty)
						totalRange = sChange.Range;
					else
						totalRange = SourceRange.Union(totalRange, sChange.Range);
				}
			}
			return totalRange;
        }
		/// <summary>
		/// Opens one preview window for each SetTextChange whose trimmed text is not empty. Text
		/// that is only "{" or "}" is skipped, so block delimiters get no window. The windows are
		/// kept in _CodePreviewWindows so HideCodePreviewWindows can close them.
		/// </summary>
		private void CreateCodePreviewWindows(PrepareRefactoringPreviewEventArgs ea, ChangeCollection changes) {
			if (changes == null || changes.Count == 0)
				return;
			_CodePreviewWindows = new ArrayList();
			for (int i = 0; i < changes.Count; i++) {
				if (changes[i] is SetTextChange) {
					SetTextChange sChange = changes[i] as SetTextChange;
					string newText = sChange.NewText.Trim();
					if (SolriNex.StrUtil.IsNullOrEmpty(newText))
						continue;
					if (newText == "{")
						continue;
					if (newText == "}")
						continue;
					CodePreviewWindow wnd = new CodePreviewWindow(ea.TextView, sChange.Range.Start, true);						
					_CodePreviewWindows.Add(wnd);
					wnd.AddCode(newText);
					wnd.ShowPreview();
				}
			}
        }
		/// <summary>
		/// Hides each stored window, skipping entries that are not CodePreviewWindow, then drops
		/// the list so a later preview starts fresh.
		/// </summary>
		private void HideCodePreviewWindows() {
			if (_CodePreviewWindows == null || _CodePreviewWindows.Count == 0)
				return;
			for (int i = _CodePreviewWindows.Count, j = 0; j < i; j++) {
				CodePreviewWindow wnd = _CodePreviewWindows[j] as CodePreviewWindow;
				if (wnd == null)
					continue;
				wnd.HidePreview();
			}
			_CodePreviewWindows.Clear();
            _CodePreviewWindows = null;
        }
        /// <summary>
        /// Lists the text ranges to delete. When the else has block code, these are its
        /// four-character keyword plus either its explicit braces or, in Basic, the text from the
        /// block's end to the else's end. When the else has no block code, it is the whole logical
        /// range of the else.
        /// </summary>
        private SourceRangeCollection GetElseStatementBlockRanges(Else element) {
			SourceRangeCollection ranges = new SourceRangeCollection();
			if (element == null)
				return ranges;
			SourceRange blockRange = element.BlockCodeRange;
            if (blockRange.IsEmpty == false) {
                SourcePoint keywordStart = element.Range.Start;
                SourcePoint keywordEnd = keywordStart.OffsetPoint(0, "else".Length);
                ranges.Add(new SourceRange(keywordStart, keywordEnd));
                if (element.BlockType == DelimiterBlockType.Explicit) {
                    SourceRange tmp;
                    tmp = element.BlockStart;
                    if (tmp.IsEmpty == false)
                        ranges.Add(element.BlockStart);
                    tmp = element.BlockEnd;
                    if (tmp.IsEmpty == false)
                        ranges.Add(element.BlockEnd);
				}else if (SolriNex.Language.IsBasic) {
                    ranges.Add(new SourceRange(blockRange.End, element.Range.End));
				}
            } else {
                ranges.Add(element.Range.LogicalRange);
            }
			return ranges;
		}
        /// <summary>
        /// Turns each range from GetElseStatementBlockRanges into a deletion, skipping empty and
        /// point ranges, which would change nothing.
        /// </summary>
        private ChangeCollection GetElseStatementBlockChanges(DocChangeElement docElement, Else element) {
            ChangeCollection resultChanges = new ChangeCollection();
			if (element == null)
				return resultChanges;
			SourceRangeCollection ranges = GetElseStatementBlockRanges(element);
			for (int i = 0; i < ranges.Count; i++) {
				SourceRange tmp = ranges[i];
				if (tmp.IsEmpty || tmp.IsPoint)
					continue;
                SetTextChange tmpChange = new SetTextChange(docElement, tmp, string.Empty);
                tmpChange.PushStartBorder = true;
                tmpChange.PushEndBorder = false;
                resultChanges.Add(tmpChange);
			}
            return resultChanges;
		}
        /// <summary>
        /// When the else has child nodes, asks the language which block start and end the else's
        /// parent statement needs, and inserts each tag at its point. No change is made when the
        /// language reports neither point, or when the else has no parent statement.
        /// </summary>
        private ChangeCollection GetIfStatementBlockChanges(DocChangeElement docElement, Else element) {
            ChangeCollection resultChanges = new ChangeCollection();
            if (docElement == null || element == null)
                return resultChanges;
			if (element.NodeCount == 0)
				return resultChanges;
			ParentingStatement parent = element.GetParentParentingStatement();
            if (parent == null)
                return resultChanges;
            BlockInformationArgs tmpInfo = SolriNex.Language.GetBlockNecessityInformation(parent);
            if (tmpInfo.BlockStartPoint.IsEmpty && tmpInfo.BlockEndPoint.IsEmpty)
                return resultChanges;
            SetTextChange tmpChange;
            if (tmpInfo.BlockStartPoint.IsEmpty == false && tmpInfo.BlockStartTag != string.Empty) {
                tmpChange = new IndentionInsertTextChange(docElement, tmpInfo.BlockStartPoint, tmpInfo.BlockStartTag);
                tmpChange.PushStartBorder = false;
                tmpChange.PushEndBorder = false;
                resultChanges.Add(tmpChange);
            }
            if (tmpInfo.BlockEndPoint.IsEmpty == false && tmpInfo.BlockEndTag != string.Empty) {
                tmpChange = new IndentionInsertTextChange(docElement, tmpInfo.BlockEndPoint, tmpInfo.BlockEndTag);
                tmpChange.PushStartBorder = true;
                tmpChange.PushEndBorder = true;
                resultChanges.Add(tmpChange);
            }
		    return resultChanges;
        }
        /// <summary>
        /// Counts only the nodes that are CodeElement; other node kinds do not count, and a null
        /// list gives zero.
        /// </summary>
        private int GetCodeElementsCount(NodeList nodes) {
            if (nodes == null)
                return 0;
            int result = 0;
            for (int i = nodes.Count, j = 0; j < i; j++) {
                if (nodes[j] is CodeElement)
                    result++;
            }
            return result;
        }
        /// <summary>
        /// When the else holds code and the if branch has no break, continue or return, adds the
        /// statement from GetBreakForElement to the end of the if block. This keeps the else's
        /// code, now placed after the if, from running after the if branch. Block delimiters are
        /// added around the if body when the language reports they are needed.
        /// </summary>
        private ChangeCollection GetIfStatementCodeChanges(DocChangeElement docElement, Else element) {
            ChangeCollection resultChanges = new ChangeCollection();
			if (element == null || GetCodeElementsCount(element.Nodes) == 0)
				return resultChanges;
            If aIf = element.PreviousCodeSibling as If;
            if (aIf == null || ElementHasFlowBreak(aIf))
                return resultChanges;
            LanguageElement lastElement = GetBreakForElement(aIf);
            if (lastElement == null)
                return resultChanges;

            BlockInformationArgs ifArgs = SolriNex.Language.GetBlockNecessityInformation(aIf);
            SetTextChange tmpChange;
            if (ifArgs.BlockStartPoint.IsEmpty == false && ifArgs.BlockStartTag != string.Empty) {
                tmpChange = new IndentionInsertTextChange(docElement, ifArgs.BlockStartPoint, ifArgs.BlockStartTag);
                tmpChange.PushStartBorder = false;
                tmpChange.PushEndBorder = false;
                resultChanges.Add(tmpChange);
            }

            // Inserts after the if block's code; when that block has no code range, inserts at the
            // start of its closing delimiter instead.
            SourcePoint start = aIf.BlockCodeRange.End;
            if (start.IsEmpty)
                start = aIf.BlockEnd.Start;
            if (start.IsEmpty == false) {
                string tmpText = SolriNex.Language.GenerateElement(lastElement);
                tmpText = tmpText.Trim();
                tmpChange = new IndentionInsertTextChange(docElement, start, tmpText);
                tmpChange.PushStartBorder = false;
                tmpChange.PushEndBorder = false;
				// When the insertion point is exactly where the else begins, no line break is
				// added after the inserted text; otherwise one is always added.
				if (start == element.Range.Start)
					(tmpChange as IndentionInsertTextChange).EndTerminatorOptions = LineTerminatorOptions.NeverInsert;
				else
					(tmpChange as IndentionInsertTextChange).EndTerminatorOptions = LineTerminatorOptions.AlwaysInsert;
                resultChanges.Add(tmpChange);
            }
            if (ifArgs.BlockEndPoint.IsEmpty == false && ifArgs.BlockEndTag != string.Empty) {
                tmpChange = new IndentionInsertTextChange(docElement, ifArgs.BlockEndPoint, ifArgs.BlockEndTag);
                tmpChange.PushStartBorder = true;
                tmpChange.PushEndBorder = true;
                resultChanges.Add(tmpChange);
            }
            return resultChanges;
        }

        private bool CanRemoveWithChildren(Else element) {
			// Only an else with exactly one child node can be deleted together with its body.
			if (element.NodeCount != 1)
				return false;
            LanguageElement tmpElem = element.Nodes[0] as LanguageElement;
            // An else holding nothing but a bare "return" outside a loop, or a "continue" inside a
            // loop, is deleted whole when it is the last child of its parent. That statement would
            // add nothing at the end of the method or loop.
            if (((tmpElem is Continue) && IsValidLoop(element.Parent)) || ((tmpElem is Return) && ((tmpElem as Return).Expression == null) && !IsValidLoop(element.Parent) && !(element.Parent is ForEach))) {
				// The else must be the last child of its parent, so nothing after it in the parent
				// could depend on the statement being kept.
				LanguageElement lastElement = element.Parent;
                if (lastElement == null)
                    return false;
				return lastElement.LastChild == element;
			}
            return false;
        }
        /// <summary>
        /// Builds a deletion that starts at the else. For explicit delimiters it ends at the else's
        /// end. For implicit delimiters it ends at the start of the block end, which keeps the
        /// closing text. For no delimiters it ends at the end of the last child. An else with no
        /// delimiters and no children gives null.
        /// </summary>
        private SetTextChange GetEleseReplacementChange(DocChangeElement docElement, Else element) {
            SourcePoint start = element.Range.Start;
            SourcePoint end = element.Range.End;
            if (element.BlockType == DelimiterBlockType.Implicit)
                end = element.BlockEnd.Start;
            else if (element.BlockType == DelimiterBlockType.None) {
                LanguageElement tmp = element.LastChild;
                if (tmp != null)
                    end = element.LastChild.Range.End;
                else
                    return null;
            }
            SourceRange range = new SourceRange(start, end);
            return new SetTextChange(docElement, range, string.Empty);
        }
        /// <summary>
        /// An else that CanRemoveWithChildren accepts is deleted in one change. Otherwise four
        /// groups are gathered in order: delimiters for the parent, the flow-break statement for
        /// the if, deletion of the else keyword and its delimiters, and, in Basic, an "End If" line
        /// inserted where the else starts to close the if before the moved code.
        /// </summary>
        private ChangeCollection GetChangeCollection(DocChangeElement docElement, Else element) {
            ChangeCollection resultChanges = new ChangeCollection();
            if (CanRemoveWithChildren(element)) {
                SetTextChange ifChange;
                ifChange = GetEleseReplacementChange(docElement, element);
                resultChanges.Add(ifChange);
                return resultChanges;
            }
            ChangeCollection tmp = GetIfStatementBlockChanges(docElement, element);
            for (int i = 0; i < tmp.Count; i++) {
                resultChanges.Add(tmp[i]);
            }
            ChangeCollection tmp2 = GetIfStatementCodeChanges(docElement, element);
            for (int i = 0; i < tmp2.Count; i++)
                resultChanges.Add(tmp2[i]);
            ChangeCollection tmp3 = GetElseStatementBlockChanges(docElement, element);
            for (int i = 0; i < tmp3.Count; i++) {
                resultChanges.Add(tmp3[i]);
            }
            if (SolriNex.Language.IsBasic) {
                InsertTextChange ifChange = new InsertTextChange(docElement, element.Range.Start, "End If\r\n");
                resultChanges.Add(ifChange);
            }
            return resultChanges;
        }
        /// <summary>
        /// Only For, While and Do count as loops here; ForEach is checked separately where a bare
        /// return is tested.
        /// </summary>
        private bool IsValidLoop(LanguageElement element) {
            return element != null && ((element is For) || (element is While) || (element is Do));
        }

        /// <summary>
        /// Widens the range to whole lines and removes lines that are blank after trimming. The
        /// loop runs from the last line up, so deleting a line never shifts a line still to be
        /// checked.
        /// </summary>
        private static void DeleteEmptyLines(TextDocument document, SourceRange range) {
            if (range.IsEmpty)
                return;
            range = range.LogicalRange;
            for (int i = range.End.Line; i >= range.Start.Line; i--) {
                string text = document.GetLine(i);
                if (text != null) {
                    text = text.Trim();
                }
                if (SolriNex.StrUtil.IsNullOrEmpty(text))
                    document.DeleteLine(i);
            }
        }
        /// <summary>
        /// Every change goes into one DocChangeElement run by a CodeReplacer. The changed range is
        /// bound to the code before running, so it follows the edits. Afterwards the binding is
        /// removed and blank lines left in that range are deleted, even if running the changes
        /// threw.
        /// </summary>
        private void RemoveElseStatement(Else element) {
            if (element == null)
                return;
            CodeReplacer tmpReplacer = new CodeReplacer();
            DocChangeElement docElement = new DocChangeElement(_Document);
            ChangeCollection changes = GetChangeCollection(docElement, element);
            for (int i = 0; i < changes.Count; i++) {
                docElement.AddChange(changes[i]);
            }
            tmpReplacer.AddChangeElement(docElement);

			SourceRange tmpRange = docElement.GetChangesRange();
			if (tmpRange.IsEmpty == false)
				tmpRange.BindToCode(_Document);
			try {
				tmpReplacer.ExecuteAllChanges();
			}
            finally {
				if (tmpRange.IsEmpty == false) {
					tmpRange.RemoveAllBindings();
					DeleteEmptyLines(_Document, tmpRange);
				}
            }
        }
        /// <summary>
        /// Spans from the start of the if to the end of its else, taken from _ActiveElement. When
        /// the active element is not an If or it has no Else, the result is empty.
        /// </summary>
        private SourceRange GetFormatRange() {
            If aIf = _ActiveElement as If;
            if (aIf == null)
                return SourceRange.Empty;
            Else aElse = aIf.ElseStatement as Else;
            if (aElse == null)
                return SourceRange.Empty;
            return new SourceRange(aIf.Range.Start, aElse.Range.End);
        }

        /// <summary>
        /// Does nothing when GetCaretPos found no else block code.
        /// </summary>
        private void PlaceCaret() {
            if (_CaretPos == null)
                return;
            SolriNex.Caret.MoveTo(_CaretPos.ToSourcePoint());
        }
        /// <summary>
        /// The format range is bound before the edit so it still covers the same code afterwards.
        /// Formatting and unbinding run in finally, so they happen even if the removal throws.
        /// </summary>
        private void ApplyRefactoring(If element) {
			if (element == null || element.HasElseStatement == false)
                return;
            SourceRange tmp = GetFormatRange();
            if (tmp.IsEmpty == false)
                tmp.BindToCode(_Document);
            try {
                Else aElse = element.ElseStatement as Else;
                RemoveElseStatement(aElse);
            }
			finally {
				if (tmp.IsEmpty == false) {
					_Document.Format(tmp);
					tmp.RemoveBinding();
				}
			}
        }
		/// <summary>
		/// Only the C# and Basic language IDs are accepted.
		/// </summary>
		public override bool LanguageSupported(string languageID) {
			return languageID == "CSharp" || languageID == "Basic";
		}
		protected override bool IsAvailable(RefactoringContext context) {
			return TestAvailability(context);
		}
		/// <summary>
		/// Fields are freed in finally so no document or element stays referenced after a failed
		/// apply.
		/// </summary>
		protected override void Apply(RefactoringContext context) {
			InitializeVariables(context);
			try {
				ApplyRefactoring(GetValidIfStatement(context.CodeActive));
			}
			finally {
				FreeVariables();
			}
		}

		/// <summary>
		/// Builds the same change list Apply would run, against the preview document, and stores it
		/// in _Changes for painting. wantPaintPreview is set only when that list is not empty. The
		/// struck-through region is then invalidated so it repaints.
		/// </summary>
		protected override void PrepareForPreview(PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview) {
			wantPaintPreview = false;
			If aIf = GetValidIfStatement(ea.CodeActive);
            if (aIf == null || aIf.ElseStatement == null)
                return;
            DocChangeElement tmpElement = new DocChangeElement(ea.TextDocument);
            _Changes = GetChangeCollection(tmpElement, aIf.ElseStatement as Else);
            if (_Changes == null || _Changes.Count == 0)
                return;
            wantPaintPreview = true;
            CreateCodePreviewWindows(ea, _Changes);
			SourceRange totalRange = GetTotalRange(_Changes);
            if (!totalRange.IsEmpty)
                ea.TextView.Invalidate(totalRange);
        }
		/// <summary>
		/// The total range is computed before _Changes is cleared, so the struck-through area can
		/// still be invalidated and repainted without the strike.
		/// </summary>
		protected override void HidePreview(HideRefactoringPreviewEventArgs ea) {
            SourceRange totalRange = GetTotalRange(_Changes);
            _Changes = null;
			HideCodePreviewWindows();
            if (!totalRange.IsEmpty)
                ea.TextView.Invalidate(totalRange);
        }
        protected override void PaintPreview(EditorPaintEventArgs ea) {
            if (_Changes == null || _Changes.Count == 0)
                return;
            PaintPreview(ea.TextView, _Changes);
        }

        /// <summary>
        /// Break, BreakCapable, Continue and ReturnUp count as leaving the if branch; other
        /// flow-break kinds do not.
        /// </summary>
        private bool ElementBreaksIteration(FlowBreakElementType flowBreak) {
            return (flowBreak == FlowBreakElementType.Break) ||
                (flowBreak == FlowBreakElementType.BreakCapable) ||
                    (flowBreak == FlowBreakElementType.Continue) ||
                (flowBreak == FlowBreakElementType.ReturnUp);
        }
        /// <summary>
        /// Looks only at the element's child nodes: FlowBreakAnalysis must find a break, and its
        /// kind must pass ElementBreaksIteration.
        /// </summary>
        public bool ElementHasFlowBreak(LanguageElement element) {
            if (element == null)
                return false;
            FlowBreakElementType flowBreak;
            FlowBreakAnalysisResult found = FlowBreakAnalysis.Detect(element.Nodes, out flowBreak);
            bool ifOrElseHaveFlowBreak = (found == FlowBreakAnalysisResult.Found);
            if (!ifOrElseHaveFlowBreak || !ElementBreaksIteration(flowBreak))
                return false;
            return true;
        }
        public bool TestAvailability(RefactoringContext context) {
			return TestAvailability(context, RemoveElseAvailabilityMode.OnBothStatements);
		}
		/// <summary>
		/// Rejects a null context, any selection, an else-if, and an if whose else is an else-if.
		/// The caret must be on the if keyword area or the else keyword, and each mode decides
		/// which of these count.
		/// </summary>
		public bool TestAvailability(RefactoringContext context, RemoveElseAvailabilityMode availabilityMode) {
			if (context == null)
				return false;
			if (context.SelectionExists)
				return false;
            If aIf = context.CodeActive as If;
            if (aIf is ElseIf)
                return false;
            if (aIf != null && aIf.HasElseStatement && (aIf.ElseStatement is ElseIf))
                return false;
            // IfHasFlowBreak mode needs a multi-line if with an else whose if branch breaks the
            // flow. The other if modes also accept an else that ends its scope or an empty else.
            if (aIf != null && CaretOnIfStatement(context.CaretPoint, aIf)) {
                if (availabilityMode == RemoveElseAvailabilityMode.IfHasFlowBreak)
                    return !aIf.IsOneLine && aIf.HasElseStatement && ElementHasFlowBreak(aIf);
                if (availabilityMode == RemoveElseAvailabilityMode.OnIfStatement || availabilityMode == RemoveElseAvailabilityMode.OnBothStatements) {
                    if (aIf.IsOneLine || !aIf.HasElseStatement)
                        return false;
                    return ElementHasFlowBreak(aIf) || ElementIsLastInBlock(aIf) || ElementIsEmpty(aIf.ElseStatement);
                }
            }
            // Reached when the caret is not on the if or the mode does not allow the if. When
            // CodeActive is an If this cast yields null, so the method returns false.
            Else aElse = context.CodeActive as Else;
            if (aElse != null && CaretOnElseStatement(context.CaretPoint, aElse)) {
                if (availabilityMode == RemoveElseAvailabilityMode.OnElseStatement || availabilityMode == RemoveElseAvailabilityMode.OnBothStatements) {
                    // The else must directly follow an If sibling; otherwise the refactoring is
                    // not offered.
                    aIf = aElse.PreviousSibling as If;
                    if (aIf == null)
                        return false;
                    return ElementHasFlowBreak(aIf) || ElementIsLastInBlock(aIf) || ElementIsEmpty(aElse);
                }
            }
            return false;
		}

		#region paremeters

		/// <summary>
		/// Caption and Name both read the same UI name string; Description reads its own string.
		/// </summary>
		public override string Caption {
			get { return UI.RemoveRedundantElse.Name; }
		}
		public override string Description {
			get { return UI.RemoveRedundantElse.Description; }
		}
		public override string Name {
			get { return UI.RemoveRedundantElse.Name; }
		}
		#endregion
	}
}
