/*
 * Manages the IDE hint windows: a shortcuts hint, a feature actions hint, a solution process hint,
 * a big feedback popup and a mouse tooltip, each held in its own field with a visibility flag. The
 * shortcuts and feature actions hints are stacked in one column. GetTotalBounds sums their sizes,
 * FrmShortcutsHint.CalculateLocation places the block, and SetHintsLocation aligns both right
 * edges. This layout is re-run when the IDE reports a window move or an output pane update.
 * Tooltips use two UI timers: SetLastTooltipControlUnderMouse starts the show timer, and its tick
 * starts the hide timer. InitializeService subscribes to the IDE events and FinalizeService
 * removes them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core {
  public sealed class HintServices : Service, IHintingEngine {
    const string STR_HintingShortcuts = "Hinting\\Shortcuts";

    /// <summary>
    /// Shared engine returned by Engine. Its setter lets it be set once while non-null, or cleared
    /// with null.
    /// </summary>
    static IHintingEngine _Engine = null;

    #region Fields
    /// <summary>
    /// Current shortcuts hint form, or null when none is shown. UpdateHintsPosition treats null as
    /// absent from the stack.
    /// </summary>
    internal FrmShortcutsHint _FrmShortcutsHint;
    /// <summary>
    /// A hint that ShowShortcutsHint refuses to show. It is set through SetHiddenShortcutsHint and
    /// cleared when a different hint is shown.
    /// </summary>
    internal ShortcutsHint _HiddenShortcutsHint;
    internal FrmSolutionProcessHint _FrmSolutionProcessHint;
    /// <summary>
    /// Feature actions window supplied by callers rather than created here; it is stacked with the
    /// shortcuts form.
    /// </summary>
    internal HintWindowBase _FeatureActionsHint;

    FrmBigFeedback _FrmBigFeedback;
    FrmTooltipWindow _FrmTooltipWindow;
    /// <summary>
    /// Windows Forms timers, so their ticks run on the UI thread. Each tick handler disables its
    /// own timer, which makes both timers one-shot.
    /// </summary>
    Timer _TooltipShowTimer;
    Timer _TooltipHideTimer;
    /// <summary>
    /// Control and provider last reported under the mouse. The show timer tick needs both and does
    /// nothing if either is null.
    /// </summary>
    Control _LastTooltipControlUnderMouse;
    ITooltipProvider _LastITooltipProvider;
    #endregion

    #region State Booleans
    /// <summary>
    /// Set on show and cleared on hide. The visibility queries combine each flag with its matching
    /// field being non-null.
    /// </summary>
    bool _ShortcutsHintIsVisible = false;
    bool _SolutionProcessHintIsVisible = false;
    bool _FeatureActionsHintIsVisible = false;
    #endregion

    #region Constructors
    /// <summary>
    /// The timers are created and wired once here. Their intervals are read from settings each time
    /// they are started.
    /// </summary>
    internal HintServices() {
      _TooltipShowTimer = new Timer();
      _TooltipShowTimer.Tick += new EventHandler(ShowTooltipTimer_Tick);
      _TooltipHideTimer = new Timer();
      _TooltipHideTimer.Tick += new EventHandler(HideTooltipTimer_Tick);
    }
    #endregion

    #region Public Overrides
    protected internal override void InitializeService(InitializeCause cause) {
      HandleEvents();
      base.InitializeService(cause);
    }
    protected internal override void FinalizeService(FinalizeCause cause) {
      UnHandleEvents();
    }
    #endregion

    #region Event Helpers
    private void HandleEvents() {
      EventNexus.WindowMoved += new WindowMovedHandler(EventNexus_WindowMoved);
      EventNexus.OutputWindowPaneUpdated += new OutputWindowPaneHandler(EventNexus_OutputWindowPaneUpdated);
    }

    /// <summary>
    /// Removing handlers through new delegate instances works because delegate equality compares
    /// the target and the method.
    /// </summary>
    private void UnHandleEvents() {
      EventNexus.WindowMoved -= new WindowMovedHandler(EventNexus_WindowMoved);
      EventNexus.OutputWindowPaneUpdated -= new OutputWindowPaneHandler(EventNexus_OutputWindowPaneUpdated);
    }
    #endregion

    #region Private Handlers
    /// <summary>
    /// Fires once after ToolTipInitialDelay, shows the provider's tooltip for the control and arms
    /// the hide timer with ToolTipAutoPopDelay. With the defaults, the tooltip appears after 500 ms
    /// and the hide timer fires 5000 ms later.
    /// </summary>
    private void ShowTooltipTimer_Tick(object sender, EventArgs e) {
      _TooltipShowTimer.Enabled = false;
      if (_LastTooltipControlUnderMouse == null)
        return;
      if (_LastITooltipProvider == null)
        return;
      _LastITooltipProvider.ShowToolTip(_LastTooltipControlUnderMouse);
      _TooltipHideTimer.Interval = SolriNex.Hints.Settings.ToolTipAutoPopDelay;
      _TooltipHideTimer.Enabled = true;
    }

    /// <summary>
    /// Disables itself first, so HideTooltip runs once per shown tooltip.
    /// </summary>
    private void HideTooltipTimer_Tick(object sender, EventArgs e) {
      _TooltipHideTimer.Enabled = false;
      this.HideTooltip();
    }
    #endregion

    #region Hint Locations and Movement
    private void HideFeatureActionsHint() {
      this.HideFeatureActionsHint(null);
    }

    /// <summary>
    /// Places the two stacked hints so both right edges sit on topRight.X. Take topRight
    /// (1000,200), a 300x100 shortcuts form and a 250x80 feature hint. Inverted puts shortcuts at
    /// (700,200) with the feature hint below at (750,300). Otherwise the feature hint goes at
    /// (750,200) and shortcuts below at (700,280). Both fields must be non-null.
    /// </summary>
    private void SetHintsLocation(Point topRight, bool invertSlide) {
      var phShortcutHints = Point.Empty;
      var phFeatureHints = Point.Empty;

      var x = topRight.X;

      if (invertSlide) {
        phShortcutHints = new Point(x - _FrmShortcutsHint.Width, topRight.Y);
        phFeatureHints = new Point(x - _FeatureActionsHint.Width, topRight.Y + _FrmShortcutsHint.Height);
      }
      else {
        phShortcutHints = new Point(x - _FrmShortcutsHint.Width, topRight.Y + _FeatureActionsHint.Height);
        phFeatureHints = new Point(x - _FeatureActionsHint.Width, topRight.Y);
      }

      _FeatureActionsHint.Location = phFeatureHints;
      _FrmShortcutsHint.Location = phShortcutHints;
    }

    /// <summary>
    /// Returns where the shortcuts form starts its slide: its final spot from SetHintsLocation,
    /// moved one senderForm height up when inverted, otherwise down. With the numbers above and a
    /// sender 100 high, that is (700,100) or (700,380).
    /// </summary>
    private Point GetStartSlideLocation(Form senderForm, Point topRight, bool invertSlide) {
      var shHintPointTemp = Point.Empty;
      var initLocationPoint = Point.Empty;
      var x = topRight.X;

      if (invertSlide) {
        shHintPointTemp = new Point(x - _FrmShortcutsHint.Width, topRight.Y);
        initLocationPoint = new Point(shHintPointTemp.X, shHintPointTemp.Y - senderForm.Height);
      }
      else {
        shHintPointTemp = new Point(x - _FrmShortcutsHint.Width, topRight.Y + _FeatureActionsHint.Height);
        initLocationPoint = new Point(shHintPointTemp.X, shHintPointTemp.Y + senderForm.Height);
      }

      return initLocationPoint;
    }

    /// <summary>
    /// Re-lays out whichever of the two hints exist. It stops quietly if neither exists, if the
    /// total size is empty, or if no location comes back (Point.Empty).
    /// </summary>
    private void UpdateHintsPosition() {
      // Change Form Location
      if ((_FeatureActionsHint == null) && (_FrmShortcutsHint == null))
        return;

      var totBounds = this.GetTotalBounds(_FeatureActionsHint, _FrmShortcutsHint);
      if (totBounds == Rectangle.Empty)
        return;

      var invertSlide = false;
      var shHintPoint = FrmShortcutsHint.CalculateLocation(totBounds, out invertSlide);
      if (shHintPoint == Point.Empty)
        return;

      if ((_FeatureActionsHint != null) && (_FrmShortcutsHint != null)) {
        // The calculated point is used as the block's top-left, so adding the widest width gives
        // the top-right corner that SetHintsLocation expects.
        var point = new Point(shHintPoint.X + totBounds.Width, shHintPoint.Y);
        this.SetHintsLocation(point, invertSlide);
      }
      else if (_FeatureActionsHint != null) {
        _FeatureActionsHint.Location = shHintPoint;
      }
      else {
        _FrmShortcutsHint.Location = shHintPoint;
      }
    }

    /// <summary>
    /// Keeps the feature hint right-aligned with the shortcuts form on each slide step: below it
    /// while disappearing, above it otherwise. For a shortcuts form at (700,300) sized 300x100 and
    /// a 250x80 feature hint, this gives (750,400) on disappear and (750,220) otherwise.
    /// </summary>
    private void FrmShortcutsHint_SlideStepDone(object sender, SlideStepDoneEventArgs ea) {
      if (_FeatureActionsHint == null)
        return;

      var senderForm = sender as Form;
      if (senderForm == null)
        return;

      var newLocation = Point.Empty;
      if (ea.SlideType == SlideType.Disappear) {
        var lStart = senderForm.Location;
        newLocation = new Point(lStart.X + senderForm.Width - _FeatureActionsHint.Width, senderForm.Location.Y + senderForm.Height);
      }
      else {
        var lStart = senderForm.Location;
        newLocation = new Point(lStart.X + senderForm.Width - _FeatureActionsHint.Width, senderForm.Location.Y - _FeatureActionsHint.Height);
      }

      // Skipping an equal location avoids setting Location again on steps where nothing moved.
      if (_FeatureActionsHint.Location != newLocation)
        _FeatureActionsHint.Location = newLocation;
    }

    /// <summary>
    /// Answers the shortcuts form's location request with the slide start point and direction, and
    /// marks the event handled. The event stays unhandled when there is no feature hint or no
    /// location.
    /// </summary>
    private void FrmShortcutsHint_LocationInternalChanged(object sender, GetLocationEventArgs ea) {
      var senderForm = sender as Form;
      if ((senderForm == null) || (_FeatureActionsHint == null))
        return;

      var totBounds = this.GetTotalBounds(_FeatureActionsHint, _FrmShortcutsHint);
      if (totBounds == Rectangle.Empty)
        return;

      var invertSlide = false;
      var location = FrmShortcutsHint.CalculateLocation(totBounds, out invertSlide);
      if (location == Point.Empty)
        return;

      var point = new Point(location.X + totBounds.Width, location.Y);
      ea.Location = GetStartSlideLocation(senderForm, point, invertSlide);
      ea.InvertSlide = invertSlide;
      ea.Handled = true;
    }

    /// <summary>
    /// Builds a size-only rectangle at the origin whose height is the sum and width the maximum of
    /// the non-null forms, so 300x100 and 250x80 give 300x180. If the forms are all null or none
    /// are given, the result equals Rectangle.Empty, which callers treat as nothing to place.
    /// </summary>
    private Rectangle GetTotalBounds(params Form[] forms) {
      var totBounds = Rectangle.Empty;
      if ((forms == null) || (forms.Length < 1))
        return totBounds;

      var totalHeight = 0;
      var totalWidth = 0;
      for (var i = 0; i < forms.Length; i++) {
        if (forms[i] == null)
          continue;

        totalHeight += forms[i].Height;
        if (totalWidth < forms[i].Width)
          totalWidth = forms[i].Width;
      }

      totBounds.Height = totalHeight;
      totBounds.Width = totalWidth;
      return totBounds;
    }
    #endregion

    #region Make Available to DesignTime
    internal void SetHiddenShortcutsHint(ShortcutsHint hint) {
      _HiddenShortcutsHint = hint;
    }
    #endregion

    #region Properties
    protected internal override string Name {
      get { return "Hinting"; }
    }

    internal static IHintingEngine Engine {
      // If no engine is set, asks the loader to demand the Hinting service and logs if that
      // reports an error. The returned value can still be null.
      get {
        if (_Engine == null) {
          DemandResult result = SolriNex.LoaderEngine.DemandService("Hinting");
          if ((result & DemandResult.ErrorOccured) == DemandResult.ErrorOccured)
            Log.SendErrorWithStackTrace("Attempt to demand HintingServices has failed.");
        }
        return _Engine;
      }
      set {
        // Assigning a non-null value over a non-null engine throws. Null can always be assigned,
        // which allows a reset.
        if (_Engine != null && value != null)
          throw new InvalidOperationException("HintingServices.Engine is already set.");
        else
          _Engine = value;
      }
    }
    #endregion
    #region IHintingEngine Members

    /// <summary>
    /// Raises GetAvailableShortcuts with an empty collection and returns whatever the event args
    /// hold after the handlers have run.
    /// </summary>
    public ShortcutsHintRows GetAvailableShortcuts() {
      ShortcutsHintRows results = new ShortcutsHintRows();
      GetAvailableShortcutsEventArgs ea = new GetAvailableShortcutsEventArgs(results);
      EventNexus.OnGetAvailableShortcuts(ea);
      return ea.AvailableShortcuts;
    }

    public void HideShortcutsHint(bool slideDown) {
      HideShortcutsHint(null, slideDown);
    }

    public void HideShortcutsHint(ShortcutsHint shortcutsHint) {
      HideShortcutsHint(shortcutsHint, false);
    }

    /// <summary>
    /// A null shortcutsHint hides whatever is shown; a non-null one must match the current form, or
    /// nothing happens. The field is cleared before UpdateHintsPosition so the feature hint is laid
    /// out alone.
    /// </summary>
    public void HideShortcutsHint(ShortcutsHint shortcutsHint, bool slideDown) {
      if (_FrmShortcutsHint == null)
        return;
      if ((shortcutsHint != null) && (_FrmShortcutsHint.ShortcutsHint != shortcutsHint))
        return;
      if (slideDown)
        _FrmShortcutsHint.SlideDownHide();
      else
        _FrmShortcutsHint.Close();
      _FrmShortcutsHint = null;
      this.UpdateHintsPosition();
      _ShortcutsHintIsVisible = false;
    }

    public void HideShortcutsHint() {
      HideShortcutsHint(false);
    }

    public void HideSolutionProcessHint(SolutionProcessHint hint) {
      if (_FrmSolutionProcessHint == null)
        return;
      if ((hint != null) && (_FrmSolutionProcessHint.Hint != hint))
        return;
      // The finally block clears the reference and the flag even if Hide throws, so the next show
      // starts fresh.
      try {
        _FrmSolutionProcessHint.Hide();
      }
      finally {
        _FrmSolutionProcessHint = null;
        _SolutionProcessHintIsVisible = false;
      }
    }

    public void HideTooltip() {
      if (_FrmTooltipWindow != null) {
        _FrmTooltipWindow.Dispose();
        _FrmTooltipWindow = null;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsHintSuppressed(string storageKey) {
      // Reads the Suppress entry for this key from the Hinting/Shortcuts options storage, with
      // false as the default. The storage is disposed after the read.
      using (DecoupledStorage storage = SolriNex.Options.GetStorage("Hinting", "Shortcuts")) {
        return storage.ReadBoolean("Suppress", storageKey, false);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsHintSuppressed(ShortcutsHint shortcutsHint) {
      return IsHintSuppressed(shortcutsHint.StorageKey);
    }

    /// <summary>
    /// Returns false when no form exists or when the given hint is not the one shown. A null hint
    /// asks about any shortcuts hint.
    /// </summary>
    public bool IsShortcutsHintVisible(ShortcutsHint shortcutsHint) {
      if (_FrmShortcutsHint == null)
        return false;
      if ((shortcutsHint != null) && (_FrmShortcutsHint.ShortcutsHint != shortcutsHint))
        return false;
      return _ShortcutsHintIsVisible;
    }

    public bool IsSolutionProcessHintVisible(SolutionProcessHint hint) {
      if (_FrmSolutionProcessHint == null)
        return false;
      if ((hint != null) && (_FrmSolutionProcessHint.Hint != hint))
        return false;
      return _SolutionProcessHintIsVisible;
    }

    public void RefreshForm() {
      if (_FrmShortcutsHint != null)
        _FrmShortcutsHint.RefreshForm();
    }

    public void RefreshSolutionForm() {
      if (_FrmSolutionProcessHint != null)
        _FrmSolutionProcessHint.Invalidate();
    }

    public bool ShortcutsHintIsFocused {
      get {
        // Compares the foreground window's text to a fixed string, so this is true only for a
        // window with exactly that text.
        HWND foreground = NativeMethods.GetForegroundWindow();
        if (foreground == HWND.Empty)
          return false;
        return foreground.WindowText == "FrmShortcutsHint";
      }
    }

    public void ShowBigFeedback(string message) {
      if (!SolriNex.Hints.Settings.BigFeedbackEnabled)
        return;
      TextView activeView = SolriNex.TextViews.Active;
      if (activeView == null)
        return;
      ShowBigFeedback((HWND)activeView.Handle, message);
    }

    /// <summary>
    /// Only one big feedback popup exists at a time: the previous one is disposed before a new one
    /// is created and shown for hWND.
    /// </summary>
    public void ShowBigFeedback(HWND hWND, string message) {
      if (!SolriNex.Hints.Settings.BigFeedbackEnabled)
        return;
      if (hWND == HWND.Empty)
        return;
      if (_FrmBigFeedback != null)
        _FrmBigFeedback.Dispose();
      _FrmBigFeedback = new FrmBigFeedback();
      _FrmBigFeedback.Text = message;
      _FrmBigFeedback.TargetWindowHandle = hWND;
      _FrmBigFeedback.Show();
    }

    public void ShowShortcutsHint(ShortcutsHint shortcutsHint) {
      if (!Settings.ShortcutsHintsEnabled)
        return;
      ShowShortcutsHint(shortcutsHint, false);
    }

    public void ShowShortcutsHint(ShortcutsHint shortcutsHint, bool forceDisplay) {
      this.ShowShortcutsHint(shortcutsHint, forceDisplay, false);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ShowShortcutsHint(ShortcutsHint shortcutsHint, bool forceDisplay, bool designTime) {
      this.ShowShortcutsHint(shortcutsHint, forceDisplay, designTime, null, null, null, null);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ShowShortcutsHint(ShortcutsHint shortcutsHint, bool forceDisplay, bool designTime, string key, string behavior, string undefinedText, string orText) {
      if (!SolriNex.Hints.Settings.ShortcutsHintsEnabled)
        return;
      if (shortcutsHint == null)
        return;
      if (!forceDisplay && IsHintSuppressed(shortcutsHint))
        return;
      if (!SolriNex.IDE.IsActive)
        return;
      if ((_HiddenShortcutsHint != null) && (_HiddenShortcutsHint == shortcutsHint))
        return;
      _HiddenShortcutsHint = null;
      if (_FrmShortcutsHint != null)
        _FrmShortcutsHint.Close();
      _FrmShortcutsHint = new FrmShortcutsHint();
      _FrmShortcutsHint.ShortcutsHint = shortcutsHint;
      _FrmShortcutsHint.DesignTime = designTime;
      if (undefinedText != null)
        _FrmShortcutsHint.UndefinedText = undefinedText;
      if (orText != null)
        _FrmShortcutsHint.OrText = orText;
      if (key != null)
        _FrmShortcutsHint.Key = key;
      if (behavior != null)
        _FrmShortcutsHint.Behavior = behavior;
      // Handlers are attached before Show, so any location or slide events raised while showing
      // reach this service.
      _FrmShortcutsHint.LocationInternalChanged += new LocationInternalChangedEventHandler(FrmShortcutsHint_LocationInternalChanged);
      _FrmShortcutsHint.SlideStepDone += new SlideStepDoneEventHandler(FrmShortcutsHint_SlideStepDone);
      _FrmShortcutsHint.Show();
      _ShortcutsHintIsVisible = true;
    }

    public void ShowSolutionProcessHint(SolutionProcessHint hint, TextView view) {
      if (hint == null)
        return;
      if (!SolriNex.IDE.IsActive)
        return;
      if (view == null)
        return;
      // Showing the same hint again does nothing; a different hint closes the current form first.
      if ((_FrmSolutionProcessHint != null) && (_FrmSolutionProcessHint.Hint == hint))
        return;
      if (_FrmSolutionProcessHint != null)
        _FrmSolutionProcessHint.Close();
      _FrmSolutionProcessHint = new FrmSolutionProcessHint();
      _FrmSolutionProcessHint.SetHint(hint);
      _FrmSolutionProcessHint.TopMost = true;
      _FrmSolutionProcessHint.Show(view);
      _SolutionProcessHintIsVisible = true;
    }

    public void SuppressFutureShortcutsHintAppearances(ShortcutsHint shortcutsHint) {
      if (shortcutsHint == null)
        return;
      this.SuppressFutureShortcutsHintAppearances(shortcutsHint.StorageKey);
    }

    /// <summary>
    /// Writes true under Suppress for the key, the same entry that IsHintSuppressed reads.
    /// </summary>
    public void SuppressFutureShortcutsHintAppearances(string shortcutsHintStorageKey) {
      using (DecoupledStorage storage = SolriNex.Options.GetStorage("Hinting", "Shortcuts")) {
        storage.WriteBoolean("Suppress", shortcutsHintStorageKey, true);
      }
    }

    /// <summary>
    /// Replaces any current tooltip, then shifts it left so its right edge stays on the screen
    /// under the point. With a screen right edge of 1920, a width of 200 and xPos 1800, xPos
    /// becomes 1720. yPos is never adjusted.
    /// </summary>
    public void ShowTooltip(int xPos, int yPos, string hintText) {
      HideTooltip();
      _FrmTooltipWindow = new FrmTooltipWindow();
      _FrmTooltipWindow.Information = hintText;
      Screen screen = SolriNex.Graphics.GetScreenAt(xPos, yPos);
      if (screen != null) {
        if (xPos + _FrmTooltipWindow.Width > screen.Bounds.Right)
          xPos = screen.Bounds.Right - _FrmTooltipWindow.Width;
      }
      _FrmTooltipWindow.Location = new Point(xPos, yPos);
      _FrmTooltipWindow.Show();
    }

    /// <summary>
    /// The provider is always updated, but the timers restart only when the control changes. Null
    /// stops both timers and hides the tooltip; any other control restarts the show timer with
    /// ToolTipInitialDelay.
    /// </summary>
    public void SetLastTooltipControlUnderMouse(ITooltipProvider iTooltipProvider, Control control) {
      _LastITooltipProvider = iTooltipProvider;
      if (_LastTooltipControlUnderMouse == control)
        return;
      _TooltipHideTimer.Enabled = false;
      _TooltipShowTimer.Enabled = false;
      _LastTooltipControlUnderMouse = control;
      if (_LastTooltipControlUnderMouse == null) {
        HideTooltip();
        return;
      }
      _TooltipShowTimer.Interval = SolriNex.Hints.Settings.ToolTipInitialDelay;
      _TooltipShowTimer.Enabled = true;
    }

    /// <summary>
    /// Null hides any feature hint, while a non-null hint must match the current one. The finally
    /// block clears the state even if Hide throws.
    /// </summary>
    public void HideFeatureActionsHint(HintWindowBase hint) {
      if (_FeatureActionsHint == null)
        return;
      if (hint != null && _FeatureActionsHint != hint)
        return;
      try {
        _FeatureActionsHint.Hide();
      }
      finally {
        _FeatureActionsHint = null;
        _FeatureActionsHintIsVisible = false;
      }
    }

    /// <summary>
    /// Hides and drops the current feature hint, stores the new one, then shows it through
    /// ShowWindowAsync.
    /// </summary>
    public void ShowFeatureActionsHint(HintWindowBase hint) {
      if (hint == null || !SolriNex.IDE.IsActive)
        return;

      if (_FeatureActionsHint != null)
        _FeatureActionsHint.Hide();

      this.HideFeatureActionsHint();

      _FeatureActionsHint = hint;
      _FeatureActionsHintIsVisible = true;
      ShowWindowAsync(_FeatureActionsHint);

    }

    /// <summary>
    /// Posts the show to the current synchronization context when one exists, so it runs after the
    /// current message; without a context it runs at once.
    /// </summary>
    private void ShowWindowAsync(HintWindowBase window) {
      if (window == null)
        return;
      System.Threading.SendOrPostCallback callback = (state) => AsincCallBack();
      var context = System.Threading.SynchronizationContext.Current;
      if (context != null)
        context.Post(callback, null);
      else
        callback(null);
    }

    /// <summary>
    /// Checks the field again because the hint may be hidden between posting and running. It shows
    /// the stored hint, not the argument passed to ShowWindowAsync, then re-lays out the stack.
    /// </summary>
    private void AsincCallBack() {
      if (_FeatureActionsHint == null)
        return;

      _FeatureActionsHint.Show();
      this.UpdateHintsPosition();
    }

    public HintSettings Settings {
      // Reads settings from the shared Engine, which may be a different instance from this one.
      get { return Engine.Settings; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShortcutsHintIsUp {
      get { return _FrmShortcutsHint != null; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Use IsShortcutsHintVisible instead.")]
    public bool ShortcutsHintIsVisible {
      get { return ShortcutsHintIsUp && _ShortcutsHintIsVisible; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool SolutionProcessHintVisible {
      get { return _FrmSolutionProcessHint != null && _SolutionProcessHintIsVisible; }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool FeatureActionsHintVisible {
      get { return _FeatureActionsHint != null && _FeatureActionsHintIsVisible; }
    }

    /// <summary>
    /// Returns Rectangle.Empty unless a form exists and is flagged visible.
    /// </summary>
    public Rectangle ShortcutsHintBounds {
      get {
        if (!ShortcutsHintIsUp || !_ShortcutsHintIsVisible)
          return Rectangle.Empty;
        return _FrmShortcutsHint.Bounds;
      }
    }
    #endregion

    #region Event Handlers
    /// <summary>
    /// Output pane updates and IDE window moves both re-lay out the stacked hints.
    /// </summary>
    void EventNexus_OutputWindowPaneUpdated(EnvDTE.OutputWindowPane pane) {
      UpdateHintsPosition();
    }

    void EventNexus_WindowMoved(EnvDTE.Window window, int left, int top, int width, int height) {
      UpdateHintsPosition();
    }
    #endregion

  }
}
