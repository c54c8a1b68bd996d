// IDE stand-in (stubs/Ide): the editor's view of a buffer (IVsTextView, its buffer its only layer): the caret, the selection, the scroll
// position, its compound actions (IVsCompoundAction, a step of the buffer's undo stack) and its edit pane, a plain Windows Forms control that paints the text. The geometry is that of the
// pane: fixed cells of CharWidth x LineHeight pixels. Throws NotSupportedException only in the members that no
// caller of this tree calls (command filters, showing completion lists, tip windows, restricted ranges, data objects).
namespace IdeStandIn {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;

	public partial class TextViewObject : IVsTextView, IVsTextViewEx, IVsLayeredTextView, IVsCompoundAction, IConnectionPointContainer {
		public const int CharWidth = 8;
		public const int LineHeight = 16;
		public const int VisibleLines = 40;
		public const int VisibleColumns = 120;

		TextBuffer _Buffer;
		TrackedPosition _Anchor;
		TrackedPosition _Active;
		TextSelMode _Mode = TextSelMode.SM_STREAM;
		int _TopLine;
		int _LeftColumn;
		VsTextEditPane _Pane;
		ConnectionPoints _Points;
		UndoManagerObject.CompoundUnit _Compound;
		int _CompoundDepth;

		public TextViewObject(TextBuffer buffer) {
			_Buffer = buffer;
			_Points = new ConnectionPoints(this, typeof(IVsTextViewEvents));
			_Anchor = buffer.CreatePosition(0);
			_Active = buffer.CreatePosition(0);
			buffer.Changed += delegate { if (_Pane != null) _Pane.Invalidate(); };
		}

		public TextBuffer Buffer { get { return _Buffer; } }
		/// <summary>The frame of the window that shows the view.</summary>
		internal WindowFrameObject Frame;

		public int GetWindowFrame(out object ppFrame) {
			ppFrame = Frame;
			return Frame == null ? HResult.E_FAIL : HResult.S_OK;
		}
		// The stand-in's editor shows no completion list, expansion UI or smart tag of its own: the add-in's smart
		// tag window is kept as shown (SmartTags.cs), and the editor's smart tag has no rectangle.
		public int IsCompletorWindowActive() { return HResult.S_FALSE; }
		public int IsExpansionUIActive() { return HResult.S_FALSE; }
		public int IsReadOnly() { return HResult.S_FALSE; }
		public int GetSmartTagRect(RECT[] rcSmartTag) { return HResult.E_FAIL; }
		public int SetHoverWaitTimer() { throw new NotSupportedException(); }
		public int PersistOutliningState() { throw new NotSupportedException(); }
		/// <summary>Shows the completion set's entries in the insertion UI (InsertionUI.cs), which commits the one the user picks.</summary>
		public int InvokeInsertionUI(IVsCompletionSet pCompSet, string bstrPrefixText, string bstrCompletionChar, out IVsInsertionUI pInsertionUI) {
			InsertionUIForm form = new InsertionUIForm(pCompSet, bstrPrefixText, bstrCompletionChar);
			form.Show();
			pInsertionUI = form;
			return HResult.S_OK;
		}
		public int GetClusterRange(int iLine, int iDisplayCol, out int picCharacter, out int piStartCol, out int piEndCol) { throw new NotSupportedException(); }
		public int SetIgnoreMarkerTypes(int iCountMarkerTypes, uint[] rgIgnoreMarkerTypes) { throw new NotSupportedException(); }
		public int AppendViewOnlyMarkerTypes(uint iCountViewMarkerOnly, uint[] rgViewMarkerOnly) { throw new NotSupportedException(); }
		public int RemoveViewOnlyMarkerTypes(uint iCountViewMarkerOnly, uint[] rgViewMarkerOnly) { throw new NotSupportedException(); }
		public int SetBackgroundColorIndex(int iBackgroundIndex) { throw new NotSupportedException(); }

