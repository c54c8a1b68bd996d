/*
 * Draws a frame, optionally with arrows, around a source range in a text view. ReorderSelectorSign
 * turns the range into screen points through the view and pads them by the arrow sizes into bounds
 * and a repaint rectangle. It then passes through a chain of static Draw overloads, each filling
 * in a default, until the last one calls the highlighter's box and arrow drawing.
 * ReorderSelectorAppearance keeps colors and a fill opacity in one static instance that every sign
 * reads, and it can load them from or save them to a storage section. SelectorMovedEventArgs
 * carries a move's direction, its old and new ranges, the selector position and a position count.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.PlugInCore {
  /// <summary>
  /// Describes one move of a selected range; handlers read the direction and old range and may
  /// overwrite the new range, position and count.
  /// </summary>
  public class SelectorMovedEventArgs : System.EventArgs {
    private MoveDirection _Direction;
    private SourceRange _OldRange;
    private SourceRange _NewRange;
    private SelectorPosition _SelectorPosition;
    private int _PositionsCount;
    
    public SelectorMovedEventArgs(MoveDirection direction, SourceRange oldRange, SelectorPosition selectorPosition) {
      _Direction = direction;
      _OldRange = oldRange;
      // NewRange starts equal to OldRange, so it reads as unchanged until someone assigns it.
      _NewRange = oldRange;
      _SelectorPosition = selectorPosition;
      // Defaults to a single position; nothing here checks a value assigned later.
      _PositionsCount = 1;
    }

    public MoveDirection Direction {
      get {
        return _Direction;
      }
    }

    public SourceRange OldRange {
      get {
        return _OldRange;
      }
    }

    public SourceRange NewRange {
      get {
        return _NewRange;
      }
      set {
        if (_NewRange == value) {
          return;
        }
        _NewRange = value;
      }
    }

    public SelectorPosition SelectorPosition {
      get {
        return _SelectorPosition;
      }
      set {
        if (_SelectorPosition == value) {
          return;
        }
        _SelectorPosition = value;
      }
    }

    public int PositionsCount {
      get {
        return _PositionsCount;
      }
      set {
        _PositionsCount = value;
      }
    }
  }
  /// <summary>
  /// Colors and opacity for the selector frame, stored as three keys under one "Options" section.
  /// </summary>
  public class ReorderSelectorAppearance {
    private const string STR_Options = "Options";
    private const string STR_SelectorColor = "SelectorColor";
    private const string STR_CheckedSelectorColor = "CheckedSelectorColor";
    private const string STR_FillOpacity = "FillOpacity";
    private const int INT_FillOpacityDefault = 20;

    private static Color COLOR_SelectorColorDefault = Color.FromArgb(73, 161, 235);
    private static Color COLOR_CheckedSelectorColorDefault = Color.Tomato;
   
    private Color _SelectorColor;
    private Color _CheckedSelectorColor;
    private int _FillOpacity;

    public ReorderSelectorAppearance() {
      ResetToDefaults();
    }

    /// <summary>
    /// A null storage keeps the current values, but any key read from a real storage falls back to
    /// the default constant, not to the value currently held.
    /// </summary>
    public void LoadFrom(DecoupledStorage storage) {
      if (storage == null) {
        return;
      }
      _SelectorColor = storage.ReadColor(STR_Options, STR_SelectorColor, COLOR_SelectorColorDefault);
      _CheckedSelectorColor = storage.ReadColor(STR_Options, STR_CheckedSelectorColor, COLOR_CheckedSelectorColorDefault);
      _FillOpacity = storage.ReadInt32(STR_Options, STR_FillOpacity, INT_FillOpacityDefault);
    }

    /// <summary>
    /// Writes the same section and keys that LoadFrom reads, so saving then loading returns the
    /// same values; a null storage is ignored.
    /// </summary>
    public void SaveTo(DecoupledStorage storage) {
      if (storage == null) {
        return;
      }

      storage.WriteColor(STR_Options, STR_SelectorColor, _SelectorColor);
      storage.WriteColor(STR_Options, STR_CheckedSelectorColor, _CheckedSelectorColor);
      storage.WriteInt32(STR_Options, STR_FillOpacity, _FillOpacity);
    }

    /// <summary>
    /// Also run by the constructor, so a new instance always starts from these defaults.
    /// </summary>
    public void ResetToDefaults() {
      _SelectorColor = COLOR_SelectorColorDefault;
      _CheckedSelectorColor = COLOR_CheckedSelectorColorDefault;
      _FillOpacity = INT_FillOpacityDefault;
    }

    public Color SelectorColor {
      get {
        return _SelectorColor;
      }
      set {
        _SelectorColor = value;
      }
    }
    public Color CheckedSelectorColor {
      get {
        return _CheckedSelectorColor;
      }
      set {
        _CheckedSelectorColor = value;
      }
    }
    /// <summary>
    /// Neither the setter nor LoadFrom enforces any range on this value.
    /// </summary>
    public int FillOpacity {
      get {
        return _FillOpacity;
      }
      set {
        _FillOpacity = value;
      }
    }
  }

  /// <summary>
  /// Hidden from editor completion lists, though it remains public and usable.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class ReorderSelectorSign {
    /// <summary>
    /// One appearance shared by every sign; replacing or changing it affects all later draws.
    /// </summary>
    private static ReorderSelectorAppearance _Appearance = new ReorderSelectorAppearance();

    bool _IsChecked;
    bool _ShowArrows;
    SelectorArrowType _SelectorArrowType;
    Point _BoundsStart;
    Point _BoundsEnd;
    Point _SelectionBoundsStart;
    Point _SelectionBoundsEnd;
    Rectangle _RepaintRect;
    SelectorPosition _SelectorPosition;
    int _ViewLineHeight;
    /// <summary>
    /// True only when the last CalculateBounds saw a range whose start and end lie on the same
    /// line.
    /// </summary>
    bool _IsCorrectRect;
    bool _DrawSelectedFrame;

    /// <summary>
    /// Converts the range to view points and pads them into _BoundsStart/_BoundsEnd and
    /// _RepaintRect; a null view leaves all previous values unchanged.
    /// </summary>
    public void CalculateBounds(TextView view, SourceRange range) {
      if (view == null)
        return;
      SourcePoint start = range.Start;
      _SelectionBoundsStart = view.GetPoint(start.Line, start.Offset);
      SourcePoint end = range.End;
      // The end point is moved down one line height so the selection covers the whole last line,
      // not just its top edge.
      _SelectionBoundsEnd = view.GetPoint(end.Line, end.Offset); _SelectionBoundsEnd.Offset(0, view.LineHeight);
      int hstep = TextHighlighter.ArrowHStep + TextHighlighter.ArrowHeight;
      int outc = TextHighlighter.ArrowLineLength / 2;
      int hstep1 = TextHighlighter.ArrowHStep + 6 + TextHighlighter.ArrowHeight;
      int outh = outc + TextHighlighter.ArrowLength;
      // Bezier arrows get only vertical padding of hstep; other arrow types also get outh on both
      // sides, more vertical padding, and an extra ArrowHStep below.
      if (_SelectorArrowType == SelectorArrowType.Bezier) {
        _BoundsStart = new Point(_SelectionBoundsStart.X, _SelectionBoundsStart.Y - hstep);
        _BoundsEnd = new Point(_SelectionBoundsEnd.X, _SelectionBoundsEnd.Y + hstep);
      } else {
        _BoundsStart = new Point(_SelectionBoundsStart.X - outh, _SelectionBoundsStart.Y - hstep1);
        _BoundsEnd = new Point(_SelectionBoundsEnd.X + outh, _SelectionBoundsEnd.Y + TextHighlighter.ArrowHStep + hstep1);
      }
      
      
      _ViewLineHeight = view.LineHeight;
      // For one line the padded bounds are already the repaint area.
      if (start.Line == end.Line) {
        _RepaintRect = new Rectangle(_BoundsStart.X, _BoundsStart.Y, _BoundsEnd.X - _BoundsStart.X, _BoundsEnd.Y - _BoundsStart.Y);
        _IsCorrectRect = true;
      }
      else {
        SourcePoint ptStart1 = new SourcePoint(start.Line, 1);
        SourcePoint ptEnd1 = new SourcePoint(end.Line + 1, Math.Max(view.LengthOfLine(start.Line), view.LengthOfLine(end.Line)));
        Point left1 = view.GetPoint(ptStart1);
        Point right1 = view.GetPoint(ptEnd1);
        if (_SelectorArrowType == SelectorArrowType.Bezier) {
          left1.Offset(0, -hstep);
          right1.Offset(0, hstep);
        }
        else {
          left1.Offset(-outh, -hstep1);
          right1.Offset(outh, hstep1);
        }        
        _RepaintRect = new Rectangle(left1.X, left1.Y, right1.X - left1.X, right1.Y - left1.Y);
        _IsCorrectRect = false;
      }
    }

    public ReorderSelectorSign() {
      Initialize();
    }

    /// <summary>
    /// Resets only the flags and arrow type; computed bounds and the repaint rectangle keep their
    /// values.
    /// </summary>
    public void Initialize() {
      _IsChecked = false;
      _DrawSelectedFrame = true;
      _ShowArrows = true;
      _SelectorArrowType = SelectorArrowType.Bezier;
    }

    /// <summary>
    /// Bounds are computed before the early returns, so RepaintRect stays current even when the
    /// frame is switched off or nothing is drawn.
    /// </summary>
    public void Draw(TextView view, SourceRange range, SelectorPosition selectorPosition) {
      if (view == null)
        return;
      CalculateBounds(view, range);
      _SelectorPosition = selectorPosition;
      if (_RepaintRect.IsEmpty || !_DrawSelectedFrame)
        return;
      // Passes the unpadded selection points; the padding only enlarges the repaint area.
      Draw(view.Graphics, selectorPosition, _SelectorArrowType, _ShowArrows, _IsChecked, _IsCorrectRect, _SelectionBoundsStart, _SelectionBoundsEnd);
    }

    /// <summary>
    /// Convenience overloads fill in defaults step by step: a single-line rectangle, Bezier arrows,
    /// arrows shown, unchecked, gradient on and a transparent fill.
    /// </summary>
    public static void Draw(Graphics gr, SelectorPosition pos, Point left, Point right) {
      Draw(gr, pos, true, left, right);
    }

    public static void Draw(Graphics gr, SelectorPosition pos, bool isCorrectRect, Point left, Point right) {
      Draw(gr, pos, SelectorArrowType.Bezier, true, false, isCorrectRect, left, right);
    }

    public static void Draw(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType, bool showArrows, bool isChecked, bool isCorrectRect, Point left, Point right) {
      Draw(gr, pos, arrowType, true, showArrows, isChecked, isCorrectRect, left, right);
    }

    /// <summary>
    /// Chooses the border color from the shared appearance: the checked color when isChecked is
    /// true, otherwise the normal selector color.
    /// </summary>
    public static void Draw(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType, bool useGradient, bool showArrows, bool isChecked, bool isCorrectRect, Point left, Point right) {
      Color borderColor = _Appearance.SelectorColor;
      if (isChecked) 
        borderColor = _Appearance.CheckedSelectorColor;
      Draw(gr, pos, arrowType, useGradient, showArrows, borderColor, isCorrectRect, left, right);
    }
    public static void Draw(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType, bool useGradient, bool showArrows, Color borderColor, bool isCorrectRect, Point left, Point right) {
      Draw(gr, pos, arrowType, useGradient, showArrows, borderColor, Color.Transparent, isCorrectRect, left, right);
    }
    /// <summary>
    /// The original SmoothingMode is restored in finally, so any change the helpers make does not
    /// carry over to later painting on the same Graphics, even if they throw.
    /// </summary>
    public static void Draw(Graphics gr, SelectorPosition pos, SelectorArrowType arrowType, bool useGradient, bool showArrows, Color borderColor, Color fillColor, bool isCorrectRect, Point left, Point right) {
      SmoothingMode prevMode = gr.SmoothingMode; ;
      try {
        TextHighlighter.DrawSelectionBox(gr, borderColor, fillColor, isCorrectRect, useGradient, left, right);
        if (showArrows)
          TextHighlighter.DrawArrows(gr, pos, arrowType, borderColor, isCorrectRect, left, right);
      }
      finally {
        gr.SmoothingMode = prevMode;
      }
    }

    public bool IsChecked {
      get {
        return _IsChecked;
      }
      set {
        _IsChecked = value;
      }
    }

    public bool DrawSelectedFrame {
      get {
        return _DrawSelectedFrame;
      }
      set {
        _DrawSelectedFrame = value;
      }
    }

    /// <summary>
    /// Assigning a different instance changes the colors for all signs at once.
    /// </summary>
    public static ReorderSelectorAppearance Appearance {
      get {
        return _Appearance;
      }
      set {
        if (_Appearance == value)
          return;
        _Appearance = value;
      }
    }

    public bool ShowArrows {
      get {
        return _ShowArrows;
      }
      set {
        if (_ShowArrows == value)
          return;
        _ShowArrows = value;
      }
    }

    public SelectorArrowType SelectorArrowType {
      get {
        return _SelectorArrowType;
      }
      set {
        if (_SelectorArrowType == value)
          return;
        _SelectorArrowType = value;
      }
    }
    /// <summary>
    /// Empty until CalculateBounds or the instance Draw has run with a non-null view.
    /// </summary>
    public Rectangle RepaintRect {
      get {
        return _RepaintRect;
      }
    }
    public int ArrowLength {
      get { 
        return TextHighlighter.ArrowLength; 
      }
    }
    public static int GradientBorder {
      get {
        return 5;
      }
    }    
  }
}
