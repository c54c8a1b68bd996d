using System;
using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Shell;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Refactor_VBPropertyCollapse
{
	/// <summary>
	/// The hidden regions that fold a field with its property: made, found and changed through the document's hidden
	/// text session. Each carries the plug-in's client data, so regions of the language's own outlining are never
	/// taken for these.
	/// </summary>
	static class HiddenRegion
	{
		static readonly IntPtr ClientData = new IntPtr(0x56425043);

		/// <summary>Adds a collapsible region over the range, collapsed or expanded.</summary>
		public static void Create(TextDocument document, SourceRange range, bool collapsed)
		{
			IVsHiddenTextSession session = HiddenText.GetSession(document, true);
			if (session == null || range.IsEmpty)
				return;
			NewHiddenRegion[] regions = new NewHiddenRegion[1];
			regions[0].iType = (int)HIDDEN_REGION_TYPE.hrtCollapsible;
			regions[0].dwBehavior = (uint)HIDDEN_REGION_BEHAVIOR.hrbClientControlled;
			regions[0].dwState = (uint)(collapsed ? HIDDEN_REGION_STATE.hrsDefault : HIDDEN_REGION_STATE.hrsExpanded);
			regions[0].tsHiddenText = VsUtils.ToTextSpan(range);
			regions[0].dwClient = ClientData;
			session.AddHiddenRegions((uint)CHANGE_HIDDEN_REGION_FLAGS.chrNonUndoable, 1, regions, null);
		}
		/// <summary>The plug-in's regions of the document, in the order of their starts.</summary>
		public static IEnumerable<IVsHiddenRegion> GetRegions(TextDocument document)
		{
			List<IVsHiddenRegion> result = new List<IVsHiddenRegion>();
			IVsHiddenTextSession session = HiddenText.GetSession(document);
			if (session == null)
				return result;
			IVsEnumHiddenRegions regions;
			uint count;
			if (HResult.Failed(session.EnumHiddenRegions((uint)FIND_HIDDEN_REGION_FLAGS.FHR_BY_CLIENT_DATA, ClientData, null, out regions)) || regions == null || HResult.Failed(regions.GetCount(out count)))
				return result;
			IVsHiddenRegion[] found = new IVsHiddenRegion[count];
			uint fetched;
			regions.Next(count, found, out fetched);
			for (int i = 0; i < fetched; i++)
				result.Add(found[i]);
			return result;
		}
		/// <summary>The plug-in's region whose span is the range, or null.</summary>
		public static IVsHiddenRegion Find(TextDocument document, SourceRange range)
		{
			foreach (IVsHiddenRegion region in GetRegions(document))
				if (Span.ToRange(Span.Get(region)) == range)
					return region;
			return null;
		}
		/// <summary>The plug-in's region that starts on the line (one-based), or null.</summary>
		public static IVsHiddenRegion Find(TextDocument document, int line)
		{
			foreach (IVsHiddenRegion region in GetRegions(document))
			{
				TextSpan span = Span.Get(region);
				if (!Span.IsEmpty(span) && span.iStartLine + 1 == line)
					return region;
			}
			return null;
		}
		public static void Expand(IVsHiddenRegion region)
		{
			region.SetState((uint)HIDDEN_REGION_STATE.hrsExpanded, (uint)CHANGE_HIDDEN_REGION_FLAGS.chrNonUndoable);
		}
		public static bool IsCollapsed(IVsHiddenRegion region)
		{
			uint state;
			return HResult.Succeeded(region.GetState(out state)) && state == (uint)HIDDEN_REGION_STATE.hrsDefault;
		}
		/// <summary>The one-based line the region ends on.</summary>
		public static int GetEndLine(IVsHiddenRegion region)
		{
			return Span.Get(region).iEndLine + 1;
		}
	}
}
