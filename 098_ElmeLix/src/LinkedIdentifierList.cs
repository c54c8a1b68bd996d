/*
 * Keeps one document's linked identifiers in a position-ordered collection keyed by integer
 * cookies, and answers which of them sit at the caret, at a point or in a range. It also walks to
 * the previous or next identifier, crossing into other documents' lists through an optional
 * multi-document container. The constructor registers the list with its storage and Dispose
 * unregisters it. AddLinkedIdentifier hands out the cookie that RemoveLinkedIdentifier later
 * takes, and removal disposes the whole list once too few identifiers remain. Painting,
 * invalidation and affix insertion are forwarded to each identifier in turn.
 */
namespace ElmeLix
{
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Common;
    using System;
    using System.Drawing;
    using System.Collections;
    using DevExpress.SolriNex.StructuralParser;

    internal class LinkedIdentifierList : DisposableObject, ILinkedIdentifierList
    {
        #region Position Comparison class
        private class LidInsertionComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // Lids are unique in origin and coordinates.
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// When set, Paint takes its border and fill colors from this hint instead of the colors
        /// passed in.
        /// </summary>
        LidHint _LidHint;               // Optional (null OK)
        /// <summary>
        /// Supplies TextDocument to this list and is told when the list is created and disposed.
        /// </summary>
        LinkedIdentifierStorage _Storage;
        /// <summary>
        /// Values are LinkedIdentifier and keys are cookies from AddLinkedIdentifier, which keeps
        /// entries in document order; this[index], First/LastUnTouchedIdentifier and the
        /// wrap-around navigation rely on that order.
        /// </summary>
        HashList _Identifiers = new HashList();
        MultiDocumentLidContainer _MultiDocumentContainer;
        string _ID;
        LinkedIdentifierListOptions _Options;
        bool _Active;
        /// <summary>
        /// Array last passed to the private CheckActive; stays null until the first call.
        /// </summary>
        LinkedIdentifier[] _PreviouslyActiveIdentifiers;
        LinkedIdentifier _ActiveLink;
        /// <summary>
        /// True only while Clear runs: it stops Clear re-entering itself and keeps
        /// RemoveLinkedIdentifier from disposing the list mid-clear.
        /// </summary>
        bool _Clearing;
        /// <summary>
        /// Last cookie handed out; starting at int.MinValue, the first cookie issued is
        /// int.MinValue + 1.
        /// </summary>
        int _LastIdentifierCookie = int.MinValue;

        #region Construct / destruct
        /// <summary>
        /// Throws ArgumentNullException for a null storage before anything is registered; id and
        /// options are stored as given.
        /// </summary>
        public LinkedIdentifierList(LinkedIdentifierStorage storage, string id, LinkedIdentifierListOptions options)
        {
            if (storage == null)
            {
                throw new ArgumentNullException("storage");
            }
            _Storage = storage;
            _ID = id;
            _Options = options;
            _Storage.AddLinkedIdentifierList(this);
        }

