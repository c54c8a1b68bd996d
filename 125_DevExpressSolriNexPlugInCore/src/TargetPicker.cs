/*
 * Drives an in-editor insertion-point arrow that picks where code will go. Start records the
 * active view position and the caller's state, builds a Location from a start element, and then
 * takes one of two paths. It either shows the arrow with optional message, code preview and
 * shortcut hints, or, for before/after-target insertion, accepts at once without drawing. Each
 * move override hides the old arrow, moves Location and calls OnAfterMove, which expands regions,
 * re-places the hints, raises LocationChanged and repaints. Accept stores the drop edit point and
 * stops, clearing location, state, hints and view, before TargetSelected is raised with the saved
 * location and state. Cancel restores the initial view before Canceled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Win32;
using EnvDTE;

using TextDocument = DevExpress.SolriNex.Core.TextDocument;
using EditPoint = EnvDTE.EditPoint;

namespace DevExpress.SolriNex.PlugInCore {
    using SolriNex = global::DevExpress.SolriNex.Core.SolriNex;
    [ToolboxItem(true)]
    public class TargetPicker : PickerBase {
        private IContainer components;
        /// <summary>
        /// Shared by every picker. The static constructor creates it, and the Appearance getter
        /// recreates it if it has been set to null.
        /// </summary>
        private static TargetPickerAppearance _Appearance;
        /// <summary>
        /// Protected so a subclass can put its own location type here in InitializeLocation. OnStop
        /// sets it to null, so Paint, Refresh and CalculatePickerLength, which read Location, work
        /// only while a picker is running.
        /// </summary>
        protected TargetPickerLocation _Location;
        private InsertionPoint _InsertionPoint;
        private TargetPickerOptions _Options;
        private bool _ShowHint;
        /// <summary>
        /// True for BeforeTarget/AfterTarget starts. OnPaint then draws nothing, because the picker
        /// accepts immediately.
        /// </summary>
        private bool _Silent;
        private bool _AcceptOnAlphaChar;
        private int _MinimumLength;
        private BigHint _BigHint;
        private ShortcutsHint _ShortcutsHint;
        /// <summary>
        /// The message hint window returned by BigHint.ShowAt. GetHintPoint may create a bare
        /// instance here just to read its Height. The Closed handler and StopBigHint set it back to
        /// null.
        /// </summary>
        private MessageHintBase _MessageHint;
        private RegionExpander _NavigationHelper;
        /// <summary>
        /// One args object is reused for every TargetSelected raise and is cleared after the
        /// handlers return, so handlers must not keep it.
        /// </summary>
        private TargetSelectedEventArgs _TargetSelectedArgs;
        private object _State;
        private string _Code;
        private BigHint _CodePreviewBigHint;
        private CodePreviewWindow _CodePreviewWindow;
        /// <summary>
        /// Position of the view that was active when Start was called. OnCanceled reopens and
        /// restores it.
        /// </summary>
        private ViewPosition _InitialViewPosition;
        [Description("Occurs when a target location is selected (e.g., by pressing Enter).")]
        [Category("SolriNex")]
        public event TargetSelectedEventHandler TargetSelected;
        [Description("Occurs when the target picker is canceled (e.g., by pressing Esc).")]
        [Category("SolriNex")]
        public event EventHandler Canceled;
        [Category("SolriNex")]
        [Description("Occurs whenever the target picker location is moved.")]
        public event LocationChangedEventHandler LocationChanged;

        static TargetPicker() {
            _Appearance = new TargetPickerAppearance();
        }

        public TargetPicker() {
            InitializeComponent();
        }

        public TargetPicker(IContainer container) {
            container.Add(this);
            InitializeComponent();
        }

        private void InitializeComponent() {
            components = new Container();
            ((ISupportInitialize)this).BeginInit();

            ((ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// Starts one column past the end of the line and steps left until that column is visible,
        /// but stops once the length reaches MinimumLength or 5. Example: a line of 80 chars whose
        /// view shows up to column 60 gives 81, 80, … 60. A 3-char line returns 4 unchanged, which
        /// CalculatePickerLength then raises to MinimumLength.
        /// </summary>
        private int GetAppropriateLineLength(TextView view, int line) {
            const int cOverlappingDelta = 5;
            int lineLength = view.LengthOfLine(line) + 1;
            while (!view.LineOffsetIsVisible(line, lineLength) && lineLength > MinimumLength && lineLength > cOverlappingDelta)
                lineLength--;
            return lineLength;
        }

        /// <summary>
        /// Removes the mouse handler added in OnInit, so the shared EventNexus stops calling into a
        /// disposed picker.
        /// </summary>
        protected override void OnDispose() {
            base.OnDispose();
            EventNexus.EditorMouseDown -= new EditorMouseEventHandler(ehEditorMouseDown);
        }
        /// <summary>
        /// Any mouse press in an editor cancels a running picker. An inactive one ignores it.
        /// </summary>
        private void ehEditorMouseDown(EditorMouseEventArgs ea) {
            if (!IsActive) return;
            Cancel();
        }

        /// <summary>
        /// Expands any collapsed regions that hide the arrow's start point and scrolls it into
        /// view. The RegionExpander remembers what it opened, so OnStop can collapse it again.
        /// </summary>
        protected void EnsurePickerIsVisible() {
            if (ActiveView == null || ActiveView.IsDisposed) return;
            TextDocument document = ActiveView.TextDocument;
            if (document == null || document.FileNode == null) return;
            SourcePoint hintSourcePoint = GetHintSourcePoint(); // Initial point
            SourcePoint sp = GetPickerStartSourcePoint();
            _NavigationHelper.ExpandParentRegions(sp);
            ActiveView.EnsureSpanIsVisible(sp, sp);
        }
        /// <summary>
        /// The point just right of the arrow's end, where hints are anchored. Example: arrow at
        /// offset 4 with length 10 gives (line, 14).
        /// </summary>
        protected SourcePoint GetHintSourcePoint() {
            int line = Location.Line;
            int offset = Location.Offset + CalculatePickerLength();
            return new SourcePoint(line, offset);
        }
        protected SourcePoint GetPickerStartSourcePoint() {
            int line = Location.Line;
            int offset = Location.Offset;
            return new SourcePoint(line, offset);
        }
        /// <summary>
        /// Maps the hint source point to screen coordinates and returns false when the view gives
        /// no client point. When both a BigHint and Code exist, the point is raised by the message
        /// hint height plus a third of a line, so the message sits above the code preview. Example:
        /// LineHeight 18 gives an offset of 6. With a hint height of 40 and a raw Y of 300, the
        /// result is 254.
        /// </summary>
        protected bool GetHintPoint(out Point point) {
            SourcePoint sp = GetHintSourcePoint();
            if (ActiveView.GetPoint(sp.Line, sp.Offset, out point)) {
                point = NativeMethods.ClientToScreen(ActiveView.Handle, point);
                if (BigHint != null && !string.IsNullOrEmpty(_Code)) {
                    if (_MessageHint == null)
                        _MessageHint = new MessageHintBase();
                    int offset = ActiveView.LineHeight / 3;
                    point = new Point(point.X, point.Y - _MessageHint.Height - offset); // Patch to show a BigHint above the preview BigHint
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the message hint at the hint point, clears the field when the window closes, and
        /// sticks it to the active view. Nothing happens without a BigHint or when the point can't
        /// be mapped.
        /// </summary>
        protected void StartBigHint() {
            Point point = Point.Empty;
            if (BigHint != null && GetHintPoint(out point)) {
                _MessageHint = BigHint.ShowAt(point);
                _MessageHint.Closed += _MessageHint_Closed;
                StickBigHint();
            }
        }

        /// <summary>
        /// Runs only when Code is set. It creates the preview BigHint and window if needed, adds
        /// the code, and places the window below the message hint. Sticking happens even when the
        /// point could not be mapped.
        /// </summary>
        protected void StartCodePreviewBigHint() {
            if (string.IsNullOrEmpty(_Code)) return;
            RequestCodePreviewBigHint();
            RequestCodePreviewHint();
            if (_CodePreviewBigHint != null && _CodePreviewWindow != null) {
                Point point = Point.Empty;
                if (GetHintPoint(out point)) {
                    point = CorrectPreviewWindowLocation(point);
                    _CodePreviewWindow.Hint.Location = point;
                }
            }
            StickCodePreviewBigHint();
        }

        /// <summary>
        /// Moves the preview below the message hint by the hint height plus two thirds of a line.
        /// Example: lifted Y 254, height 40, offset 6 gives 306, just under the 300 the arrow was
        /// at. Without a message hint the point is unchanged.
        /// </summary>
        private Point CorrectPreviewWindowLocation(Point point) {
            Point result = point;
            if (_MessageHint != null) {
                int offset = ActiveView.LineHeight / 3;
                result= new Point(point.X, point.Y + _MessageHint.Height + offset * 2);
            }
            return result;
        }

        /// <summary>
        /// Ties the preview window to the active view at its current location, only when code and
        /// both preview objects exist.
        /// </summary>
        protected void StickCodePreviewBigHint() {
            if (string.IsNullOrEmpty(_Code)) return;
            if (_CodePreviewBigHint == null || _CodePreviewWindow == null) return;
            _CodePreviewBigHint.StickToTextView(_CodePreviewWindow.Hint, ActiveView, _CodePreviewWindow.Hint.Location);
        }

        protected void StickBigHint() {
            if (_MessageHint != null)
                BigHint.StickToTextView(_MessageHint, ActiveView, _MessageHint.Location);
        }

        /// <summary>
        /// Unsticks only when the preview window is the hint currently stuck to its BigHint, so any
        /// other stuck hint is left alone.
        /// </summary>
        protected void UnStickCodePreviewBigHint() {
            if (_CodePreviewWindow == null) return;
            if (_CodePreviewBigHint == null) return;
            if (_CodePreviewWindow.Hint == _CodePreviewBigHint.StuckHint)
                _CodePreviewBigHint.UnstickFromTextView();
        }

        /// <summary>
        /// Same check for the message hint: the BigHint is unstuck only if this picker's hint is
        /// the one stuck to it.
        /// </summary>
        protected void UnStickBigHint() {
            if (_MessageHint == null) return;
            if (_MessageHint == BigHint.StuckHint)
                BigHint.UnstickFromTextView();
        }

        /// <summary>
        /// Re-shows an existing message hint at the current point; it never creates one. Both hints
        /// are then re-stuck and the shortcuts hint is shown.
        /// </summary>
        protected override void ShowHinting() {
            Point point = Point.Empty;
            if (_MessageHint != null && GetHintPoint(out point)) {
                _MessageHint.ShowAt(point);
                StickBigHint();
                StickCodePreviewBigHint();
            }
            ShowShortcutsHint();
        }

        /// <summary>
        /// The hint is unstuck before it moves and stuck again at the new point. If the point can't
        /// be mapped, it stays unstuck where it was.
        /// </summary>
        protected void MoveCodePreviewHintToPicker() {
            if (_CodePreviewWindow == null) return;
            UnStickCodePreviewBigHint();
            Point point = Point.Empty;
            if (GetHintPoint(out point)) {
                point = CorrectPreviewWindowLocation(point);
                _CodePreviewWindow.Hint.Location = point;
                StickCodePreviewBigHint();
            }
        }

        /// <summary>
        /// Same unstick–move–stick order for the message hint, done only when one exists.
        /// </summary>
        protected void MoveHintToPicker() {
            if (_MessageHint == null) return;
            UnStickBigHint();
            Point point = Point.Empty;
            if (GetHintPoint(out point)) {
                _MessageHint.Location = point;
                StickBigHint();
            }
        }

        /// <summary>
        /// Hiding goes through the global Hints service, and only when this picker has a
        /// ShortcutsHint assigned.
        /// </summary>
        private void HideShortcutHinting() {
            if (_ShortcutsHint != null) SolriNex.Hints.HideShortcutsHint(true);
        }

        /// <summary>
        /// Hide keeps the hint object so ShowHinting can show it again. StopBigHint is the one that
        /// drops it.
        /// </summary>
        private void HideBigHint() {
            if (_MessageHint == null) return;
            if (_MessageHint.Visible) {
                BigHint.UnstickFromTextView();
                _MessageHint.Hide();
            }
        }

        private void HideCodePreviewBigHint() {
            if (_CodePreviewWindow == null) return;
            if (_CodePreviewWindow.Hint.Visible) {
                _CodePreviewBigHint.UnstickFromTextView();
                _CodePreviewWindow.Hint.Hide();
            }
        }

        /// <summary>
        /// Hides all three hints without releasing them.
        /// </summary>
        protected override void HideHinting() {
            HideShortcutHinting();
            HideBigHint();
            HideCodePreviewBigHint();
        }

        /// <summary>
        /// Drops the preview window so the next start builds a fresh one and the old code is not
        /// reused.
        /// </summary>
        protected void StopCodePreviewBigHint() {
            if (_CodePreviewBigHint != null && _CodePreviewWindow != null) {
                _CodePreviewWindow.HidePreview();
                _CodePreviewWindow = null;
                _CodePreviewBigHint.UnstickFromTextView();
            }
            HideShortcutHinting();
        }

        /// <summary>
        /// Hides and releases the message hint and unsticks its BigHint.
        /// </summary>
        protected void StopBigHint() {
            if (BigHint != null && _MessageHint != null) {
                _MessageHint.Hide();
                _MessageHint = null;
                BigHint.UnstickFromTextView();
            }
        }

        private void ShowShortcutsHint() {
            if (_ShortcutsHint != null) _ShortcutsHint.Show();
        }

        /// <summary>
        /// Location must be built first, because visibility, refresh and hint placement all read
        /// it. The caret is hidden so only the arrow marks the spot, and OnStop shows it again.
        /// </summary>
        private void StartWithPicker(TextView view, LanguageElement start) {
            if (view == null) throw new ArgumentNullException("view", "Text view can't be null");
            if (start == null) throw new ArgumentNullException("start", "Start element can't be null");
            _Silent = false;
            InitializeLocation(start);
            EnsurePickerIsVisible();
            Refresh();
            NativeMethods.HideCaret(ActiveView.Handle);
            StartBigHint();
            StartCodePreviewBigHint();
            ShowShortcutsHint();
        }

        /// <summary>
        /// Builds the location and calls Accept at once, so no arrow is drawn or moved. For
        /// AfterTarget, IsUnderActive is set first; otherwise it is left as the location built it.
        /// </summary>
        private void StartSilent(TextView view, LanguageElement start, bool afterTarget) {
            if (view == null) throw new ArgumentNullException("view", "Text view can't be null");
            if (start == null) throw new ArgumentNullException("start", "Start element can't be null");
            _Silent = true;
            InitializeLocation(start);
            if(afterTarget)
                Location.IsUnderActive = afterTarget;
            Accept();
        }

        /// <summary>
        /// The window is created once per start, since StopCodePreviewBigHint sets it to null. The
        /// current Code is added before the preview is prepared.
        /// </summary>
        private void RequestCodePreviewHint() {
            if (_CodePreviewWindow == null)
                _CodePreviewWindow = new CodePreviewWindow();
            _CodePreviewWindow.AddCode(_Code);
            _CodePreviewWindow.PreparePreview();
        }

        private void RequestCodePreviewBigHint() {
            if (_CodePreviewBigHint == null)
                _CodePreviewBigHint = new BigHint();
        }

        /// <summary>
        /// Subscribes to editor mouse presses and builds the insertion point with the shared
        /// colours. It resets MinimumLength to 10, hint display off and state to null, and creates
        /// the region helper and options used by later starts.
        /// </summary>
        protected override void OnInit() {
            base.OnInit();
            EventNexus.EditorMouseDown += new EditorMouseEventHandler(ehEditorMouseDown);
            InsertionPoint = new InsertionPoint();
            InsertionPoint.LineColor = LineColor;
            InsertionPoint.ArrowLineColor = LineColor;
            InsertionPoint.ArrowFillColor = FillColor;
            MinimumLength = 10;
            ShowHint = false;
            _NavigationHelper = new RegionExpander();
            _Options = new TargetPickerOptions();
            _State = null;
        }

        /// <summary>
        /// Hints are unstuck before the view may scroll or regions expand, then placed again at the
        /// new arrow position. LocationChanged fires before the new arrow area is repainted.
        /// </summary>
        private void OnAfterMove() {
            UnStickBigHint();
            UnStickCodePreviewBigHint();
            EnsurePickerIsVisible();
            MoveHintToPicker();
            MoveCodePreviewHintToPicker();
            OnLocationChanged();
            Refresh();
        }

        /// <summary>
        /// Hide invalidates the old arrow bounds before Location moves, so the old arrow is erased.
        /// OnAfterMove then invalidates the new bounds. The other move overrides follow the same
        /// order.
        /// </summary>
        protected override void OnMoveDown(int steps) {
            base.OnMoveDown(steps);
            Hide();
            Location.MoveDown(steps);
            OnAfterMove();
        }

        protected override void OnMoveUp(int steps) {
            base.OnMoveUp(steps);
            Hide();
            Location.MoveUp(steps);
            OnAfterMove();
        }

        protected override void OnMovePageUp() {
            base.OnMovePageUp();
            Hide();
            Location.MovePageUp();
            OnAfterMove();
        }

        protected override void OnMovePageDown() {
            base.OnMovePageDown();
            Hide();
            Location.MovePageDown();
            OnAfterMove();
        }

        protected override void OnMoveHome() {
            base.OnMoveHome();
            Hide();
            Location.MoveHome();
            OnAfterMove();
        }

        protected override void OnMoveEnd() {
            base.OnMoveEnd();
            Hide();
            Location.MoveEnd();
            OnAfterMove();
        }

        /// <summary>
        /// The drop edit point is computed and stored before Stop, and Location and state are saved
        /// into locals. Stop sets both fields to null, but TargetSelected still needs them.
        /// </summary>
        protected override void OnAccept() {
            base.OnAccept();
            EditPoint ep = Location.DropTargetEditPoint(ActiveDocument);
            SolriNex.Refactoring.StoreInsertionPoint(ep);
            TargetPickerLocation tpLocaltion = Location;
            object state = _State;
            Stop();
            OnTargetSelected(tpLocaltion, state);
        }

        /// <summary>
        /// Stops first, so cleanup and view restore are done before Canceled handlers run.
        /// </summary>
        protected override void OnCancel() {
            base.OnCancel();
            Stop();
            OnCanceled();
        }

        /// <summary>
        /// Collapses regions it expanded, shows the caret and removes every hint, then clears
        /// location, state and active view. The view is cleared last because the caret call still
        /// uses its handle.
        /// </summary>
        protected override void OnStop() {
            _NavigationHelper.CleanUp();  // Collapse any regions we expanded
            Deactivate();
            NativeMethods.ShowCaret(ActiveView.Handle);
            StopBigHint();
            StopCodePreviewBigHint();
            HideShortcutHinting();
            Hide();
            _Location = null;
            _State = null;
            SetActiveView(null);
            base.OnStop();
        }

        /// <summary>
        /// Draws only for a non-silent picker, and only into the view that is both active and this
        /// picker's view.
        /// </summary>
        protected override void OnPaint(EditorPaintEventArgs ea) {
            base.OnPaint(ea);
            if (_Silent) return;
            TextView view = SolriNex.TextViews.Active;
            if (view != null && view == ActiveView)
                Paint(ea);
        }
        #region Properties
        /// <summary>
        /// Lets the move overrides run for up, down, page and home/end keys.
        /// </summary>
        protected override bool SupportsVerticalMoves {
            get { return true; }
        }
        [Category("Behaviour")]
        [DefaultValue(false)]
        [Description("Set this property to true if the target picker location should be accepted by an alpha-numeric key.")]
        public bool AcceptOnAlphaChar {
            get { return _AcceptOnAlphaChar; }
            set { _AcceptOnAlphaChar = value; }
        }
        [Browsable(false)]
        public InsertionPoint InsertionPoint {
            get {
                return _InsertionPoint;
            }
            set {
                if (_InsertionPoint == value) return;
                _InsertionPoint = value;
            }
        }
        [Browsable(false)]
        public TargetPickerLocation Location {
            get { return _Location; }
        }
        [Category("Behaviour")]
        [DefaultValue(10)]
        [Description("Gets or sets the minimum number of chars that target picker could have.")]
        public int MinimumLength {
            get { return _MinimumLength; }
            set {
                if (_MinimumLength == value) return;
                _MinimumLength = value;
            }
        }
        [Category("Hint")]
        [DefaultValue(false)]
        [Description("Gets or sets flag that determines whether hint is shown.")]
        public bool ShowHint {
            get {
                return _ShowHint;
            }
            set {
                if (_ShowHint == value) return;
                _ShowHint = value;
            }
        }
        [Browsable(false)]
        public TargetPickerOptions Options {
            get {
                return _Options;
            }
        }
        [Category("Hint")]
        [Description("Gets or sets inserting code that will be shown when picker is started.")]
        public string Code {
            get {
                return _Code;
            }
            set {
                _Code = value; 
            }
        }
        [Category("Hint")]
        [Description("Gets or sets BigHint that will be shown when picker is started.")]
        public BigHint BigHint {
            get {
                return _BigHint;
            }
            set {
                if (_BigHint == value) return;
                _BigHint = value;
            }
        }
        [Category("Hint")]
        [Description("Gets or sets ShortcutsHint that will be shown when picker is started.")]
        public ShortcutsHint ShortcutsHint {
            get {
                return _ShortcutsHint;
            }
            set {
                if (_ShortcutsHint == value) return;
                _ShortcutsHint = value;
            }
        }
        #endregion

        #region Static Members
        /// <summary>
        /// Stored in the shared Appearance, so a change affects every picker. Paint copies the
        /// colours into the insertion point each time, so the change shows on the next repaint.
        /// </summary>
        public static Color LineColor {
            get { return Appearance.LineColor; }
            set {
                if (Appearance.LineColor == value) return;
                Appearance.LineColor = value;
            }
        }
        public static Color FillColor {
            get { return Appearance.FillColor; }
            set {
                if (Appearance.FillColor == value) return;
                Appearance.FillColor = value;
            }
        }
        public static int FillOpacity {
            get { return Appearance.FillOpacity; }
            set {
                if (Appearance.FillOpacity == value) return;
                Appearance.FillOpacity = value;
            }
        }

        /// <summary>
        /// Returns a fresh appearance if null was assigned, so the static colour properties always
        /// have an object to read.
        /// </summary>
        public static TargetPickerAppearance Appearance {
            get {
                if (_Appearance == null) _Appearance = new TargetPickerAppearance();
                return _Appearance;
            }
            set {
                if (_Appearance == value) return;
                _Appearance = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called on every start. A subclass can override it to build a different location type.
        /// </summary>
        public virtual void InitializeLocation(LanguageElement start) {
            _Location = new TargetPickerLocation(start, Options);
        }
        /// <summary>
        /// Start overloads fill in defaults: the active method or property as start element,
        /// UsePicker as mode, null state, and the view active at call time as initial view.
        /// </summary>
        public override void Start(TextView view) {
            Start(view, SolriNex.Source.ActiveMethodOrProperty);
        }
        public void Start(TextView view, object state) {
            Start(view, SolriNex.Source.ActiveMethodOrProperty, state);
        }
        public void Start(TextView view, LanguageElement start) {
            Start(view, start, InsertCode.UsePicker);
        }
        public void Start(TextView view, LanguageElement start, object state) {
            Start(view, start, InsertCode.UsePicker, state); ;
        }
        public void Start(TextView view, LanguageElement start, InsertCode insertAt) {
            Start(view, start, insertAt, null);
        }
        public void Start(TextView view, LanguageElement start, InsertCode insertAt, object state) {
            if (start == null) throw new ArgumentNullException("start");
            TextView initialView = SolriNex.TextViews.Active;
            Start(initialView, view, start, insertAt, state);
        }
        /// <summary>
        /// State and the region helper are set before the mode switch, because a silent start
        /// accepts at once and EnsurePickerIsVisible uses the helper. An InsertCode value not
        /// listed in the switch starts nothing after InternalStart.
        /// </summary>
        public void Start(TextView initialView, TextView view, LanguageElement start, InsertCode insertAt, object state) {
            if (start == null) throw new ArgumentNullException("start");
            if (initialView != null)
                _InitialViewPosition = initialView.GetPosition();
            InternalStart(view);
            _State = state;
            _NavigationHelper.Initialize(ActiveDocument);
            switch (insertAt) {
                case InsertCode.UsePicker:
                case InsertCode.NewMethodCreationPoint:
                    StartWithPicker(view, start);
                    break;
                case InsertCode.BeforeTarget:
                    StartSilent(view, start, false);
                    break;
                case InsertCode.AfterTarget:
                    StartSilent(view, start, true);
                    break;
            }
        }
        /// <summary>
        /// Only invalidates the arrow's last bounds so the editor redraws that area. It does not
        /// stop the picker.
        /// </summary>
        public void Hide() {
            ActiveView.Invalidate(InsertionPoint.Bounds);
        }
        /// <summary>
        /// Copies the shared colours and opacity in before each draw, then draws at Location with
        /// the current picker length.
        /// </summary>
        public void Paint(EditorPaintEventArgs ea) {
            InsertionPoint.LineColor = LineColor;
            InsertionPoint.ArrowLineColor = LineColor;
            InsertionPoint.ArrowFillColor = FillColor;
            InsertionPoint.ArrowFillOpacity = FillOpacity;
            InsertionPoint.Paint(ea, Location.Line, Location.Offset, CalculatePickerLength());
        }
        /// <summary>
        /// Invalidates the area the arrow will cover at its current position, so OnPaint draws it.
        /// </summary>
        public override void Refresh() {
            if (ActiveView == null) return;
            Rectangle bounds = InsertionPoint.CalculateBounds(ActiveView, Location.Line, Location.Offset, CalculatePickerLength());
            ActiveView.Invalidate(bounds);
        }
        /// <summary>
        /// Is 1 without a bottom element or view, otherwise the visible-trimmed length of
        /// Location.Position's line. The result is never below MinimumLength. Example: trimmed
        /// length 60 gives 60; no bottom element gives 10.
        /// </summary>
        public int CalculatePickerLength() {
            int lineLength = 1;
            if (Location.BottomElement != null && ActiveView != null)
                lineLength = GetAppropriateLineLength(ActiveView, Location.Position.Line);
            lineLength = Math.Max(lineLength, MinimumLength);
            return lineLength;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Each static overload draws the arrow into any Graphics with a throwaway InsertionPoint.
        /// The two-colour overload leaves ArrowFillOpacity at the InsertionPoint default.
        /// </summary>
        public static void Paint(Graphics g, Rectangle rectangle) {
            InsertionPoint localInsertionPoint = new InsertionPoint();
            localInsertionPoint.ArrowFillColor = FillColor;
            localInsertionPoint.ArrowFillOpacity = FillOpacity;
            localInsertionPoint.ArrowLineColor = LineColor;
            localInsertionPoint.LineColor = LineColor;
            localInsertionPoint.Paint(g, rectangle);
        }
        public static void Paint(Graphics g, Rectangle rectangle, Color lineColor, Color fillColor) {
            InsertionPoint localInsertionPoint = new InsertionPoint();
            localInsertionPoint.ArrowFillColor = fillColor;
            localInsertionPoint.ArrowLineColor = lineColor;
            localInsertionPoint.LineColor = lineColor;
            localInsertionPoint.Paint(g, rectangle);
        }
        public static void Paint(Graphics g, Rectangle rectangle, Color lineColor, Color fillColor, int fillOpacity) {
            InsertionPoint localInsertionPoint = new InsertionPoint();
            localInsertionPoint.ArrowFillColor = fillColor;
            localInsertionPoint.ArrowFillOpacity = fillOpacity;
            localInsertionPoint.ArrowLineColor = lineColor;
            localInsertionPoint.LineColor = lineColor;
            localInsertionPoint.Paint(g, rectangle);
        }
        public static void Paint(Graphics g, Rectangle rectangle, TargetPickerAppearance appearance) {
            InsertionPoint localInsertionPoint = new InsertionPoint();
            localInsertionPoint.ArrowFillColor = appearance.FillColor;
            localInsertionPoint.ArrowFillOpacity = appearance.FillOpacity;
            localInsertionPoint.ArrowLineColor = appearance.LineColor;
            localInsertionPoint.LineColor = appearance.LineColor;
            localInsertionPoint.Paint(g, rectangle);
        }
        #endregion

        #region Events
        protected virtual void OnTargetSelected(TargetPickerLocation location) {            
            OnTargetSelected(location, null);
        }

        /// <summary>
        /// Args are filled, passed to handlers and cleared afterwards. Nothing is allocated when no
        /// handler is attached.
        /// </summary>
        protected virtual void OnTargetSelected(TargetPickerLocation location, object state) {
            if (TargetSelected != null) {
                if (_TargetSelectedArgs == null) _TargetSelectedArgs = new TargetSelectedEventArgs();
                _TargetSelectedArgs.SetValues(location, state);
                TargetSelected(this, _TargetSelectedArgs);
                _TargetSelectedArgs.ClearValues();
            }
        }
        /// <summary>
        /// Reopens the initial document and restores its position before Canceled fires, so
        /// handlers see the restored view.
        /// </summary>
        protected virtual void OnCanceled() {
            if(_InitialViewPosition != null) {
                SolriNex.File.Activate(_InitialViewPosition.FullDocName);
                _InitialViewPosition.Restore();
            }
            if (Canceled != null) {
                EventArgs args = new EventArgs();
                Canceled(this, args);
            } 
        }
        protected virtual void OnLocationChanged() {
            if (LocationChanged != null)
                LocationChanged(this, Location);
        }
        #endregion
        /// <summary>
        /// Clears the reference when the window closes, so later stick, move and stop calls skip
        /// it.
        /// </summary>
        private void _MessageHint_Closed(object sender, EventArgs e) {
            _MessageHint = null;
        }
    }
}
