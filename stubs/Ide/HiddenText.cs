// IDE stand-in (stubs/Ide): the text manager's hidden text (IVsHiddenTextManager): a session a buffer, its hidden
// regions (outlining), each over a span that follows the buffer's edits, collapsed or expanded.
namespace IdeStandIn {
	using System;
	using System.Collections.Generic;
	using Microsoft.VisualStudio.TextManager.Interop;

	public partial class TextManagerObject : IVsHiddenTextManager {
		Dictionary<TextBuffer, HiddenTextSession> _HiddenTextSessions = new Dictionary<TextBuffer, HiddenTextSession>();

		public int GetHiddenTextSession(object pOwningObject, out IVsHiddenTextSession ppSession) {
			HiddenTextSession session = null;
			TextBuffer buffer = pOwningObject as TextBuffer;
			if (buffer != null)
				_HiddenTextSessions.TryGetValue(buffer, out session);
			ppSession = session;
			return session == null ? HResult.E_FAIL : HResult.S_OK;
		}
		/// <summary>
		/// This stub ignores dwFlags and pClient, so no client is ever called back, unlike Visual
		/// Studio, which notifies the session's IVsHiddenTextClient of region changes and of the
		/// session's end.
		/// </summary>
		public int CreateHiddenTextSession(uint dwFlags, object pOwningObject, IVsHiddenTextClient pClient, out IVsHiddenTextSession ppState) {
			ppState = null;
			TextBuffer buffer = pOwningObject as TextBuffer;
			if (buffer == null || _HiddenTextSessions.ContainsKey(buffer))
				return HResult.E_INVALIDARG;
			HiddenTextSession session = new HiddenTextSession(this, buffer);
			_HiddenTextSessions.Add(buffer, session);
			ppState = session;
			return HResult.S_OK;
		}
		internal void Terminate(HiddenTextSession session) {
			_HiddenTextSessions.Remove(session.Buffer);
		}
	}

	public class HiddenTextSession : IVsHiddenTextSession {
		TextManagerObject _Manager;
		internal List<HiddenRegion> Regions = new List<HiddenRegion>();

		internal HiddenTextSession(TextManagerObject manager, TextBuffer buffer) {
			_Manager = manager;
			Buffer = buffer;
		}
		internal TextBuffer Buffer { get; private set; }

		public int AddHiddenRegions(uint dwUpdateFlags, int cRegions, NewHiddenRegion[] rgHidReg, IVsEnumHiddenRegions[] ppEnum) {
			List<IVsHiddenRegion> added = new List<IVsHiddenRegion>();
			for (int i = 0; i < cRegions; i++) {
				HiddenRegion region = new HiddenRegion(this, rgHidReg[i]);
				Regions.Add(region);
				added.Add(region);
			}
			if (ppEnum != null && ppEnum.Length > 0)
				ppEnum[0] = new HiddenRegionEnumerator(added);
			return HResult.S_OK;
		}
		/// <summary>The valid regions in the range, in the order of their starts: all of them, those that intersect it
		/// or those whose span is the range, those of a client's data.</summary>
		public int EnumHiddenRegions(uint dwFindFlags, IntPtr filterData, TextSpan[] ptsRange, out IVsEnumHiddenRegions ppEnum) {
			List<IVsHiddenRegion> found = new List<IVsHiddenRegion>();
			TextSpan range = ptsRange != null && ptsRange.Length > 0 ? ptsRange[0] : new TextSpan();
			foreach (HiddenRegion region in Regions) {
				TextSpan span = region.Span;
				if ((dwFindFlags & (uint)FIND_HIDDEN_REGION_FLAGS.FHR_BY_CLIENT_DATA) != 0 && region.ClientData != filterData)
					continue;
				if ((dwFindFlags & (uint)FIND_HIDDEN_REGION_FLAGS.FHR_EXACT_SPAN) != 0 && !region.SpanIs(range))
					continue;
				if ((dwFindFlags & (uint)FIND_HIDDEN_REGION_FLAGS.FHR_INTERSECTS_SPAN) != 0 && (Compare(span.iEndLine, span.iEndIndex, range.iStartLine, range.iStartIndex) < 0 || Compare(range.iEndLine, range.iEndIndex, span.iStartLine, span.iStartIndex) < 0))
					continue;
				found.Add(region);
			}
			found.Sort((a, b) => {
				TextSpan x = ((HiddenRegion)a).Span, y = ((HiddenRegion)b).Span;
				return Compare(x.iStartLine, x.iStartIndex, y.iStartLine, y.iStartIndex);
			});
			ppEnum = new HiddenRegionEnumerator(found);
			return HResult.S_OK;
		}
		static int Compare(int line1, int index1, int line2, int index2) {
			return line1 != line2 ? line1.CompareTo(line2) : index1.CompareTo(index2);
		}
		public int UnadviseClient() {
			return HResult.S_OK;
		}
		public int Terminate() {
			Regions.Clear();
			_Manager.Terminate(this);
			return HResult.S_OK;
		}
	}