		/// <summary>
		/// The edits made until the matching close are one step of the buffer's undo stack; compound actions opened
		/// inside one join it.
		/// </summary>
		public int OpenCompoundAction(string pszDescription) {
			if (_CompoundDepth++ == 0) {
				_Compound = new UndoManagerObject.CompoundUnit(pszDescription);
				_Buffer.UndoManager.Open(_Compound);
			}
			return HResult.S_OK;
		}
		public int CloseCompoundAction() {
			if (_CompoundDepth == 0)
				return HResult.E_FAIL;
			if (--_CompoundDepth == 0)
				_Buffer.UndoManager.Close(_Compound, 1);
			return HResult.S_OK;
		}
		/// <summary>Undoes the edits of the open compound action and drops it.</summary>
		public int AbortCompoundAction() {
			if (_CompoundDepth == 0)
				return HResult.E_FAIL;
			_CompoundDepth = 0;
			_Buffer.UndoManager.Close(_Compound, 0);
			_Buffer.UndoManager.Undo(_Compound);
			return HResult.S_OK;
		}
		public int FlushEditActions() { return HResult.S_OK; }

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { _Points.Find(ref riid, out ppCP); }
		/// <summary>The view gains or loses the focus as its window is activated or left.</summary>
		internal void RaiseFocus(bool gained) {
			foreach (IVsTextViewEvents sink in _Points.Sinks<IVsTextViewEvents>())
				if (gained)
					sink.OnSetFocus(this);
				else
					sink.OnKillFocus(this);
		}
		public int AnchorOffset { get { return _Buffer.ClampOffset(_Anchor.Offset); } }
		public int ActiveOffset { get { return _Buffer.ClampOffset(_Active.Offset); } }
		public int TopLine { get { return _TopLine; } }

		/// <summary>Selects from anchor to active (raw offsets) and scrolls the caret into view.</summary>
		public void Select(int anchor, int active) {
			int oldLine = _Buffer.LineOf(ActiveOffset);
			_Anchor.Offset = _Buffer.ClampOffset(anchor);
			_Active.Offset = _Buffer.ClampOffset(active);
			int line = _Buffer.LineOf(active);
			if (line < _TopLine || line >= _TopLine + VisibleLines)
				ScrollTo(line);
			if (line != oldLine)
				foreach (IVsTextViewEvents sink in _Points.Sinks<IVsTextViewEvents>())
					sink.OnChangeCaretLine(this, line, oldLine);
		}
		public void ScrollTo(int line) {
			_TopLine = Math.Max(0, Math.Min(line - VisibleLines / 2, _Buffer.LineCount - 1));
			foreach (IVsTextViewEvents sink in _Points.Sinks<IVsTextViewEvents>())
				sink.OnChangeScrollInfo(this, 1, 0, _Buffer.LineCount - 1, VisibleLines, _TopLine);
		}

