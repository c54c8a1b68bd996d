/*
 * Marker records a caret position and an optional anchor in a text document, kept live through
 * edit points while a document is open and as plain line/offset numbers otherwise. Constructors
 * taking a TextDocument create edit points and capture the view position. The file-name
 * constructor stores only numbers and file name. TextDocumentClosing copies edit point positions
 * into the stored fields and disposes the edit points, and TextDocumentOpening rebuilds them from
 * those fields. RestorePosition activates the file, restores the view and reapplies caret or
 * selection, and Bookmark adds an index name used as its display text.
 */
namespace DX_MarkerEngine
{
    using System;
    using System.Windows.Forms;
    using DevExpress.SolriNex.Common;
    using EnvDTE;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;
    using TextDocument = DevExpress.SolriNex.Core.TextDocument;
    using EditPoint = DevExpress.SolriNex.Core.EditPoint;
    using Property = EnvDTE.Property;

    internal class Marker : ISelectionMarker, IMarker, IMarkerHelper
    {
        /// <summary>
        /// Stores numbers only, with range start as caret and range end as anchor; hasAnchor is
        /// taken as given, not derived from the range, and life span 0 leaves the marker
        /// non-temporal.
        /// </summary>
        public Marker(string fileName, SourceRange range, bool hasAnchor)
        {
            _FileName = fileName;
            _Line     = range.Start.Line;
            _Offset   = range.Start.Offset;
            _TextDocument = null;
            _ViewPosition = null;

            _HasAnchor = hasAnchor;
            _Style = MarkerStyle.Selection;
            _AnchorLine = range.End.Line;
            _AnchorOffset = range.End.Offset;
            _LifeSpan = 0;
        }

        public Marker(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden)
            : this(document, line, column, style, lifeSpan, hidden, null)
        {
        }

        public Marker(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden)
            : this(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden, null)
        {
        }

        /// <summary>
        /// Passes the caret coordinates as the anchor too, so the main constructor sees equal
        /// points and creates no anchor.
        /// </summary>
        public Marker(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, ViewPosition viewPosition)
            : this(document, line, column, line, column, style, lifeSpan, hidden, viewPosition)
        {
        }

        public Marker(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, ViewPosition viewPosition)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (document.DocumentObject == null)
                throw new ArgumentNullException("document.DocumentObject");

            _TextDocument = document;
            // Remembered so RestorePosition activates the file as an HTML view rather than a text
            // view.
            _InHtmlView = SolriNex.Windows.IsHTMLWindow(document.DocumentObject.ActiveWindow);
            // The out value counts columns past the end of the line; Column and RestorePosition
            // add it back onto Offset.
            _Caret = document.CreateEditPoint(line, column, "Marker", out _CaretVirtualSpaces);
            _Caret.IsAnchorable = true;

            _HasAnchor = (line != anchorLine) || (column != anchorColumn);
            if (_HasAnchor)
            {
                _Anchor = document.CreateEditPoint(anchorLine, anchorColumn, "Marker", out _AnchorVirtualSpaces);
                _Anchor.IsAnchorable = true;
            }

            // An explicit view position wins; otherwise the last active view supplies one, and
            // with no view it stays null and RestorePosition takes its file-name path.
            if (viewPosition != null)
                _ViewPosition = viewPosition;
            else
            {
                TextView view = document.LastActiveView;
                if (view != null)
                    _ViewPosition = view.GetPosition();
            }

            _Style = style;
            _LifeSpan = lifeSpan;
            _Hidden = hidden;
            // Only a positive life span makes the marker temporal, with the countdown starting at
            // the full span.
            if (_LifeSpan > 0)
            {
                _SecondsRemaining = _LifeSpan;
                _Temporal = true;
            }

            // Creation-time column, reported by Column when PrettyListingOnEmptyLine holds.
            _StartColumn = _Caret.Column;
        }

