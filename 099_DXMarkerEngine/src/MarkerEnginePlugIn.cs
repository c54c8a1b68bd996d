/*
 * Keeps markers in a MarkerStack and bookmarks in a BookmarkCollection, and ties both to the
 * editor through event handlers hooked in InitializePlugIn and unhooked in FinalizePlugIn. Pushes
 * can record an undo unit, and pops restore the position and release the marker. A one-second
 * timer counts temporal markers down. The paint handler draws triangles, selection lines and
 * labelled bookmarks. The close and open handlers pass every marker and bookmark of a file to
 * IMarkerHelper.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace DX_MarkerEngine
{
	/// <summary>
	/// The marker engine (SolriNex.Markers): a stack of markers that Drop pushes, Collect pops and
	/// goes back to, and Swap trades with the caret; and the named bookmarks of the solution
	/// (BookmarkCollection, kept on disk beside it). Registers itself with the core when loaded.
	/// Markers follow their document's edits, are painted on its views, outlive the document's
	/// close by file name, and a temporal marker goes when its seconds run out.
	/// </summary>
	public class MarkerEnginePlugIn : StandardPlugIn, IMarkerEngine
	{
		/// <summary>
		/// Pixel size of the painted triangle: 7 tall, with a base of 8 (4 on each side of the
		/// apex).
		/// </summary>
		const float MarkerHeight = 7f;
		const float MarkerHalfBase = 4f;
		/// <summary>
		/// A one-second timer period, the unit in which SecondsRemaining is counted.
		/// </summary>
		const int TickInterval = 1000;

		private readonly MarkerStack _Markers = new MarkerStack();
		/// <summary>
		/// InitializePlugIn replaces this initial collection with the one made with true.
		/// </summary>
		private BookmarkCollection _Bookmarks = new BookmarkCollection();
		private string _CurrentBookmark;
		private System.Windows.Forms.Timer _LifeTimer;

		/// <summary>
		/// Initialized as the designer does a plug-in: EndInit runs InitializePlugIn.
		/// </summary>
		public MarkerEnginePlugIn()
		{
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			_Bookmarks = new BookmarkCollection(true);
			_LifeTimer = new System.Windows.Forms.Timer();
			_LifeTimer.Interval = TickInterval;
			_LifeTimer.Tick += new EventHandler(LifeTimer_Tick);
			_LifeTimer.Start();
			EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			EventNexus.DocumentClosing += new DocumentEventHandler(EventNexus_DocumentClosing);
			EventNexus.DocumentOpened += new DocumentEventHandler(EventNexus_DocumentOpened);
			SolriNex.Interfaces.RegisterMarkerEngine(this);
		}

		public override void FinalizePlugIn()
		{
			// Unregisters first, then unhooks the same three handlers; the timer is disposed only
			// if InitializePlugIn made one.
			SolriNex.Interfaces.UnregisterMarkerEngine();
			EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			EventNexus.DocumentClosing -= new DocumentEventHandler(EventNexus_DocumentClosing);
			EventNexus.DocumentOpened -= new DocumentEventHandler(EventNexus_DocumentOpened);
			if (_LifeTimer != null)
			{
				_LifeTimer.Dispose();
				_LifeTimer = null;
			}
			base.FinalizePlugIn();
		}

		#region Markers
		public IMarker Drop(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
		{
			return Push(new Marker(document, line, column, style, lifeSpan, hidden), undoable);
		}

		public ISelectionMarker DropSelection(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, bool undoable)
		{
			return (ISelectionMarker)Push(new Marker(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden), undoable);
		}

		/// <summary>
		/// Shared by Drop and DropSelection: it pushes the marker, optionally records an undo unit
		/// on the marker's document, and invalidates the area so the new marker gets painted.
		/// </summary>
		IMarker Push(Marker marker, bool undoable)
		{
			_Markers.Push(marker);
			if (undoable)
				SolriNex.UndoStack.Add(marker.TextDocument, new MarkerUndoUnit(_Markers, marker));
			marker.Invalidate(marker.TextDocument);
			return marker;
		}

		public IMarker Collect()
		{
			// An empty stack gives null rather than throwing.
			if (_Markers.IsEmpty)
				return null;
			IMarker marker = _Markers.Pop();
			// The position is restored before Release invalidates the marker's area and calls
			// CleanUp.
			marker.RestorePosition();
			Release(marker);
			return marker;
		}

		public IMarker Swap()
		{
			TextView view = SolriNex.TextViews.Active;
			// Needs both a marker and an active view; otherwise nothing changes and null is
			// returned.
			if (_Markers.IsEmpty || view == null)
				return null;
			TextDocument document = view.TextDocument;
			// The caret is read before the popped marker's RestorePosition runs. The new marker
			// takes the popped marker's style, with no life span, visible and not undoable, and
			// lands where the caret was.
			int line = view.Caret.Line;
			int column = view.Caret.Offset;
			IMarker top = _Markers.Pop();
			top.RestorePosition();
			Release(top);
			return Drop(document, line, column, top.Style, 0, false, false);
		}

		public void Remove(IMarker marker)
		{
			// Markers not on the stack are ignored, so a second Remove of the same marker does
			// nothing.
			if (!_Markers.Contains(marker))
				return;
			_Markers.Remove(marker);
			Release(marker);
		}

		void Release(IMarker marker)
		{
			TextDocument document = marker.TextDocument;
			// A marker whose document is closed has nothing to invalidate, but CleanUp still runs.
			if (document != null)
				marker.Invalidate(document);
			((IMarkerHelper)marker).CleanUp();
		}

		/// <summary>
		/// Counts a second off each temporal marker; one whose time is out goes.
		/// </summary>
		void LifeTimer_Tick(object sender, EventArgs e)
		{
			// Walks from the top index down. Remove shifts only entries above i, which were
			// already visited, so with markers 0..2 and index 2 expiring, 0 and 1 stay where the
			// loop expects them.
			for (int i = _Markers.Count - 1; i >= 0; i--)
			{
				IMarker marker = _Markers[i];
				if (!marker.Temporal)
					continue;
				// A temporal marker with SecondsRemaining 3 is removed on the third tick.
				marker.SecondsRemaining--;
				if (marker.SecondsRemaining <= 0)
					Remove(marker);
			}
		}

		public void Paint(TextDocument textDocument)
		{
			foreach (IMarker marker in _Markers)
				if (marker.TextDocument == textDocument)
					marker.Invalidate(textDocument);
			foreach (Bookmark bookmark in _Bookmarks)
				if (bookmark.TextDocument == textDocument)
					bookmark.Invalidate(textDocument);
		}

		public IMarker Top
		{
			get { return _Markers.IsEmpty ? null : _Markers.Peek(); }
		}

		public IMarker this[int index]
		{
			get { return _Markers[index]; }
		}
		#endregion

		#region Bookmarks
		/// <summary>
		/// Adds a bookmark under the lowest number not in use.
		/// </summary>
		public void AddBookmark(TextDocument document, int line, int column)
		{
			// Searches up from 1 for the first name not in use: with bookmarks 1, 2 and 4 the new
			// one is 3.
			int number = 1;
			while (_Bookmarks[number.ToString()] != null)
				number++;
			SetBookmark(new Bookmark(number.ToString(), document, line, column));
		}

		public void ToggleBookmark(string indexName, TextDocument document, int line, int column)
		{
			Bookmark existing = _Bookmarks[indexName];
			// Toggling on the same document and line removes the bookmark whatever the column; any
			// other place replaces it.
			if (existing != null && existing.TextDocument == document && existing.Line == line)
			{
				RemoveBookmark(indexName);
				return;
			}
			SetBookmark(new Bookmark(indexName, document, line, column));
		}

		void SetBookmark(Bookmark bookmark)
		{
			// An old bookmark under the same name is invalidated and cleaned up before the new one
			// takes the name and becomes current.
			Bookmark old = _Bookmarks[bookmark.IndexName];
			if (old != null)
				Release(old);
			_Bookmarks[bookmark.IndexName] = bookmark;
			_CurrentBookmark = bookmark.IndexName;
			bookmark.Invalidate(bookmark.TextDocument);
		}

		public void GotoBookmark(string indexName)
		{
			GoTo(_Bookmarks[indexName]);
		}

		public void GotoNextBookmark()
		{
			// Next and Previous step from the bookmark last set or visited; a null result changes
			// nothing.
			GoTo(_Bookmarks.Next(_CurrentBookmark));
		}

		public void GotoPreviousBookmark()
		{
			GoTo(_Bookmarks.Previous(_CurrentBookmark));
		}

		void GoTo(Bookmark bookmark)
		{
			if (bookmark == null)
				return;
			_CurrentBookmark = bookmark.IndexName;
			bookmark.RestorePosition();
		}

		public void RemoveBookmark(string indexName)
		{
			Bookmark bookmark = _Bookmarks[indexName];
			if (bookmark == null)
				return;
			_Bookmarks.Remove(bookmark);
			Release(bookmark);
		}
		#endregion

		#region Painting
		/// <summary>
		/// A triangle with its apex at topPoint.
		/// </summary>
		public void Draw(Graphics graphics, PointF topPoint, Color color, float height, float halfBase)
		{
			// With the apex at (10, 20), a height of 7 and a half base of 4, the corners are (10,
			// 20), (6, 27) and (14, 27).
			PointF[] points = new PointF[] {
				topPoint,
				new PointF(topPoint.X - halfBase, topPoint.Y + height),
				new PointF(topPoint.X + halfBase, topPoint.Y + height)
			};
			// The caller's smoothing mode is saved and restored around the antialiased fill.
			SmoothingMode smoothing = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (Brush brush = new SolidBrush(color))
				graphics.FillPolygon(brush, points);
			graphics.SmoothingMode = smoothing;
		}

		/// <summary>
		/// A line from the anchor to the caret, with the caret's end marked.
		/// </summary>
		public void DrawSelection(Graphics graphics, Point caretPoint, Point anchorPoint, Color color, float height, float width)
		{
			using (Pen pen = new Pen(color, width))
				graphics.DrawLine(pen, anchorPoint, caretPoint);
			// The end triangle uses half its height as its half base: 3.5 for a height of 7.
			Draw(graphics, caretPoint, color, height, height / 2);
		}

		/// <summary>
		/// The marker's triangle with the bookmark's name beside it.
		/// </summary>
		public void DrawBookmark(Graphics graphics, PointF topPoint, Color color, float height, float halfBase, string indexName)
		{
			Draw(graphics, topPoint, color, height, halfBase);
			if (String.IsNullOrEmpty(indexName))
				return;
			// The font height in pixels is at least 6, and the text starts at the triangle's right
			// corner, on the apex's row.
			using (Font font = new Font(FontFamily.GenericSansSerif, Math.Max(height, 6f), GraphicsUnit.Pixel))
			using (Brush brush = new SolidBrush(color))
				graphics.DrawString(indexName, font, brush, topPoint.X + halfBase, topPoint.Y);
		}

		static Color GetColor(MarkerStyle style)
		{
			// Transient is sea green, both system styles are gray, bookmark and selection are
			// steel blue, and any other style is royal blue.
			switch (style)
			{
				case MarkerStyle.Transient:
					return Color.SeaGreen;
				case MarkerStyle.System:
				case MarkerStyle.SystemHidden:
					return Color.Gray;
				case MarkerStyle.Bookmark:
				case MarkerStyle.Selection:
					return Color.SteelBlue;
				default:
					return Color.RoyalBlue;
			}
		}

		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			TextView view = ea.TextView;
			if (view == null)
				return;
			foreach (IMarker marker in _Markers)
			{
				if (marker.Hidden || marker.Style == MarkerStyle.SystemHidden || marker.TextDocument != view.TextDocument)
					continue;
				Point caret;
				if (!view.GetPoint(marker.Line, marker.Column, out caret))
					continue;
				// Moves the apex down by LineHeight minus 7, so the base lands LineHeight below
				// the point: with LineHeight 16 and y 100, the apex is at 109 and the base at 116.
				caret.Y += view.LineHeight - (int)MarkerHeight;
				ISelectionMarker selection = marker as ISelectionMarker;
				Point anchor;
				if (selection != null && selection.HasSelection && view.GetPoint(selection.AnchorLine, selection.AnchorColumn, out anchor))
				{
					// The anchor end moves down a full line height, to the level of the triangle's
					// base.
					anchor.Y += view.LineHeight;
					DrawSelection(ea.Graphics, caret, anchor, GetColor(marker.Style), MarkerHeight, 1f);
				}
				else
					Draw(ea.Graphics, caret, GetColor(marker.Style), MarkerHeight, MarkerHalfBase);
			}
			foreach (Bookmark bookmark in _Bookmarks)
			{
				if (bookmark.TextDocument != view.TextDocument)
					continue;
				Point point;
				if (view.GetPoint(bookmark.Line, bookmark.Column, out point))
					DrawBookmark(ea.Graphics, new PointF(point.X, point.Y + view.LineHeight - MarkerHeight), GetColor(MarkerStyle.Bookmark), MarkerHeight, MarkerHalfBase, bookmark.IndexName);
			}
		}
		#endregion

		#region Documents
		/// <summary>
		/// The markers of a closing document keep their place by line and offset.
		/// </summary>
		void EventNexus_DocumentClosing(DocumentEventArgs ea)
		{
			TextDocument document = ea.Document as TextDocument;
			if (document == null)
				return;
			foreach (IMarkerHelper marker in MarkersAndBookmarks)
				if (((IMarker)marker).TextDocument == document)
					marker.TextDocumentClosing();
		}

		/// <summary>
		/// The markers of a document opened again follow its text again.
		/// </summary>
		void EventNexus_DocumentOpened(DocumentEventArgs ea)
		{
			TextDocument document = ea.Document as TextDocument;
			if (document == null)
				return;
			foreach (IMarkerHelper marker in MarkersAndBookmarks)
			{
				IMarker iMarker = (IMarker)marker;
				// Only markers with no document whose file name matches the opened document's full
				// name, ignoring case, are reattached.
				if (iMarker.TextDocument == null && String.Compare(iMarker.FileName, document.FullName, StringComparison.OrdinalIgnoreCase) == 0)
					marker.TextDocumentOpening(document);
			}
		}

		ArrayList MarkersAndBookmarks
		{
			get
			{
				// A new list holds the markers and then the bookmarks, so the handlers walk one
				// sequence over both; every element must implement IMarkerHelper for their casts.
				ArrayList result = new ArrayList(_Markers);
				result.AddRange(_Bookmarks);
				return result;
			}
		}
		#endregion

		#region ICollection
		/// <summary>
		/// Count, enumeration and CopyTo cover only the marker stack; bookmarks are not part of the
		/// collection.
		/// </summary>
		public int Count
		{
			get { return _Markers.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _Markers.GetEnumerator();
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)_Markers).CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return ((ICollection)_Markers).SyncRoot; }
		}
		#endregion
	}
}