		public int Initialize(IVsTextLines pBuffer, IntPtr hwndParent, uint InitFlags, INITVIEW[] pInitView) { return HResult.S_OK; }
		public int CloseView() {
			if (_Pane != null)
				_Pane.Dispose();
			_Pane = null;
			return HResult.S_OK;
		}
		public int GetCaretPos(out int piLine, out int piColumn) {
			piLine = _Buffer.LineOf(ActiveOffset);
			piColumn = _Buffer.ColumnOf(ActiveOffset);
			return HResult.S_OK;
		}
		public int SetCaretPos(int iLine, int iColumn) {
			int offset = _Buffer.OffsetOf(iLine, iColumn);
			Select(offset, offset);
			Clicked();
			return HResult.S_OK;
		}
		public int GetSelectionSpan(TextSpan[] pSpan) {
			int start = Math.Min(AnchorOffset, ActiveOffset), end = Math.Max(AnchorOffset, ActiveOffset);
			pSpan[0] = Span(start, end);
			return HResult.S_OK;
		}
		TextSpan Span(int start, int end) {
			TextSpan span = new TextSpan();
			span.iStartLine = _Buffer.LineOf(start);
			span.iStartIndex = _Buffer.ColumnOf(start);
			span.iEndLine = _Buffer.LineOf(end);
			span.iEndIndex = _Buffer.ColumnOf(end);
			return span;
		}
		public int GetSelection(out int piAnchorLine, out int piAnchorCol, out int piEndLine, out int piEndCol) {
			piAnchorLine = _Buffer.LineOf(AnchorOffset);
			piAnchorCol = _Buffer.ColumnOf(AnchorOffset);
			piEndLine = _Buffer.LineOf(ActiveOffset);
			piEndCol = _Buffer.ColumnOf(ActiveOffset);
			return HResult.S_OK;
		}
		public int SetSelection(int iAnchorLine, int iAnchorCol, int iEndLine, int iEndCol) {
			Select(_Buffer.OffsetOf(iAnchorLine, iAnchorCol), _Buffer.OffsetOf(iEndLine, iEndCol));
			Clicked();
			return HResult.S_OK;
		}
		/// <summary>A caret or selection put in the editor of the active text window gives it the focus, as the user's click does.</summary>
		void Clicked() {
			if (_Buffer.Document != null && _Buffer.Document.DocumentObject.Window == _Buffer.Document.DTE.ActiveWindow)
				((DteObject)_Buffer.Document.DTE).FocusEditor();
		}
		public TextSelMode GetSelectionMode() { return _Mode; }
		public int SetSelectionMode(TextSelMode iSelMode) {
			_Mode = iSelMode;
			return HResult.S_OK;
		}
		public int ClearSelection(int fMoveToAnchor) {
			int offset = fMoveToAnchor != 0 ? AnchorOffset : ActiveOffset;
			Select(offset, offset);
			return HResult.S_OK;
		}
		public int CenterLines(int iTopLine, int iCount) {
			ScrollTo(iTopLine + iCount / 2);
			return HResult.S_OK;
		}
		public int GetSelectedText(out string pbstrText) {
			pbstrText = _Buffer.GetText(AnchorOffset, ActiveOffset);
			return HResult.S_OK;
		}
		public int GetSelectionDataObject(out Microsoft.VisualStudio.OLE.Interop.IDataObject ppIDataObject) { throw new NotSupportedException(); }
		public int GetTextStream(int iTopLine, int iTopCol, int iBottomLine, int iBottomCol, out string pbstrText) {
			pbstrText = _Buffer.GetText(_Buffer.OffsetOf(iTopLine, iTopCol), _Buffer.OffsetOf(iBottomLine, iBottomCol));
			return HResult.S_OK;
		}
		/// <summary>The view shows its buffer as it is: the buffer is its topmost layer.</summary>
		public int GetTopmostLayer(out IVsTextLayer ppLayer) {
			ppLayer = _Buffer;
			return HResult.S_OK;
		}
		public int GetRelativeSelectionState(uint dwFlags, IVsTextLayer pReferenceLayer, SELECTIONSTATE[] pSelState) { throw new NotSupportedException(); }
		public int SetRelativeSelectionState(uint dwFlags, IVsTextLayer pReferenceLayer, SELECTIONSTATE[] pSelState) { throw new NotSupportedException(); }
		public int GetSelectedAtom(uint dwFlags, out object ppunkAtom) { throw new NotSupportedException(); }
		public int GetBuffer(out IVsTextLines ppBuffer) {
			ppBuffer = _Buffer;
			return HResult.S_OK;
		}
		public int SetBuffer(IVsTextLines pBuffer) { throw new NotSupportedException(); }
		public IntPtr GetWindowHandle() {
			return Pane.Handle;
		}
		/// <summary>The edit pane, the view's window.</summary>
		internal Control Pane {
			get {
				if (_Pane == null)
					_Pane = new VsTextEditPane(this);
				return _Pane;
			}
		}
		/// <summary>Bar 0 is the horizontal scroll bar (columns), 1 the vertical one (lines).</summary>
		public int GetScrollInfo(int iBar, out int piMinUnit, out int piMaxUnit, out int piVisibleUnits, out int piFirstVisibleUnit) {
			piMinUnit = 0;
			if (iBar == 1) {
				piMaxUnit = _Buffer.LineCount - 1;
				piVisibleUnits = VisibleLines;
				piFirstVisibleUnit = _TopLine;
			}
			else {
				int longest = 0;
				for (int line = 0; line < _Buffer.LineCount; line++)
					longest = Math.Max(longest, _Buffer.LineLength(line));
				piMaxUnit = longest;
				piVisibleUnits = VisibleColumns;
				piFirstVisibleUnit = _LeftColumn;
			}
			return HResult.S_OK;
		}
		public int SetScrollPosition(int iBar, int iFirstVisibleUnit) {
			if (iBar == 1)
				_TopLine = Math.Max(0, Math.Min(iFirstVisibleUnit, _Buffer.LineCount - 1));
			else
				_LeftColumn = Math.Max(0, iFirstVisibleUnit);
			if (_Pane != null)
				_Pane.Invalidate();
			return HResult.S_OK;
		}
		public int AddCommandFilter(IOleCommandTarget pNewCmdTarg, out IOleCommandTarget ppNextCmdTarg) { throw new NotSupportedException(); }
		public int RemoveCommandFilter(IOleCommandTarget pCmdTarg) { throw new NotSupportedException(); }
		/// <summary>The pane shows no completion list: dismissing one (a null set) leaves nothing to do.</summary>
		public int UpdateCompletionStatus(IVsCompletionSet pCompSet, uint dwFlags) {
			if (pCompSet != null)
				throw new NotSupportedException();
			return HResult.S_OK;
		}
		public int UpdateTipWindow(IVsTipWindow pTipWindow, uint dwFlags) { throw new NotSupportedException(); }
		/// <summary>The word (letters, digits, underscores) around a line and column.</summary>
		public int GetWordExtent(int iLine, int iCol, uint dwFlags, TextSpan[] pSpan) {
			int offset = _Buffer.OffsetOf(iLine, iCol);
			int start = offset, end = offset;
			string text = _Buffer.Text;
			while (start > _Buffer.LineStart(iLine) && IsWordChar(text[start - 1]))
				start--;
			while (end < _Buffer.LineEnd(iLine) && IsWordChar(text[end]))
				end++;
			pSpan[0] = Span(start, end);
			return start == end ? HResult.S_FALSE : HResult.S_OK;
		}
		static bool IsWordChar(char c) {
			return Char.IsLetterOrDigit(c) || c == '_';
		}
		public int RestrictViewRange(int iMinLine, int iMaxLine, IVsViewRangeClient pClient) { throw new NotSupportedException(); }
		public int ReplaceTextOnLine(int iLine, int iStartCol, int iCharsToReplace, string pszNewText, int iNewLen) {
			_Buffer.Replace(_Buffer.OffsetOf(iLine, iStartCol), iCharsToReplace, pszNewText.Substring(0, iNewLen));
			return HResult.S_OK;
		}
		public int GetLineAndColumn(int iPos, out int piLine, out int piIndex) {
			piLine = _Buffer.LineOf(iPos);
			piIndex = _Buffer.ColumnOf(iPos);
			return HResult.S_OK;
		}
		public int GetNearestPosition(int iLine, int iCol, out int piPos, out int piVirtualSpaces) {
			piPos = _Buffer.OffsetOf(iLine, iCol);
			piVirtualSpaces = Math.Max(0, iCol - _Buffer.LineLength(iLine));
			return HResult.S_OK;
		}
		public int UpdateViewFrameCaption() { return HResult.S_OK; }
		public int CenterColumns(int iLine, int iLeftCol, int iColCount) {
			_LeftColumn = Math.Max(0, iLeftCol + iColCount / 2 - VisibleColumns / 2);
			return HResult.S_OK;
		}
		public int EnsureSpanVisible(TextSpan span) {
			if (span.iStartLine < _TopLine || span.iEndLine >= _TopLine + VisibleLines)
				ScrollTo(span.iStartLine);
			return HResult.S_OK;
		}
		public int PositionCaretForEditing(int iLine, int cIndentLevels) {
			int offset = _Buffer.LineEnd(iLine);
			Select(offset, offset);
			return HResult.S_OK;
		}
		/// <summary>The pixel position, in the pane, of a line and column.</summary>
		public int GetPointOfLineColumn(int iLine, int iCol, POINT[] ppt) {
			ppt[0].x = (_Buffer.DisplayColumnOf(_Buffer.OffsetOf(iLine, iCol), Editing.TabSize) - 1 - _LeftColumn) * CharWidth;
			ppt[0].y = (iLine - _TopLine) * LineHeight;
			return HResult.S_OK;
		}
		public int GetLineHeight(out int piLineHeight) {
			piLineHeight = LineHeight;
			return HResult.S_OK;
		}
		public int HighlightMatchingBrace(uint dwFlags, uint cSpans, TextSpan[] rgBaseSpans) { return HResult.S_OK; }
		public int SendExplicitFocus() {
			if (_Pane != null)
				_Pane.Focus();
			return HResult.S_OK;
		}
		public int SetTopLine(int iBaseLine) {
			return SetScrollPosition(1, iBaseLine);
		}

