using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>
	/// Opens the collapsed regions of a document that hide a point, so a picker can show it, and
	/// collapses them again when the picker is done.
	/// </summary>
	public class RegionExpander
	{
		TextDocument _Document;
		readonly List<CollapsibleRegion> _Expanded = new List<CollapsibleRegion>();

		public void Initialize(TextDocument document)
		{
			CleanUp();
			_Document = document;
		}

		/// <summary>
		/// Expands each collapsed region of the document that holds the point.
		/// </summary>
		public void ExpandParentRegions(SourcePoint point)
		{
			if (_Document == null)
				return;
			foreach (IVsHiddenRegion vsRegion in GetHiddenRegions(_Document.VsTextLines))
			{
				CollapsibleRegion region = new CollapsibleRegion(vsRegion);
				if (region.Collapsed && region.Range.Contains(point))
				{
					region.Expand();
					_Expanded.Add(region);
				}
			}
		}

		/// <summary>
		/// Collapses the regions that were expanded, innermost first.
		/// </summary>
		public void CleanUp()
		{
			for (int i = _Expanded.Count - 1; i >= 0; i--)
				if (_Expanded[i].IsValid)
					_Expanded[i].Collapse();
			_Expanded.Clear();
			_Document = null;
		}

		static IVsHiddenRegion[] GetHiddenRegions(IVsTextLines buffer)
		{
			IVsHiddenRegion[] none = new IVsHiddenRegion[0];
			if (buffer == null)
				return none;
			IVsHiddenTextSession session;
			if (HResult.Failed(VisualStudioServices.VsHiddenTextManager.GetHiddenTextSession(buffer, out session)) || session == null)
				return none;
			int lineCount;
			if (HResult.Failed(buffer.GetLineCount(out lineCount)) || lineCount == 0)
				return none;
			int lastIndex;
			if (HResult.Failed(buffer.GetLengthOfLine(lineCount - 1, out lastIndex)))
				return none;
			TextSpan[] span = new TextSpan[1];
			span[0].iEndLine = lineCount - 1;
			span[0].iEndIndex = lastIndex;
			IVsEnumHiddenRegions regions;
			if (HResult.Failed(session.EnumHiddenRegions((uint)FIND_HIDDEN_REGION_FLAGS.FHR_ALL_REGIONS, System.IntPtr.Zero, span, out regions)) || regions == null)
				return none;
			uint count;
			if (HResult.Failed(regions.GetCount(out count)))
				return none;
			IVsHiddenRegion[] result = new IVsHiddenRegion[count];
			uint fetched;
			if (HResult.Failed(regions.Next(count, result, out fetched)))
				return none;
			if (fetched < count)
				System.Array.Resize(ref result, (int)fetched);
			return result;
		}
	}
}