	/// <summary>A hidden region: its span, kept as two positions that follow the buffer's edits, its state, banner
	/// and client data; invalidated, it leaves its session.</summary>
	public class HiddenRegion : IVsHiddenRegion {
		HiddenTextSession _Session;
		NewHiddenRegion _Data;
		TrackedPosition _Start;
		TrackedPosition _End;

		internal HiddenRegion(HiddenTextSession session, NewHiddenRegion data) {
			_Session = session;
			_Data = data;
			SetSpan(data.tsHiddenText);
		}
		internal IntPtr ClientData { get { return _Data.dwClient; } }
		internal TextSpan Span {
			get {
				TextBuffer buffer = _Session.Buffer;
				TextSpan span = new TextSpan();
				span.iStartLine = buffer.LineOf(_Start.Offset);
				span.iStartIndex = buffer.ColumnOf(_Start.Offset);
				span.iEndLine = buffer.LineOf(_End.Offset);
				span.iEndIndex = buffer.ColumnOf(_End.Offset);
				return span;
			}
		}
		internal bool SpanIs(TextSpan span) {
			TextSpan own = Span;
			return own.iStartLine == span.iStartLine && own.iStartIndex == span.iStartIndex && own.iEndLine == span.iEndLine && own.iEndIndex == span.iEndIndex;
		}
		void SetSpan(TextSpan span) {
			TextBuffer buffer = _Session.Buffer;
			_Start = buffer.CreatePosition(buffer.OffsetOf(span.iStartLine, span.iStartIndex));
			_End = buffer.CreatePosition(buffer.OffsetOf(span.iEndLine, span.iEndIndex));
		}

		public int GetType(out int piHiddenRegionType) {
			piHiddenRegionType = _Data.iType;
			return HResult.S_OK;
		}
		public int GetBehavior(out uint pdwBehavior) {
			pdwBehavior = _Data.dwBehavior;
			return HResult.S_OK;
		}
		public int GetState(out uint dwState) {
			dwState = _Data.dwState;
			return HResult.S_OK;
		}
		/// <summary>
		/// This stub only stores the state value. It ignores dwUpdate and collapses or expands no
		/// text in any view, unlike Visual Studio, which hides or shows the region's text in its
		/// views.
		/// </summary>
		public int SetState(uint dwState, uint dwUpdate) {
			_Data.dwState = dwState;
			return HResult.S_OK;
		}
		public int GetBanner(out string pbstrBanner) {
			pbstrBanner = _Data.pszBanner;
			return HResult.S_OK;
		}
		public int SetBanner(string pszBanner) {
			_Data.pszBanner = pszBanner;
			return HResult.S_OK;
		}
		public int GetSpan(TextSpan[] pSpan) {
			if (!_Session.Regions.Contains(this))
				return HResult.E_FAIL;
			pSpan[0] = Span;
			return HResult.S_OK;
		}
		public int SetSpan(TextSpan[] pSpan) {
			SetSpan(pSpan[0]);
			return HResult.S_OK;
		}
		public int GetClientData(out IntPtr pdwData) {
			pdwData = _Data.dwClient;
			return HResult.S_OK;
		}
		public int SetClientData(IntPtr dwData) {
			_Data.dwClient = dwData;
			return HResult.S_OK;
		}
		public int Invalidate(uint dwUpdate) {
			_Session.Regions.Remove(this);
			return HResult.S_OK;
		}
		public int IsValid() {
			return _Session.Regions.Contains(this) ? HResult.S_OK : HResult.S_FALSE;
		}
		public int GetBaseBuffer(out IVsTextLines ppBuffer) {
			ppBuffer = _Session.Buffer;
			return HResult.S_OK;
		}
	}

	class HiddenRegionEnumerator : IVsEnumHiddenRegions {
		List<IVsHiddenRegion> _Regions;
		int _Index;

		public HiddenRegionEnumerator(List<IVsHiddenRegion> regions) {
			_Regions = regions;
		}
		public int Reset() {
			_Index = 0;
			return HResult.S_OK;
		}
		public int Next(uint cEl, IVsHiddenRegion[] ppOut, out uint pcElFetched) {
			pcElFetched = 0;
			while (pcElFetched < cEl && _Index < _Regions.Count)
				ppOut[pcElFetched++] = _Regions[_Index++];
			return pcElFetched == cEl ? HResult.S_OK : HResult.S_FALSE;
		}
		public int GetCount(out uint pcRegions) {
			pcRegions = (uint)_Regions.Count;
			return HResult.S_OK;
		}
	}
}
