/*
 * Tracks one linked span of source text, stored either as a plain SourceRange or, after
 * BindToBuffer, as two edit points in a text buffer that move as the text is edited. While the
 * link is bound, Range reads and writes go through those points. RemoveBinding and UpdateRange
 * copy the points' current positions back into the stored range. InsertAffix reads the edit
 * points, so it expects BindToBuffer to have been called first. The affix is used once and then
 * cleared. Dispose releases the points.
 */
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

namespace ElmeLix
{
    public class ClosedFileLid : DisposableObject
    {
        private SourceRange _Range;
        private ITextEditPoint _StartPoint;
        private ITextEditPoint _EndPoint;
        private LinkType _Type;
        private Propagation _Propagation;
        private bool _IsNavField;
        private LinkedIdentifierAffix _Affix;

        public ClosedFileLid(SourceRange range, LinkType type, Propagation propagation) : this(range, type, propagation, false)
        {
        }

        public ClosedFileLid(SourceRange range, LinkType type, Propagation propagation, bool isNavField)
        {
            _Range = range;
            _Type = type;
            _Propagation = propagation;
            _IsNavField = isNavField;

            // A nav field always uses Descending propagation, and the Propagation setter refuses
            // to change it afterwards.
            if (_IsNavField)
            {
                _Propagation = Propagation.Descending;
            }
        }

        public bool HasBinding
        {
            get
            {
                // Both points must exist and still belong to a buffer; if either point's
                // TextBuffer is null, the link counts as unbound and GetRange falls back to the
                // stored _Range.
                return _StartPoint != null && _StartPoint.TextBuffer != null
                    && _EndPoint != null && _EndPoint.TextBuffer != null;
            }
        }

        public SourceRange Range
        {
            get { return GetRange(); }
            set { SetRange(value); }
        }

        public LinkType Type
        {
            get { return _Type; }
            set
            {
                if (_Type == value) return;
                _Type = value;
            }
        }

        public Propagation Propagation
        {
            get { return _Propagation; }
            set
            {
                if (_IsNavField) return;
                if (_Propagation == value) return;
                _Propagation = value;
            }
        }

        public bool IsNavField
        {
            get { return _IsNavField; }
        }

        public LinkedIdentifierAffix Affix
        {
            get { return _Affix; }
            set { _Affix = value; }
        }

        public void BindToBuffer(ITextBuffer buffer)
        {
            if (buffer == null) return;

            // Range is read before DisposeBinding so that rebinding a link that is already bound
            // starts from where its old points currently are, not from the possibly stale _Range.
            SourcePoint start = Range.Start;
            SourcePoint end = Range.End;

            DisposeBinding();

            _StartPoint = buffer.NewEditPoint(start.Line, start.Offset);
            _EndPoint = buffer.NewEditPoint(end.Line, end.Offset);
            // Start and end get opposite IsPushable settings; InsertPrefix and InsertSuffix flip
            // these temporarily while inserting text at those points.
            _StartPoint.IsPushable = false;
            _EndPoint.IsPushable = true;
        }

        public void RemoveBinding()
        {
            // The live positions are saved before the points are disposed, so edits tracked while
            // bound are kept in the unbound range.
            _Range = GetRange();
            DisposeBinding();
        }

        public void UpdateRange()
        {
            _Range = GetRange();
        }

        public void InsertAffix(ITextBuffer buffer)
        {
            if (buffer == null) return;

            LinkedIdentifierAffix affix = _Affix;
            if (affix == null) return;

            try
            {
                // The prefix goes in before the suffix, each measured from its own edit point.
                InsertPrefix(buffer, affix);
                InsertSuffix(buffer, affix);
            }
            finally
            {
                // The affix is cleared in finally, so it is used at most once even if an insertion
                // throws; a later call returns early.
                _Affix = null;
            }
        }

        protected SourceRange GetRange()
        {
            if (!HasBinding) return _Range;
            // A new range is built from the points' current positions on every read.
            return new SourceRange(_StartPoint.SourcePoint, _EndPoint.SourcePoint);
        }

        protected void SetRange(SourceRange range)
        {
            if (!HasBinding)
            {
                _Range = range;
            }
            else
            {
                // When bound, only the points move and _Range is left as it was until UpdateRange
                // or RemoveBinding copies the positions back.
                _StartPoint.Move(range.Start);
                _EndPoint.Move(range.End);
            }
        }

        private void DisposeBinding()
        {
            if (_StartPoint != null)
            {
                // Only points still attached to a buffer are disposed, but both fields are nulled
                // either way, which makes HasBinding false.
                if (_StartPoint.TextBuffer != null)
                    _StartPoint.Dispose();
                _StartPoint = null;
            }
            if (_EndPoint != null)
            {
                if (_EndPoint.TextBuffer != null)
                    _EndPoint.Dispose();
                _EndPoint = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Points are released only on an explicit Dispose, not on the finalizer path.
            if (!disposing)
                return;

            DisposeBinding();
        }

        private void InsertPrefix(ITextBuffer buffer, LinkedIdentifierAffix affix)
        {
            string prefix = affix.Prefix;
            if (string.IsNullOrEmpty(prefix)) return;

            bool oldIsPushable = _StartPoint.IsPushable;
            try
            {
                // The start point is made pushable only for this insertion, and its old setting is
                // restored in finally.
                _StartPoint.IsPushable = true;

                SourcePoint point = _StartPoint.SourcePoint;

                // The prefix goes PrefixOffset characters before the start point; for example, a
                // start at offset 10 with PrefixOffset 2 inserts at offset 8.
                point.Offset -= affix.PrefixOffset;

                // A zero-length range makes SetText a pure insertion that replaces nothing.
                SourceRange range = new SourceRange(point, point);

                buffer.SetText(range, prefix);
            }
            finally
            {
                _StartPoint.IsPushable = oldIsPushable;
            }
        }

        private void InsertSuffix(ITextBuffer buffer, LinkedIdentifierAffix affix)
        {
            string suffix = affix.Suffix;
            if (string.IsNullOrEmpty(suffix)) return;

            bool oldIsPushable = _EndPoint.IsPushable;
            try
            {
                _EndPoint.IsPushable = false;

                SourcePoint point = _EndPoint.SourcePoint;

                // The suffix goes SuffixOffset characters after the end point; for example, an end
                // at offset 15 with SuffixOffset 1 inserts at offset 16.
                point.Offset += affix.SuffixOffset;

                SourceRange range = new SourceRange(point, point);

                buffer.SetText(range, suffix);
            }
            finally
            {
                _EndPoint.IsPushable = oldIsPushable;
            }
        }
    }
}
