/*
 * Drives an in-editor overlay for stepping through a sequence of proposed text replacements, one
 * range at a time. UpdateUI hides whatever is shown, stores the new view, range and text through
 * Init, then ShowSelector marks the range, shows the new text in a hint with a curved arrow back
 * to the range, and places a control panel plus optional source-control and shortcut hints around
 * it. Marking the range and drawing the arrow happen only when the host forwards editor paint
 * events to DrawUI; the flags and fields set here decide what DrawUI paints. Each popup is created
 * lazily by its property and forgotten in its Closed handler. Panel and resume-dialog buttons are
 * re-raised as this component's public events, and Suspend/Resume park the range while a resume
 * dialog is shown.
 */
namespace DevExpress.SolriNex.PlugInCore {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DevExpress.SolriNex.Common;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Diagnostics.General;
    using DevExpress.SolriNex.Win32;
    using RowStyle = DevExpress.SolriNex.Core.RowStyle;
    
    public partial class TextChangeSelectorUI: Component {
        /// <summary>
        /// Pixel gap between the last line of the range and the replacement hint;
        /// GetTotalSignHeight also adds it, so visibility checks and hint placement agree.
        /// </summary>
        const int INT_ReplacementHintVertOffset = 5;
        const int INT_DefaultFrameLineWidth = 1;
        /// <summary>
        /// Alpha (out of 255) of the fill drawn over a range whose text was already changed.
        /// </summary>
        const int INT_FillOpacity = 80;
        /// <summary>
        /// Image indices into imList (16x16 icons) for the shortcut rows; INT_CommitAllIconIdx
        /// below indexes the wider imLongList instead.
        /// </summary>
        const int INT_BackIconIdx = 0;
        const int INT_ForwardIconIdx = 1;
        const int INT_SuspendIconIdx = 2;
        const int INT_StopIconIdx = 3;
        const int INT_CommitAllIconIdx = 0;

        /// <summary>
        /// Set together by Init from the view passed to UpdateUI; every hint, panel and paint call
        /// works against this pair until the next successful Init.
        /// </summary>
        TextView _ActiveView;
        TextDocument _ActiveDocument;

        string _Title;
        /// <summary>
        /// An empty range means the replacement's location is unknown, which switches ShowSelector
        /// to the wrong-location hint instead of the sign and replacement hint.
        /// </summary>
        SourceRange _Range;
        string _NewText;
        /// <summary>
        /// When true the range is painted as a filled frame instead of struck through, no
        /// replacement hint or arrow is shown, and the panel's Replace button is disabled.
        /// </summary>
        bool _TextWasChanged;
        /// <summary>
        /// One-based position of the current replacement within _ReplacementsCount;
        /// ResreshTextChangePanelButtons disables Previous at 1 and Next at the count.
        /// </summary>
        int _ReplacementNumber;
        int _ReplacementsCount; 

        /// <summary>
        /// Gates only the shortcuts hint in ActivateCallReplacementHint; the other popups ignore
        /// it.
        /// </summary>
        bool _ShowHint; 
        bool _PositionIsWrong;

        // Suspend Data
        EditPoint _SuspendStartPoint;
        /// <summary>
        /// Start and end edit points filled by SaveSuspendPoints so Resume can rebuild _Range from
        /// them; both are null until the first suspend.
        /// </summary>
        EditPoint _SuspendEndPoint;

        // Last selector position 
        Point _LastSelectorAppropriatePoint;
        /// <summary>
        /// Screen point and source position saved by SaveAppropriatePosition on each successful
        /// show; the point serves as a fallback anchor when the range is empty, the position as a
        /// fallback suspend point.
        /// </summary>
        SourcePoint _LastSelectorAppropriatePosition;

        /// <summary>
        /// Mouse cursor position relative to the control panel, captured before the UI is rebuilt
        /// so RestoreCursorPos can put the cursor over the same spot on the new panel.
        /// </summary>
        int _CursorXOffset;
        int _CursorYOffset;
        /// <summary>
        /// Panel location minus replacement-hint location, kept current by
        /// TextChangePanel_LocationChanged; CorrectTextChangePanelLocation uses it so the panel
        /// follows when the hint moves. Both are -1 while either window is missing.
        /// </summary>
        int _WindowsXOffset;
        int _WindowsYOffset;
        
        /// <summary>
        /// Read by DrawUI on each paint; the Show/Hide methods only flip it and invalidate, the
        /// actual drawing happens on the next paint.
        /// </summary>
        bool _SelectorSignIsVisible;
        
        /// <summary>
        /// Tracks whether the replacement hint is visible; RefreshReplacementArrow only
        /// re-activates the arrow while this is true.
        /// </summary>
        bool _ReplacementHintIsActive;
        
        bool _ReplacementArrowIsActive;

		/// <summary>
		/// Set when the panel raises LockFileHintActivated and cleared when the check-out hint is
		/// dismissed; it decides whether the check-out hint appears and which error state the panel
		/// shows.
		/// </summary>
		bool _LockedFilesHintIsActive ;

        /// <summary>
        /// Each popup below is paired with its own BigHint, which attaches the popup to the text
        /// view at a location and is detached again in the popup's Closed handler.
        /// </summary>
        BigHint _WrongLocationBigHint;
        MessageHintBase _WrongLocationHint;
        
        BigHint _ReplacementBigHint;
        MessageHintBase _ReplacementHint;
        
        TextChangeControlPanel _TextChangePanel;
        BigHint _TextChangePanelBigHint;

		LockFileHint _CheckOutHint;
        BigHint _CheckOutBigHint;

        ResumeDialog _ResumeDialog;
        
        /// <summary>
        /// Delays arrow redraws while the replacement hint is being moved; created in
        /// InitializeVariables with a 300 ms interval and started from
        /// ReplacementHint_LocationChanged.
        /// </summary>
        Timer _ArrowTimer;

        // Default colors
        Color _ReplacementFrameColor;
        Color _ReplacementFonColor;
        Color _CrossLineColor;
        Color _ReplacementHintBorderColor;
        Color _ReplacementHintBackgroundColor;
        Color _ReplacementArrowColor;

        /// <summary>
        /// Horizontal reach in pixels of the arrow's control points to the left of the hint; see
        /// CalculateBezierPoints.
        /// </summary>
        int _ReplacementArrowRadius;

        // UI text (Localization)
        protected string _WrongLocationText;

        /// <summary>
        /// These texts are assigned by the virtual LoadUserInterfaceText, so a derived class can
        /// supply different wording before InitializeVariables copies them into the shortcuts hint.
        /// </summary>
        protected string _SourceControlTitle;

        protected string _LockedFilesTitle;

        protected string _CanNotBeCheckedOutMessage;

        protected string _CheckOutMessage;

        protected string _HintTitle;
        
        protected string _AcceptActionName;
        protected string _AcceptBehavior;
        
        protected string _AcceptAllActionName;
        protected string _AcceptAllBehavior;
        
        protected string _FocusPreviousActionName;
        protected string _FocusPreviousBehavior;
        
        protected string _FocusNextActionName;
        protected string _FocusNextBehavior;
        
        protected string _StopActionName;
        protected string _StopBehavior;
        
        protected string _SuspendActionName;
        protected string _SuspendBehavior;

        protected string _Key;
        protected string _Behavior;
        protected string _UndefinedText;
        protected string _OrText;

        #region Inits

        /// <summary>
        /// Drops references to the view, document, edit points and all popups without closing them;
        /// only used from InitializeVariables, before any of them exist.
        /// </summary>
        void ClearFields() {
            _ActiveView = null;
            _ActiveDocument = null;
            
            _Range = SourceRange.Empty;
            _SuspendStartPoint = null;
            _SuspendEndPoint = null;
            
            _LastSelectorAppropriatePoint = Point.Empty;
            _LastSelectorAppropriatePosition = SourcePoint.Empty;
            
            _WrongLocationBigHint = null;
            _WrongLocationHint = null;
            
            _ReplacementBigHint = null;
            _ReplacementHint = null;
            
            _TextChangePanel = null;
            _TextChangePanelBigHint = null;

			_CheckOutHint = null ;
            _CheckOutBigHint = null;
            
            _ResumeDialog = null;

            _ArrowTimer = null;
        }

