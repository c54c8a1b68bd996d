/*
 * Keyboard picker that marks a source range in a text view with a ReorderSelectorSign and
 * delegates every choice of a new range to event handlers. Left/right moves raise BeforeMove;
 * focus previous/next raise SelectorChanged to pick a new range and position; RefactorTargetMove
 * raises SelectorMoved and then AfterMove. Check, accept and cancel raise Checked, Commited and
 * Canceled, and accept and cancel stop the picker first. Repainting works by invalidating both the
 * sign's previous repaint rectangle and its rectangle for the current range. Start must be given a
 * non-empty range.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Win32;

using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore
{
  public delegate void SelectorMovedEventHandler(object sender, SelectorMovedEventArgs e);

  [ToolboxItem(true)]
  public class ReorderSelector : PickerBase
  {
    /// <summary>
    /// Recorded by RefactorTargetMove and reset to None in OnInit.
    /// </summary>
    private MoveDirection _ActiveMoveDirection;
    private SourceRange _SelectedRange;
    private SelectorPosition _SelectorPosition;
    /// <summary>
    /// Created in OnInit; the ShowArrows and SelectorArrowType accessors fall back to defaults
    /// while it is still null.
    /// </summary>
    private ReorderSelectorSign _Sign;

    private System.ComponentModel.IContainer components = null;

    public ReorderSelector()
    {
      InitializeComponent();
    }

    public ReorderSelector(System.ComponentModel.IContainer container)
    {
      container.Add(this);
      InitializeComponent();
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    /// <summary>
    /// Ignored unless active and visible. The handler's results are written straight into the
    /// fields, so the sign is measured for the old range to get the old rectangle, and Refresh then
    /// measures the new range and invalidates both.
    /// </summary>
    private void ChangeSelector(MoveDirection direction)
    {
      if (!IsActive || !IsVisible)
        return;

      SourceRange oldSelectedRange = _SelectedRange;
      OnChangeSelector(direction, out _SelectedRange, out _SelectorPosition);
      _Sign.CalculateBounds(ActiveView, oldSelectedRange);
      Rectangle r = _Sign.RepaintRect;
      Refresh(r);
    }

    /// <summary>
    /// Raises BeforeMove only; the range itself is not changed here.
    /// </summary>
    private void InitiateMove(MoveDirection direction)
    {
      if (IsVisible && IsActive)
        OnBeforeMove(direction);
    }

    /// <summary>
    /// No-op without an active view or when either end of the range is empty. Both rectangles are
    /// widened by one pixel (10x20 becomes 11x21) so their right and bottom edge pixels, which lie
    /// outside a Rectangle's area, are repainted too.
    /// </summary>
    private void Refresh(Rectangle oldBounds)
    {
      if (ActiveView == null)
        return;
      if (_SelectedRange.Start.IsEmpty || _SelectedRange.End.IsEmpty)
        return;

      _Sign.CalculateBounds(ActiveView, _SelectedRange);
      Rectangle invalRect = _Sign.RepaintRect;
      if (!oldBounds.IsEmpty)
      {
        oldBounds.Width += 1;
        oldBounds.Height += 1;
      }
      if (invalRect != Rectangle.Empty)
      {
        invalRect.Width += 1;
        invalRect.Height += 1;
      }
      if (!oldBounds.IsEmpty)
        ActiveView.Invalidate(oldBounds);
      if (invalRect != Rectangle.Empty)
        ActiveView.Invalidate(invalRect);
    }

    /// <summary>
    /// Each init gets a fresh sign, dropping any bounds from an earlier run.
    /// </summary>
    protected override void OnInit()
    {
      base.OnInit();
      _Sign = new ReorderSelectorSign();
      _ActiveMoveDirection = MoveDirection.None;
    }

    protected override void OnMoveLeft(int steps)
    {
      base.OnMoveLeft(steps);
      InitiateMove(MoveDirection.Back);
    }

    protected override void OnMoveRight(int steps)
    {
      base.OnMoveRight(steps);
      InitiateMove(MoveDirection.Forward);
    }

    protected override void OnFocusPrevious(int steps)
    {
      base.OnFocusPrevious(steps);
      ChangeSelector(MoveDirection.Back);
    }

    protected override void OnFocusNext(int steps)
    {
      base.OnFocusNext(steps);
      ChangeSelector(MoveDirection.Forward);
    }

    EventHandler _Checked = null;
    /// <summary>
    /// Refresh runs only when a Checked handler exists, because the method returns early otherwise.
    /// </summary>
    protected override void OnCheck()
    {
      base.OnCheck();

      if (_Checked == null)
        return;

      EventArgs ea = new EventArgs();
      _Checked(this, ea);
      Refresh();
    }

    EventHandler _Commited = null;
    protected override void OnAccept()
    {
      base.OnAccept();

      // Stopping happens before Commited is raised, so handlers see a stopped picker with no
      // active view.
      Stop();

      if (_Commited == null)
        return;

      EventArgs ea = new EventArgs();
      _Commited(this, ea);
    }

    EventHandler _Canceled = null;
    protected override void OnCancel()
    {
      base.OnCancel();

      Stop();

      if (_Canceled == null)
        return;

      EventArgs ea = new EventArgs();
      _Canceled(this, ea);

    }

    /// <summary>
    /// Order matters: ShowCaret and Refresh both need ActiveView, so the view is cleared last.
    /// </summary>
    protected override void OnStop()
    {
      base.OnStop();
      Deactivate();
      NativeMethods.ShowCaret(ActiveView.Handle);
      Refresh();
      SetActiveView(null);
    }

    SelectorMovedEventHandler _BeforeMove = null;
    protected override void OnPaint(EditorPaintEventArgs ea)
    {
      base.OnPaint(ea);

      _Sign.Draw(ActiveView, _SelectedRange, _SelectorPosition);
    }

    /// <summary>
    /// Handlers receive the direction and current range and position; nothing is read back from the
    /// arguments.
    /// </summary>
    protected void OnBeforeMove(MoveDirection moveDirection)
    {
      if (_BeforeMove != null)
      {
        SelectorMovedEventArgs args = new SelectorMovedEventArgs(moveDirection, _SelectedRange, _SelectorPosition);
        _BeforeMove(this, args);
      }
    }

    SelectorMovedEventHandler _SelectorMoved = null;

    protected virtual void OnMoveSelector(MoveDirection direction, out SourceRange newRange, out SelectorPosition newSelectorPosition)
    {
      OnMoveSelector(direction, 1, out newRange, out newSelectorPosition);
    }

    /// <summary>
    /// Without a SelectorMoved handler the results are SourceRange.Empty and Middle. When
    /// RefactorTargetMove passes the fields as out arguments, _SelectedRange already holds the new
    /// range when the finally block runs. If a handler throws, rightNewRange still equals the old
    /// range, so no refresh happens and the exception propagates.
    /// </summary>
    protected virtual void OnMoveSelector(MoveDirection direction, int positionsCount, out SourceRange newRange, out SelectorPosition newSelectorPosition)
    {
      SourceRange oldNewRange = _SelectedRange;
      SourceRange rightNewRange = _SelectedRange;
      try
      {
        if (_SelectorMoved != null)
        {
          SelectorMovedEventArgs args = new SelectorMovedEventArgs(direction, _SelectedRange, _SelectorPosition);
          args.PositionsCount = positionsCount;
          _SelectorMoved(this, args);
          newRange = args.NewRange;
          newSelectorPosition = args.SelectorPosition;
          rightNewRange = newRange;
        }
        else
        {
          newRange = SourceRange.Empty;
          newSelectorPosition = SelectorPosition.Middle;
        };
      }
      finally
      {
        if (rightNewRange != SourceRange.Empty)
        {
          // Repaints only when the start of the range moved; a change to the end alone is not
          // repainted here.
          if (rightNewRange.Start.Line != oldNewRange.Start.Line || rightNewRange.Start.Offset != oldNewRange.Start.Offset)
            Refresh();
        };
      };
    }

    EventHandler _AfterMove = null;
    protected void OnAfterMove()
    {
      if (_AfterMove != null)
      {
        EventArgs e = new EventArgs();
        _AfterMove(this, e);
      }
    }

    SelectorMovedEventHandler _SelectorChanged = null;
    /// <summary>
    /// Same contract as OnMoveSelector but without repainting; ChangeSelector handles the repaint.
    /// </summary>
    protected virtual void OnChangeSelector(MoveDirection direction, out SourceRange newRange, out SelectorPosition newSelectorPosition)
    {
      if (_SelectorChanged != null)
      {
        SelectorMovedEventArgs args = new SelectorMovedEventArgs(direction, _SelectedRange, _SelectorPosition);
        _SelectorChanged(this, args);
        newRange = args.NewRange;
        newSelectorPosition = args.SelectorPosition;
        return;
      }

      newRange = SourceRange.Empty;
      newSelectorPosition = SelectorPosition.Middle;
    }

    protected override bool SupportsHorizontalMoves
    {
      get { return true; }
    }
    protected override bool SupportsChecks
    {
      get { return true; }
    }

    protected override bool SupportsFocusing
    {
      get { return true; }
    }

    /// <summary>
    /// InternalStart runs before the range is stored, and the first Refresh then draws the sign.
    /// </summary>
    public void Start(TextView view, SourceRange range, SelectorPosition selectorPosition)
    {
      if (range == SourceRange.Empty)
        throw new ArgumentException("range cannot be empty", "range");
      base.InternalStart(view);
      _SelectedRange = range;
      _SelectorPosition = selectorPosition;
      Refresh();
    }

    /// <summary>
    /// An empty range is silently ignored rather than rejected.
    /// </summary>
    public void SetSelectedRange(SourceRange newRange)
    {
      if (newRange == SourceRange.Empty)
        return;
      _SelectedRange = newRange;
      Refresh();
    }

    /// <summary>
    /// The sign's last repaint rectangle serves as the old bounds to invalidate.
    /// </summary>
    public override void Refresh()
    {
      Refresh(_Sign.RepaintRect);
    }

    public void RefactorTargetMove(MoveDirection direction)
    {
      RefactorTargetMove(direction, 1);
    }
    /// <summary>
    /// Ignored unless visible and active; AfterMove is raised even when no handler supplied a new
    /// range.
    /// </summary>
    public void RefactorTargetMove(MoveDirection direction, int positionsCount)
    {
      if (!IsVisible || !IsActive)
        return;

      _ActiveMoveDirection = direction;

      OnMoveSelector(_ActiveMoveDirection, positionsCount, out _SelectedRange, out _SelectorPosition);

      OnAfterMove();
    }
    public event SelectorMovedEventHandler BeforeMove
    {
      add { _BeforeMove += value; }
      remove { _BeforeMove -= value; }
    }
    public event EventHandler AfterMove
    {
      add { _AfterMove += value; }
      remove { _AfterMove -= value; }
    }
    [Browsable(false)]
    public ReorderSelectorSign Sign
    {
      get { return _Sign; }
    }
    [Browsable(true)]
    public static ReorderSelectorAppearance Appearance
    {
      get { return ReorderSelectorSign.Appearance; }
      set
      {
        if (ReorderSelectorSign.Appearance == value)
          return;
        ReorderSelectorSign.Appearance = value;
      }
    }
    [Browsable(true)]
    public bool ShowArrows
    {
      // Reports true and ignores writes until OnInit has created the sign.
      get { return _Sign == null || _Sign.ShowArrows; }
      set
      {
        if (_Sign != null)
          _Sign.ShowArrows = value;
      }
    }
    [Browsable(true)]
    public SelectorArrowType SelectorArrowType
    {
      get
      {
        if (_Sign == null)
          return SelectorArrowType.Direct;
        else
          return _Sign.SelectorArrowType;
      }
      set
      {
        if (_Sign == null)
          return;
        _Sign.SelectorArrowType = value;
      }
    }

    /// <summary>
    /// Unlike SetSelectedRange, this setter accepts an empty range and does not repaint.
    /// </summary>
    [Browsable(false)]
    public SourceRange SelectedRange
    {
      get { return _SelectedRange; }
      set { _SelectedRange = value; }
    }
    [Browsable(false)]
    public SelectorPosition SelectorPosition
    {
      get { return _SelectorPosition; }
      set { _SelectorPosition = value; }
    }
    public event SelectorMovedEventHandler SelectorMoved
    {
      add { _SelectorMoved += value; }
      remove { _SelectorMoved -= value; }
    }
    public event SelectorMovedEventHandler SelectorChanged
    {
      add { _SelectorChanged += value; }
      remove { _SelectorChanged -= value; }
    }

    public event System.EventHandler Checked
    {
      add { _Checked += value; }
      remove { _Checked -= value; }
    }
    public event System.EventHandler Canceled
    {
      add { _Canceled += value; }
      remove { _Canceled -= value; }
    }
    public event System.EventHandler Commited
    {
      add { _Commited += value; }
      remove { _Commited -= value; }
    }
  }

}
