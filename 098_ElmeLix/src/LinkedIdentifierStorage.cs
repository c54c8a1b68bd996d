/*
 * Holds a text document's linked identifier lists in a table keyed by each list's ID, and passes
 * queries, edits, painting and invalidation on to every list in that table. Lists enter the table
 * only through AddLinkedIdentifierList; NewList builds a list with this storage as its owner but
 * does not add it. CheckActive finds the single active link across all lists, hands it to each
 * list, then compares the resulting set of active lists with the set saved by the previous call to
 * report whether the active state changed. _Active and _ActiveLists hold that result between
 * calls.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;

namespace ElmeLix
{
	internal sealed class LinkedIdentifierStorage : DisposableObject, ILinkedIdentifierStorage, IEnumerable
	{
		public const string STORAGE_NAME = "#CR.LinkedIdentifiers#";

		/// <summary>
		/// Active lists seen by the last CheckActive call; it starts empty rather than null so the
		/// first comparison loop is safe.
		/// </summary>
		LinkedIdentifierList[] _ActiveLists = new LinkedIdentifierList[0];
		HashList _Lists = null;
		private TextDocument _TextDocument = null;
		private bool _Active = false;

		public LinkedIdentifierStorage(TextDocument textDoc)
		{
			if (textDoc == null)
				throw new ArgumentNullException("textDoc");

			_TextDocument = textDoc;
		}

		private string CreateUniqueID()
		{
			return Guid.NewGuid().ToString("B");
		}
		/// <summary>
		/// Narrows active to the link that sorts first under Compare, carrying the best link from
		/// earlier calls. A null or empty array leaves active as it is. If active is A and
		/// A.Compare(B) &gt; 0, B replaces it; on a tie the earlier link is kept.
		/// </summary>
		private void CompareActiveLinks(LinkedIdentifier[] links, ref LinkedIdentifier active)
		{
			if (links == null)
				return;
			if (links.Length == 0)
				return;
			for (int i = 0; i < links.Length; i++)
			{
				if (active == null)
					active = links[i];
				else
				{
					if (active.Compare(links[i]) > 0)
						active = links[i];
				}
			}
		}
		/// <summary>
		/// Creates the table on first use, so callers never see a null table.
		/// </summary>
		private HashList Lists
		{
			get
			{
				if (_Lists == null)
					_Lists = new HashList();
				return _Lists;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the lists but does not remove them from the table.
			Clear();
		}

		internal void AddLinkedIdentifierList(LinkedIdentifierList list)
		{
			Lists.Add(list.ID, list);
		}
		internal void RemoveLinkedIdentifierList(LinkedIdentifierList list)
		{
			Lists.Remove(list.ID);
		}
		/// <summary>
		/// Walks the lists from the last index to the first, skipping any entry that is null after
		/// the cast.
		/// </summary>
		public void BreakLinksInRange(SourceRange range)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				LinkedIdentifierList linkList = (LinkedIdentifierList)this[i];
				if (linkList != null)
					linkList.BreakLinksInRange(range);
			}
		}
		/// <summary>
		/// Starts with no link and lets CompareActiveLinks keep the first-sorting active identifier
		/// across all lists, so the result is null when no list has one.
		/// </summary>
		public LinkedIdentifier GetActiveLink()
		{
			LinkedIdentifier active = null;
			LinkedIdentifier[] links;
			foreach (LinkedIdentifierList list in this)
			{
				links = list.GetActiveIdentifiers();
				CompareActiveLinks(links, ref active);
			}
			return active;
		}
		public CheckActiveResult CheckActive()
		{
			// The active link must be worked out before each list's CheckActive call, because
			// those calls settle which lists report Active below.
			LinkedIdentifier activeLink = GetActiveLink();
			// Call Linked Identifier Lists
			foreach (LinkedIdentifierList list in this)
			{
				list.CheckActive(activeLink);
			}
			LinkedIdentifierList[] lists = GetActiveLists();
			bool actives = (lists != null && lists.Length > 0);
			LinkedIdentifierList[] activeLists = _ActiveLists;
			CheckActiveResult result;
			// The first guess compares only the old and new on/off flags; when no list is active,
			// this is the final result.
			if (_Active != actives)
				result = CheckActiveResult.ActiveStateChanged;
			else
				result = CheckActiveResult.ActiveStateNotChanged;
			_Active = actives;
			if (actives)
			{
				// When lists are active, sharing even one list with the previous set counts as no
				// change. Previous [A] and now [A, B] gives NotChanged, while previous [A] and now
				// [B] gives ActiveStateChanged. Matching is by reference.
				bool found = false;
				for (int i = 0; i < lists.Length; i++)
				{
					for (int i2 = 0; i2 < activeLists.Length; i2++)
					{
						if (activeLists[i2] == lists[i])
						{
							result = CheckActiveResult.ActiveStateNotChanged;
							found = true;
							break;
						}
					}
					if (found)
						break;
				}
				if (!found)
					result = CheckActiveResult.ActiveStateChanged;
			}
			_ActiveLists = lists;
			return result;
		}
		public void Clear()
		{
			// Disposes each list by index; the table itself is not emptied here.
			for (int i = 0; i < Lists.Count; i++)
			{
				((IDisposable)Lists[i]).Dispose();
			}
		}
		public void DeleteRange(SourceRange range, bool useRecentCoordinates)
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				LinkedIdentifierList linkList = this[i] as LinkedIdentifierList;
				if (linkList != null)
					linkList.DeleteRange(range, useRecentCoordinates);
			}
		}

		public LinkedIdentifierList[] GetActiveLists()
		{
			ArrayList list = new ArrayList();
			foreach (LinkedIdentifierList linkList in this)
			{
				if (linkList.Active)
					list.Add(linkList);
			}
			return ((LinkedIdentifierList[])list.ToArray(typeof(LinkedIdentifierList)));
		}

		/// <summary>
		/// Keeps the candidate that ends latest while still ending strictly before point.
		/// SourcePoint.Empty marks that no candidate has been found yet.
		/// </summary>
		public ILinkedIdentifier GetPreviousIdentifier(SourcePoint point)
		{
			ILinkedIdentifier result = null;
			SourcePoint resultPoint = SourcePoint.Empty;
			for (int i = 0; i < Count; i++)
			{
				LinkedIdentifierList list = (LinkedIdentifierList)Lists[i];
				ILinkedIdentifier linkedIdentifier = list.GetPreviousIdentifier(point);
				if (linkedIdentifier != null)
				{
					SourcePoint linkEnd = linkedIdentifier.Range.End;
					if (linkEnd < point)
					{
						if ((linkEnd > resultPoint) || resultPoint == SourcePoint.Empty)
						{
							result = linkedIdentifier;
							resultPoint = linkEnd;
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Mirrors GetPreviousIdentifier: keeps the candidate that starts earliest while still
		/// starting strictly after point.
		/// </summary>
		public ILinkedIdentifier GetNextIdentifier(SourcePoint point)
		{
			ILinkedIdentifier result = null;
			SourcePoint resultPoint = SourcePoint.Empty;
			for (int i = 0; i < Count; i++)
			{
				LinkedIdentifierList list = (LinkedIdentifierList)Lists[i];
				ILinkedIdentifier linkedIdentifier = list.GetNextIdentifier(point);
				if (linkedIdentifier != null)
				{
					SourcePoint linkStart = linkedIdentifier.Range.Start;
					if (linkStart > point)
					{
						if ((linkStart < resultPoint) || resultPoint == SourcePoint.Empty)
						{
							result = linkedIdentifier;
							resultPoint = linkStart;
						}
					}
				}
			}
			return result;
		}

		public void Invalidate()
		{
			foreach (LinkedIdentifierList list in this)
				list.Invalidate();
		}
		/// <summary>
		/// Only active lists are painted or take part in clip validation; inactive lists are
		/// skipped.
		/// </summary>
		public void Paint(EditorPaintEventArgs e, Color borderColor, Color fillColor, Color navLinkColor, Color navFieldColor)
		{
			foreach (LinkedIdentifierList list in this)
				if (list.Active)
					list.Paint(e, borderColor, fillColor, navLinkColor, navFieldColor);
		}
		public void ValidateClipRegion(EditorValidateClipRegionEventArgs ea)
		{
			foreach (LinkedIdentifierList list in this)
				if (list.Active)
					list.ValidateClipRegion(ea);
		}
		/// <summary>
		/// Gathers the identifiers of every list, active or not, in table order.
		/// </summary>
		public LinkedIdentifier[] GetLids()
		{
			ArrayList list = new ArrayList();
			foreach (LinkedIdentifierList l in Lists)
			{
				list.AddRange(l.GetLids());
			}
			return ((LinkedIdentifier[])list.ToArray(typeof(LinkedIdentifier)));
		}

		#region ILinkedIdentifierStorage Members
		public int Count
		{
			get
			{
				return Lists.Count;
			}
		}
		public bool Active
		{
			get
			{
				return _Active;
			}
		}
		public TextDocument TextDocument
		{
			get
			{
				return _TextDocument;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return Lists.GetEnumerator();
		}

		/// <summary>
		/// Collects the matches from all lists into one array; the result is empty, not null, when
		/// nothing matches.
		/// </summary>
		public ILinkedIdentifier[] GetLinksAtPoint(SourcePoint point)
		{
			ArrayList list = new ArrayList();
			foreach (ILinkedIdentifierList linkList in this)
			{
				list.AddRange(linkList.GetLinksAtPoint(point));
			}
			return ((ILinkedIdentifier[])list.ToArray(typeof(ILinkedIdentifier)));
		}

		public ILinkedIdentifier[] Find(SourceRange range, LinkedIdentifierFindOptions options)
		{
			ArrayList list = new ArrayList();
			foreach (ILinkedIdentifierList linkList in this)
			{
				list.AddRange(linkList.Find(range, options));
			}
			return ((ILinkedIdentifier[])list.ToArray(typeof(ILinkedIdentifier)));
		}

		public ILinkedIdentifier[] Find(SourceRange range)
		{
			return Find(range, LinkedIdentifierFindOptions.None);
		}

		#endregion

		#region ILinkedIdentifierStorage Members

		/// <summary>
		/// Refreshes the active state first so that the repaint uses the current active lists.
		/// </summary>
		void ILinkedIdentifierStorage.Invalidate()
		{
			CheckActive();
			Invalidate();
		}
		#endregion

		#region ILinkedIdentifierStorage Members

		/// <summary>
		/// An ID is generated from a new GUID in "B" format, the brace-wrapped form. The string
		/// overloads use the caller's ID as given.
		/// </summary>
		public ILinkedIdentifierList NewList()
		{
			return new LinkedIdentifierList(this, CreateUniqueID(), LinkedIdentifierListOptions.None);
		}

		public ILinkedIdentifierList NewList(LinkedIdentifierListOptions options)
		{
			return new LinkedIdentifierList(this, CreateUniqueID(), options);
		}

		public ILinkedIdentifierList NewList(string id)
		{
			return new LinkedIdentifierList(this, id, LinkedIdentifierListOptions.None);
		}

		public ILinkedIdentifierList NewList(string id, LinkedIdentifierListOptions options)
		{
			return new LinkedIdentifierList(this, id, options);
		}
		public ILinkedIdentifierList this[int index]
		{
			get
			{
				return (ILinkedIdentifierList)Lists[index];
			}
		}
		/// <summary>
		/// Looks up a list by the ID it was added under.
		/// </summary>
		public ILinkedIdentifierList this[string id]
		{
			get
			{
				return (ILinkedIdentifierList)Lists[id];
			}
		}
		#endregion
	}
}