        /// <summary>
        /// Must run after LoadUserInterfaceText, as both constructors do, because _Title and the
        /// shortcuts hint rows copy the UI strings set there. Cursor and window offsets start at -1
        /// to mean "not measured yet".
        /// </summary>
        void InitializeVariables() {
            ClearFields();
            _Title = _HintTitle;
            _NewText = string.Empty;
            _TextWasChanged = false;
            _ReplacementNumber = 0;
            _ReplacementsCount = 0;
            _ShowHint = true;            
            _PositionIsWrong = false;
            
            _CursorXOffset = -1;
            _CursorYOffset = -1;
            _WindowsXOffset = -1;
            _WindowsYOffset = -1;

            _SelectorSignIsVisible = true;
            _ReplacementHintIsActive = true;
            _ReplacementArrowIsActive = true;
			_LockedFilesHintIsActive = false ;

            _WrongLocationBigHint = new BigHint();
            _ReplacementBigHint = new BigHint();
            _TextChangePanelBigHint = new BigHint();
            _CheckOutBigHint = new BigHint();

            _ArrowTimer = new Timer();
            _ArrowTimer.Interval = 300;
            _ArrowTimer.Tick += new EventHandler(_ArrowTimer_Tick);
            // The timer stays off until the replacement hint moves; its Tick handler turns it off
            // again, so each move produces one delayed refresh.
            _ArrowTimer.Enabled = false;
            
            _ReplacementArrowRadius = 30;
            _ReplacementArrowColor = Color.Blue;
            _ReplacementHintBorderColor = Color.DodgerBlue;
            _ReplacementHintBackgroundColor = Color.AliceBlue;
            
            _ReplacementFrameColor = Color.DodgerBlue;
            _ReplacementFonColor = Color.AliceBlue;
            _CrossLineColor = Color.Red;

            PrepareCallReplacementHint();
        }

        /// <summary>
        /// Called from both constructors before InitializeVariables; overriding it is the way to
        /// replace every user-visible string, including the shortcut row names and behaviors.
        /// </summary>
        protected virtual void LoadUserInterfaceText() {
            _WrongLocationText = "Location of this replacement was corrupted";
            _SourceControlTitle = "This file is under SourceControl";
            _LockedFilesTitle = "This file is Locked";
            _CanNotBeCheckedOutMessage = "Changes will be made to the local copy and should be merged into version control at a later time.\r\n\r\nYou may also continue to wait until unavailable documents are checked-in by team members (or otherwise become available through version control)";
            _CheckOutMessage = "This document will be checked out";
            
            _AcceptActionName = "Text Replacer Accept";
            _AcceptAllActionName = "Text Replacer Accept All";
            _FocusPreviousActionName = "Text Replacer Show Previous";
            _FocusNextActionName = "Text Replacer Show Next";
            _StopActionName = "Text Replacer Stop";
            _SuspendActionName = "Text Replacer Suspend";
            _HintTitle = "Replace call";
            _AcceptBehavior = "Replace this call.";
            _AcceptAllBehavior = "Replace all calls.";
            _FocusPreviousBehavior = "Show previous call.";
            _FocusNextBehavior = "Show next call.";
            _StopBehavior = "Stop replace.";
            _SuspendBehavior = "Suspend replace.";

            _Key = "Key";
            _Behavior = "Behavior";
            _UndefinedText = "{undefined}";
            _OrText = " or ";
        }

        /// <summary>
        /// Returns false, leaving all previous state in place, when the view or its document is
        /// null. Otherwise replaces the whole current replacement; an empty range sets
        /// _PositionIsWrong.
        /// </summary>
        bool Init(TextView view, int replacementNumber, int replacementsCount, SourceRange range, string newText, bool textWasChanged) {
            if ((view == null) || (view.TextDocument == null)) return false;
            _ActiveView = view;
            _ActiveDocument = view.TextDocument;

            _PositionIsWrong = range.IsEmpty;
            _Range = range;
            _NewText = newText;
            _TextWasChanged = textWasChanged;
            _ReplacementNumber = replacementNumber;
            _ReplacementsCount = replacementsCount;
            return true;
        }

        #endregion
        
        #region Helpers
        
        /// <summary>
        /// Screen location of the visible replacement hint if one exists, otherwise the last anchor
        /// point saved by SaveAppropriatePosition (possibly Point.Empty).
        /// </summary>
        protected Point GetLocation() {
            if (ReplacementHintIsValid()) return ReplacementHint.Location;
            return _LastSelectorAppropriatePoint;
        }

        #endregion

        #region Text Replacement
        
        /// <summary>
        /// Pixel height of the old text plus the new text plus the hint gap. Example with
        /// LineHeight 15: a range of Height 2 and a three-line newText give 2*15 + 3*15 + 5 = 80.
        /// </summary>
        int GetTotalSignHeight(TextView view, SourceRange range, string newText) {
            int result = range.Height * view.LineHeight;
            if ((newText != null) && (newText.Length > 0))
                result += SolriNex.StrUtil.CountLines(newText) * view.LineHeight;
            result += INT_ReplacementHintVertOffset;
            
            return result;
        }
        
        SourceRange GetTotalSignRange(TextView view, SourceRange range, string newText) {
            if ((view == null) || (range.IsEmpty)) return SourceRange.Empty;
            
            int signHeight = GetTotalSignHeight(view, range, newText);
            int addedLines = signHeight / view.LineHeight;
            
            int startLine = range.Start.Line;
            int endLine = startLine + addedLines;
            if (endLine > view.Lines.Count - 1) endLine = view.Lines.Count - 1;

            // Fallback end offset if reading the end line's length throws; the failure is logged
            // and the range still ends at offset 1 of that line.
            int endLineLength = 1;
            try {
                endLineLength = view.LengthOfLine(endLine);
            } catch (System.Exception ex) {
                Log.SendError(string.Format("TextChangeSelector : active document does not have line {0}  {1}", endLine, ex));
            }

            return new SourceRange(range.Start, new SourcePoint(endLine, endLineLength));
        }

        /// <summary>
        /// Scrolls so the old text and the hint area below it are on screen; the horizontal scroll
        /// is reset to the left edge first so the range start is in view.
        /// </summary>
        void MakeSignVisible(TextView view, SourceRange range, string newText) {
            if ((view == null) || (range.IsEmpty)) return;

            SourceRange totalRange = GetTotalSignRange(view, range, newText);
            if(totalRange.IsEmpty) return;
            view.HorizontalScrollPosition = 0;
			view.ShowText(totalRange);
        }

        /// <summary>
        /// Only forces scrolling when both the start and the end line of the range lie inside
        /// collapsed regions; otherwise painting leaves the scroll position alone.
        /// </summary>
        void MakeSignVisibleIfNeeded(TextView view, SourceRange range, string newText) {
            if ((view == null) || (range.IsEmpty)) return;
            if (view.Lines.InCollapsedRegion(range.Start.Line) && view.Lines.InCollapsedRegion(range.End.Line))
                MakeSignVisible(view, range, newText);
        }

        /// <summary>
        /// Only sets the flag and invalidates the range; DrawUI does the drawing on the resulting
        /// paint.
        /// </summary>
        void ShowSign(TextView view, SourceRange range) {
            if ((view == null) || (range.IsEmpty)) return;

            _SelectorSignIsVisible = true;
            view.Invalidate(range);
        }

        /// <summary>
        /// Invalidation can throw here when the view is going away; the exception is logged so
        /// HideSelector can still close the popups.
        /// </summary>
        void HideSign(TextView view, SourceRange range) {
            if ((view == null) || (range.IsEmpty)) return;

            _SelectorSignIsVisible = false;            
            try {
                view.Invalidate(range);
            } catch (System.Exception ex) {
                Log.SendException(ex);
            }
        }

        /// <summary>
        /// Forces the range area to repaint by hiding and immediately showing the sign again, which
        /// leaves _SelectorSignIsVisible true.
        /// </summary>
        void RePaintSign(TextView view, SourceRange range) {            
            HideSign(view, range);
            ShowSign(view, range);
        }

        /// <summary>
        /// The strike-through brush uses alpha 100 of _CrossLineColor; the brush is disposed after
        /// painting.
        /// </summary>
        void DrawStrikeThrough(TextView view, SourcePoint startPoint, SourcePoint endPoint) {
            SourceRange range = new SourceRange(startPoint, endPoint);
            Brush brush = new SolidBrush(Color.FromArgb(100, _CrossLineColor));
            using(StrikeThrough strike = new StrikeThrough()) {
				strike.Paint(view.Graphics, view, range, brush);
            }
            brush.Dispose();
        }

        void DrawOldTextForReplace(TextView view, SourceRange range) {
            if ((view == null) || (range.IsEmpty)) return;
            DrawStrikeThrough(view, range.Start, range.End);
        }

