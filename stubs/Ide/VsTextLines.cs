// IDE stand-in (stubs/Ide): the buffer as the host's VSIP text buffer (IVsTextLines): lines, positions, text and
// edits, the view's text layer (IVsTextLayer), with its text-lines events, its undo manager and its line markers
// (Packages.cs). Throws NotSupportedException in the members that no caller of this tree calls (marker data,
// reserved slots, the layer's markers and tracking points).
namespace IdeStandIn {
	using System;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio.OLE.Interop;
	using Microsoft.VisualStudio.TextManager.Interop;

	public partial class TextBuffer : IVsTextLines, IVsTextLayer, IConnectionPointContainer {
		ConnectionPoints _ConnectionPoints;
		Guid _LanguageService;
		uint _StateFlags;
		int _LockCount;
		readonly UndoManagerObject _UndoManager = new UndoManagerObject();
		internal UndoManagerObject UndoManager { get { return _UndoManager; } }

		ConnectionPoints Points {
			get {
				if (_ConnectionPoints == null) {
					_ConnectionPoints = new ConnectionPoints(this, typeof(IVsTextLinesEvents));
					Changed += RaiseChangeLineText;
				}
				return _ConnectionPoints;
			}
		}
		void RaiseChangeLineText(TextBuffer buffer, int startLine, int startColumn, int oldEndLine, int oldEndColumn, int newEndLine, int newEndColumn) {
			TextLineChange change = new TextLineChange();
			change.iStartLine = startLine;
			change.iStartIndex = startColumn;
			change.iOldEndLine = oldEndLine;
			change.iOldEndIndex = oldEndColumn;
			change.iNewEndLine = newEndLine;
			change.iNewEndIndex = newEndColumn;
			foreach (IVsTextLinesEvents sink in _ConnectionPoints.Sinks<IVsTextLinesEvents>())
				sink.OnChangeLineText(new TextLineChange[] { change }, 1);
		}

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { Points.Find(ref riid, out ppCP); }