		/// <summary>The edit pane: paints the visible lines and the selection.</summary>
		/// <summary>The edit pane, under the window class of the IDE's edit panes.</summary>
		class VsTextEditPane : Control {
			TextViewObject _View;
			public VsTextEditPane(TextViewObject view) {
				_View = view;
				Size = new Size(VisibleColumns * CharWidth, VisibleLines * LineHeight);
				Font = new Font(FontFamily.GenericMonospace, 9f);
			}
			protected override CreateParams CreateParams {
				get {
					CreateParams result = base.CreateParams;
					result.ClassName = "VsTextEditPane";
					return result;
				}
			}
			protected override void OnPaint(PaintEventArgs e) {
				TextBuffer buffer = _View.Buffer;
				e.Graphics.Clear(Color.White);
				int start = Math.Min(_View.AnchorOffset, _View.ActiveOffset), end = Math.Max(_View.AnchorOffset, _View.ActiveOffset);
				for (int line = _View._TopLine; line < buffer.LineCount && line < _View._TopLine + VisibleLines; line++) {
					int y = (line - _View._TopLine) * LineHeight;
					int lineStart = buffer.LineStart(line), lineEnd = buffer.LineEnd(line);
					if (start < end && start <= lineEnd && end >= lineStart) {
						int from = Math.Max(start, lineStart) - lineStart, to = Math.Min(end, lineEnd) - lineStart;
						e.Graphics.FillRectangle(Brushes.LightBlue, (from - _View._LeftColumn) * CharWidth, y, Math.Max(1, to - from) * CharWidth, LineHeight);
					}
					string text = buffer.LineText(line).Replace("\t", new string(' ', Editing.TabSize));
					if (text.Length > _View._LeftColumn)
						e.Graphics.DrawString(text.Substring(_View._LeftColumn), Font, Brushes.Black, 0, y);
				}
			}
		}
	}
}