        /// <summary>
        /// Fills the bounding rectangle of the range with the translucent background color and
        /// outlines it with the frame color, used when the text was already changed.
        /// </summary>
        void DrawOldTextForDisplay(TextView view, SourceRange range) {
            if ((view == null) || (range.IsEmpty)) return;
            Rectangle rectangle = SolriNex.Graphics.GetRectangleFromMaxRange(view, range);
            using (Brush fillBrush = new SolidBrush(Color.FromArgb(INT_FillOpacity, _ReplacementFonColor))) {
                view.Graphics.FillRectangle(fillBrush, rectangle);
            }
            using (Pen borderPen = new Pen(_ReplacementFrameColor, INT_DefaultFrameLineWidth)) {
                view.Graphics.DrawRectangle(borderPen, rectangle);
            }
        }

        /// <summary>
        /// Called from DrawUI during paint; the choice between the framed and struck-through look
        /// depends on _TextWasChanged.
        /// </summary>
        void DrawSign(TextView view, SourceRange range, string newText) {
            MakeSignVisibleIfNeeded(view, range, newText);
            if (_TextWasChanged) DrawOldTextForDisplay(view, range);
            else DrawOldTextForReplace(view, range);
        }

        /// <summary>
        /// Used on show: scrolls the full sign into view unconditionally, unlike the paint-time
        /// MakeSignVisibleIfNeeded, then marks it visible and invalidates.
        /// </summary>
        void ActivateSign(TextView view, SourceRange range, string newText) {
            if ((view == null) || (range.IsEmpty)) return;

            MakeSignVisible(view, range, newText);
            ShowSign(view, range);
        }

        #endregion

        #region Reference Arrow
        
        /// <summary>
        /// A usable curve needs at least four points, all with non-negative coordinates; an
        /// off-client or missing point therefore suppresses drawing and bounds calculation.
        /// </summary>
        bool BezierPointsAreValid(Point[] bezierPoints) {
            if ((bezierPoints == null) || (bezierPoints.Length < 4)) return false;
            for (int i = 0; i < bezierPoints.Length; i++)
                if ((bezierPoints[i].X < 0) || (bezierPoints[i].Y < 0)) return false;
            return true;
        }

        /// <summary>
        /// Bounding box of all points, grown by 2 pixels on every side so the invalidated area
        /// covers the pen and arrow cap. Example: X from 40 to 100 and Y from 20 to 80 give
        /// Rectangle(38, 18, 64, 64).
        /// </summary>
        Rectangle GetArrowBounds(Point[] points) {
            if (!BezierPointsAreValid(points)) return Rectangle.Empty;
            int minX = points[0].X;
            int minY = points[0].Y;
            int maxX = points[0].X;
            int maxY = points[0].Y;
            for (int i = 0; i < points.Length; i++) {
                if (points[i].X < minX) minX = points[i].X;
                if (points[i].Y < minY) minY = points[i].Y;
                if (points[i].X > maxX) maxX = points[i].X;
                if (points[i].Y > maxY) maxY = points[i].Y;
            }
            return new Rectangle(minX - 2, minY - 2, maxX - minX + 4, maxY - minY + 4);
        }

        /// <summary>
        /// The arrow starts at the left edge, vertical middle of the replacement hint (converted to
        /// view client coordinates) and ends at the vertical middle of the range's first line, one
        /// pixel left of it. Any exception, for example with no hint, is logged and leaves the
        /// unassigned points Empty, which later callers treat as "no arrow".
        /// </summary>
        void GetArrowTopBottom(TextView view, out Point startPoint, out Point endPoint) {
            startPoint = Point.Empty;
            endPoint = Point.Empty;
            if (view == null) return;

            try {
                startPoint = view.ToClientPoint(_ReplacementHint.Location);
                startPoint.Offset(-1, _ReplacementHint.Height / 2);
                endPoint = view.GetPoint(_Range.Start);
                endPoint.Offset(-1, view.LineHeight / 2);
            } catch (System.Exception ex) {
                Log.SendException("TextChangeSelectorUI", ex);
            }
        }

        /// <summary>
        /// Builds the four Bézier points. Normally the curve bulges left: the second control point
        /// is half the radius left of the start, the third a full radius left and a quarter of the
        /// way down. Example with radius 30, start (200,100), end (50,40): points (200,100),
        /// (185,100), (170,85), (50,40). When the vertical distance is under one line, the control
        /// points are placed at 30% and 60% of the horizontal distance instead.
        /// </summary>
        Point[] CalculateBezierPoints(TextView view, Point startPoint, Point endPoint) {
            if ((view == null) || (startPoint.IsEmpty) || (endPoint.IsEmpty)) return null;

            int deltaY = endPoint.Y - startPoint.Y;
            int deltaX = endPoint.X - startPoint.X;

            Point secondPoint = new Point(startPoint.X - _ReplacementArrowRadius / 2, startPoint.Y);
            Point thirdPoint = new Point(startPoint.X - _ReplacementArrowRadius, startPoint.Y + deltaY / 4);
            
            if (System.Math.Abs(deltaY) < view.LineHeight) {
                secondPoint = new Point(startPoint.X + (int)(deltaX * 0.3), startPoint.Y + 2 * deltaY);
                thirdPoint = new Point(startPoint.X + (int)(deltaX * 0.6), startPoint.Y + 2 * deltaY);
            }

            Point[] result = new Point[4];
            result[0] = startPoint;
            result[1] = secondPoint;
            result[2] = thirdPoint;
            result[3] = endPoint;
            return result;
        }

        /// <summary>
        /// Pen with a filled arrow cap of width 3 and height 4 at the end, so the arrow head sits
        /// on the range start; the caller owns the pen.
        /// </summary>
        Pen GetArrowPen() {
            System.Drawing.Drawing2D.AdjustableArrowCap arrowCap = new System.Drawing.Drawing2D.AdjustableArrowCap(3, 4, true);
            Pen arrowPen = new Pen(_ReplacementArrowColor, INT_DefaultFrameLineWidth);
            arrowPen.CustomEndCap = arrowCap;
            return arrowPen;
        }

        /// <summary>
        /// Antialiasing is switched on only for this curve; the finally block restores the caller's
        /// smoothing mode even if drawing throws.
        /// </summary>
        void DrawBezier(Graphics gr, Pen pen, Point[] bezierPoints) {
            if ((gr == null) || (pen == null) || (bezierPoints == null) || !BezierPointsAreValid(bezierPoints)) return;
            System.Drawing.Drawing2D.SmoothingMode oldMode = gr.SmoothingMode;
            try {
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                gr.DrawBezier(pen, bezierPoints[0], bezierPoints[1], bezierPoints[2], bezierPoints[3]);
            }
            finally {
                gr.SmoothingMode = oldMode;
            }
        }

        /// <summary>
        /// Recomputes both endpoints each time, so the arrow tracks the hint's current position at
        /// paint time.
        /// </summary>
        public void DrawReplacementArrow(TextView view) {
            Point startPoint;
            Point endPoint;
            GetArrowTopBottom(view, out startPoint, out endPoint);
            DrawReplacementArrow(view, startPoint, endPoint);
        }

        void DrawReplacementArrow(TextView view, Point startPoint, Point endPoint) {
            if ((view == null) || (startPoint.IsEmpty) || (endPoint.IsEmpty)) return;
            Pen arrowPen = GetArrowPen();
            Point[] points = CalculateBezierPoints(view, startPoint, endPoint);
            DrawBezier(view.Graphics, arrowPen, points);
        }

        /// <summary>
        /// Clears the flag and invalidates the whole view so the next paint omits the arrow
        /// wherever it was.
        /// </summary>
        void HideReplacementArrow(TextView view) {
            if (view == null)
                return;

            _ReplacementArrowIsActive = false;
            view.Invalidate();
        }

        /// <summary>
        /// Invalidates just the arrow's bounding box when the points are valid, otherwise the whole
        /// view, so the next paint draws the arrow.
        /// </summary>
        void ActivateReplacementArrow(TextView view, Point startPoint, Point endPoint) {
            if (view == null) return;
            _ReplacementArrowIsActive = true;
            Point[] points = CalculateBezierPoints(view, startPoint, endPoint);
            Rectangle rect = GetArrowBounds(points);
            if (rect.IsEmpty) {
                view.Invalidate();
                return;
            }
            view.Invalidate(rect);            
        }

        /// <summary>
        /// Always erases the arrow first and only redraws it while the replacement hint is active,
        /// so closing or hiding the hint leaves no arrow behind.
        /// </summary>
        void RefreshReplacementArrow(TextView view) {
            HideReplacementArrow(view);
            if (_ReplacementHintIsActive) {
                Point startPoint;
                Point endPoint;
                GetArrowTopBottom(view, out startPoint, out endPoint);
                ActivateReplacementArrow(view, startPoint, endPoint);                
            }
        }

        #endregion

        #region Wrong Location Hint

