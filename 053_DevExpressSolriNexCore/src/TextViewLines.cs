/*
 * Tracks which lines of a text view sit inside outlining regions, and whether those regions are
 * collapsed, by rebuilding a per-line state table from the buffer's hidden-text session whenever
 * it has been marked stale. Multi-line edits, completed line-mapping changes and a fresh event
 * hookup each set the stale flag. The next line query triggers the rebuild. Line-mapping events
 * come from a connection-point sink on the view's top text layer. Around the word-wrap toggle
 * command, that sink is torn down and re-attached. If a mapping change is still in flight,
 * re-attaching waits until the outermost change completes.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio;
using DevExpress.ZenmeRix.Win32;
using DevExpress.ZenmeRix.Interop;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Core
{
	public sealed class TextViewLines : TextViewObject
	{
		/// <summary>
		/// Connection-point sink on the top text layer. It is null while unhooked or when the layer
		/// offers no such events.
		/// </summary>
		private TextLayerEventSink _MappingChangeEvents;
		/// <summary>
		/// Once Unsupported, the hook is not retried unless a rehook is pending, because
		/// UnhookMappingChangeEvents leaves the state untouched when no sink exists.
		/// </summary>
		private HookState _HookState;
		/// <summary>
		/// Set when word wrap is toggled mid mapping change. It makes HookMappingChangeEvents
		/// attach even if not Unhooked, and is cleared once the outermost change completes.
		/// </summary>
		private bool _Rehook;
		/// <summary>
		/// Nesting depth of OnMappingChange/OnMappingChangeComplete pairs; zero means no change is
		/// in progress.
		/// </summary>
		private int _LineMapChangeCount;
		/// <summary>
		/// When true, the next line query rebuilds _LineStates.
		/// </summary>
		private bool _NeedToRefresh;
		private LineStateCollection _LineStates;

		/// <summary>
		/// Forwards the layer's mapping events to the owning TextViewLines. It advises on
		/// construction and unadvises when disposed.
		/// </summary>
		private class TextLayerEventSink : DisposableObject, IVsTextLayerEvents
		{
			private TextViewLines _TextViewLines;
			private IComConnectionPoint _EventSink;

			public TextLayerEventSink(TextViewLines textViewLines, IVsTextLayer layer)
			{
				_TextViewLines = textViewLines;
				_EventSink = ComUtilities.GetConnectionPoint<IVsTextLayerEvents>(layer);
				_EventSink.Advise(this);
			}
			protected override void Dispose(bool disposing)
			{
				if (disposing)
					_EventSink.Unadvise();
			}

			void IVsTextLayerEvents.OnMappingChange()
			{
				_TextViewLines.ehMappingChange();
			}

			void IVsTextLayerEvents.OnMappingChangeComplete()
			{
				_TextViewLines.ehMappingChangeComplete();
			}
		}

		private enum HookState
		{
			Unhooked,
			Hooked,
			Unsupported
		}

		internal TextViewLines(TextView view)
			: base(view)
		{
			// Starts stale so the first line query builds the table.
			_NeedToRefresh = true;

			EventNexus.CommandExecuting += new CommandExecutingEventHandler(ehCommandExecuting);
			EventNexus.CommandExecuted += new CommandExecutedEventHandler(ehCommandExecuted);
			EventNexus.PreTextChanged += new TextChangedEventHandler(ehPreTextChanged);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Removing a fresh delegate works because delegates compare equal when target and
				// method match.
				EventNexus.CommandExecuting -= new CommandExecutingEventHandler(ehCommandExecuting);
				EventNexus.CommandExecuted -= new CommandExecutedEventHandler(ehCommandExecuted);
				EventNexus.PreTextChanged -= new TextChangedEventHandler(ehPreTextChanged);

				UnhookMappingChangeEvents();
			}

			base.Dispose(disposing);
		}

		private void ehCommandExecuting(CommandExecutingEventArgs ea)
		{
			// Toggling word wrap remaps view lines. The sink is dropped before the command runs,
			// unless a change is in flight; in that case the drop is deferred to
			// ehMappingChangeComplete.
			if (CommandIsWordWrap(ea))
			{
				if (LineMapChanging)
				{
					_Rehook = true;
				}
				else
				{
					UnhookMappingChangeEvents();
				}
			}
		}

		private void ehCommandExecuted(CommandExecutedEventArgs ea)
		{
			if (CommandIsWordWrap(ea))
			{
				// Re-attaching here is skipped mid-change; ehMappingChangeComplete handles it once
				// the count returns to zero.
				if (LineMapChanging)
					return;

				HookMappingChangeEvents();
			}
		}

		private void ehMappingChange()
		{
			_LineMapChangeCount++;
		}

		private void ehMappingChangeComplete()
		{
			_LineMapChangeCount--;

			// Only the outermost completion acts. For example, two nested OnMappingChange calls
			// bring the count to 2, and only the second completion reaches 0.
			if (_LineMapChangeCount == 0)
			{
				TextView.InvalidateTopAndBottomLines();
				_NeedToRefresh = true;

				EventNexus.OnEditorMappingChanged(new EditorMappingChangedEventArgs(TextView));

				if (_Rehook)
				{
					UnhookMappingChangeEvents();
					HookMappingChangeEvents();
					_Rehook = false;
				}
			}
		}

		private void ehPreTextChanged(TextChangedEventArgs e)
		{
			// Only edits spanning more than one line can shift line numbers, so single-line edits
			// leave the table valid.
			if (e.Insertion.Height > 1 || e.Deletion.Height > 1)
			{
				if (e.TextDocument.VsTextLines == GetBuffer())
				{
					TextView.InvalidateTopAndBottomLines();
					_NeedToRefresh = true;
				}
			}
		}

		/// <summary>
		/// Returns true when the buffer call fails, so callers treat true as an error.
		/// </summary>
		private bool GetLastLineIndex(IVsTextBuffer buffer, out int lastLine, out int lastIndex)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			int hr = buffer.GetLastLineIndex(out lastLine, out lastIndex);
			if (HResult.Failed(hr))
				return true;
			return false;
		}

		private bool CommandIsWordWrap(CommandEventArgs ea)
		{
			return ea.CommandName == "Edit.ToggleWordWrap";
		}

		private bool HookMappingChangeEvents()
		{
			// An already hooked or unsupported state normally returns false. A pending rehook
			// forces a new attach attempt.
			if (_HookState != HookState.Unhooked)
			{
				if (!_Rehook)
					return false;
			}

			IVsTextLayer topLayer = GetTopLayer();
			if (!ComUtilities.SupportsConnectionPoint<IVsTextLayerEvents>(topLayer))
			{
				_HookState = HookState.Unsupported;
				return false;
			}

			// Returns true only when a new sink is attached, so GetLineState knows mapping events
			// may have been missed and forces a refresh.
			_MappingChangeEvents = new TextLayerEventSink(this, topLayer);
			_HookState = HookState.Hooked;
			return true;
		}

		private void UnhookMappingChangeEvents()
		{
			if (_MappingChangeEvents == null)
				return;

			_MappingChangeEvents.Dispose();
			_MappingChangeEvents = null;
			_HookState = HookState.Unhooked;
		}

		/// <summary>
		/// Hooks first so a newly attached sink marks the table stale. Returns null when the last
		/// refresh could not build a table. Throws for line numbers outside 1 to Count.
		/// </summary>
		private LineState GetLineState(int lineNumber)
		{
			bool hookChanged = HookMappingChangeEvents();

			if (!_NeedToRefresh)
			{
				if (hookChanged)
					_NeedToRefresh = true;
			}

			if (_NeedToRefresh)
				RefreshIfNeeded();

			if (_LineStates == null)
				return null;

			if (lineNumber < 1 || lineNumber > _LineStates.Count)
				throw new ArgumentOutOfRangeException("lineNumber", lineNumber, string.Format("line is out of range. Possible ranges are from {0} to {1}.", 1, _LineStates.Count));
			return _LineStates[lineNumber - 1];
		}

		private LineStateFlags GetLineStateFlags(int lineNumber)
		{
			LineState lineState = GetLineState(lineNumber);
			if (lineState == null)
				return (LineStateFlags)0;
			return lineState.States;
		}

		/// <summary>
		/// Synchronized so concurrent callers do not rebuild the shared table at the same time.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		private void RefreshIfNeeded()
		{
			if (!_NeedToRefresh)
				return;

			LineStateCollection tempLineStates = _LineStates;
			// The table is cleared up front, so any failed step below leaves queries returning
			// null. A missing buffer keeps the stale flag set and retries later. Failures after
			// the flag is cleared leave the table null until the view is marked stale again.
			_LineStates = null;

			IVsTextLines buffer = GetBuffer();
			if (buffer == null)
				return;

			_NeedToRefresh = false;

			IVsHiddenTextSession session;
			int hr = VisualStudioServices.VsHiddenTextManager.GetHiddenTextSession(buffer, out session);
			if (HResult.Failed(hr))
				return;

			int lastLine;
			int lastIndex;
			bool error = GetLastLineIndex(buffer, out lastLine, out lastIndex);
			if (error)
				return;

			// The span's start fields stay zero, so the enumeration covers the whole buffer up to
			// its last line and index.
			TextSpan[] span = new TextSpan[1];
			span[0].iEndLine = lastLine;
			span[0].iEndIndex = lastIndex;

			IVsEnumHiddenRegions regions;
			hr = session.EnumHiddenRegions((uint)FIND_HIDDEN_REGION_FLAGS.FHR_ALL_REGIONS, IntPtr.Zero, span, out regions);
			if (HResult.Failed(hr))
				return;

			uint count;
			hr = regions.GetCount(out count);
			if (HResult.Failed(hr))
				return;

			IVsHiddenRegion[] regionArray = new IVsHiddenRegion[count];
			uint fetched;
			hr = regions.Next(count, regionArray, out fetched);
			if (HResult.Failed(hr))
				return;

			int lineCount;
			hr = buffer.GetLineCount(out lineCount);
			if (HResult.Failed(hr))
				return;

			_LineStates = tempLineStates;
			if (_LineStates == null)
				_LineStates = new LineStateCollection();
			_LineStates.Alloc(lineCount);

			// Each covered line's flags are overwritten, not merged. Where regions overlap, the
			// region at the lower array index, processed last, decides the line's flags.
			for (int regionIndex = regionArray.Length - 1; regionIndex >= 0; regionIndex--)
			{
				IVsHiddenRegion region = regionArray[regionIndex];
				TextSpan[] regionSpan = new TextSpan[1];
				hr = region.GetSpan(regionSpan);
				if (HResult.Failed((hr)))
					continue;

				uint state;
				hr = region.GetState(out state);
				if (HResult.Failed((hr)))
					continue;


				LineStateFlags flags = LineStateFlags.InRegion;
				if (state == 0) // Hidden
					flags |= LineStateFlags.InCollapsedRegion;

				int startLine = regionSpan[0].iStartLine;
				int endLine = regionSpan[0].iEndLine;
				int startOffset = regionSpan[0].iStartIndex;
				int endOffset = regionSpan[0].iEndIndex;

				for (int lineIndex = startLine; lineIndex <= endLine; lineIndex++)
				{
					LineState lineState = _LineStates[lineIndex];
					if (lineState == null)
						continue;

					lineState.States = flags;
					if (lineIndex == startLine)
					{
						lineState.States |= LineStateFlags.StartsRegion;
						// Span indexes are zero-based; stored offsets are one-based. For example,
						// iStartIndex 4 becomes RegionStartOffset 5.
						lineState.RegionStartOffset = startOffset + 1;
					}
					if (lineIndex == endLine)
					{
						lineState.States|= LineStateFlags.EndsRegion;
						lineState.RegionEndOffset = endOffset + 1;
					}
				}
			}
		}

		public bool InCollapsedRegion(int lineNumber)
		{
			LineState lineState = GetLineState(lineNumber);
			return lineState != null && lineState.InCollapsedRegion;
		}

		public bool InCollapsedRegion(SourcePoint pos)
		{
			return InCollapsedRegion(pos, true, false);
		}

		/// <summary>
		/// Middle lines of a collapsed region always count. On a boundary line, &amp;&amp; binds
		/// tighter than ||. With RegionStartOffset 5, offset 6 counts, and offset 5 counts only
		/// when checkStart is true. The end line mirrors this using RegionEndOffset and checkEnd.
		/// </summary>
		public bool InCollapsedRegion(SourcePoint pos, bool checkStart, bool checkEnd)
		{
			if (pos.IsEmpty)
				return false;

			LineState lineState = GetLineState(pos.Line);
			if (lineState == null || !lineState.InCollapsedRegion)
				return false;

			if (!lineState.StartsRegion && !lineState.EndsRegion)
				return true;

			if (lineState.StartsRegion && (checkStart && pos.Offset == lineState.RegionStartOffset || pos.Offset > lineState.RegionStartOffset))
					return true;

			if (lineState.EndsRegion && (checkEnd && pos.Offset == lineState.RegionEndOffset || pos.Offset < lineState.RegionEndOffset))
					return true;

			return false;
		}

		public bool InView(int lineNumber)
		{
			int topLine;
			int bottomLine;
			TextView.GetTopAndBottomLines(out topLine, out bottomLine);
			return lineNumber >= topLine && lineNumber <= bottomLine;
		}

		public bool IsVisible(int lineNumber)
		{
			if (!InView(lineNumber))
				return false;
			return !InCollapsedRegion(lineNumber);
		}

		/// <summary>
		/// Boundary offsets are treated as visible here, since both check flags are false.
		/// </summary>
		public bool IsVisible(SourcePoint pos)
		{
			if (pos.IsEmpty)
				return false;

			if (!InView(pos.Line))
				return false;

			return !InCollapsedRegion(pos, false, false);
		}

		public bool EndsRegion(int lineNumber)
		{
			return (GetLineStateFlags(lineNumber) & LineStateFlags.EndsRegion) == LineStateFlags.EndsRegion;
		}

		public bool StartsRegion(int lineNumber)
		{
			return (GetLineStateFlags(lineNumber) & LineStateFlags.StartsRegion) == LineStateFlags.StartsRegion;
		}

		public string GetText(int lineNumber)
		{
			IVsTextLines buffer = GetBuffer();
			if (buffer == null)
				return string.Empty;

			LINEDATA[] lineData = new LINEDATA[1];
			return GetTextFromLineData(buffer, lineNumber, lineData);
		}

		public string[] GetText(int startLine, int count)
		{
			IVsTextLines buffer = GetBuffer();
			if (buffer == null)
				return new string[0];

			// One LINEDATA buffer is reused for every line fetched.
			LINEDATA[] lineData = new LINEDATA[1];
			string[] list = new string[count];
			for (int index = 0; index < count; index++)
				list[index] = GetTextFromLineData(buffer, startLine + index, lineData);

			return list;
		}

		public int Count
		{
			get
			{
				IVsTextLines buffer = GetBuffer();
				int lineCount;
				// A failing HRESULT is turned into an exception instead of returning a count.
				int hr = buffer.GetLineCount(out lineCount);
				Marshal.ThrowExceptionForHR(hr);
				return lineCount;
			}
		}

		public bool LineMapChanging
		{
			get { return _LineMapChangeCount > 0; }
		}
	}
}
