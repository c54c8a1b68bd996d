/*
 * Wraps a single editor line marker created on an IVsTextLines buffer over a one-based
 * SourceRange. It also acts as that marker's client, so the editor's callbacks surface as .NET
 * events. The constructor creates the marker. Show and Hide flip one visual-style bit, Range reads
 * or resets the marker's current span, and Release detaches it. After Release, or after a failed
 * creation, the marker field is null: Show, Hide and Release then do nothing, and Range logs an
 * error and returns SourceRange.Empty or ignores the new value.
 */
namespace DevExpress.SolriNex.TextMarkers
{
    using System;
    using Microsoft.VisualStudio.TextManager.Interop;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Shell;
    using DevExpress.ZenmeRix.Win32;
    using DevExpress.SolriNex.Diagnostics.Core;

    /// <summary>
    /// The editor reads the tooltip text and the suppression flag through GetTipText whenever it
    /// asks for this marker's tip.
    /// </summary>
    class TextMarker : ITextMarker, IVsTextMarkerClient
    {
        /// <summary>
        /// Hide sets this bit in the marker's visual style and Show clears it; every other style
        /// bit is kept as it is.
        /// </summary>
        const uint HiddenVisualStyle = 0x80;

        /// <summary>
        /// Null once Release has run or when creation failed; IsReleased reports exactly this.
        /// </summary>
        IVsTextLineMarker m_Marker;
        string m_TooltipText;
        bool _PreventToolTipShowing;

        public TextMarker(IVsTextLines buffer, int markerType, SourceRange range)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            // A failed creation is logged and leaves m_Marker null, so the new object already
            // reports IsReleased as true.
            m_Marker = CreateTextLineMarker(buffer, markerType, range);
        }

        private IVsTextLineMarker CreateTextLineMarker(IVsTextLines buffer, int markerType, SourceRange range)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            int startLine = (range.Start.Line - 1);
            int startColumn = (range.Start.Offset - 1);
            int endLine = (range.End.Line - 1);
            int endColumn = (range.End.Offset - 1);
            IVsTextLineMarker[] markers = new IVsTextLineMarker[1];