        /// <summary>
        /// Each access returns the current hint, creating a new one if the old one was closed or
        /// disposed, so callers never hold a dead window.
        /// </summary>
        MessageHintBase WrongLocationHint {
            get {
                if (!WrongLocationHintIsValid())
                    _WrongLocationHint = RequestNewWrongLocationHint();
                return _WrongLocationHint;
            }
        }

        MessageHintBase RequestNewWrongLocationHint() {
            MessageHintBase result = new MessageHintBase();
            result.Closed += new EventHandler(WrongLocationHint_Closed);
            return result;
        }

        bool WrongLocationHintIsValid() {
            return ((_WrongLocationHint != null) && (!_WrongLocationHint.IsDisposed));
        }

        /// <summary>
        /// The wrong-location hint is shown at the last saved anchor point, which is a
        /// screen-relative default when no range has been shown yet.
        /// </summary>
        Point GetBestWrongLocationHintLocation() {
            return _LastSelectorAppropriatePoint;
        }

        /// <summary>
        /// A new Font object is assigned on every prepare; BestLayout runs last so the size
        /// reflects the text and font just set.
        /// </summary>
        void PrepareWrongLocationHint() {
            WrongLocationHint.ShadowSize = 2;
            WrongLocationHint.Text = _WrongLocationText;
            WrongLocationHint.Font = new Font(SolriNex.Hints.Settings.KeyFontName, SolriNex.Hints.Settings.KeyFontSize, SolriNex.Hints.Settings.KeyFontStyle);
            WrongLocationHint.ForeColor = SolriNex.Hints.Settings.KeyTextColor;
            WrongLocationHint.BorderColor = _ReplacementHintBorderColor;
            WrongLocationHint.BackColor = _ReplacementHintBackgroundColor;
            WrongLocationHint.HasBorder = true;
            WrongLocationHint.HasShadow = true;
            WrongLocationHint.BestLayout();
        }

        /// <summary>
        /// Does nothing when no anchor point is known (Point.Empty).
        /// </summary>
        void DisplayWrongLocationHint() {
            Point location = GetBestWrongLocationHintLocation();
            
            if (location.IsEmpty) return;
            PrepareWrongLocationHint();
            WrongLocationHint.Location = location;
            _WrongLocationBigHint.StickToTextView(WrongLocationHint, _ActiveView, location);
        }

        void HideWrongLocationHint() {
            if (WrongLocationHintIsValid()) WrongLocationHint.Hide();
        }

        /// <summary>
        /// Hide first, then Close; the Closed handler detaches the BigHint and clears the field.
        /// </summary>
        void CloseWrongLocationHint() {
            HideWrongLocationHint();
            if (WrongLocationHintIsValid()) _WrongLocationHint.Close();
        }

        /// <summary>
        /// Clearing the field makes the next WrongLocationHint access build a fresh window.
        /// </summary>
        void WrongLocationHint_Closed(object sender, EventArgs e) {
            _WrongLocationBigHint.UnstickFromTextView();
            _WrongLocationHint = null;
        }
        
        #endregion

        #region Replacement Hint
        
        /// <summary>
        /// Besides Closed, this hint reports visibility and moves so the arrow and the control
        /// panel can follow it.
        /// </summary>
        MessageHintBase RequestNewReplacementHint() {
            MessageHintBase result = new MessageHintBase();
            result.VisibleChanged += new EventHandler(ReplacementHint_VisibleChanged);
            result.Closed += new EventHandler(ReplacementHint_Closed);
            result.LocationChanged += new EventHandler(ReplacementHint_LocationChanged);
            return result;
        }

        bool ReplacementHintIsValid() {
            return ((_ReplacementHint != null) && (!_ReplacementHint.IsDisposed));
        }

        /// <summary>
        /// Clamps negative coordinates to zero; Point.Empty and a null view pass the location
        /// through unchanged.
        /// </summary>
        Point CorrectLocationInView(Point location, TextView view) {
            if ((location == Point.Empty) || (view == null)) return location;            
            if (location.X < 0) location.X = 0;
            if (location.Y < 0) location.Y = 0;            
            return location;
        }

        /// <summary>
        /// Places the hint directly under the range: the range start in client coordinates, shifted
        /// down by the range's logical height in lines plus the gap, then converted to screen
        /// coordinates.
        /// </summary>
        Point GetBestReplacementHintLocation(TextView view, SourceRange range) {
            if ((view == null) || (range.IsEmpty)) return Point.Empty;
            Point startCharPoint = view.GetPoint(range.Start); // We are working inside view
            int heightOfRange = range.LogicalRange.Height * view.LineHeight;
            startCharPoint.Offset(0, heightOfRange + INT_ReplacementHintVertOffset);
            return NativeMethods.ClientToScreen(view.Handle, startCharPoint); // But need to return point in screen coordinates    
        }

        /// <summary>
        /// Width is set from the view width minus the 10-pixel side margin and the hint's X
        /// position; for example 800 - 10 - 300 = 490. BestLayout then sizes the hint for that
        /// width and the text.
        /// </summary>
        void PrepareReplacementHint(TextView view, string newText, Point location) {
            ReplacementHint.Font = SolriNex.VSSettings.Font;
            ReplacementHint.Text = newText;
            ReplacementHint.ShadowSize = 2;
            ReplacementHint.HasBorder = true;
            ReplacementHint.HasShadow = true;
            ReplacementHint.BorderColor = _ReplacementHintBorderColor;
            ReplacementHint.BackColor = _ReplacementHintBackgroundColor;
            ReplacementHint.Location = location;
            const int sideOffset = 10;
            if(view != null)
                ReplacementHint.Width = view.Width - sideOffset - location.X;
            ReplacementHint.BestLayout();
        }

        /// <summary>
        /// Skipped for an empty range or empty new text, so no hint or arrow appears in those
        /// cases.
        /// </summary>
        void DisplayReplacementHint(TextView view, SourceRange range, string newText) {
            if ((view == null) || (range.IsEmpty) || (newText == null) || (newText == string.Empty)) return;

            Point location = GetBestReplacementHintLocation(view, range);
            if (location == Point.Empty) return;
            PrepareReplacementHint(view, newText, location);                        
            _ReplacementBigHint.StickToTextView(ReplacementHint, view, location);
        }

        void HideReplacementHint() {
            if (ReplacementHintIsValid()) ReplacementHint.Hide();
        }

        void CloseReplacementHint() {
            HideReplacementHint();
            if (ReplacementHintIsValid()) ReplacementHint.Close();
        }

        /// <summary>
        /// Besides detaching and forgetting the hint, marks it inactive and refreshes the arrow,
        /// which erases the arrow because the hint is gone.
        /// </summary>
        void ReplacementHint_Closed(object sender, EventArgs e) {
            _ReplacementBigHint.UnstickFromTextView();
            _ReplacementHint = null;
            _ReplacementHintIsActive = false;
            RefreshReplacementArrow(_ActiveView);
        }

        /// <summary>
        /// Visibility changes drive the arrow: hidden or disposed hint means no arrow, a visible
        /// one re-activates it.
        /// </summary>
        void ReplacementHint_VisibleChanged(object sender, EventArgs e) {
            _ReplacementHintIsActive = ReplacementHintIsValid() && _ReplacementHint.Visible;
            RefreshReplacementArrow(_ActiveView);
        }

        /// <summary>
        /// The panel is moved immediately, but the arrow redraw is deferred: stopping and
        /// restarting the timer resets its countdown, so a drag produces one refresh 300 ms after
        /// the last move.
        /// </summary>
        void ReplacementHint_LocationChanged(object sender, EventArgs e) {
            CorrectTextChangePanelLocation();
            _ArrowTimer.Enabled = false;
            _ArrowTimer.Start(); // Refresh after 300 ms in _ArrowTimer_Tick
        }

        MessageHintBase ReplacementHint {
            get {
                if (!ReplacementHintIsValid())
                    _ReplacementHint = RequestNewReplacementHint();
                return _ReplacementHint;
            }
        }

        #endregion

        #region Text Change Panel
        
        /// <summary>
        /// Stops itself so one move produces one redraw.
        /// </summary>
        void _ArrowTimer_Tick(object sender, EventArgs e) {
            _ArrowTimer.Enabled = false;
            RefreshReplacementArrow(_ActiveView);
        }
        
        /// <summary>
        /// Keeps the panel at the offset measured by CalculateWindowRelations relative to the hint;
        /// nothing happens without a live hint.
        /// </summary>
        void CorrectTextChangePanelLocation() {
            if (!ReplacementHintIsValid()) return;
            const int UpRightOffset = 0;

            TextChangePanel.Location = new Point(_ReplacementHint.Location.X + _WindowsXOffset + UpRightOffset, _ReplacementHint.Location.Y + _WindowsYOffset);
        }