        /// <summary>
        /// True only when the caret sits on a whitespace-only line of a Basic-language document and
        /// the VB PrettyListing setting is on; any missing caret, document, line text or setting
        /// gives false.
        /// </summary>
        private bool PrettyListingOnEmptyLine()
        {
            if (_Caret == null)
                return false;

            int line = _Caret.Line;
            if (_TextDocument == null || line <= 0)
                return false;

            if (!SolriNex.Language.IsBasicLanguage(_TextDocument.Language))
                return false;

            string text = _TextDocument.GetLine(line);
            if (text == null)
                return false;
            text = text.Trim();
            if (text != string.Empty)
                return false;

            Property prop = SolriNex.VSSettings.GetVBProperty("PrettyListing");
            if (prop == null)
                return false;
            if (!(bool)prop.Value)
                return false;

            return true;
        }

        public int RecentLine
        {
            get
            {
                if (_Caret != null)
                    return _Caret.RecentLine;

                // There is no EditPoint, so use the spare line & offset (or column)...
                return _Line;
            }
        }

        /// <summary>
        /// Falls back from the anchor edit point to the stored anchor line, and to the caret's
        /// recent line when there is no anchor.
        /// </summary>
        public int RecentAnchorLine
        {
            get
            {
                if (HasAnchor)
                {
                    if (_Anchor != null)
                        return _Anchor.RecentLine;
                    else
                        return _AnchorLine;
                }
                else
                    return RecentLine;
            }
        }

        /// <summary>
        /// Clears only the caret's virtual spaces; the anchor's count is left as it is.
        /// </summary>
        public void ResetVirtualSpaces()
        {
            _CaretVirtualSpaces = 0;
        }

        /// <summary>
        /// Redraws a square around the caret of twice the active view's line height, e.g. line
        /// height 16 gives a 32 by 32 region, or 60 by 60 with no active view.
        /// </summary>
        public void Invalidate(TextDocument document)
        {
            if (document == null)
                return;

            // Improve redraw using line height of text font...
            TextView view = SolriNex.TextViews.Active;
            int height;
            if (view != null)
                height = view.LineHeight;
            else
                height = 30;    // arbitrary size

            // Invalidate the neighborhood around the stored caret...
            document.InvalidateViews(this.Line, this.Column, 2*height, 2*height); // neighborhood is about twice the height of a line of text
        }

        public void Invalidate()
        {
            Invalidate(SolriNex.Documents.ActiveTextDocument);
        }

        /// <summary>
        /// Returns null when the document or view cannot be brought back; the file is activated
        /// before restoring so the view belongs to the active document.
        /// </summary>
        public TextView RestorePosition()
        {
            TextView view = null;

            if (_ViewPosition != null)
            {
                // An HTML view must not be activated as a text view
                if(_InHtmlView)
                    SolriNex.File.ActivateHtmlView(_ViewPosition.FullDocName);
                else
                    SolriNex.File.Activate(_ViewPosition.FullDocName);

                view = _ViewPosition.Restore();
                if (view == null)
                    return null;
            }
            else // Nothing was stored, so use fallback names/offset...
            {
                // Fallback reopens by file name and caches the view position, so later calls take
                // the first branch; it also replaces _TextDocument.
                _TextDocument = SolriNex.File.Activate(_FileName) as TextDocument;
                if (_TextDocument != null)
                {
                    view = _TextDocument.LastActiveView;
                    if (view != null)
                        _ViewPosition = view.GetPosition();
                }
                if (view == null)
                    return null;
            }

            int caretLine, caretColumn;
            if (_Caret != null)
            {
                caretLine = _Caret.Line;
                caretColumn = _Caret.Offset + _CaretVirtualSpaces;
            }
            else
            {
                // There is no EditPoint, so use the spare line & offset (or column)...
                caretLine = _Line;
                // Stored offsets already include virtual spaces, folded in by TextDocumentClosing.
                caretColumn = _Offset;
            }

            if (HasAnchor)
            {
                int anchorLine, anchorColumn;
                if (_Anchor != null)
                {
                    anchorLine = _Anchor.Line;
                    anchorColumn = _Anchor.Offset + _AnchorVirtualSpaces;
                }
                else
                {
                    // There is no EditPoint, so use the spare line & offset (or column)...
                    anchorLine = _AnchorLine;
                    anchorColumn = _AnchorOffset;
                }
                // Anchor is passed first and caret second.
                view.Selection.Set(anchorLine, anchorColumn, caretLine, caretColumn);
            }
            else
                view.Caret.MoveTo(caretLine, caretColumn);

            // Scrolls so the restored caret is on screen.
            view.Caret.MakeVisible();

            return view;
        }