		public int LockBuffer() { _LockCount++; return HResult.S_OK; }
		public int UnlockBuffer() { _LockCount--; return HResult.S_OK; }
		public int LockBufferEx(uint dwFlags) { return LockBuffer(); }
		public int UnlockBufferEx(uint dwFlags) { return UnlockBuffer(); }
		public int InitializeContent(string pszText, int iLength) {
			Replace(0, Length, pszText.Substring(0, iLength));
			return HResult.S_OK;
		}
		public int GetStateFlags(out uint pdwReadOnlyFlags) { pdwReadOnlyFlags = _StateFlags; return HResult.S_OK; }
		public int SetStateFlags(uint dwReadOnlyFlags) { _StateFlags = dwReadOnlyFlags; return HResult.S_OK; }
		public int GetPositionOfLine(int iLine, out int piPosition) { piPosition = LineStart(iLine); return HResult.S_OK; }
		public int GetPositionOfLineIndex(int iLine, int iIndex, out int piPosition) { piPosition = OffsetOf(iLine, iIndex); return HResult.S_OK; }
		public int GetLineIndexOfPosition(int iPosition, out int piLine, out int piColumn) {
			piLine = LineOf(iPosition);
			piColumn = ColumnOf(iPosition);
			return HResult.S_OK;
		}
		public int GetLengthOfLine(int iLine, out int piLength) { piLength = LineLength(iLine); return HResult.S_OK; }
		public int GetLineCount(out int piLineCount) { piLineCount = LineCount; return HResult.S_OK; }
		public int GetSize(out int piLength) { piLength = Length; return HResult.S_OK; }
		public int GetLanguageServiceID(out Guid pguidLangService) { pguidLangService = _LanguageService; return HResult.S_OK; }
		public int SetLanguageServiceID(ref Guid guidLangService) { _LanguageService = guidLangService; return HResult.S_OK; }
		public int GetUndoManager(out IOleUndoManager ppUndoManager) { ppUndoManager = _UndoManager; return HResult.S_OK; }
		public int Reserved1() { throw new NotSupportedException(); }
		public int Reserved2() { throw new NotSupportedException(); }
		public int Reserved3() { throw new NotSupportedException(); }
		public int Reserved4() { throw new NotSupportedException(); }
		public int Reserved5() { throw new NotSupportedException(); }
		public int Reserved6() { throw new NotSupportedException(); }
		public int Reserved7() { throw new NotSupportedException(); }
		public int Reserved8() { throw new NotSupportedException(); }
		public int Reserved9() { throw new NotSupportedException(); }
		public int Reserved10() { throw new NotSupportedException(); }
		/// <summary>Reads the file again.</summary>
		public int Reload(int fUndoable) {
			Replace(0, Length, System.IO.File.ReadAllText(_FilePath));
			Dirty = false;
			return HResult.S_OK;
		}
		public int GetLastLineIndex(out int piLine, out int piIndex) {
			piLine = LineCount - 1;
			piIndex = LineLength(piLine);
			return HResult.S_OK;
		}
		public int GetMarkerData(int iTopLine, int iBottomLine, MARKERDATA[] pMarkerData) { throw new NotSupportedException(); }
		public int ReleaseMarkerData(MARKERDATA[] pMarkerData) { throw new NotSupportedException(); }
		/// <summary>
		/// Only pszText and iLength are filled. The other LINEDATA fields and pMarkerData are left
		/// untouched, where the IDE also reports the line's attributes, its end-of-line kind and
		/// its markers. The text comes from Marshal.StringToHGlobalUni, so ReleaseLineData must
		/// free it.
		/// </summary>
		public int GetLineData(int iLine, LINEDATA[] pLineData, MARKERDATA[] pMarkerData) {
			int length;
			int hr = GetLengthOfLine(iLine, out length);
			if (hr != HResult.S_OK)
				return hr;
			string text = GetText(OffsetOf(iLine, 0), OffsetOf(iLine, length));
			pLineData[0].pszText = Marshal.StringToHGlobalUni(text);
			pLineData[0].iLength = text.Length;
			return HResult.S_OK;
		}
		public int ReleaseLineData(LINEDATA[] pLineData) {
			Marshal.FreeHGlobal(pLineData[0].pszText);
			pLineData[0].pszText = IntPtr.Zero;
			return HResult.S_OK;
		}
		public int GetLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, out string pbstrBuf) {
			pbstrBuf = GetText(OffsetOf(iStartLine, iStartIndex), OffsetOf(iEndLine, iEndIndex));
			return HResult.S_OK;
		}
		public int CopyLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszBuf, ref int pcchBuf) {
			string text = GetText(OffsetOf(iStartLine, iStartIndex), OffsetOf(iEndLine, iEndIndex));
			if (pszBuf != IntPtr.Zero)
				Marshal.Copy(text.ToCharArray(), 0, pszBuf, Math.Min(text.Length, pcchBuf));
			pcchBuf = text.Length;
			return HResult.S_OK;
		}
		// As the view's only layer (no text is hidden from the view), the buffer maps its lines and indexes to themselves.
		public int GetBaseBuffer(out IVsTextLines ppiBuf) { ppiBuf = this; return HResult.S_OK; }
		public int LocalLineIndexToBase(int iLocalLine, int iLocalIndex, out int piBaseLine, out int piBaseIndex) {
			piBaseLine = iLocalLine;
			piBaseIndex = iLocalIndex;
			return HResult.S_OK;
		}
		public int BaseLineIndexToLocal(int iBaseLine, int iBaseIndex, out int piLocalLine, out int piLocalIndex) {
			return LocalLineIndexToBase(iBaseLine, iBaseIndex, out piLocalLine, out piLocalIndex);
		}
		public int LocalLineIndexToDeeperLayer(IVsTextLayer pTargetLayer, int iLocalLine, int iLocalIndex, out int piTargetLine, out int piTargetIndex) {
			return LocalLineIndexToBase(iLocalLine, iLocalIndex, out piTargetLine, out piTargetIndex);
		}
		public int DeeperLayerLineIndexToLocal(uint dwFlags, IVsTextLayer pTargetLayer, int iLayerLine, int iLayerIndex, out int piLocalLine, out int piLocalIndex) {
			return LocalLineIndexToBase(iLayerLine, iLayerIndex, out piLocalLine, out piLocalIndex);
		}
		public int CreateTrackingPoint(int iLine, int iIndex, out IVsTextTrackingPoint ppMarker) { throw new NotSupportedException(); }
		public int EnumLayerMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint dwFlags, out IVsEnumLayerMarkers ppEnum) { throw new NotSupportedException(); }
		public int MapLocalSpansToTextOriginatingLayer(uint dwFlags, IVsEnumTextSpans pLocalSpanEnum, out IVsTextLayer ppTargetLayer, out IVsEnumTextSpans ppTargetSpanEnum) { throw new NotSupportedException(); }
		public int ReplaceLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLen, TextSpan[] pChangedSpan) {
			return ReplaceLinesEx(0, iStartLine, iStartIndex, iEndLine, iEndIndex, pszText, iNewLen, pChangedSpan);
		}
		/// <summary>
		/// dwFlags is not read here, unlike the IDE, where the flags change how the edit is
		/// recorded and handled. Any nonzero state flag makes the edit fail with nothing changed.
		/// </summary>
		public int ReplaceLinesEx(uint dwFlags, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLen, TextSpan[] pChangedSpan) {
			if (_StateFlags != 0)
				return HResult.E_FAIL;
			int start = OffsetOf(iStartLine, iStartIndex);
			int end = OffsetOf(iEndLine, iEndIndex);
			string text = pszText == IntPtr.Zero ? String.Empty : Marshal.PtrToStringUni(pszText, iNewLen);
			Replace(start, end - start, text);
			if (pChangedSpan != null && pChangedSpan.Length > 0) {
				int newEnd = start + text.Length;
				pChangedSpan[0].iStartLine = iStartLine;
				pChangedSpan[0].iStartIndex = iStartIndex;
				pChangedSpan[0].iEndLine = LineOf(newEnd);
				pChangedSpan[0].iEndIndex = ColumnOf(newEnd);
			}
			return HResult.S_OK;
		}
		public int CanReplaceLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iNewLen) {
			return _StateFlags == 0 ? HResult.S_OK : HResult.E_FAIL;
		}
		internal readonly System.Collections.Generic.List<LineMarkerObject> Markers = new System.Collections.Generic.List<LineMarkerObject>();
		/// <summary>A marker of the type over the span, starting with the type's visual style.</summary>
		public int CreateLineMarker(int iMarkerType, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IVsTextMarkerClient pClient, IVsTextLineMarker[] ppMarker) {
			uint style = Document == null ? 0 : ((DteObject)Document.DocumentObject.DTE).ServiceObjects.TextManager.VisualStyleOf(iMarkerType);
			LineMarkerObject marker = new LineMarkerObject(this, style, iStartLine, iStartIndex, iEndLine, iEndIndex, pClient);
			marker.MarkerType = iMarkerType;
			Markers.Add(marker);
			if (ppMarker != null && ppMarker.Length > 0)
				ppMarker[0] = marker;
			return HResult.S_OK;
		}
		/// <summary>The markers of the type (any type for 0) that touch the span, or in the whole buffer with EM_ENTIREBUFFER.</summary>
		public int EnumMarkers(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, int iMarkerType, uint dwFlags, out IVsEnumLineMarkers ppEnum) {
			int start = OffsetOf(iStartLine, iStartIndex), end = OffsetOf(iEndLine, iEndIndex);
			System.Collections.Generic.List<IVsTextLineMarker> found = new System.Collections.Generic.List<IVsTextLineMarker>();
			foreach (LineMarkerObject marker in Markers)
				if ((iMarkerType == 0 || marker.MarkerType == iMarkerType) && ((dwFlags & (uint)ENUMMARKERFLAGS.EM_ENTIREBUFFER) != 0 || marker.Touches(start, end)))
					found.Add(marker);
			ppEnum = new LineMarkerEnumerator(found);
			return HResult.S_OK;
		}
		public int FindMarkerByLineIndex(int iMarkerType, int iStartingLine, int iStartingIndex, uint dwFlags, out IVsTextLineMarker ppMarker) { throw new NotSupportedException(); }
		/// <summary>
		/// Sinks are taken only through FindConnectionPoint here. This method throws, where the
		/// IDE's buffer accepts the sink and returns a cookie.
		/// </summary>
		public int AdviseTextLinesEvents(IVsTextLinesEvents pSink, out uint pdwCookie) { throw new NotSupportedException(); }
		public int UnadviseTextLinesEvents(uint dwCookie) { throw new NotSupportedException(); }
		public int GetPairExtents(TextSpan[] pSpanIn, TextSpan[] pSpanOut) { throw new NotSupportedException(); }
		public int ReloadLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLen, TextSpan[] pChangedSpan) {
			return ReplaceLines(iStartLine, iStartIndex, iEndLine, iEndIndex, pszText, iNewLen, pChangedSpan);
		}
		public int IVsTextLinesReserved1(int iLine, LINEDATA[] pLineData, int fAttributes) { throw new NotSupportedException(); }
		public int GetLineDataEx(uint dwFlags, int iLine, int iStartIndex, int iEndIndex, LINEDATAEX[] pLineData, MARKERDATA[] pMarkerData) { throw new NotSupportedException(); }
		public int ReleaseLineDataEx(LINEDATAEX[] pLineData) { throw new NotSupportedException(); }
		/// <summary>The automation edit point of this buffer's document, at a line and index.</summary>
		public int CreateEditPoint(int iLine, int iIndex, out object ppEditPoint) {
			ppEditPoint = new EditPointObject(Document, OffsetOf(iLine, iIndex));
			return HResult.S_OK;
		}
		public int CreateTextPoint(int iLine, int iIndex, out object ppTextPoint) {
			return CreateEditPoint(iLine, iIndex, out ppTextPoint);
		}
		/// <summary>The automation text document that shows this buffer.</summary>
		public TextDocumentObject Document { get; set; }
	}
}
