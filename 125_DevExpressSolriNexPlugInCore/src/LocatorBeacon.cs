/*
 * Animated beacon that draws three concentric ellipses inside its animation frame, shrinking them
 * as PercentRemaining falls until they are too small to draw. Pens are created from the colour and
 * the protected alpha/width values when the animation starts, and disposed when it stops or when
 * the component is disposed; subclasses change those values before starting. The TextView Start
 * overloads validate the line and column, map them to a client point, and use a square frame of
 * side twice the radius centred on it.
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
  public class LocatorBeacon : AnimationFrame
  {
    const int INT_DefaultRadius = 75;

    int INT_MinWidth = 14;
    int INT_MinHeight = 14;

    /// <summary>
    /// Protected so derived beacons can change alpha and pen widths before CreatePens runs at
    /// start.
    /// </summary>
    protected int INT_LeadingAlphaValue = 70;
    protected int INT_AlphaValue = 35;
    protected int INT_TrailingAlphaValue = 20;

    protected int INT_LeadingPenWidth = 3;
    protected int INT_PenWidth = 7;
    protected int INT_TrailingPenWidth = 9;

    protected Pen _LeadingBeaconPen;
    protected Pen _BeaconPen;
    protected Pen _TrailingBeaconPen;
    Color _Color = Color.SlateBlue;
    public LocatorBeacon(System.ComponentModel.IContainer container)
      : base(container)
    {
    }


      public LocatorBeacon()
      {
          
      }

    protected virtual void CreatePens()
    {
      _LeadingBeaconPen = new Pen(Color.FromArgb(INT_LeadingAlphaValue, _Color), INT_LeadingPenWidth);
      _BeaconPen = new Pen(Color.FromArgb(INT_AlphaValue, _Color), INT_PenWidth);
      _TrailingBeaconPen = new Pen(Color.FromArgb(INT_TrailingAlphaValue, _Color), INT_TrailingPenWidth);
    }

    /// <summary>
    /// Null checks and resetting to null make repeated calls harmless, since it runs on both stop
    /// and dispose.
    /// </summary>
    protected virtual void DisposePens()
    {
      if (_LeadingBeaconPen != null)
      {
        _LeadingBeaconPen.Dispose();
        _LeadingBeaconPen = null;
      }

      if (_BeaconPen != null)
      {
        _BeaconPen.Dispose();
        _BeaconPen = null;
      }

      if (_TrailingBeaconPen != null)
      {
        _TrailingBeaconPen.Dispose();
        _TrailingBeaconPen = null;
      }
    }

    protected override void Dispose(bool disposing)
    {
      DisposePens();
      base.Dispose(disposing);
    }

    protected override bool OnDrawCell(Graphics graphics)
    {
      // Example: a 150-pixel frame at PercentRemaining 0.5 gives 75; at 0.09 it gives 13, which is
      // not above the 14-pixel minimum, so the cell returns false.
      int dynamicWidth = (int)(TargetFrame.Width * PercentRemaining);
      int dynamicHeight = (int)(TargetFrame.Height * PercentRemaining);

      if (dynamicHeight <= INT_MinHeight
        || dynamicWidth <= INT_MinWidth)
        return false;

      if (!base.OnDrawCell(graphics))
        return false;

      // Centred on Center and shifted by the frame origin into frame-local coordinates.
      Rectangle drawRect = new Rectangle(Center.X - TargetFrame.X - dynamicWidth / 2, Center.Y - TargetFrame.Y - dynamicHeight / 2, dynamicWidth, dynamicHeight);
      // Insets step by the trailing width 9, then 7 / 2 = 3, then 3 / 2 = 1 with integer division,
      // nesting the ellipses inward.
      drawRect.Inflate(-INT_TrailingPenWidth, -INT_TrailingPenWidth);

      graphics.DrawEllipse(_TrailingBeaconPen, drawRect);

      drawRect.Inflate(-INT_PenWidth / 2, -INT_PenWidth / 2);

      graphics.DrawEllipse(_BeaconPen, drawRect);

      drawRect.Inflate(-INT_LeadingPenWidth / 2, -INT_LeadingPenWidth / 2);
      graphics.DrawEllipse(_LeadingBeaconPen, drawRect);

      return true;
    }

    protected override void OnStarting()
    {
      base.OnStarting();
      CreatePens();
    }

    protected override void OnStopping()
    {
      base.OnStopping();
      DisposePens();
    }

    public void Start(TextView view, int line, int viewColumn, int radius)
    {
      if (view == null)
        throw new ArgumentNullException("view");

      // Line must lie in 1..Lines.Count and the column must be at least 1; otherwise an exception
      // is thrown before anything starts.
      if (line < 1 || line > view.Lines.Count)
        throw new ArgumentOutOfRangeException("line", line, "Line is out of range.");

      if (viewColumn < 1)
        throw new ArgumentOutOfRangeException("viewColumn", viewColumn, "ViewColumn is out of range.");

      Point point;

      // A position the view cannot map starts nothing.
      if (!view.GetPoint(line, viewColumn, out point))
        return;

      // Example: radius 75 at point (200, 100) gives the frame (125, 25, 150, 150).
      int left = point.X - radius;
      int top = point.Y - radius;
      int size = radius * 2;
      Rectangle targetFrame = new Rectangle(left, top, size, size);
      Start(view.Handle, targetFrame);
    }

    public void Start(TextView view, int line, int viewColumn)
    {
      Start(view, line, viewColumn, INT_DefaultRadius);
    }
    [Description("The color of the locator beacon."),
    Category("Appearance")]
    public Color Color
    {
      get { return _Color; }
      set
      {
        if (_Color == value)
          return;

        _Color = value;

        // Pens exist only while active; outside that, the new colour takes effect at the next
        // start.
        if (_Active)
        {
          DisposePens();
          CreatePens();
        }
      }
    }
  }
}