        // IMarker implementation...

        public int AnchorColumn
        {
            // Column includes the anchor's virtual spaces, unlike AnchorOffset.
            get
            {
                if (HasAnchor)
                {
                    if (_Anchor != null)
                        return _Anchor.Offset + _AnchorVirtualSpaces;
                    else
                        return _AnchorOffset;
                }
                else
                    return this.Column;
            }
        }

        /// <summary>
        /// Raw offset from the edit point; the stored fallback may include virtual spaces captured
        /// at closing.
        /// </summary>
        public int AnchorOffset
        {
            get
            {
                if (HasAnchor)
                {
                    if (_Anchor != null)
                        return _Anchor.Offset;
                    else
                        return _AnchorOffset;
                }
                else
                    return this.Offset;
            }
        }
        
        public int AnchorLine
        {
            get
            {
                if (HasAnchor)
                {
                    if (_Anchor != null)
                        return _Anchor.Line;
                    else
                        return _AnchorLine;
                }
                else
                    return this.Line;
            }
        }
        
        public int Column
        {
            get 
            {
                // Under pretty listing on a blank line the creation-time column is reported
                // instead of the live one.
                if (PrettyListingOnEmptyLine())
                    return _StartColumn;
                else
                {
                    if (_Caret != null)
                        return _Caret.Offset + _CaretVirtualSpaces;
                    else
                        return _Offset;
                }
            }
        }

        /// <summary>
        /// The view position's full document name takes precedence over the name given at
        /// construction.
        /// </summary>
        public string FileName
        {
            get
            {
                if (_ViewPosition != null)
                    return _ViewPosition.FullDocName;
                else
                    return _FileName;
            }
        }

        public bool Hidden
        {
            get { return _Hidden; }
            set
            {
                if (_Hidden == value)
                    return;
                
                _Hidden = value;
            }
        }
        
        public bool InHtmlView
        {
            get { return _InHtmlView; }
        }

        /// <summary>
        /// Percentage of life left, e.g. span 20 with 5 seconds remaining gives 25; a span of 0 or
        /// less gives 0, and results are clamped to 0 through 100.
        /// </summary>
        public int LifeRemaining
        {
            get 
            {
                int life = 0;
                if (_LifeSpan > 0)
                    life = Convert.ToInt32(Math.Round((100.0 * _SecondsRemaining) / _LifeSpan));
                if (life < 0)
                    life = 0;
                if (life > 100)
                    life = 100;
                return life;
            }
        }
        
        public int Line
        {
            get 
            { 
                if (_Caret != null)
                    return _Caret.Line;
                else
                    return _Line;
            }
        }

        public int Offset
        {
            get
            {
                if (_Caret != null)
                    return _Caret.Offset;
                else
                    return _Offset;
            }
        }
        
        public int SecondsRemaining
        {
            get { return _SecondsRemaining; }
            set
            {
                if (_SecondsRemaining == value)
                    return;
                
                _SecondsRemaining = value;
                
                // A span of -1 adopts the first new value as the full span, before negatives are
                // clamped to 0.
                if (_LifeSpan == -1)
                    _LifeSpan = _SecondsRemaining;

                if (_SecondsRemaining < 0)
                    _SecondsRemaining = 0;
            }
        }
        
        public MarkerStyle Style
        {
            get { return _Style; }
        }
        
        public bool Temporal
        {
            get { return _Temporal; }
        }
        
        public TextDocument TextDocument
        {
            get { return _TextDocument; }
        }

        public int VirtualSpaces
        {
            get { return _CaretVirtualSpaces; }
        }