        /// <summary>
        /// Factory hook so a derived class can supply its own panel type; all panel wiring happens
        /// in RequestNewTextChangePanel.
        /// </summary>
        protected virtual TextChangeControlPanel CreateTextChangeControlPanel() {
            return new TextChangeControlPanel();
        }

        /// <summary>
        /// The panel gets the current count and number at creation, and the progress bar is not
        /// advanced automatically; every panel button is routed back into this class.
        /// </summary>
        TextChangeControlPanel RequestNewTextChangePanel() {
            TextChangeControlPanel result = CreateTextChangeControlPanel();
            result.SetValues(_ReplacementsCount, _ReplacementNumber);
            result.AutoChangeProgressBar = false;
            result.Commited += new EventHandler(TextChangePanel_Commited);
            result.AllCommited += new EventHandler(TextChangePanel_AllCommited);
            result.FocusNextCall += new EventHandler(TextChangePanel_FocusNextCall);
            result.FocusPreviousCall += new EventHandler(TextChangePanel_FocusPreviousCall);
            result.Stopped += new EventHandler(TextChangePanel_Stopped);
            result.Suspended += new EventHandler(TextChangePanel_Suspended);
            result.Closed += new EventHandler(TextChangePanel_Closed);
            result.LocationChanged += new EventHandler(TextChangePanel_LocationChanged);
			result.LockFileHintActivated += new EventHandler(TextChangePanel_LockFileHintActivated);
            return result;
        }

        bool TextChangePanelIsValid() {
            return ((_TextChangePanel != null) && (!_TextChangePanel.IsDisposed));
        }

        /// <summary>
        /// Tests only the vertical axis: the screen point must lie between the top and bottom of
        /// the view's window rectangle.
        /// </summary>
        bool IsVerticallyVisible(TextView view, Point point) {
            if ((view == null) || (point.IsEmpty)) return false;
            Rectangle viewRect = NativeMethods.GetWindowRect(view.Handle);
            return ((point.Y >= viewRect.Top) && ((point.Y <= viewRect.Bottom)));
        }

        /// <summary>
        /// Above-the-range placement: range start in screen coordinates moved up by the panel's
        /// default height, one line and 8 pixels of padding. With no range it falls back to the
        /// saved anchor, pushed below the wrong-location hint when that hint exists.
        /// </summary>
        Point GetBestTextChangePanelUpLocation(TextView view, SourceRange range, string newText) {
            Point result = Point.Empty;
            if (view == null) return result;
            int padding = 8;
            if (!range.Start.IsEmpty) {
                result = view.GetPoint(range.Start);
                result = NativeMethods.ClientToScreen(view.Handle, result);
                result.Offset(0, -padding - view.LineHeight - TextChangeControlPanel.DefaultHeight);
            } 
            else {
                result = _LastSelectorAppropriatePoint;
                if (WrongLocationHintIsValid()) result.Offset(0, WrongLocationHint.Height + padding);
            }
            return result;
        }

        /// <summary>
        /// Below placement, in order of preference: under the replacement hint, under the total
        /// sign height of the range, or under the saved anchor and wrong-location hint. Each branch
        /// adds 8 pixels of padding.
        /// </summary>
        Point GetBestTextChangePanelDownLocation(TextView view, SourceRange range, string newText) {
            Point result = Point.Empty;
            if (view == null) return result;
            int padding = 8;
            if (ReplacementHintIsValid()) {
                result = _ReplacementHint.Location;
                result.Offset(0, _ReplacementHint.Height + padding);
            } 
            else if (!range.Start.IsEmpty) {
                result = view.GetPoint(range.Start);
                int signHeight = GetTotalSignHeight(view, range.LogicalRange, newText);
                result.Offset(0, signHeight + padding);
                result = NativeMethods.ClientToScreen(view.Handle, result);
            } 
            else {
                result = _LastSelectorAppropriatePoint;
                if (WrongLocationHintIsValid()) result.Offset(0, WrongLocationHint.Height + padding);
            }
			
            return result;
        }
        
        /// <summary>
        /// Prefers the place below the range; if that point falls outside the view vertically, the
        /// place above is used, unless it is Empty.
        /// </summary>
        Point GetBestTextChangePanelLocation(TextView view, SourceRange range, string newText) {
            Point result = GetBestTextChangePanelDownLocation(view, range, newText);
            
            if (!IsVerticallyVisible(view, result)) {
                Point upperPosition = GetBestTextChangePanelUpLocation(view, range, newText);
                if (!upperPosition.IsEmpty)
                    result = upperPosition;
            }
            
            return result;
        }
        
        /// <summary>
        /// Example: replacement 1 of 3 disables Previous and enables Next; 3 of 3 enables Previous
        /// and disables Next. Replace is disabled whenever the text was already changed.
        /// </summary>
        void ResreshTextChangePanelButtons() {
            if (_ReplacementNumber <= 1) TextChangePanel.SetButtonState(ControlButton.PrevCall, ButtonState.Disabled);
            else TextChangePanel.SetButtonState(ControlButton.PrevCall, ButtonState.Normal);
            if (_ReplacementNumber >= _ReplacementsCount) TextChangePanel.SetButtonState(ControlButton.NextCall, ButtonState.Disabled);
            else TextChangePanel.SetButtonState(ControlButton.NextCall, ButtonState.Normal);
            if (_TextWasChanged) TextChangePanel.SetButtonState(ControlButton.Replace, ButtonState.Disabled);
            else TextChangePanel.SetButtonState(ControlButton.Replace, ButtonState.Normal);
        }
       
		/// <summary>
		/// Resets the panel to Normal, then marks it ErrorWithIcon when the document is under
		/// source control and cannot be checked out, or Error instead when the locked-files hint is
		/// active.
		/// </summary>
		void SetTextChangePanelState(TextDocument document) {
			if (!TextChangePanelIsValid() || (document == null))
				 return ;

            TextChangePanel.PanelState = TextChangePanelState.Normal;
			
			if(document == null)
				return ;
			
			if(SCCUtils.DocumentIsUnderSourceControl(document) 
				&& !SCCUtils.GetDocumentCheckOutAbility(document)) {
				if(_LockedFilesHintIsActive) {
					TextChangePanel.PanelState = TextChangePanelState.Error ;
                    return;
                }
				TextChangePanel.PanelState = TextChangePanelState.ErrorWithIcon;
			}
			
        }
       
        /// <summary>
        /// Reading TextChangePanel here creates the panel on first use; placement, button states
        /// and error state are all set before it is attached to the view. Any exception is logged
        /// rather than propagated to UpdateUI.
        /// </summary>
        void DisplayTextChangePanel(TextView view, TextDocument document, SourceRange range, string newText) {            
            try {
                Point location = GetBestTextChangePanelLocation(view, range, newText);
                TextChangePanel.Location = location;
                ResreshTextChangePanelButtons();
				SetTextChangePanelState(document) ;
                _TextChangePanelBigHint.StickToTextView(TextChangePanel, view, location);                
            } catch (System.Exception ex) {
                Log.SendException("TextChangePanel : Can not be activated due to exception", ex);
            }
        }

        void HideTextChangePanel() {
            if (TextChangePanelIsValid()) TextChangePanel.Hide();
        }

        void CloseTextChangePanel() {
            HideTextChangePanel();
            if (TextChangePanelIsValid()) TextChangePanel.Close();
        }

        /// <summary>
        /// Recorded whenever the panel moves so that later hint moves keep the same relative
        /// placement; -1 marks the relation unknown.
        /// </summary>
        void CalculateWindowRelations() {
            if (!TextChangePanelIsValid() || !ReplacementHintIsValid()) {
                _WindowsXOffset = -1;
                _WindowsYOffset = -1;
            } else {
                _WindowsXOffset = TextChangePanel.Location.X - ReplacementHint.Location.X;
                _WindowsYOffset = TextChangePanel.Location.Y - ReplacementHint.Location.Y;
            }
        }

        /// <summary>
        /// Clearing the field makes the next TextChangePanel access build and wire a new panel.
        /// </summary>
        void TextChangePanel_Closed(object sender, EventArgs e) {
            _TextChangePanelBigHint.UnstickFromTextView();
            _TextChangePanel = null;
        }
        
        void TextChangePanel_LocationChanged(object sender, EventArgs e) {
            CalculateWindowRelations();
        }
        
        /// <summary>
        /// Panel button handlers only re-raise the matching public event; the Stop button maps to
        /// Cancelled, not Stopped.
        /// </summary>
        void TextChangePanel_Commited(object sender, EventArgs e) {
            OnAccept();
        }
        
        void TextChangePanel_AllCommited(object sender, EventArgs e) {
            OnAcceptAll();
        }
        
