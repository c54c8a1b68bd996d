using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Shell;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// The editor's text markers of the tooltip-hiding type, which the Refactor package (081) provides: a field under
	/// one raises no tooltips while it is folded.
	/// </summary>
	static class VsMarker
	{
		static readonly Guid IID_ToolTipHidingMarkerType = new Guid("7988F4EF-2A99-4ec1-8245-757338A8B6AF");

		class Entry
		{
			public TextDocument Document;
			public SourceRange Range;
			public IVsTextLineMarker Marker;
		}
		static readonly List<Entry> _Markers = new List<Entry>();

		/// <summary>Puts a marker over the range, unless one is there already or the host knows no such marker type.</summary>
		public static void AddToolTipHidingMarker(TextDocument document, SourceRange range)
		{
			if (Find(document, range) != null)
				return;
			IVsTextManager textManager = VisualStudioServices.VsTextManager;
			IVsTextLines buffer = document.VsTextLines;
			if (textManager == null || buffer == null)
				return;
			Guid markerTypeID = IID_ToolTipHidingMarkerType;
			int markerType;
			if (HResult.Failed(textManager.GetRegisteredMarkerTypeID(ref markerTypeID, out markerType)))
				return;
			TextSpan span = VsUtils.ToTextSpan(range);
			IVsTextLineMarker[] markers = new IVsTextLineMarker[1];
			if (HResult.Failed(buffer.CreateLineMarker(markerType, span.iStartLine, span.iStartIndex, span.iEndLine, span.iEndIndex, null, markers)) || markers[0] == null)
				return;
			Entry entry = new Entry();
			entry.Document = document;
			entry.Range = range;
			entry.Marker = markers[0];
			_Markers.Add(entry);
		}
		/// <summary>Takes away the marker over the range, if there is one.</summary>
		public static void RemoveToolTipHidingMarker(TextDocument document, SourceRange range)
		{
			Entry entry = Find(document, range);
			if (entry == null)
				return;
			entry.Marker.Invalidate();
			_Markers.Remove(entry);
		}
		static Entry Find(TextDocument document, SourceRange range)
		{
			foreach (Entry entry in _Markers)
				if (entry.Document == document && entry.Range == range)
					return entry;
			return null;
		}
	}
}