        #endregion
        #region Helpers
        /// <summary>
        /// Reads the active (caret) and anchor positions from the document's last active view. It
        /// returns false, with both points set to SourcePoint.Empty, when there is no document, the
        /// window is neither XAML nor a code or HTML code window, there is no view, or the caret
        /// column lies past the end of its line.
        /// </summary>
        private bool GetSelectionPoints(out SourcePoint activePoint, out SourcePoint anchorPoint)
        {
            activePoint = SourcePoint.Empty;
            anchorPoint = SourcePoint.Empty;

            // A null document returns false before ActiveWindow is read.
            if (TextDocument == null)
                return false;
            EnvDTE.Window tenvWindow = TextDocument.ActiveWindow;
            if (TextDocument != null && 
                !TextDocument.IsXamlDocument &&
                !SolriNex.Windows.IsCodeWindow(tenvWindow) && 
                !SolriNex.Windows.IsHTMLCodeWindow(tenvWindow))
            {
                return false;
            }
            // Specific bugfix: NullRefs from SolriNex.Selection.Active and SolriNex.Selection.Anchor.
            TextView textView = TextDocument.LastActiveView;
            if (textView == null)
                return false;
            int anchorTopLine, anchorLeft, activeTopLine, activeLeft;
            // Selection.Get reports the anchor before the active end, so the out arguments follow
            // that order.
            textView.Selection.Get(out anchorTopLine, out anchorLeft, out activeTopLine, out activeLeft);
            // Columns are one-based against the line length: on a 10-character line, column 11
            // (just after the last character) passes, while column 12 gives 11 > 10 and is
            // rejected.
            if (activeLeft - 1 > textView.LengthOfLine(activeTopLine))
            {
                activePoint = SourcePoint.Empty;
                anchorPoint = SourcePoint.Empty;
                return false;
            }
            activePoint = new SourcePoint(activeTopLine, activeLeft);
            anchorPoint = new SourcePoint(anchorTopLine, anchorLeft);
            return true;
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Matches identifiers whose RecentRange holds either end of range, so an identifier lying
        /// strictly inside range is not returned.
        /// </summary>
        internal LinkedIdentifier[] FindRecentLinks(SourceRange range)
        {
            // Find overlapping items:
            ArrayList items = new ArrayList();
            foreach (LinkedIdentifier lid in this)
            {
                SourceRange lidRange = lid.RecentRange;
                if (lidRange.Contains(range.Start) || lidRange.Contains(range.End))
                    items.Add(lid);
            }
            return (LinkedIdentifier[])items.ToArray(typeof(LinkedIdentifier));
        }
        /// <summary>
        /// Scans from the front; null when every identifier is touched or the list is empty.
        /// </summary>
        LinkedIdentifier FirstUnTouchedIdentifier
        {
            get
            {
                for (int i = 0; i < Count; i++)
                    if (!this[i].Touched)
                        return this[i];
                return null;
            }
        }
        /// <summary>
        /// Same scan from the back, giving the last untouched identifier or null.
        /// </summary>
        LinkedIdentifier LastUnTouchedIdentifier
        {
            get
            {
                for (int i = Count - 1; i >= 0; i--)
                    if (!this[i].Touched)
                        return this[i];
                return null;
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Only a disposing call clears the identifiers; unregistering from storage happens on both
        /// paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();
            }
            _Storage.RemoveLinkedIdentifierList(this);
        }
        #endregion

        #region Next/Previous Identifier Helpers
        /// <summary>
        /// Walks backward through the container's lists from this one and takes the last
        /// identifier, or the last untouched one, from the first list that yields one. It returns
        /// null when there is no container, the container returns no list, or the walk wraps back
        /// to this list.
        /// </summary>
        private LinkedIdentifier TakeIdentifierFromPreviousList(bool takeUnTouchedIdentifier)
        {
            LinkedIdentifier result = null;
            if (_MultiDocumentContainer == null)
                return result;

            LinkedIdentifierList list = this;
            do
            {
                LinkedIdentifierList previousList = _MultiDocumentContainer.GetPreviousList(list) as LinkedIdentifierList;
                if (previousList == null || previousList == this)
                    break;
                list = previousList;
                if (takeUnTouchedIdentifier)
                    result = list.LastUnTouchedIdentifier;
                else
                    if (list.Count > 0)
                        result = list[previousList.Count - 1];
            }
            while (result == null);
            return result;
        }

        /// <summary>
        /// Forward counterpart that takes the first identifier, or first untouched one, from the
        /// nearest following list that has one. It also stops when the container returns the list
        /// it was asked about, and gives up after 10001 lists through depth.
        /// </summary>
        private LinkedIdentifier TakeIdentifierFromNextList(bool takeUnTouchedIdentifier)
        {
            LinkedIdentifier result = null;
            if (_MultiDocumentContainer == null)
                return result;
            int depth = 0;
            LinkedIdentifierList list = this;
            while (depth <= 10000)
            {
                LinkedIdentifierList nextList = _MultiDocumentContainer.GetNextList(list) as LinkedIdentifierList;
                if ((nextList == null) || (nextList == this) || (nextList == list))
                    return result;
                list = nextList;
                if (takeUnTouchedIdentifier)
                    result = list.FirstUnTouchedIdentifier;
                else
                    if (list.Count > 0)
                        result = list[0];
                if (result != null)
                    break;

                depth++;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Picks a cookie by advancing the counter, wrapping from int.MaxValue to int.MinValue, and
        /// skipping any value still used as a key, so live cookies stay unique.
        /// </summary>
        internal int AddLinkedIdentifier(LinkedIdentifier lid)
        {
            do
            {
                // Increment the cookie, wrapping around to int.MinValue after int.MaxValue
                if (_LastIdentifierCookie != int.MaxValue)
                    _LastIdentifierCookie++;
                else
                    _LastIdentifierCookie = int.MinValue;
            }
            // Ensure that the Cookie is unique
            while (_Identifiers.ContainsKey(_LastIdentifierCookie));

            // Binary search for the first entry whose EndPoint is not before the new StartPoint;
            // the new identifier goes in front of it, or at the end if there is none. Example with
            // ends at (1,5), (1,10), (1,20) and a start of (1,12): mid 1 gives (1,12) > (1,10), so
            // min becomes 2; at mid 2 the entry before ends at (1,10), which is not after (1,12),
            // so the index is 2.
            int indexToInsert = _Identifiers.Count;
            SourcePoint pointToInsert = lid.StartPoint;

            int min = 0; 
            int max = _Identifiers.Count - 1; 
            while (min <= max)
            { 
                int mid = (min + max) / 2;
                LinkedIdentifier comparisonLid = (LinkedIdentifier)_Identifiers[mid];
                if (pointToInsert > comparisonLid.EndPoint) 
                { 
                    min = mid + 1;
                }
                else
                {
                    // If the previous entry also ends after the new start, the insertion point
                    // lies further left, so the search narrows instead of settling on mid.
                    if (mid > 0)
                    {
                        LinkedIdentifier comNextLid = (LinkedIdentifier)_Identifiers[mid - 1];
                        if (pointToInsert < comNextLid.EndPoint)
                        {
                            max = mid - 1;
                            continue;
                        }
                    }
                    indexToInsert = mid;
                    break;
                }
            }
            // The returned cookie is the key RemoveLinkedIdentifier expects.
            _Identifiers.Insert(indexToInsert, _LastIdentifierCookie, lid);
            return _LastIdentifierCookie;
        }

        /// <summary>
        /// Removes by cookie. Outside Clear and disposal, the list then disposes itself when it is
        /// empty, or when it holds one identifier without the AllowsOne option.
        /// </summary>
        internal void RemoveLinkedIdentifier(int cookie)
        {
            _Identifiers.Remove(cookie);
            if (!_Clearing && !IsDisposing && !IsDisposed)
            {
                // Precedence groups this as (Count == 1 && !AllowsOne) || Count == 0.
                if (Count == 1 && !AllowsOne || Count == 0)
                    Dispose();
            }
        }

        /// <summary>
        /// Disposes every live identifier whose Range lies wholly inside range, iterating over a
        /// snapshot from the end.
        /// </summary>
        public void BreakLinksInRange(SourceRange range)
        {
            // NOTE:  DON'T use foreach here.  It won't allow you to modify the collection inside the 
            // foreach loop.  We just need a simple collection here, for iteration. 
            ArrayList list = new ArrayList(_Identifiers.Values);
            for (int i = list.Count - 1; i >= 0; i--)
            {
                LinkedIdentifier lid = (LinkedIdentifier)list[i];
                if (lid != null && !lid.IsDisposed && range.Contains(lid.Range))
                    lid.Dispose();
            }
        }

        /// <summary>
        /// Records the first active identifier as ActiveLink and stores the array as the previously
        /// active set. It reports ActiveStateChanged whenever the list switches between having and
        /// not having an active identifier; an empty array counts as inactive.
        /// </summary>
        private CheckActiveResult CheckActive(LinkedIdentifier[] activeIdentifiers)
        {
            bool active = activeIdentifiers.Length > 0;
            if (active)
                _ActiveLink = activeIdentifiers[0];
            else
                _ActiveLink = null;

            LinkedIdentifier[] previousActiveIdentifiers = _PreviouslyActiveIdentifiers;

            CheckActiveResult result;
            if (_Active != active)
                result = CheckActiveResult.ActiveStateChanged;
            else
                result = CheckActiveResult.ActiveStateNotChanged;
            _Active = active;
            if (active && (previousActiveIdentifiers != null))
            {
                bool identifierFound = false;
                for (int i = 0; i < activeIdentifiers.Length; i++)
                {
                    for (int j = 0; j < previousActiveIdentifiers.Length; j++)
                    {
                        if (previousActiveIdentifiers[j] == activeIdentifiers[i])
                        {
                            result = CheckActiveResult.ActiveStateChanged;
                            identifierFound = true;
                            break;
                        }
                    }
                    if (identifierFound)
                        break;
                }
                if (!identifierFound)
                    result = CheckActiveResult.ActiveStateChanged;
            }
            _PreviouslyActiveIdentifiers = activeIdentifiers;
            return result;
        }

        /// <summary>
        /// The link counts as active only if this list holds it; otherwise the list is treated as
        /// having no active identifier.
        /// </summary>
        public CheckActiveResult CheckActive(LinkedIdentifier activeLink)
        {
            LinkedIdentifier[] activeIdentifiers = new LinkedIdentifier[0];
            if (activeLink != null && _Identifiers.Contains(activeLink))
                activeIdentifiers = new LinkedIdentifier[]{activeLink};

            return CheckActive(activeIdentifiers);
        }

        /// <summary>
        /// Disposes identifiers lying inside range, judged by RecentRange or Range as requested.
        /// </summary>
        public void DeleteRange(SourceRange range, bool useRecentCoordinates)
        {
            ArrayList list = new ArrayList(_Identifiers.Values);
            for (int i = 0; i < list.Count; i++)
            {
                LinkedIdentifier lid = (LinkedIdentifier)list[i];
                if (!lid.IsDisposed)
                {
                    SourceRange identifierRange;
                    if (useRecentCoordinates)
                        identifierRange = lid.RecentRange;
                    else
                        identifierRange = lid.Range;
                    // A range equal to the identifier's own is left alone unless the undo stack is
                    // undoing; restored identifiers are also kept.
                    if (range != identifierRange || SolriNex.UndoStack.IsUndoing)
                    {
                        if (!lid.WasRestored && range.Contains(identifierRange))
                            lid.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Never returns null: before any CheckActive call an empty array is given, afterwards the
        /// stored array itself.
        /// </summary>
        public LinkedIdentifier[] GetPreviouslyActiveIdentifiers()
        {
            if (_PreviouslyActiveIdentifiers == null)
                return new LinkedIdentifier[0];
            return _PreviouslyActiveIdentifiers;
        }

        /// <summary>
        /// Uses the current editor selection; any failure in GetSelectionPoints yields an empty
        /// array.
        /// </summary>
        public LinkedIdentifier[] GetActiveIdentifiers()
        {
            SourcePoint activePoint;
            SourcePoint anchorPoint;
            if (!GetSelectionPoints(out activePoint, out anchorPoint))
                return new LinkedIdentifier[0];
            return GetActiveIdentifiers(activePoint, anchorPoint);
        }

        /// <summary>
        /// Returns, in list order, each identifier whose Contains accepts the caret and anchor
        /// pair; an empty point on either side yields an empty array.
        /// </summary>
        public LinkedIdentifier[] GetActiveIdentifiers(SourcePoint activePoint, SourcePoint anchorPoint)
        {
            if (activePoint.IsEmpty || anchorPoint.IsEmpty)
                return new LinkedIdentifier[0];
            ArrayList results = new ArrayList();
            int count = _Identifiers.Count;
            for (int i = 0; i < count; i++)
            {
                LinkedIdentifier lid = (LinkedIdentifier)_Identifiers[i];
                if (lid.Contains(activePoint, anchorPoint))
                    results.Add(lid);
            }
            return (LinkedIdentifier[])results.ToArray(typeof(LinkedIdentifier));
        }

        #region GetPreviousIdentifier
        public ILinkedIdentifier GetPreviousIdentifier(SourcePoint point)
        {
            return GetPreviousIdentifier(point, false);
        }

        /// <summary>
        /// Picks the identifier whose Range.End is the latest one strictly before point, optionally
        /// skipping touched ones. With ends at (1,5) and (3,8) and point (2,1), the (1,5)
        /// identifier wins; at point (1,1) none qualifies and the fallback below applies.
        /// </summary>
        public ILinkedIdentifier GetPreviousIdentifier(SourcePoint point, bool takeUnTouchedIdentifier)
        {
            LinkedIdentifier result = null;
            SourcePoint nearestPoint = SourcePoint.Empty;
            for (int i = 0; i < Count; i++)
            {
                LinkedIdentifier lid = this[i];
                SourcePoint endPoint = lid.Range.End;
                if (endPoint < point)
                    if ((lid.Range.End > nearestPoint) || (nearestPoint == SourcePoint.Empty))
                        if (!takeUnTouchedIdentifier || !lid.Touched)
                        {
                            result = lid;
                            nearestPoint = endPoint;
                        }
            }
            // Wraps around to the last (or last untouched) identifier of this list, replaced by
            // one from a preceding list in the container when such a list yields one.
            if (result == null)
            {
                if (Count > 0)
                    if (!takeUnTouchedIdentifier)
                        result = this[Count - 1];
                    else
                        result = LastUnTouchedIdentifier;
                LinkedIdentifier prevIdentifier = TakeIdentifierFromPreviousList(takeUnTouchedIdentifier);
                if (prevIdentifier != null)
                    result = prevIdentifier;
            }
            return result;
        }
        #endregion
        #region GetNextIdentifier

        public ILinkedIdentifier GetNextIdentifier(SourcePoint point)
        {
            return GetNextIdentifier(point, false);
        }

        /// <summary>
        /// Mirror of GetPreviousIdentifier: finds the identifier with the earliest Range.Start
        /// strictly after point.
        /// </summary>
        public ILinkedIdentifier GetNextIdentifier(SourcePoint point, bool takeUnTouchedIdentifier)
        {
            LinkedIdentifier result = null;
            SourcePoint nearestPoint = SourcePoint.Empty;
            for (int i = 0; i < Count; i++)
            {
                LinkedIdentifier lid = this[i];
                SourcePoint startPoint = lid.Range.Start;
                if (startPoint > point)
                    if ((startPoint < nearestPoint) || (nearestPoint == SourcePoint.Empty))
                        if (!takeUnTouchedIdentifier || !lid.Touched)
                        {
                            result = lid;
                            nearestPoint = startPoint;
                        }
            }
            // Wraps to this list's first (or first untouched) identifier unless a following list
            // supplies one.
            if (result == null)
            {
                if (Count > 0)
                    if (!takeUnTouchedIdentifier)
                        result = this[0];
                    else
                        result = FirstUnTouchedIdentifier;
                LinkedIdentifier nextIdentifier = TakeIdentifierFromNextList(takeUnTouchedIdentifier);
                if (nextIdentifier != null)
                    result = nextIdentifier;
            }
            return result;
        }
        #endregion

        #region GetFirstIdentifier
        /// <summary>
        /// Looks up another document's list by path through the container; returns null when there
        /// is no container, no list or an empty list. When untouched identifiers are wanted and the
        /// first one is touched, the search continues from its start and may move into following
        /// lists.
        /// </summary>
        public ILinkedIdentifier GetFirstIdentifier(string filePath, bool takeUnTouchedIdentifier)
        {
            LinkedIdentifierList list;
            LinkedIdentifier foundLid = null;

            if (_MultiDocumentContainer == null)
                return foundLid;
            list = _MultiDocumentContainer.GetList(filePath) as LinkedIdentifierList;
            if (list == null || list.Count == 0)
                return foundLid;

            foundLid = list[0];
            if (takeUnTouchedIdentifier && foundLid.Touched)
                return list.GetNextIdentifier(foundLid.Range.Start, takeUnTouchedIdentifier);
            return foundLid;
        }
        #endregion

        /// <summary>
        /// Returns an empty string without a container; otherwise asks the container for the path
        /// after this list's document.
        /// </summary>
        public string GetNextFilePath()
        {
            if (_MultiDocumentContainer == null)
                return string.Empty;
            return _MultiDocumentContainer.GetNextFilePath(TextDocument, true);
        }

        public string GetPreviousFilePath()
        {
            if (_MultiDocumentContainer == null)
                return string.Empty;
            return _MultiDocumentContainer.GetPreviousFilePath(TextDocument, true);
        }

        public void Invalidate()
        {
            foreach (LinkedIdentifier lid in this)
                lid.Invalidate();
        }

        public void Paint(EditorPaintEventArgs ea, 
            Color borderColor, Color fillColor, Color navLinkColor, Color navFieldColor)
        {
            // A hint overrides both colors, and the fill becomes the hint's fill at alpha 37 via
            // LinkedIdentifierSettings.GetFillColor; the navigation colors pass through unchanged.
            if (Hint != null)
            {
                borderColor = Hint.GetBorderColor(borderColor);
                fillColor = LinkedIdentifierSettings.GetFillColor(Hint.GetFillColor(fillColor));
            }

            foreach (LinkedIdentifier lid in this)
                lid.Paint(ea, borderColor, fillColor, navLinkColor, navFieldColor);
        }

        public void ValidateClipRegion(EditorValidateClipRegionEventArgs ea)
        {
            foreach (LinkedIdentifier lid in this)
                lid.ValidateClipRegion(ea);
        }

        #region Add
        public ILinkedIdentifier Add(SourceRange range, ITypeLinkClient client)
        {
            return Add(range, client, false);
        }
        public ILinkedIdentifier Add(SourceRange range, ITextLinkClient client)
        {
            return Add(range, client, false);
        }

        /// <summary>
        /// The data object carries this list and the range's Top and Bottom points. With undoable
        /// set, a LidCreateUndoUnit for the new identifier goes on the document's undo stack.
        /// </summary>
        public ILinkedIdentifier Add(SourceRange range, ITypeLinkClient client, bool undoable)
        {
            LinkedIdentifier lid = LidFactory.New(new TypeAwareLidData(this, range.Top, range.Bottom, client));
            if (undoable)
                SolriNex.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
            return lid;
        }

        public ILinkedIdentifier Add(SourceRange range, ITextLinkClient client, bool undoable)
        {
            LinkedIdentifier lid = LidFactory.New(new TextLidData(this, range.Top, range.Bottom, client));
            if (undoable)
                SolriNex.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
            return lid;
        }

        /// <summary>
        /// Returns a new array in list order.
        /// </summary>
        public LinkedIdentifier[] GetLids()
        {
            return (LinkedIdentifier[])_Identifiers.ToArray(typeof(LinkedIdentifier));
        }

        public void InsertAffix()
        {
            foreach (LinkedIdentifier lid in this)
                lid.InsertAffix();
        }
        #endregion
        #region Properties

        public bool Active
        {
            get { return _Active; }
        }

        public LinkedIdentifier ActiveLink
        {
            get { return _ActiveLink; }
        }

        public TextDocument TextDocument
        {
            get { return _Storage.TextDocument; }
        }

        public LinkedIdentifierStorage Storage
        {
            get { return _Storage; }
        }

        public IMultiDocumentLinkedIdentifierContainter MultiDocumentContainer
        {
            get { return _MultiDocumentContainer; }
            // A value that is not a MultiDocumentLidContainer is stored as null, which turns off
            // cross-document navigation.
            set { _MultiDocumentContainer = value as MultiDocumentLidContainer; }
        }

        /// <summary>
        /// The index is a position in document order, not a cookie.
        /// </summary>
        public LinkedIdentifier this[int index]
        {
            get { return (LinkedIdentifier)_Identifiers[index]; }
        }
        #endregion
        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return _Identifiers.GetEnumerator();
        }
        #endregion
        #region ILinkedIdentifierList Members

        /// <summary>
        /// Uses the language's general link client; the creation is not recorded for undo.
        /// </summary>
        public ILinkedIdentifier Add(SourceRange range)
        {
            return LidFactory.New(new LidData(this, range.Top, range.Bottom, SolriNex.Language.GetLinkClient()));
        }

        public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation)
        {
            return Add(range, type, propagation, false);
        }

        /// <summary>
        /// Maps the link type to a data class and client: TypeAware uses LidData with the general
        /// client, TextOnly uses TextLidData with the text client, and TypeAwareAndText uses
        /// TypeAwareLidData with the type client. Any other value returns null.
        /// </summary>
        public ILinkedIdentifier Add(SourceRange range, LinkType type, Propagation propagation, bool isNavField)
        {
            switch (type)
            {   
                default:
                    return null;
                case LinkType.TypeAware:
                    return LidFactory.New(new LidData(this, range.Top, range.Bottom, propagation, isNavField, SolriNex.Language.GetLinkClient()));
                case LinkType.TextOnly:
                    return LidFactory.New(new TextLidData(this, range.Top, range.Bottom, propagation, isNavField, SolriNex.Language.GetTextLinkClient()));
                case LinkType.TypeAwareAndText:
                    return LidFactory.New(new TypeAwareLidData(this, range.Top, range.Bottom, propagation, isNavField, SolriNex.Language.GetTypeLinkClient()));
            }
        }

        /// <summary>
        /// formatIn and formatOut are passed to FormattableLidData unchanged.
        /// </summary>
        public ILinkedIdentifier Add(SourceRange range, string formatIn, string formatOut)
        {
            return LidFactory.New(new FormattableLidData(this, range.Top, range.Bottom, SolriNex.Language.GetLinkClient(), formatIn, formatOut));
        }

        public ILinkedIdentifier Add(SourceRange range, bool undoable)
        {
            LinkedIdentifier lid = LidFactory.New(new LidData(this, range.Top, range.Bottom, SolriNex.Language.GetLinkClient()));
            if (undoable)
                SolriNex.UndoStack.Add(TextDocument, new LidCreateUndoUnit(lid));
            return lid;
        }

        /// <summary>
        /// Disposes every identifier that is still live, iterating over a snapshot of the values.
        /// </summary>
        public void Clear()
        {
            // NOTE: Avoid recursion
            if (_Clearing)
                return;
            // Set before disposing so RemoveLinkedIdentifier does not dispose the list partway
            // through, and reset in finally even if a disposal throws.
            _Clearing = true;
            try
            {
                // NOTE:  DON'T use foreach here.  It won't allow you to modify the collection inside the 
                // foreach loop.  We just need a simple collection here, for iteration. 
                ArrayList list = new ArrayList(_Identifiers.Values);
                for (int i = 0; i < list.Count; i++)
                {
                    LinkedIdentifier iden = (LinkedIdentifier)list[i];
                    if (!iden.IsDisposed)
                        iden.Dispose();
                }
            }
            finally
            {
                _Clearing = false;
            }
        }

        /// <summary>
        /// Returns null, not an empty array, for an empty point; otherwise returns each identifier
        /// whose current Range holds the point.
        /// </summary>
        public ILinkedIdentifier[] GetLinksAtPoint(SourcePoint point)
        {
            if (point.IsEmpty)
                return null;

            ArrayList items = new ArrayList();
            foreach (LinkedIdentifier lid in this)
            {
                SourceRange lidRange = lid.Range;
                if (lidRange.Contains(point))
                    items.Add(lid);
            }
            return (ILinkedIdentifier[])items.ToArray(typeof(ILinkedIdentifier));
        }

        public ILinkedIdentifier[] Find(SourceRange range, LinkedIdentifierFindOptions options)
        {
            // Without IncludeIntersections only identifiers wholly inside range match; with it,
            // any identifier that intersects range matches too.
            bool includeIntersections = (options & LinkedIdentifierFindOptions.IncludeIntersections) == LinkedIdentifierFindOptions.IncludeIntersections;

            ArrayList items = new ArrayList();
            foreach (LinkedIdentifier lid in this)
            {
                SourceRange lidRange = lid.Range;
                if (range.Contains(lidRange) || (includeIntersections && range.Intersects(lidRange)))
                    items.Add(lid);
            }
            return (ILinkedIdentifier[])items.ToArray(typeof(ILinkedIdentifier));
        }

        public ILinkedIdentifier[] Find(SourceRange range)
        {
            return Find(range, LinkedIdentifierFindOptions.None);
        }

        /// <summary>
        /// The interface version refreshes the storage's active state before invalidating each
        /// identifier.
        /// </summary>
        void ILinkedIdentifierList.Invalidate()
        {
            _Storage.CheckActive();
            Invalidate();
        }

        /// <summary>
        /// Removal is done by disposing; an identifier that is not IDisposable throws
        /// InvalidCastException, and null throws NullReferenceException.
        /// </summary>
        public void Remove(ILinkedIdentifier identifier)
        {
            ((IDisposable)identifier).Dispose();
        }

        /// <summary>
        /// True when the AllowsOne flag is set; RemoveLinkedIdentifier then keeps a list that holds
        /// a single identifier.
        /// </summary>
        public bool AllowsOne
        {
            get { return ((_Options & LinkedIdentifierListOptions.AllowsOne) == LinkedIdentifierListOptions.AllowsOne); }
        }

        public int Count
        {
            get { return _Identifiers.Count; }
        }

        public LidHint Hint
        {
            get { return _LidHint; }
            set { _LidHint = value; }
        }

        public string ID
        {
            get { return _ID; }
            set
            {
                if (_ID == value)
                    return;
                _ID = value;
            }
        }

        public LinkedIdentifierListOptions Options
        {
            get { return _Options; }
            set
            {
                if (_Options == value)
                    return;
                _Options = value;
            }
        }

        ILinkedIdentifierStorage ILinkedIdentifierList.Storage
        {
            get { return _Storage; }
        }
        #endregion
    }
}