            // Passing this as the client is what routes the editor's tip, invalidation, reload and
            // close callbacks to the interface methods below.
            var hr = buffer.CreateLineMarker(markerType, startLine, startColumn, endLine, endColumn, this, markers);
            if (hr.Failed())
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLines.CreateLineMarker( iMarkerType = {1}, iStartLine = {2}, iStartIndex = {3}, iEndLine = {4}, iEndIndex = {5} ).", hr, markerType, startLine, startColumn, endLine, endColumn);
                return null;
            }

            return markers[0];
        }

        int IVsTextMarkerClient.ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
        {
            return HResult.E_NOTIMPL;
        }

        int IVsTextMarkerClient.GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
        {
            return HResult.E_NOTIMPL;
        }

        int IVsTextMarkerClient.GetTipText(IVsTextMarker pMarker, string[] pbstrText)
        {
            // With no text, or with suppression on, S_OK is returned and the array is left
            // untouched, so no tip appears; this check runs before the array is validated.
            if (string.IsNullOrEmpty(m_TooltipText) || PreventToolTipShowing)
                return HResult.S_OK;

            // The text comes back through a one-element array; any other shape is rejected.
            if (pbstrText == null || pbstrText.Length != 1)
                return HResult.E_INVALIDARG;

            pbstrText[0] = m_TooltipText;

            return HResult.S_OK;
        }

        /// <summary>
        /// Invalidation, span reload and buffer close are forwarded as events, while saves and
        /// marker changes are acknowledged and otherwise ignored.
        /// </summary>
        void IVsTextMarkerClient.MarkerInvalidated()
        {
            OnInvalidated();
        }

        int IVsTextMarkerClient.OnAfterMarkerChange(IVsTextMarker pMarker)
        {
            return HResult.S_OK;
        }

        void IVsTextMarkerClient.OnAfterSpanReload()
        {
            OnSpanReloaded();
        }

        void IVsTextMarkerClient.OnBeforeBufferClose()
        {
            OnBeforeBufferClose();
        }

        void IVsTextMarkerClient.OnBufferSave(string pszFileName)
        {
        }

        public event EventHandler Released;

        protected void OnReleased()
        {
            if (Released != null)
                Released(this, EventArgs.Empty);
        }

        public event EventHandler Invalidated;

        protected void OnInvalidated()
        {
            if (Invalidated != null)
                Invalidated(this, EventArgs.Empty);
        }

        public event EventHandler SpanReloaded;

        protected void OnSpanReloaded()
        {
            if (SpanReloaded != null)
                SpanReloaded(this, EventArgs.Empty);
        }

        public event EventHandler BeforeBufferClose;

        protected void OnBeforeBufferClose()
        {
            if (BeforeBufferClose != null)
                BeforeBufferClose(this, EventArgs.Empty);
        }

        #region ITextMarker Members

        public void Show()
        {
            if (m_Marker == null)
                return;

            uint visualStyle;
            var hr = m_Marker.GetVisualStyle(out visualStyle);
            if (hr.Failed())
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.GetVisualStyle().", hr);
                return;
            }

            // Clearing only this bit leaves the colour and other style flags that come from the
            // marker type intact.
            visualStyle = visualStyle & ~HiddenVisualStyle;

            hr = m_Marker.SetVisualStyle(visualStyle);
            if (hr.Failed())
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.SetVisualStyle().", hr);
        }

        public void Hide()
        {
            if (m_Marker == null)
                return;

            uint visualStyle;
            var hr = m_Marker.GetVisualStyle(out visualStyle);
            if (hr.Failed())
            {
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.GetVisualStyle().", hr);
                return;
            }

            visualStyle = visualStyle | HiddenVisualStyle;

            hr = m_Marker.SetVisualStyle(visualStyle);
            if (hr.Failed())
                Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.SetVisualStyle().", hr);
        }

        public void Release()
        {
            if (m_Marker == null)
                return;

            // The client is unadvised first, which stops callbacks to this object, and then the
            // marker is invalidated in the buffer. The field is nulled last, and that is what
            // makes later calls no-ops.
            m_Marker.UnadviseClient();
            m_Marker.Invalidate();
            m_Marker = null;
        }

        public SourceRange Range
        {
            get
            {
                if (m_Marker == null)
                {
                    Log.SendErrorWithStackTrace("Attempted to get the range of a marker that has already been released.");
                    return SourceRange.Empty;
                }

                TextSpan[] spans = new TextSpan[1];
                // Returns the span the marker currently covers, which can differ from the range it
                // was created with.
                var hr = m_Marker.GetCurrentSpan(spans);
                if (hr.Failed())
                {
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.GetCurrentSpan().", hr);
                    return SourceRange.Empty;
                }

                return VsUtils.ToSourceRange(spans[0]);
            }
            set
            {
                if (m_Marker == null)
                {
                    Log.SendErrorWithStackTrace("Attempted to set the range of a marker that has already been released.");
                    return;
                }

                // Same one-based to zero-based shift as at creation.
                int startLine = (value.Start.Line - 1);
                int startColumn = (value.Start.Offset - 1);
                int endLine = (value.End.Line - 1);
                int endColumn = (value.End.Offset - 1);

                var hr = m_Marker.ResetSpan(startLine, startColumn, endLine, endColumn);
                if (hr.Failed())
                    Log.SendErrorWithStackTrace("Bad HRESULT (0x{0:x8}) returned from IVsTextLineMarker.ResetSpan().", hr);
            }
        }

        public string TooltipText
        {
            get
            {
                return m_TooltipText;
            }
            set
            {
                // Assigning the same string does nothing; the new text is only read when the
                // editor next asks for a tip.
                if (m_TooltipText == value)
                    return;

                m_TooltipText = value;
            }
        }

        public bool PreventToolTipShowing
        {
            get
            {
                return _PreventToolTipShowing;
            }
            set
            {
                _PreventToolTipShowing = value;
            }
        }

        public bool IsReleased
        {
            get { return m_Marker == null; }
        }

        #endregion
    }
}