        /// <summary>
        /// After this, Line, Offset and the anchor accessors read the stored fields because the
        /// edit points are null.
        /// </summary>
        public void CleanUp()
        {
            _TextDocument = null;

            if (_Caret != null)
            {
                _Caret.Dispose();
                _Caret = null;
            }

            if (_Anchor != null)
            {
                _Anchor.Dispose();
                _Anchor = null;
            }
        }

        /// <summary>
        /// Dereferences both edit points without checks, so it needs a marker whose edit points
        /// exist; virtual spaces are folded into the stored offsets before the edit points are
        /// disposed.
        /// </summary>
        public void TextDocumentClosing()
        {
            _Line = _Caret.Line;
            _Offset = _Caret.Offset + _CaretVirtualSpaces;

            if (_HasAnchor)
            {
                _AnchorLine = _Anchor.Line;
                _AnchorOffset = _Anchor.Offset + _AnchorVirtualSpaces;
            }

            CleanUp();
        }

        /// <summary>
        /// Rebuilds edit points from the stored numbers, so positions survive a close and reopen of
        /// the document.
        /// </summary>
        public void TextDocumentOpening(TextDocument document)
        {
            _TextDocument = document;
            _Caret = SolriNex.EditPoints.New(_TextDocument, _Line, _Offset, true);

            if (_HasAnchor)
            {
                _Anchor = SolriNex.EditPoints.New(_TextDocument, _AnchorLine, _AnchorOffset, true);
            }
        }

        // ISelectionMarker implementation...
        
        public bool HasAnchor
        {
            get { return _HasAnchor; }
        }
        
        /// <summary>
        /// A selection needs an anchor and any difference, e.g. same line and offset but 2 caret
        /// virtual spaces against 0 still counts.
        /// </summary>
        public bool HasSelection
        {
            get 
            {
                return _HasAnchor &&
                    ((Line != AnchorLine) ||
                    (Offset != AnchorOffset) ||
                     (_CaretVirtualSpaces != _AnchorVirtualSpaces));
            }
        }

        EditPoint _Caret;
        int _Line;
        int _Offset;
        int _CaretVirtualSpaces;
        
        EditPoint _Anchor;  // serialized as line/offset;
        int _AnchorLine;
        int _AnchorOffset;
        int _AnchorVirtualSpaces; 
        
        bool _HasAnchor;
        
        ViewPosition _ViewPosition; // file/view offset location/zoom-level
        
        bool _InHtmlView;

        TextDocument _TextDocument;
       
        MarkerStyle _Style;
        
        int _LifeSpan;
        int _SecondsRemaining;
        
        bool _Hidden; // Enumeration should ignore
        bool _Temporal;
        
        string _FileName;
        int _StartColumn;
    }

    /// <summary>
    /// Bookmark adds an index name, which ToString returns.
    /// </summary>
    internal class Bookmark : Marker
    {
        public Bookmark(string indexName, string fileName, SourceRange range, bool hasAnchor)
            : base(fileName, range, hasAnchor)
        {
            _IndexName = indexName;
        }

        /// <summary>
        /// Caret and anchor are the same point, so the bookmark has no anchor.
        /// </summary>
        public Bookmark(string indexName, TextDocument doc, int line, int column)
            : this(indexName,doc, new SourcePoint(line, column), new SourcePoint(line, column))
        {
        }
        
        public Bookmark(string indexName, TextDocument doc, SourcePoint position)
            : this(indexName, doc, position, position)
        {
        }
        
        /// <summary>
        /// Bookmarks always use Selection style, life span 0 and are visible.
        /// </summary>
        public Bookmark(string indexName, TextDocument doc, SourcePoint position, SourcePoint anchor)
            : base(doc, position.Line, position.Offset, anchor.Line, anchor.Offset, MarkerStyle.Selection, 0, false)
        {
            _IndexName = indexName;
        }
        
        public string IndexName
        {
            get { return _IndexName; }
            set { _IndexName = value; }
        }
        
        public override string ToString() 
        {
            return this.IndexName;
        }

        string _IndexName;
    }
}