        void TextChangePanel_FocusNextCall(object sender, EventArgs e) {
            OnFocusNext();
        }
        
        void TextChangePanel_FocusPreviousCall(object sender, EventArgs e) {
            OnFocusPrevious();
        }

        void TextChangePanel_Stopped(object sender, EventArgs e) {
            OnCancel();
        }

        void TextChangePanel_Suspended(object sender, EventArgs e) {
            OnSuspend();
        }

		/// <summary>
		/// Turns on the locked-files state, updates the panel's error look and opens the check-out
		/// hint for the current replacement if none is open.
		/// </summary>
		void TextChangePanel_LockFileHintActivated(object sender, EventArgs e) {
            _LockedFilesHintIsActive = true;
			if(TextChangePanelIsValid())
				SetTextChangePanelState(_ActiveDocument) ;			
			if(!CheckOutHintIsValid())
			    DisplayCheckOutInfoIfNeeded(_ActiveView, _ActiveDocument, _Range, _NewText);
        }	
        
        TextChangeControlPanel TextChangePanel {
            get {
                if (!TextChangePanelIsValid()) _TextChangePanel = RequestNewTextChangePanel();
                return _TextChangePanel;
            }
        }

        #endregion

        #region CheckOut Hint

		/// <summary>
		/// Closed forgets the hint; Dismissed additionally turns the locked-files state off.
		/// </summary>
		LockFileHint RequestNewCheckOutHint() {
            LockFileHint result = new LockFileHint();
			result.Closed += new EventHandler(CheckOutHint_Closed) ;
            result.Dismissed += new EventHandler(CheckOutHint_Dismissed);
            return result;
        }
        
        bool CheckOutHintIsValid() {
            return ((_CheckOutHint != null) && (!_CheckOutHint.IsDisposed));
        }

        /// <summary>
        /// Requires the locked-files state to be on and the document to be under source control
        /// without check-out ability.
        /// </summary>
        bool NeedDisplayCheckOutHint(TextDocument document) {
			if(!_LockedFilesHintIsActive)
				return false;
            if (document == null) return false;
            return SCCUtils.DocumentIsUnderSourceControl(document) && !SCCUtils.GetDocumentCheckOutAbility(document);
        }
		
		/// <summary>
		/// Anchors the check-out hint to the right of the panel: the panel's actual location when
		/// it exists, else the computed panel location, shifted by the panel width plus 8 pixels.
		/// Returns Empty when no active view is set.
		/// </summary>
		Point GetBestCheckOutHintLocation(TextView view, SourceRange range, string newText) {
            Point result = Point.Empty;
            if (_ActiveView == null) return result;
            result = GetBestTextChangePanelLocation(view, range, newText);
            if (TextChangePanelIsValid()) result = _TextChangePanel.Location;
            if (result.IsEmpty) return result;
            int padding = 8;
            int panelWidth = TextChangeControlPanel.DefaultWidth + padding;
            if (TextChangePanelIsValid()) panelWidth = _TextChangePanel.Width + padding;
            result.Offset(panelWidth, 0);
            return result;
        }

		/// <summary>
		/// Empty text for documents outside source control; otherwise the can-not-check-out
		/// explanation or the plain check-out message.
		/// </summary>
		string GetCheckOutTextForDocument(TextDocument document) {
            if ((document == null) || !SCCUtils.DocumentIsUnderSourceControl(document)) return string.Empty;
            if (!SCCUtils.GetDocumentCheckOutAbility(document)) return _CanNotBeCheckedOutMessage;
            return _CheckOutMessage;
        }

        string GetCheckOutTitleForDocument(TextDocument document) {
            if ((document == null) || !SCCUtils.DocumentIsUnderSourceControl(document)) return string.Empty;
            if (!SCCUtils.GetDocumentCheckOutAbility(document)) return _LockedFilesTitle;
			return _CheckOutMessage;
        }

        /// <summary>
        /// Fixed width of 205 pixels; BestLayout then fits the height to the title and text just
        /// set.
        /// </summary>
        void PrepareCheckOutHint(TextDocument document) {
            CheckOutHint.Title = GetCheckOutTitleForDocument(document);
            CheckOutHint.Text = GetCheckOutTextForDocument(document);
			CheckOutHint.ShadowSize = 2 ;
			const int defWidth = 205;
			CheckOutHint.Width = defWidth;
			CheckOutHint.HasBorder = true;
            CheckOutHint.HasShadow = true;
            CheckOutHint.BestLayout();
        }

        /// <summary>
        /// Returns without showing anything when the view or document is null, the locked-files
        /// condition does not hold, or no location could be computed.
        /// </summary>
        void DisplayCheckOutInfoIfNeeded(TextView view, TextDocument document, SourceRange range, string newText) {
            if ((view == null) || (document == null)) return;
            if (!NeedDisplayCheckOutHint(document)) return;
            Point location = GetBestCheckOutHintLocation(view, range, newText);
            if (location == Point.Empty) return;
            PrepareCheckOutHint(document);
            CheckOutHint.Location = location;
            _CheckOutBigHint.StickToTextView(CheckOutHint, view, location);
        }
        
        void HideCheckOutHint() {
            if (CheckOutHintIsValid()) _CheckOutHint.Hide();
        }
        
        void CloseCheckOutHint() {
            HideCheckOutHint();
            if (CheckOutHintIsValid()) _CheckOutHint.Close();
        }

        void CheckOutHint_Closed(object sender, EventArgs e) {
            _CheckOutBigHint.UnstickFromTextView();
            _CheckOutHint = null;
        }

        /// <summary>
        /// Leaving the locked-files state lets SetTextChangePanelState drop from Error to
        /// ErrorWithIcon (or Normal).
        /// </summary>
        void CheckOutHint_Dismissed(object sender, EventArgs e) {
            _LockedFilesHintIsActive = false;

            if(TextChangePanelIsValid())
                SetTextChangePanelState(_ActiveDocument);
        }
        
        LockFileHint CheckOutHint {
            get {
                if (!CheckOutHintIsValid()) _CheckOutHint = RequestNewCheckOutHint();
                return _CheckOutHint;
            }
        }
		
        #endregion
        
        #region Resume Dialog

        /// <summary>
        /// Resume re-raises Resumed and Cancel re-raises Cancelled; Closed forgets the dialog.
        /// </summary>
        ResumeDialog RequestNewResumeDialog() {
            ResumeDialog result = new ResumeDialog();
            result.Resumed += new EventHandler(ResumeDialog_Resumed);
            result.Canceled += new EventHandler(ResumeDialog_Canceled);
            result.Closed += new EventHandler(ResumeDialog_Closed);
            return result;
        }

        bool ResumeDialogIsValid() {
            return ((_ResumeDialog != null) && (!_ResumeDialog.IsDisposed));
        }

        /// <summary>
        /// Top-right corner of the IDE main window, 10 pixels in from the right and 30 down, then
        /// pulled back inside the screen holding that window. Example: window right edge 1900,
        /// dialog width 300 gives X 1590; if X plus width exceeded the screen's right edge, X would
        /// become right edge minus width.
        /// </summary>
        Point GetBestResumeDialogLocation() {
            const int rightOffset = 10;
            const int topOffset = 30;
            
            HWND mainFormHadle = (HWND)SolriNex.IDE.Handle;
            Rectangle mainFormRect = NativeMethods.GetWindowRect(mainFormHadle);
            
            Point location = new Point(mainFormRect.Right - rightOffset - ResumeDialog.Width, mainFormRect.Top + topOffset);
            Screen mainScreen = Screen.FromHandle(mainFormHadle);
            int right = location.X + ResumeDialog.Width;
            if (right > mainScreen.Bounds.Right)
                location.X = mainScreen.Bounds.Right - ResumeDialog.Width;
            int bottom = location.Y + ResumeDialog.Height;
            if (bottom > mainScreen.Bounds.Bottom)
                location.Y = mainScreen.Bounds.Bottom - ResumeDialog.Height;
            return location;
        }

        void DisplayResumeDialog() {
            Point location = GetBestResumeDialogLocation();
            // The location is compared with Point.Empty only as a guard; a computed top-left of
            // (0,0) would also skip showing.
            if (location == Point.Empty) return;
            ResumeDialog.Location = location;
            ResumeDialog.ShowAt(location);
        }

        void HideResumeDialog() {
            if (ResumeDialogIsValid()) _ResumeDialog.Hide();
        }

        void CloseResumeDialog() {
            HideResumeDialog();
            if (ResumeDialogIsValid()) _ResumeDialog.Close();
        }

        void ResumeDialog_Closed(object sender, EventArgs e) {
            _ResumeDialog = null;
        }

        void ResumeDialog_Resumed(object sender, EventArgs e) {
            OnResume();
        }
        
