/*
 * Draws an animated beacon of four bracket-shaped corners around a source region of a text view.
 * Start converts the four source points to view client coordinates, skips the animation when none
 * is visible, and sizes the animation frame as their bounding box inflated by the travel distance.
 * On each cell, OnDrawCell turns PercentRemaining into a current distance and draws each visible
 * corner three times (trailing, main, leading pens), with the corner offset and arm length scaled
 * by that distance. The pens themselves come from the base LocatorBeacon, using the alpha and
 * width values this class sets in its constructors.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.PlugInCore
{
  public class CornerBeacon : LocatorBeacon
  {
    /// <summary>
    /// Travel distance in pixels used by the Start overload that takes no distance argument.
    /// </summary>
    const int INT_DefaultDistance = 26;

    int _CornerLength = 12;
    int _Distance;

    /// <summary>
    /// Per-pen offsets added to the corner position, so the trailing, main and leading strokes sit
    /// one pixel apart along the corner's direction.
    /// </summary>
    int _TrailAdjust = -3;
    int _MainAdjust = -2;
    int _LeadAdjust = -1;

    /// <summary>
    /// Per-pen reductions of the arm length; each is lowered by the shrink factor in DrawCorner, so
    /// arms grow longer while the corner is far from its point.
    /// </summary>
    int _MainCornerAdjust = 1;
    int _LeadCornerAdjust = 2;
    int _TrailCornerAdjust;
    int _CornerAdjustDivisor = 2;

    TextView _TextView;
    Point _UpperLeft;
    Point _UpperRight;
    Point _LowerRight;
    Point _LowerLeft;

    /// <summary>
    /// Set by CalculateClientPoints from whether the view could map each source point; hidden
    /// corners are skipped in bounds and drawing.
    /// </summary>
    bool _ShowingUpperLeft;
    bool _ShowingUpperRight;
    bool _ShowingLowerRight;
    bool _ShowingLowerLeft;

    public CornerBeacon(System.ComponentModel.IContainer container)
      : base(container)
    {
      InitializePens();
    }


      public CornerBeacon()
      {
          InitializePens();
      }

    /// <summary>
    /// Overwrites the base class's alpha and width values before the base creates its pens, giving
    /// thin one-pixel pens with fading alpha 112, 56 and 28.
    /// </summary>
    void InitializePens()
    {
      INT_LeadingAlphaValue = 112;
      INT_AlphaValue = 56;
      INT_TrailingAlphaValue = 28;
      INT_LeadingPenWidth = 1;
      INT_PenWidth = 1;
      INT_TrailingPenWidth = 1;
    }

    /// <summary>
    /// Widens the running min/max box to include the point, but only when it is visible;
    /// GetTargetRect seeds the box with int.MaxValue and int.MinValue so the first visible point
    /// sets all four edges.
    /// </summary>
    void CalculateBounds(Point point, bool showingPoint, ref int left, ref int top, ref int right, ref int bottom)
    {
      if (!showingPoint)
        return;

      if (point.X < left)
        left = point.X;

      if (point.X > right)
        right = point.X;

      if (point.Y < top)
        top = point.Y;

      if (point.Y > bottom)
        bottom = point.Y;
    }

    void CalculateClientPoints(TextView view, SourcePoint upperLeft, SourcePoint upperRight, SourcePoint lowerRight, SourcePoint lowerLeft)
    {
      // Lower corners are shifted down one line height so the region covers the full height of its
      // bottom line.
      _ShowingUpperLeft = GetPoint(view, upperLeft, out _UpperLeft, false);
      _ShowingUpperRight = GetPoint(view, upperRight, out _UpperRight, false);
      _ShowingLowerRight = GetPoint(view, lowerRight, out _LowerRight, true);
      _ShowingLowerLeft = GetPoint(view, lowerLeft, out _LowerLeft, true);
    }

    void DrawCorner(bool showing, Point point, int xDir, int yDir, Graphics graphics, int distance)
    {
      if (!showing)
        return;

      // Example: with _Distance 26 and current distance 13, shrinkFactor is (26 - 13) / 2 = 6, so
      // the main arm is _CornerLength - (1 - 6), five pixels longer than at rest.
      int shrinkFactor = (_Distance - distance) / _CornerAdjustDivisor;

      // Order matters for overlap: trailing first, then main, then leading on top.
      DrawCorner(graphics, _TrailingBeaconPen, point, xDir, yDir, distance, _TrailAdjust, _TrailCornerAdjust - shrinkFactor);
      DrawCorner(graphics, _BeaconPen, point, xDir, yDir, distance, _MainAdjust, _MainCornerAdjust - shrinkFactor);
      DrawCorner(graphics, _LeadingBeaconPen, point, xDir, yDir, distance, _LeadAdjust, _LeadCornerAdjust - shrinkFactor);

    }

    void DrawCorner(Graphics graphics, Pen pen, Point point, int xDir, int yDir, int distance, int startAdjust, int cornerLengthAdjust)
    {
      int sourceX = point.X;
      int sourceY = point.Y;

      // Offset is distance - _Distance + startAdjust, applied against the corner's direction; with
      // _Distance 26, distance 13 and main adjust -2, an upper-left corner sits 15 pixels left and
      // above its point. Subtracting TargetFrame converts client coordinates to frame-local ones.
      int x = sourceX + xDir * (distance - _Distance + startAdjust) - TargetFrame.X;
      int y = sourceY + yDir * (distance - _Distance + startAdjust) - TargetFrame.Y;
      int lineX = x + xDir * (_CornerLength - cornerLengthAdjust);
      int lineY = y + yDir * (_CornerLength - cornerLengthAdjust);

      graphics.DrawLine(pen, x, y, lineX, y);

      // The vertical arm starts one pixel past the corner so the two arms do not both cover the
      // corner pixel.
      graphics.DrawLine(pen, x, y + yDir, x, lineY);

    }

    bool GetPoint(TextView view, SourcePoint sourcePoint, out Point point, bool moveDown)
    {
      bool result = view.GetPoint(sourcePoint, out point);

      if (moveDown)
        point.Y += view.LineHeight;

      return result;
    }

    Rectangle GetTargetRect()
    {
      int left = int.MaxValue;
      int top = int.MaxValue;
      int right = int.MinValue;
      int bottom = int.MinValue;

      CalculateBounds(_UpperLeft, _ShowingUpperLeft, ref left, ref top, ref right, ref bottom);
      CalculateBounds(_UpperRight, _ShowingUpperRight, ref left, ref top, ref right, ref bottom);
      CalculateBounds(_LowerRight, _ShowingLowerRight, ref left, ref top, ref right, ref bottom);
      CalculateBounds(_LowerLeft, _ShowingLowerLeft, ref left, ref top, ref right, ref bottom);

      return new Rectangle(left, top, right - left, bottom - top);
    }

    /// <summary>
    /// Example: _Distance 26 and PercentRemaining 0.5 give a current distance of 13; at
    /// PercentRemaining 1.0 it is 0 and nothing is drawn for that cell.
    /// </summary>
    protected override bool OnDrawCell(Graphics graphics)
    {
      int currentDistance = (int)Math.Round((double)_Distance * (1.0 - PercentRemaining));

      if (currentDistance <= 0)
        return false;

      // The xDir/yDir signs point each bracket's arms inward along the region's edges: +1,+1 for
      // upper-left, -1,+1 for upper-right, and so on.
      DrawCorner(_ShowingUpperLeft, _UpperLeft, 1, 1, graphics, currentDistance);
      DrawCorner(_ShowingUpperRight, _UpperRight, -1, 1, graphics, currentDistance);
      DrawCorner(_ShowingLowerRight, _LowerRight, -1, -1, graphics, currentDistance);
      DrawCorner(_ShowingLowerLeft, _LowerLeft, 1, -1, graphics, currentDistance);
      return true;
    }

    protected override void RefreshTarget()
    {
      // Depends on Start having stored the view.
      _TextView.SetExplicitFocus();
      base.RefreshTarget();
    }

    public void Start(TextView view, SourcePoint upperLeft, SourcePoint upperRight, SourcePoint lowerRight, SourcePoint lowerLeft)
    {
      Start(view, upperLeft, upperRight, lowerRight, lowerLeft, INT_DefaultDistance);

    }

    public void Start(TextView view, SourcePoint upperLeft, SourcePoint upperRight, SourcePoint lowerRight, SourcePoint lowerLeft, int distance)
    {
      if (view == null)
        throw new ArgumentNullException("view");

      CalculateClientPoints(view, upperLeft, upperRight, lowerRight, lowerLeft);

      // Nothing is started when no corner maps into the view.
      if (!_ShowingUpperLeft && !_ShowingUpperRight && !_ShowingLowerRight && !_ShowingLowerLeft)
        return;

      _Distance = distance;
      // Example: a line height of 16 gives corner arms of 9 pixels.
      _CornerLength = view.LineHeight / 2 + 1;
      _TextView = view;

      Rectangle targetRect = GetTargetRect();
      // Inflating by the full distance keeps the farthest corner offset inside the animation
      // frame.
      targetRect.Inflate(distance, distance);
      Start(view.Handle, targetRect);
    }
  }
}
