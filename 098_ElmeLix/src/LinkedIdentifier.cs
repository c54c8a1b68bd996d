/*
 * Tracks a span of document text between two edit points and keeps it in a shared list, so that
 * text written into one span can be copied into the others. The constructors create the edit
 * points, register with the list to get a cookie and turn on position storing. Dispose raises an
 * event, unregisters by that cookie and releases the points. Writes go through the Text setter,
 * which adds a range-restore undo unit, replaces the span with GetInText of the new value and
 * raises a change event. PropogateText sends GetOutText of this span to each other list member
 * through ReceivePropagation. Painting, hit testing and invalidation all work from rectangles
 * built from the current or recent positions of the two edit points.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;


namespace ElmeLix {
    class LinkedIdentifier : DisposableObject, ILinkedIdentifier {
        /// <summary>
        /// Rebuilds an identifier from a LidData snapshot such as GetData returns, keeping its
        /// propagation and nav-field flags; registration with the list comes after every field is
        /// set, and the returned cookie is kept so Dispose can unregister.
        /// </summary>
        public LinkedIdentifier(LidData data) {
            this._List = data.List;
            this._Start = SolriNex.EditPoints.New(data.TextDocument, data.Start, "LID start");
            this._End = SolriNex.EditPoints.New(data.TextDocument, data.End, "LID end");
            this._Client = data.Client;
            this._Border = ReorderSelectorSign.GradientBorder;
            this._Propagation = data.Propagation;
            this._IsNavField = data.IsNavField;
            this._Cookie = _List.AddLinkedIdentifier(this);
            AnchorEditPoints();
        }
        /// <summary>
        /// Builds a new identifier with no propagation that is not a nav field. The edit points are
        /// created through the TextDocument property, which reads _List, so _List must be assigned
        /// before them.
        /// </summary>
        public LinkedIdentifier(LinkedIdentifierList list, SourcePoint start, SourcePoint end, ILinkClient client) {
            if(list == null)
                throw new ArgumentNullException("list");
            if(client == null)
                throw new ArgumentNullException("client");
            this._List = list;
            this._Start = SolriNex.EditPoints.New(this.TextDocument, start, "LID start");
            this._End = SolriNex.EditPoints.New(this.TextDocument, end, "LID end");
            this._Client = client;
            this._Propagation = Propagation.None;
            this._IsNavField = false;
            this._Border = ReorderSelectorSign.GradientBorder;
            this._Cookie = _List.AddLinkedIdentifier(this);
            AnchorEditPoints();
        }
        /// <summary>
        /// Turns on storing for both edit points; WasRestored can only report true when both have
        /// storing on.
        /// </summary>
        void AnchorEditPoints() {
            if (this._Start != null)
                this._Start.UseStoring = true;
            if (this._End != null)
                this._End.UseStoring = true;
        }
        /// <summary>
        /// On explicit disposal, raises the dispose event while the identifier is still intact,
        /// then unregisters by cookie and releases both edit points. Nulling them makes Range,
        /// Text, StartPoint and EndPoint return empty values afterwards. With disposing false
        /// nothing is done.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing) {
                EventNexus.OnLinkedIdentifierDispose(new LinkedIdentifierEventArgs(this));
                _List.RemoveLinkedIdentifier(_Cookie);
                if(this._Start != null) {
                    this._Start.Dispose();
                    this._Start = null;
                }
                if(this._End != null) {
                    this._End.Dispose();
                    this._End = null;
                }
            }
        }
        /// <summary>
        /// Applied by the Text setter to text before it is written into the span; the base returns
        /// the text unchanged.
        /// </summary>
        protected virtual string GetInText(string text) {
            return text;
        }
        /// <summary>
        /// Applied by PropogateText to this span's text before it is sent to the other identifiers;
        /// the base returns it unchanged.
        /// </summary>
        protected virtual string GetOutText(string text) {
            return text;
        }
        protected LinkedIdentifierList InnerList {
            get { return this._List; }
        }
        protected EditPoint Start {
            get { return this._Start; }
        }
        protected EditPoint End {
            get { return this._End; }
        }
        protected ILinkClient Client {
            get { return this._Client; }
        }
        /// <summary>
        /// Nav fields never push their text; other identifiers push only with None or Weak
        /// propagation, so a NavPoint link returns false.
        /// </summary>
        internal bool CanPropogate {
            get {
                if(this._IsNavField)
                    return false;
                return this._Propagation == Propagation.None || this._Propagation == Propagation.Weak;
            }
        }
        /// <summary>
        /// The &amp;&amp; binds tighter than the ||, so this reads None || (Weak &amp;&amp; not
        /// touched): a Weak identifier stops accepting propagated text once Visit has marked it
        /// touched.
        /// </summary>
        internal bool CanReceivePropagation {
            get {
                if(this._IsNavField)
                    return false;
                return this._Propagation == Propagation.None || this._Propagation == Propagation.Weak && !this._Touched;
            }
        }
        /// <summary>
        /// Draws a caret-like marker for a zero-width span: a vertical stroke one line high at the
        /// start point, with two-pixel ticks on either side at the top and the bottom. p2 is
        /// LineHeight - 1 pixels below p1.
        /// </summary>
        void PaintEmptyIdentifier(EditorPaintEventArgs ea, Color borderColor) {
            Point p1 =ea.GetPoint(this._Start.ToSourcePoint());
            Point p2 = new Point(p1.X, p1.Y + ea.LineHeight - 1);
            using(Pen pen = new Pen(borderColor)) {
                // The stroke is inset one pixel at each end, and the ticks stop one pixel short of
                // it on each side.
                ea.Graphics.DrawLine(pen, p1.X, p1.Y + 1, p2.X, p2.Y - 1);

                ea.Graphics.DrawLine(pen, p1.X - 2, p1.Y, p1.X - 1, p1.Y);
                ea.Graphics.DrawLine(pen, p1.X + 1, p1.Y, p1.X + 2, p1.Y);

                ea.Graphics.DrawLine(pen, p2.X - 2, p2.Y, p2.X - 1, p2.Y);
                ea.Graphics.DrawLine(pen, p2.X + 1, p2.Y, p2.X + 2, p2.Y);
            }
        }
        /// <summary>
        /// True only when the list is active and the caret of the document's active view lies
        /// inside the span, with both bounds inclusive as in Contains(SourcePoint).
        /// </summary>
        bool ContainsCaret() {
            if(!Active) return false;
            if(TextDocument == null) return false;
            TextView textView = TextDocument.ActiveView;
            if(textView == null) return false;
            SourcePoint point = textView.Caret.SourcePoint;
            return Contains(point);
        }
        /// <summary>
        /// Inserts the affix prefix at the span start moved left by PrefixOffset. The start point
        /// is made pushable only for this insert, and its earlier setting is restored in finally
        /// even if the insert throws.
        /// </summary>
        void InsertPrefix(LinkedIdentifierAffix affix) {
            string prefix = affix.Prefix;
            if(string.IsNullOrEmpty(prefix))
                return;
            TextDocument document = TextDocument;
            bool wasPushable = this._Start.IsPushable;
            try {
                this._Start.IsPushable = true;
                SourcePoint point = this.Range.Start;
                point.Offset -= affix.PrefixOffset;
                document.InsertText(point, prefix);
            } finally {
                this._Start.IsPushable = wasPushable;
            }
        }
        /// <summary>
        /// Inserts the suffix at the span end moved right by SuffixOffset, with the end point made
        /// non-pushable for the insert; its earlier setting is restored in finally.
        /// </summary>
        void InsertSuffix(LinkedIdentifierAffix affix) {
            string suffix = affix.Suffix;
            if(string.IsNullOrEmpty(suffix))
                return;
            TextDocument document = TextDocument;
            bool wasPushable = this._End.IsPushable;
            try {
                this._End.IsPushable = false;
                SourcePoint point = this.Range.End;
                point.Offset += affix.SuffixOffset;
                document.InsertText(point, suffix);
            } finally {
                this._End.IsPushable = wasPushable;
            }
        }
        /// <summary>
        /// Puts the current range on the document's undo stack so an undo can return both edit
        /// points to it. Every MoveStart and MoveEnd overload and the Text setter call this before
        /// making their change.
        /// </summary>
        public void AddRangeRestoreUndo() {
            AddRangeRestoreUndo(this.Range);
        }
        public void AddRangeRestoreUndo(SourceRange range) {
            SolriNex.UndoStack.Add(TextDocument, new RangeRestoreUndoUnit(this, range));
        }
        /// <summary>
        /// Inclusive test: a point equal to the start or the end counts as inside. Example: a span
        /// (3,5)-(3,9) contains (3,5) and (3,9) but not (3,10).
        /// </summary>
        public bool Contains(SourcePoint point) {
            SourcePoint start = this._Start.ToSourcePoint();
            if(start.UnboundCompareTo(point) > 0)
                return false;
            if(this._End.ToSourcePoint().UnboundCompareTo(point) < 0)
                return false;
            return true;
        }
        /// <summary>
        /// Every point must be inside; an empty array gives true.
        /// </summary>
        public bool Contains(SourcePoint[] points) {
            for(int i = 0; i < points.Length; i++) {
                if(!Contains(points[i]))
                    return false;
            }
            return true;
        }
        public bool Contains(SourcePoint point1, SourcePoint point2) {
            return this.Contains(point1) && this.Contains(point2);
        }
        /// <summary>
        /// Compares against Top and Bottom, so a range given in either direction is tested by its
        /// earlier and later ends.
        /// </summary>
        public bool Contains(SourceRange range) {
            return this._Start.ToSourcePoint() <= range.Top &&
                range.Bottom <= this._End.ToSourcePoint();
        }
        /// <summary>
        /// Writes the span's own text back through Text, so GetInText is applied again, then shifts
        /// the active view's selection by the change in length. Example: "foo" rewritten as "Foo_"
        /// grows by 1, so both selection ends move right by 1. With no active view nothing is
        /// rewritten.
        /// </summary>
        public void ResetText() {
            TextView ev = SolriNex.TextViews.Active;
            if(ev == null) return;
            int start, end;
            ev.Selection.Get(out end, out start);
            int oldLength = Text.Length;
            Text = Text;
            int newLength = Text.Length;
            if(newLength != oldLength) {
                int correction = newLength - oldLength;
                start += correction;
                end += correction;
            }
            ev.Selection.Set(end, start);
        }
        /// <summary>
        /// Converts a range to pixels: one pixel left of the start, across to the right edge of the
        /// last character (offset + 1), and down one full line. Min and Abs keep the size positive
        /// if the end maps above or left of the start. With considerGradient the rectangle grows by
        /// _Border on every side.
        /// </summary>
        Rectangle GetRect(TextView view, SourceRange range, bool considerGradient) {
            Point topLeft = view.GetPoint(range.Start);
            topLeft.X -= 1;

            Point bottomRight = view.GetPoint(range.End.Line, range.End.Offset + 1);
            bottomRight.Y += view.LineHeight;

            Rectangle result = new Rectangle(
                new Point(Math.Min(topLeft.X, bottomRight.X), Math.Min(topLeft.Y, bottomRight.Y)),
                new Size(Math.Abs(bottomRight.X - topLeft.X), Math.Abs(bottomRight.Y - topLeft.Y))
            );
            if(considerGradient)
                result.Inflate(this._Border, this._Border);
            return result;
        }
        public Rectangle GetRect(TextView view) {
            return this.GetRect(view, false);
        }
        /// <summary>
        /// The fallback is a box 5 pixels wide starting at x - 2, which covers the marker
        /// PaintEmptyIdentifier draws from x - 2 to x + 2.
        /// </summary>
        public Rectangle GetRect(TextView view, bool considerGradient) {
            if(this._Start != this._End)
                return GetRect(view, new SourceRange(this._Start.ToSourcePoint(), this._End.ToSourcePoint()), considerGradient);

            Point topLeft = view.GetPoint(this._Start.ToSourcePoint());
            return new Rectangle(topLeft.X - 2, topLeft.Y, 5, view.LineHeight);
        }
        public Rectangle GetRecentRect(TextView view) {
            return this.GetRecentRect(view, false);
        }
        /// <summary>
        /// Rectangle of the span's position before the latest edit, taken from the edit points'
        /// recent positions. It is empty when that range is empty or its first line is not visible;
        /// otherwise it is moved one pixel left and made one pixel wider.
        /// </summary>
        public Rectangle GetRecentRect(TextView view, bool considerGradient) {
            SourceRange recentRange = this.RecentRange;
            if(recentRange.IsEmpty ||
                !view.Lines.IsVisible(recentRange.Start.Line))
                return Rectangle.Empty;

            Rectangle result = GetRect(view, recentRange, considerGradient);
            if(result.IsEmpty) return Rectangle.Empty;
            result.Offset(-1, 0);
            result.Width++;
            return result;
        }
        /// <summary>
        /// True when the text field found at the start also contains the end; the field-count check
        /// skips the lookup when the document has no fields.
        /// </summary>
        public bool InsideTextField {
            get {
                if(TextDocument.TextFieldCount == 0) return false;

                TextField textField = TextDocument.TextFields.GetFieldAt(this._Start.ToSourcePoint());
                return textField != null && textField.Contains(this._End.ToSourcePoint());
            }
        }
        public void Invalidate() {
            Invalidate(true);
        }
        /// <summary>
        /// Repaints the span in every view of the document, with or without the gradient border.
        /// </summary>
        public void Invalidate(bool considerBorders) {
            TextView[] views = TextDocument.GetTextViews();
            for(int i = 0; i < views.Length; i++) {
                views[i].Invalidate(GetRect(views[i], considerBorders));
            }
        }
        public void InvalidateRecentRange() {
            InvalidateRecentRange(true);
        }
        /// <summary>
        /// Repaints the span's previous location in each view, skipping views where GetRecentRect
        /// is empty; it returns early when there are no views.
        /// </summary>
        public void InvalidateRecentRange(bool considerBorders) {
            TextView[] textViews = TextDocument.GetTextViews();
            if(textViews == null || textViews.Length == 0)
                return;

            int viewCount = textViews.Length;
            for(int i = 0;i < viewCount;i++) {
                TextView ev = textViews[i];
                Rectangle rect = GetRecentRect(ev, considerBorders);
                if(!rect.IsEmpty)
                    ev.Invalidate(rect);
            }
        }
        #region ILinkedIdentifier Members
        /// <summary>
        /// The interface version first asks the list's storage to check its active state, then
        /// repaints with borders.
        /// </summary>
        void ILinkedIdentifier.Invalidate() {
            _List.Storage.CheckActive();
            Invalidate();
        }
        #endregion
        /// <summary>
        /// Character checks go to the client passed in at construction.
        /// </summary>
        public virtual bool IsValidChar(char ch, string text, int position) {
            return this._Client.IsValidInsert(ch, text, position);
        }
        public virtual int GetFirstInvaldCharIndex(string text) {
            return this._Client.GetFirstInvaldCharIndex(text);
        }
        public void MoveEnd(SourcePoint point) {
            AddRangeRestoreUndo();
            this._End.Move(point);
        }
        public void MoveEnd(int line, int offset) {
            AddRangeRestoreUndo();
            this._End.Move(line, offset);
        }
        /// <summary>
        /// Moves the end by count positions from its current Position after adding an undo unit; a
        /// negative count moves it back.
        /// </summary>
        public void MoveEnd(int count) {
            AddRangeRestoreUndo();
            this._End.Move(this._End.Position + count);
        }
        public void MoveStart(SourcePoint point) {
            AddRangeRestoreUndo();
            this._Start.Move(point);
        }
        public void MoveStart(int line, int offset) {
            AddRangeRestoreUndo();
            this._Start.Move(line, offset);
        }
        /// <summary>
        /// Same as MoveEnd(int) but for the start point.
        /// </summary>
        public void MoveStart(int count) {
            AddRangeRestoreUndo();
            this._Start.Move(this._Start.Position + count);
        }
        /// <summary>
        /// Visible when the line of either end is visible in the active view; with no active view
        /// it is not visible.
        /// </summary>
        public bool IsVisible {
            get {
                TextView ev = SolriNex.TextViews.Active;
                if(ev == null) return false;
                return ev.Lines.IsVisible(StartPoint) ||
                    ev.Lines.IsVisible(EndPoint);
            }
        }
        /// <summary>
        /// Paints nothing when the span is off screen or inside a text field. A non-empty span gets
        /// one of three styles: a layered underline for nav fields, a glowing underline for nav
        /// links and a rounded highlight for plain identifiers. The list's active link is drawn in
        /// a focused form. An empty span gets the caret marker.
        /// </summary>
        public void Paint(EditorPaintEventArgs ea, Color borderColor,
                                                    Color fillColor,
                                                    Color navLinkColor,
                                                    Color navFieldColor) {

            if(!this.IsVisible)
                return;
            if(InsideTextField)
                return;

            TextView ev = ea.TextView;

            if(this._Start != this._End) {
                // With the Terminal font the rectangle moves up one pixel and the highlighter gets
                // a matching vertical offset of 1.
                bool isTerminal = SolriNex.VSSettings.FontName == "Terminal";
                SourceRange range = new SourceRange(_Start.Line, _Start.Offset, _End.Line, _End.Offset);
                Rectangle rectangle = ev.GetRectangleFromRange(range);
                // Extends the text rectangle by one pixel on each side.
                rectangle.Offset(-1, 0);
                rectangle.Width += 2;
                if(isTerminal)
                    rectangle.Y--;

                bool isActive = _List != null && _List.ActiveLink == this;
                const int borderRoundness = 1;
                int offsetY = isTerminal ? 1 : 0;

                // The active nav field gets the full glowing underline. An inactive one gets three
                // lines: a faint full-width line at the bottom, a stronger mid-colour line over it
                // that is one pixel shorter at each end, and faint shortened lines one pixel above
                // and one pixel below.
                if(IsNavField) {
                    rectangle.Height--;

                    if(isActive) {
                        GlowingUnderline.Paint(ea.Graphics, navFieldColor, rectangle);
                        return;
                    }
                    int linkBottom = rectangle.Bottom;
                    int linkLeft = rectangle.Left;
                    int linkRight = rectangle.Right;
                    Color mainColor = SolriNex.VSSettings.BackgroundColor;
                    // midColor blends the field colour with the background, and undColor blends
                    // midColor with the background again, so it is fainter still.
                    Color midColor = SolriNex.Color.Blend(navFieldColor, mainColor);
                    Color undColor = SolriNex.Color.Blend(midColor, mainColor);

                    Pen innerPen = new Pen(undColor);
                    ea.Graphics.DrawLine(innerPen, linkLeft, linkBottom, linkRight, linkBottom);
                    linkLeft++;
                    linkRight--;

                    Pen midPen = new Pen(midColor);
                    ea.Graphics.DrawLine(midPen, linkLeft, linkBottom, linkRight, linkBottom);
                    midPen.Dispose();
                    linkBottom--;

                    ea.Graphics.DrawLine(innerPen, linkLeft, linkBottom, linkRight, linkBottom);

                    linkBottom += 2;
                    ea.Graphics.DrawLine(innerPen, linkLeft, linkBottom, linkRight, linkBottom);
                    innerPen.Dispose();
                } else if(IsNavLink) {
                    rectangle.Height--;
                    if(isActive) {
                        GlowingUnderline.Paint(ea.Graphics, navLinkColor, rectangle);
                        return;
                    }
                    GlowingUnderline.Paint(ea.Graphics, navLinkColor, rectangle, false);
                } else {
                    if(isActive) {
                        TextHighlighter.PaintFocused(ev, range, borderColor, borderRoundness, offsetY);
                    } else {
                        TextHighlighter.PaintUnfocused(ev, range, borderColor, fillColor, borderRoundness, offsetY);
                    }
                }
            } else
                PaintEmptyIdentifier(ea, borderColor);
        }
        /// <summary>
        /// Sends this span's text, passed through GetOutText, to every other identifier in the
        /// list, and each one decides through CanReceivePropagation whether to take it. When the
        /// selection runs from the other identifier's start to this identifier's end, it is saved
        /// before the write and restored after it.
        /// </summary>
        public void PropogateText() {
            if(!CanPropogate)
                return;
            // Computed once before the loop, so every receiver gets the same string; nothing is
            // sent without an active view.
            string text = GetOutText(Text);
            TextView view = SolriNex.TextViews.Active;
            if(view == null) return;
            foreach(LinkedIdentifier localLID in _List) {
                if(localLID != this) {
                    SourceRange logicalRange = view.Selection.LogicalRange;
                    bool restoreSelection = logicalRange.End == Range.End && logicalRange.Start == localLID.Range.Start;
                    ISavedSelection savedSelection = null;
                    if(restoreSelection)
                        savedSelection = view.Selection.Save();

                    localLID.ReceivePropagation(text);

                    if(restoreSelection && savedSelection != null)
                        savedSelection.Restore();
                }
            }
        }
        /// <summary>
        /// Writing through Text applies this identifier's own GetInText, adds an undo unit and
        /// raises the change event.
        /// </summary>
        public void ReceivePropagation(string text) {
            if(!CanReceivePropagation)
                return;
            Text = text;
        }
        /// <summary>
        /// Does nothing when the start line is not visible; otherwise marks the span rectangle,
        /// without border, as validated.
        /// </summary>
        public void ValidateClipRegion(EditorValidateClipRegionEventArgs ea) {
            if(!ea.LineIsVisible(this._Start.Line))
                return;
            ea.ValidateRectangle(GetRect(ea.TextView));
        }

        /// <summary>
        /// Captures both positions, the propagation mode, the nav-field flag and the client, so the
        /// LidData constructor can rebuild an equivalent identifier.
        /// </summary>
        public virtual LidData GetData() {
            return new LidData(this._List,
                                this._Start.ToSourcePoint(),
                                this._End.ToSourcePoint(),
                                this._Propagation,
                                this._IsNavField,
                                this._Client);
        }
        /// <summary>
        /// Changes None to NavPoint, and NavPoint or Weak back to None; nav fields and any other
        /// value are left unchanged.
        /// </summary>
        public void TogglePropagationState() {
            if(this._IsNavField)
                return;
            if(this._Propagation == Propagation.NavPoint || this._Propagation == Propagation.Weak) {
                this._Propagation = Propagation.None;
            } else if(this._Propagation == Propagation.None) {
                this._Propagation = Propagation.NavPoint;
            }
        }
        /// <summary>
        /// Marks the identifier touched, after which a Weak identifier refuses propagated text.
        /// </summary>
        public void Visit() {
            this._Touched = true;
        }
        /// <summary>
        /// Orders by start point, then by end point; a null argument gives -1, so null sorts after
        /// this one. Example: two spans starting at the same point and ending at (1,4) and (1,6)
        /// give -1 for the first.
        /// </summary>
        public int Compare(LinkedIdentifier link) {
            if(link == null)
                return -1;
            SourceRange thisRange = this.Range;
            SourceRange anotherRange = link.Range;
            if(thisRange.Start < anotherRange.Start)
                return -1;
            if(thisRange.Start > anotherRange.Start)
                return 1;
            if(thisRange.End < anotherRange.End)
                return -1;
            if(thisRange.End > anotherRange.End)
                return 1;
            return 0;
        }
        /// <summary>
        /// Sets Weak and clears the touched flag, so the identifier accepts propagated text again
        /// until the next Visit.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void MakeWeak() {
            this._Propagation = Propagation.Weak;
            this._Touched = false;
        }
        /// <summary>
        /// Saves the start point's AlwaysMoveWithEarlierText option and forces it on;
        /// RestorePushableState puts the saved value back. Calling this twice in a row overwrites
        /// the saved value with true.
        /// </summary>
        public void MakePushable() {
            if(this._Start == null)
                return;
            this._WasPushable = this._Start.GetOption(EditPointOptions.AlwaysMoveWithEarlierText);
            this._Start.SetOption(EditPointOptions.AlwaysMoveWithEarlierText, true);
        }
        public void RestorePushableState() {
            if(this._Start == null)
                return;
            this._Start.SetOption(EditPointOptions.AlwaysMoveWithEarlierText, this._WasPushable);
        }
        /// <summary>
        /// Inserts the pending prefix, then the suffix, and clears the affix in finally even if an
        /// insert throws, so one affix is applied at most once.
        /// </summary>
        public void InsertAffix() {
            LinkedIdentifierAffix affix = this._Affix;
            if(affix == null)
                return;

            try {
                InsertPrefix(affix);
                InsertSuffix(affix);
            } finally {
                this._Affix = null;
            }
        }
        public bool Active {
            get { return _List.Active; }
        }
        public ILinkedIdentifierList List {
            get { return this._List; }
        }
        /// <summary>
        /// Empty when either edit point is gone. The setter moves the start to Top and the end to
        /// Bottom, so a reversed range is kept in document order; the setter adds no undo unit
        /// itself.
        /// </summary>
        public SourceRange Range {
            get {
                if(this._Start == null || this._End == null)
                    return SourceRange.Empty;
                return new SourceRange(this._Start.ToSourcePoint(), this._End.ToSourcePoint());
            }
            set {
                if(this._Start == null || this._End == null)
                    return;
                this._Start.Move(value.Top);
                this._End.Move(value.Bottom);
            }
        }
        /// <summary>
        /// Built from the positions the edit points recorded before the latest edit.
        /// </summary>
        public SourceRange RecentRange {
            get {
                return new SourceRange(this._Start.RecentLine, this._Start.RecentOffset,
                                          this._End.RecentLine, this._End.RecentOffset);
            }
        }
        public SourcePoint StartPoint {
            get { return this._Start != null ? this._Start.ToSourcePoint() : SourcePoint.Empty; }
        }
        public SourcePoint EndPoint {
            get { return this._End != null ? this._End.ToSourcePoint() : SourcePoint.Empty; }
        }
        /// <summary>
        /// Reads the text between the two points; empty once either point is gone. The setter adds
        /// an undo unit, replaces the span with GetInText(value), takes the range returned by
        /// SetText so the points surround the new text, then raises the change event.
        /// </summary>
        public string Text {
            get {
                if(this._Start == null || this._End == null)
                    return string.Empty;
                return TextDocument.GetText(this._Start.Line, this._Start.Offset,
                                            this._End.Line, this._End.Offset);
            }
            set {
                AddRangeRestoreUndo();
                Range = TextDocument.SetText(this.Range, GetInText(value));
                EventNexus.OnLinkedIdentifierChanged(new LinkedIdentifierEventArgs(this));
            }
        }
        public TextDocument TextDocument {
            get { return this._List.TextDocument; }
        }
        public Propagation Propagation {
            get { return this._Propagation; }
        }
        /// <summary>
        /// A nav link is any identifier that is not a nav field and whose propagation is not None,
        /// such as NavPoint or Weak.
        /// </summary>
        public bool IsNavLink {
            get { return this._Propagation != Propagation.None && !this._IsNavField; }
        }
        public bool IsNavField {
            get { return this._IsNavField; }
        }
        public bool Touched {
            get { return this._Touched; }
        }
        /// <summary>
        /// True only when both edit points exist, both have storing on and both report being
        /// restored.
        /// </summary>
        public bool WasRestored {
            get {
                if(this._Start == null ||
                    !this._Start.UseStoring ||
                    !this._Start.IsRestored)
                    return false;
                if(this._End == null ||
                    !this._End.UseStoring ||
                    !this._End.IsRestored)
                    return false;
                return true;
            }
        }
        public LinkedIdentifierAffix Affix {
            get { return this._Affix; }
            set { this._Affix = value; }
        }
        #region Field declarations
        LinkedIdentifierList _List;
        /// <summary>
        /// Handle returned by the list at registration; Dispose passes it back to unregister.
        /// </summary>
        int _Cookie;
        internal EditPoint _Start;
        internal EditPoint _End;
        /// <summary>
        /// Option value saved by MakePushable for RestorePushableState; it starts as true.
        /// </summary>
        bool _WasPushable = true;
        ILinkClient _Client;
        Propagation _Propagation;
        /// <summary>
        /// Set by Visit and cleared by MakeWeak; it only blocks propagation for Weak identifiers.
        /// </summary>
        bool _Touched = false;
        bool _IsNavField = false;
        /// <summary>
        /// Pixels by which GetRect grows the rectangle when considerGradient is set.
        /// </summary>
        int _Border;
        /// <summary>
        /// Pending affix; InsertAffix uses it and clears it.
        /// </summary>
        LinkedIdentifierAffix _Affix;
        #endregion
    }
    /// <summary>
    /// Identifier whose text passes through named string formatters: the in formatter on writes and
    /// the out formatter on propagation. An empty name means the text is passed through unchanged.
    /// </summary>
    class FormattableLinkedIdentifier : LinkedIdentifier {
        public FormattableLinkedIdentifier(FormattableLidData data)
            : base(data) {
            this._InFormatterName = data.InFormatterName;
            this._OutFormatterName = data.OutFormatterName;
        }
        /// <summary>
        /// Both names must be non-null, and empty strings mean no formatting. These checks run
        /// after the base constructor has already registered with the list.
        /// </summary>
        protected internal FormattableLinkedIdentifier(LinkedIdentifierList list, SourcePoint start, SourcePoint end, ILinkClient client, string inFormatterName, string outFormatterName)
            : base(list, start, end, client) {
            if(inFormatterName == null)
                throw new ArgumentNullException("inFormatterName");
            if(outFormatterName == null)
                throw new ArgumentNullException("outFormatterName");
            this._InFormatterName = inFormatterName;
            this._OutFormatterName = outFormatterName;
        }
        /// <summary>
        /// When a name is set, the text is passed through Strings.Get with that formatter name;
        /// otherwise it is returned as is.
        /// </summary>
        protected override string GetInText(string text) {
            string result = text;
            if(_InFormatterName != string.Empty) {
                result = SolriNex.Strings.Get(_InFormatterName, result);
            }
            return result;
        }
        protected override string GetOutText(string text) {
            string result = text;
            if(_OutFormatterName != string.Empty) {
                result = SolriNex.Strings.Get(_OutFormatterName, result);
            }
            return result;
        }
        /// <summary>
        /// The snapshot records both formatter names so FormattableLidData can rebuild this kind of
        /// identifier.
        /// </summary>
        public override LidData GetData() {
            return new FormattableLidData(
                InnerList,
                Start.ToSourcePoint(),
                End.ToSourcePoint(),
                Client,
                _InFormatterName,
                _OutFormatterName
            );
        }
        #region Field declarations
        string _InFormatterName;
        string _OutFormatterName;
        #endregion
    }
}