        void ResumeDialog_Canceled(object sender, EventArgs e) {
            OnCancel();
        }

        ResumeDialog ResumeDialog {
            get {
                if (!ResumeDialogIsValid()) _ResumeDialog = RequestNewResumeDialog();
                return _ResumeDialog;
            }
        }
        
        #endregion

        #region Keyboard behavior

        void SinchronizeEvents() {

        }

        #endregion

        #region Call Replacement Hint  
        
        /// <summary>
        /// The RowName values set by these builders are what the icon handlers match on, so
        /// renaming a row here requires the same change there.
        /// </summary>
        ShortcutsHintRow GetAcceptHintRow() {
            ShortcutsHintRow result = new ShortcutsHintRow();
            result.ActionName = _AcceptActionName;
            result.Behavior = _AcceptBehavior;
            result.Icon = BehaviorIcon.Enter;
            result.RowName = "rowAccept";
            result.RowStyle = RowStyle.Normal;
            return result;
        }
        
        ShortcutsHintRow GetAcceptAllHintRow() {
            ShortcutsHintRow result = new ShortcutsHintRow();
            result.ActionName = _AcceptAllActionName;
            result.Behavior = _AcceptAllBehavior;
            result.Icon = BehaviorIcon.NONE;
            result.RowName = "rowAcceptAll";
            result.RowStyle = RowStyle.GroupTop;
            return result;
        }

        ShortcutsHintRow GetFocusPreviousHintRow() {
            ShortcutsHintRow result = new ShortcutsHintRow();
            result.ActionName = _FocusPreviousActionName;
            result.Behavior = _FocusPreviousBehavior;
            result.Icon = BehaviorIcon.NONE;
            result.RowName = "rowBack";
            result.RowStyle = RowStyle.Normal;
            return result;
        }

        ShortcutsHintRow GetFocusNextHintRow() {
            ShortcutsHintRow result = new ShortcutsHintRow();
            result.ActionName = _FocusNextActionName;
            result.Behavior = _FocusNextBehavior;
            result.Icon = BehaviorIcon.NONE;
            result.RowName = "rowForward";
            result.RowStyle = RowStyle.Normal;
            return result;
        }

        ShortcutsHintRow GetSuspendHintRow() {
            ShortcutsHintRow result = new ShortcutsHintRow();
            result.ActionName = _SuspendActionName;
            result.Behavior = _SuspendBehavior;
            result.Icon = BehaviorIcon.NONE;
            result.RowName = "rowSuspend";
            result.RowStyle = RowStyle.Normal;
            return result;
        }

        ShortcutsHintRow GetStopHintRow() {
            ShortcutsHintRow result = new ShortcutsHintRow();
            result.ActionName = _StopActionName;
            result.Behavior = _StopBehavior;
            result.Icon = BehaviorIcon.NONE;
            result.RowName = "rowStop";
            result.RowStyle = RowStyle.Normal;
            return result;
        }

        /// <summary>
        /// A row with no text in the ShadowsOnly style, named rowProgressBar;
        /// PrepareCallReplacementHint does not add it.
        /// </summary>
        ShortcutsHintRow GetProcessBarHintRow() {
            ShortcutsHintRow result = new ShortcutsHintRow();
            result.ActionName = "";
            result.Behavior = "";
            result.Icon = BehaviorIcon.NONE;
            result.RowName = "rowProgressBar";
            result.RowStyle = RowStyle.ShadowsOnly;
            return result;
        }

        /// <summary>
        /// Shown only while ShowHint is true and the hint is not already visible.
        /// </summary>
        void ActivateCallReplacementHint() {
            if (_ShowHint && !keyHntCallReplacement.Visible) keyHntCallReplacement.Show();
        }

        /// <summary>
        /// Goes through the shared hints service rather than the component field, hiding whatever
        /// shortcuts hint is currently shown.
        /// </summary>
        void CloseCallReplacementHint() {
            SolriNex.Hints.HideShortcutsHint();
        }

        /// <summary>
        /// Rebuilds the rows from scratch so repeated calls do not duplicate them; rows are added
        /// in display order, with Accept All last.
        /// </summary>
        void PrepareCallReplacementHint() {
            keyHntCallReplacement.Shortcuts.Clear();
            ShortcutsHintRow rowAccept = GetAcceptHintRow();
            ShortcutsHintRow rowAcceptAll = GetAcceptAllHintRow();
            ShortcutsHintRow rowFocusPrevious = GetFocusPreviousHintRow();
            ShortcutsHintRow rowFocusNext = GetFocusNextHintRow();
            ShortcutsHintRow rowSuspend = GetSuspendHintRow();
            ShortcutsHintRow rowStop = GetStopHintRow();
            
            keyHntCallReplacement.Title = _HintTitle;
            keyHntCallReplacement.Key = _Key;
            keyHntCallReplacement.Behavior = _Behavior;
            keyHntCallReplacement.UndefinedText = _UndefinedText;
            keyHntCallReplacement.OrText = _OrText;
            keyHntCallReplacement.Shortcuts.Add(rowAccept);
            keyHntCallReplacement.Shortcuts.Add(rowFocusPrevious);
            keyHntCallReplacement.Shortcuts.Add(rowFocusNext);
            keyHntCallReplacement.Shortcuts.Add(rowSuspend);
            keyHntCallReplacement.Shortcuts.Add(rowStop);
            keyHntCallReplacement.Shortcuts.Add(rowAcceptAll);
        }

        /// <summary>
        /// Back, Forward and Suspend rows get the 16x16 size of imList; Accept All gets the wider
        /// 21x16 size of imLongList. Other rows are left to the hint's default sizing.
        /// </summary>
        void keyHntCallReplacement_CalcIconSize(object sender, CalcIconSizeEventArgs ea) {
            if ((ea.Row.RowName == "rowBack") || (ea.Row.RowName == "rowForward") || (ea.Row.RowName == "rowSuspend")) {
                ea.IconWidth = imList.ImageSize.Width;
                ea.IconHeight = imList.ImageSize.Height;
                ea.Handled = true;
            }
            if (ea.Row.RowName == "rowAcceptAll") {
                ea.IconWidth = imLongList.ImageSize.Width;
                ea.IconHeight = imLongList.ImageSize.Height;
                ea.Handled = true;
            }
        }

        /// <summary>
        /// Each named row draws its own image from the matching list and marks the event handled;
        /// unnamed rows fall through to default drawing.
        /// </summary>
        void keyHntCallReplacement_DrawIcon(object sender, DrawIconEventArgs ea) {
            if ((ea.Row.RowName == "rowBack") || (ea.Row.RowName == "rowForward") || (ea.Row.RowName == "rowAcceptAll") || (ea.Row.RowName == "rowStop") || (ea.Row.RowName == "rowSuspend")) {
                if (ea.Row.RowName == "rowBack") imList.Draw(ea.Gr, ea.Location, INT_BackIconIdx);
                else if (ea.Row.RowName == "rowForward") imList.Draw(ea.Gr, ea.Location, INT_ForwardIconIdx);
                else if (ea.Row.RowName == "rowSuspend") imList.Draw(ea.Gr, ea.Location, INT_SuspendIconIdx);
                else if (ea.Row.RowName == "rowStop") imList.Draw(ea.Gr, ea.Location, INT_StopIconIdx);
                else if (ea.Row.RowName == "rowAcceptAll") imLongList.Draw(ea.Gr, ea.Location, INT_CommitAllIconIdx);
                ea.Handled = true;
            }
        }
        
        #endregion
        
        /// <summary>
        /// With a live view and range, the anchor is the range start in screen coordinates.
        /// Otherwise it is a point a tenth across and halfway down the screen holding the IDE, e.g.
        /// (192, 540) for a 1920x1080 screen at the origin.
        /// </summary>
        void SaveAppropriatePosition() {
            if ((_ActiveView != null) && (!_Range.IsEmpty)) {
                _LastSelectorAppropriatePoint = _ActiveView.GetPoint(_Range.Start); // We are working inside view
                _LastSelectorAppropriatePoint = NativeMethods.ClientToScreen(_ActiveView.Handle, _LastSelectorAppropriatePoint); // But need to return point in screen coordinates                
            } 
            else {
                Screen activeScreen = Screen.FromHandle(SolriNex.IDE.Handle);
                if (activeScreen == null) _LastSelectorAppropriatePoint = Point.Empty;
                else _LastSelectorAppropriatePoint = new Point(activeScreen.Bounds.Left + activeScreen.Bounds.Width / 10, activeScreen.Bounds.Top + activeScreen.Bounds.Height / 2);
            }
            // The source position is taken from the range start, so it is SourcePoint-like empty
            // values when the range is empty.
            _LastSelectorAppropriatePosition = new SourcePoint(_Range.Start.Line, _Range.Start.Offset);
        }
       
