/*
 * A scrollable WinForms container that draws its own anti-aliased border, either square, with
 * rounded corners, or as a capsule or ellipse. Every paint rebuilds the border path from the
 * current size and the five border settings. Each property setter repaints right away, but only
 * when the value actually changes. Resizing and system color changes also trigger a redraw.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CR_SmartExpressions.Controls
  {
  public class BorderedPanel : ScrollableControl
    {
    private Color _BorderColor;
    private float _BorderTransparency;
    private float _BorderWidth;
    private bool _Rounded;
    private float _RoundRadius;

    public BorderedPanel()
      {
      // Turns on user painting with double buffering so that OnPaint draws the whole control
      // without flicker.
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.DoubleBuffer, true);
      SetStyle(ControlStyles.UserPaint, true);
      // These starting values match the DefaultValue attributes on the properties, so the designer
      // does not serialize unchanged settings.
      _BorderColor = SystemColors.Highlight;
      _BorderTransparency = 0;
      _BorderWidth = 1;
      _Rounded = true;
      _RoundRadius = 5;
      }

    protected override void OnPaint(PaintEventArgs e)
      {
      base.OnPaint(e);

      // Draw the border.
      GraphicsPath path = new GraphicsPath();
      // Insets the path so the pen stroke stays inside the control. With Width 100 and BorderWidth
      // 2, X becomes 1 and the width becomes 97.
      RectangleF newRect = new RectangleF(0, 0, Width, Height);
      float halfBorderWidth = BorderWidth / 2;
      newRect.X += halfBorderWidth;
      newRect.Y += halfBorderWidth;
      newRect.Width -= BorderWidth + halfBorderWidth;
      newRect.Height -= BorderWidth + halfBorderWidth;
      // A radius of zero or less falls back to square corners, as does Rounded being false.
      if (!Rounded || RoundRadius <= 0)
        path.AddRectangle(newRect);
      else if (RoundRadius >= Math.Min(newRect.Width, newRect.Height) / 2)
        {
        // Here the radius reaches at least half the shorter side, so the shorter dimension becomes
        // the arc box size and gives semicircular ends. For a 97×40 rectangle, 40×40 arcs sit at
        // the left and right.
        if (newRect.Width > newRect.Height)
          {
          // Circular ends on the narrow sides.
          float radius = newRect.Height;
          SizeF size = new SizeF(radius, radius);
          RectangleF arc = new RectangleF(newRect.Location, size);
          path.AddArc(arc, 90, 180);
          arc.X = newRect.Right - radius;
          path.AddArc(arc, 270, 180);
          }
        else if (newRect.Width < newRect.Height)
          {
          // Circular ends top and bottom.
          float radius = newRect.Width;
          SizeF size = new SizeF(radius, radius);
          RectangleF arc = new RectangleF(newRect.Location, size);
          path.AddArc(arc, 180, 180);
          arc.Y = newRect.Bottom - radius;
          path.AddArc(arc, 0, 180);
          }
        else
          path.AddEllipse(newRect);
        }
      else
        {
        // Calculate radius and arc size.
        float diameter = RoundRadius * 2;
        SizeF size = new SizeF(diameter, diameter);
        RectangleF arc = new RectangleF(newRect.Location, size);
        // Corners
        path.AddArc(arc, 180, 90);
        arc.X = newRect.Right - diameter;
        path.AddArc(arc, 270, 90);
        arc.Y = newRect.Bottom - diameter;
        path.AddArc(arc, 0, 90);
        arc.X = newRect.Left;
        path.AddArc(arc, 90, 90);
        }

      // Closing the figure joins the last arc back to the first, which fills in the straight edges
      // between the arcs.
      path.CloseFigure();
      // Maps transparency from 0 to 100 onto alpha from 255 down to 0. For example, 50 gives 255 -
      // 127 = 128.
      byte opacity = (byte)(255 - ((int)((BorderTransparency / 100) * 255)));
      Color newBorderColor = Color.FromArgb(opacity, BorderColor);
      using (Pen borderPen = new Pen(newBorderColor, BorderWidth))
      {
        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
        e.Graphics.DrawPath(borderPen, path);
      }
    }

    protected override void OnResize(EventArgs e)
      {
      base.OnResize(e);
      // Invalidate is needed because the border geometry depends on Width and Height.
      Invalidate();
      }

    protected override void OnSystemColorsChanged(EventArgs e)
      {
      base.OnSystemColorsChanged(e);
      // Repaints so that a system-derived border color, such as the default Highlight, is shown
      // with its new value.
      Refresh();
      }

    [DefaultValue(typeof (Color), "Highlight")]
    public Color BorderColor
      {
      get { return _BorderColor; }
      set
        {
        if (_BorderColor == value)
          return;
        _BorderColor = value;
        Refresh();
        }
      }

    [DefaultValue((float)0)]
    public float BorderTransparency
      {
      get { return _BorderTransparency; }
      set
        {
        if (_BorderTransparency == value)
          return;
        // Values above 100 are rejected, and the field keeps its old value.
        if (value > 100)
          throw new ArgumentOutOfRangeException("value", value, "BorderTransparency can only be set to a value between 0 and 100");
        _BorderTransparency = value;
        Refresh();
        }
      }

    [DefaultValue((float)1)]
    public float BorderWidth
      {
      get { return _BorderWidth; }
      set
        {
        if (_BorderWidth == value)
          return;
        _BorderWidth = value;
        Refresh();
        }
      }

    [DefaultValue(true)]
    public bool Rounded
      {
      get { return _Rounded; }
      set
        {
        if (_Rounded == value)
          return;
        _Rounded = value;
        Refresh();
        }
      }

    [DefaultValue((float)5)]
    public float RoundRadius
      {
      get { return _RoundRadius; }
      set
        {
        if (_RoundRadius == value)
          return;
        _RoundRadius = value;
        Refresh();
        }
      }
    }
  }
