using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Text;

namespace DevExpress.Refactor.Core
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	/// <summary>
	/// Keeps the links of an expansion that is pasted as plain text: the link tags come out of the
	/// text, and the ranges they marked, those of one name together, are linked in the active
	/// document once the text stands there.
	/// </summary>
	public sealed class ExpansionUtils
	{
		private ExpansionUtils()
		{
		}

		/// <summary>
		/// Takes the link tags out of the expansion; each TagText gives where its name stands in
		/// the text left.
		/// </summary>
		public static ArrayList RemoveLinkTags(ref string expansion)
		{
			return SolriNex.StrUtil.RemoveLinkTags(ref expansion);
		}

		/// <summary>
		/// The document ranges the links take when the expansion is inserted at the point: for each
		/// name, the ArrayList of its ranges.
		/// </summary>
		public static Hashtable SaveTagsAsLinks(string expansion, ArrayList links, SourcePoint point)
		{
			Hashtable result = new Hashtable();
			if (expansion == null || links == null || point.IsEmpty)
				return result;
			foreach (TagText link in links)
			{
				ArrayList ranges = result[link.Text] as ArrayList;
				if (ranges == null)
				{
					ranges = new ArrayList();
					result[link.Text] = ranges;
				}
				ranges.Add(SolriNex.StrUtil.ToSourceRange(expansion, link.StartIndex, link.EndIndex).RestoreToDocument(point));
			}
			return result;
		}

		/// <summary>
		/// Links the ranges of each name in the active document.
		/// </summary>
		public static void RestoreLinksToDocument(Hashtable links)
		{
			ILinkedIdentifierStorage storage = SolriNex.LinkedIdentifiers.ActiveStorage;
			if (links == null || storage == null)
				return;
			foreach (ArrayList ranges in links.Values)
			{
				ILinkedIdentifierList list = storage.NewList();
				foreach (SourceRange range in ranges)
					list.Add(range);
				list.Invalidate();
			}
		}
	}
}