        /// <summary>
        /// Order matters: the replacement hint must exist before the panel so the panel can sit
        /// under it, and the panel must be placed before the check-out hint, which is anchored to
        /// its right. The anchor is only refreshed for a valid range.
        /// </summary>
        void ShowSelector() {
            if (_PositionIsWrong) DisplayWrongLocationHint();
            else {
                ActivateSign(_ActiveView, _Range, _NewText);
                if (!_TextWasChanged) DisplayReplacementHint(_ActiveView, _Range, _NewText);                
                SaveAppropriatePosition();
            }
            DisplayTextChangePanel(_ActiveView, _ActiveDocument, _Range, _NewText);
            DisplayCheckOutInfoIfNeeded(_ActiveView, _ActiveDocument, _Range, _NewText);
            ActivateCallReplacementHint();
        }

        /// <summary>
        /// Invalidation is skipped for a disposed or disposing view, but all popups are closed
        /// regardless.
        /// </summary>
        void HideSelector() {
            if ((_ActiveView != null) && (!_ActiveView.IsDisposed) && (!_ActiveView.IsDisposing)) {
                HideSign(_ActiveView, _Range);
                HideReplacementArrow(_ActiveView);
            }
            CloseReplacementHint();
            CloseWrongLocationHint();
            CloseCheckOutHint();
            CloseTextChangePanel();
        }

        /// <summary>
        /// Prefers the current range; if it is empty, both points are created at the last saved
        /// position. Returns false when there is no document or neither is available, in which case
        /// Suspend does nothing.
        /// </summary>
        bool SaveSuspendPoints() {
            bool result = false;
            if (_ActiveDocument == null) return result;
            if (!_Range.IsEmpty) {
                _SuspendStartPoint = SolriNex.EditPoints.New(_ActiveDocument, _Range.Start);
                _SuspendEndPoint = SolriNex.EditPoints.New(_ActiveDocument, _Range.End);
                result = true;
            } else if (!_LastSelectorAppropriatePosition.IsEmpty) {
                _SuspendStartPoint = SolriNex.EditPoints.New(_ActiveDocument, _LastSelectorAppropriatePosition);
                _SuspendEndPoint = SolriNex.EditPoints.New(_ActiveDocument, _LastSelectorAppropriatePosition);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// When the position was wrong the range stays empty on resume; otherwise it is rebuilt
        /// from the two saved edit points.
        /// </summary>
        bool RestoreSuspendPoints() {
            if ((_ActiveDocument == null) || (_SuspendStartPoint == null) || (_SuspendStartPoint == null)) return false;
            if (_PositionIsWrong) _Range = SourceRange.Empty;
            else _Range = new SourceRange(_SuspendStartPoint.ToSourcePoint(), _SuspendEndPoint.ToSourcePoint());
            return true;
        }

        /// <summary>
        /// With no panel the offsets become zero, which RestoreCursorPos never uses because it also
        /// requires a panel.
        /// </summary>
        void SaveCursorPos() {
            if (!TextChangePanelIsValid()) {
                _CursorXOffset = 0;
                _CursorYOffset = 0;
                return;
            }
            Point cursorPos = System.Windows.Forms.Cursor.Position;
            _CursorXOffset = cursorPos.X - _TextChangePanel.Location.X;
            _CursorYOffset = cursorPos.Y - _TextChangePanel.Location.Y;
        }
        
        /// <summary>
        /// Moves the real mouse cursor onto the newly placed panel at the offset saved before the
        /// rebuild.
        /// </summary>
        void RestoreCursorPos() {
            if (!TextChangePanelIsValid()) return;
            const int cursorRightOffset = 0;
            int x;
            int y;
            x = TextChangePanel.Location.X + _CursorXOffset + cursorRightOffset;
            y = TextChangePanel.Location.Y + _CursorYOffset;
            System.Windows.Forms.Cursor.Position = new Point(x, y);
        }
        
        /// <summary>
        /// Each On* method raises its event with this component as sender and empty event
        /// arguments.
        /// </summary>
        protected void OnAccept() {
            if (Accepted != null) Accepted(this, new EventArgs());
        }

        protected void OnAcceptAll() {
            if (AcceptedAll != null) AcceptedAll(this, new EventArgs());
        }
        
        protected void OnFocusNext() {
            if (FocusedNext != null) FocusedNext(this, new EventArgs());
        }
        
        protected void OnFocusPrevious() {
            if (FocusedPrevious != null) FocusedPrevious(this, new EventArgs());
        }
        
        protected void OnStop() {
            if (Stopped != null) Stopped(this, new EventArgs());
        }

        protected void OnCancel() {
            if (Cancelled != null) Cancelled(this, new EventArgs());            
        }

        protected void OnSuspend() {
            if (Suspended != null) Suspended(this, new EventArgs());            
        }

        protected void OnResume() {
            if (Resumed != null) Resumed(this, new EventArgs());
        }
        
        public event EventHandler Accepted;
        
        public event EventHandler AcceptedAll;
        
        public event EventHandler FocusedNext;
        
        public event EventHandler FocusedPrevious;
        
        public event EventHandler Cancelled;
        
        public event EventHandler Stopped;
        
        public event EventHandler Suspended;
        
        public event EventHandler Resumed;

        #region Public Methods
        
        /// <summary>
        /// Must be called from the host's editor paint handler; paints only for the active view and
        /// only the parts whose flags are on.
        /// </summary>
        public void DrawUI(EditorPaintEventArgs ea) {
            if (ea.TextView != _ActiveView) return;
            if (_SelectorSignIsVisible) DrawSign(_ActiveView, _Range, _NewText);
            if (_ReplacementArrowIsActive) DrawReplacementArrow(_ActiveView);
        }

        /// <summary>
        /// Re-shows the current replacement in whatever text view is active now, which may differ
        /// from the one used before.
        /// </summary>
        public bool RestoreUI() {
            TextView view = SolriNex.Documents.ActiveTextView;
            return UpdateUI(view, _ReplacementNumber, _ReplacementsCount, _Range, _NewText, _TextWasChanged);
        }

        /// <summary>
        /// Shortcut for the first replacement of a sequence with text not yet changed.
        /// </summary>
        public bool UpdateUI(TextView view, int replacementsCount, SourceRange range, string newText) {
            return UpdateUI(view, 1, replacementsCount, range, newText, false);
        }

        /// <summary>
        /// Full rebuild: the cursor offset is measured on the old panel, everything is hidden, and
        /// the state is replaced. If Init rejects the view the UI stays hidden and false is
        /// returned.
        /// </summary>
        public bool UpdateUI(TextView view, int replacementNumber, int replacementsCount, SourceRange range, string newText, bool textWasChanged) {
            SaveCursorPos();
            HideSelector();
            if (!Init(view, replacementNumber, replacementsCount, range, newText, textWasChanged)) return false;
            ShowSelector();
            RestoreCursorPos();
            return true;
        }

        /// <summary>
        /// Also hides the shortcuts hint, which HideSelector leaves alone.
        /// </summary>
        public void HideUI() {
            HideSelector();
            CloseCallReplacementHint();
        }
        
        /// <summary>
        /// Saves the position before hiding so it can be restored, then shows the resume dialog in
        /// the IDE's top-right corner.
        /// </summary>
        public bool Suspend() {
            if (!SaveSuspendPoints()) return false;
            HideUI();
            DisplayResumeDialog();
            return true;
        }
        
        /// <summary>
        /// Rebuilds _Range from the suspend points, closes the dialog and re-shows the UI in the
        /// active text view.
        /// </summary>
        public bool Resume() {
            if (!RestoreSuspendPoints()) return false;
            CloseResumeDialog();
            RestoreUI();
            return true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A null or empty value falls back to the default hint title; the value is pushed into the
        /// shortcuts hint immediately.
        /// </summary>
        public string Title {
            get { return _Title; }
            set {
                if ((value == null) || (value.Length == 0)) _Title = _HintTitle;
                else _Title = value;
                keyHntCallReplacement.Title = _Title;
            }
        }

        public SourceRange Range {
            get { return _Range; }
        }
        
        public string NewText {
            get { return _NewText; }
        }
        
        /// <summary>
        /// Screen point of the replacement hint, or the saved anchor when no hint is shown.
        /// </summary>
        public Point Location {
            get { return GetLocation(); }
        }
        
        public bool ShowHint {
            get { return _ShowHint; }
            set { _ShowHint = value; }
        }

        public bool PositionIsWrong {
            get { return _PositionIsWrong; }
        }

        #endregion
    }
}
