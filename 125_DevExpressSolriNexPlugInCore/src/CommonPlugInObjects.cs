/*
 * Describes filled, outlined polygons as GDI+ paths and lets a group of them be moved, recolored,
 * measured and drawn together. A Shape builds one closed GraphicsPath, either from points or from
 * flat x,y integer pairs, and owns that path until it is disposed. Its transform changes the path
 * in place, so moves accumulate. ShapeCollection keeps shapes in an untyped inner list and
 * forwards transforms, drawing and color changes to each one in list order. Its MoveTo keeps a
 * last position, so each call translates by the difference from the previous target rather than to
 * an absolute spot.
 */
#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

#pragma warning restore 1591
#pragma warning disable 1591

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;

namespace DevExpress.SolriNex.PlugInCore {
  /// <summary>
  /// Constructors that take no colors use a CadetBlue fill and a DarkBlue border.
  /// </summary>
  public class Shape : DisposableObject {
    private Color _FillColor;
    private Color _BorderColor;
    /// <summary>
    /// Owned by the shape: it is replaced only through CreatePath and released by DisposePath.
    /// After disposal it is null, so Transform, Draw and GetBounds must not be called.
    /// </summary>
    private GraphicsPath _Path;

    private void CreatePath(params PointF[] points) {
      // The constructor expects at least three points in order to initiate the shape's outline.

      // ASSERT: The function CreatePath has been given at least three points.
      if (points.Length < 3)
        throw new ArgumentException("At least three points must be specified in the Shape constructor.");

      // Point types follow GDI+ PathPointType: 0 starts the figure and 1 draws a line to the
      // point. The last point also adds 128 (close subpath), which joins the outline back to the
      // first point. For three points the array is {0, 1, 129}.
      byte[] types = new byte[points.Length];
      for (int i = 0; i < points.Length; i++) {
        if (i == 0) {
          types[i] = 0;
        } else if (i == points.Length - 1) {
          types[i] = 128 + 1;
        } else {
          types[i] = 1;
        }
      }
      // Releases any earlier path before the new one takes its place, so a rebuilt shape does not
      // keep the old GDI+ object alive.
      DisposePath();
      _Path = new GraphicsPath(points, types);
    }

    private void CreatePath(params int[] coordinates) {
      // The constructor expects at least three sets of coordinates in order to initiate the shape's outline.

      // ASSERT: The function CreatePath has been given at least six coordinates.
      if (coordinates.Length < 6)
        throw new ArgumentException("At least three coordinate pairs must be specified in the Shape constructor.");

      // ASSERT: The function CreatePath has been given an even number of coordinates-one x and one y for each point.
      if (coordinates.Length % 2 == 1)
        throw new ArgumentException("Coordinates must be in pairs (expecting an even number of coordinate integers) in the Shape constructor.");

      // Pairs are read in order as x then y, so {0, 0, 10, 0, 5, 8} gives the points (0,0), (10,0)
      // and (5,8). The even-length check above means the loop fills every slot exactly once.
      PointF[] points = new PointF[coordinates.Length / 2];
      int i = 0;
      int j = 0;

      while (i < coordinates.Length - 1) {
        points[j] = new PointF(coordinates[i], coordinates[i + 1]);
        i += 2;
        j++;
      }
      CreatePath(points);
    }

    private void DisposePath() {
      if (_Path != null) {
        _Path.Dispose();
        _Path = null;
      }
    }

    public Shape(Color fillColor, Color borderColor, params PointF[] points) {
      CreatePath(points); // assert: A Shape must have at least three points.

      _FillColor = fillColor;
      _BorderColor = borderColor;
    }

    public Shape(params PointF[] points) {
      CreatePath(points); // assert: A Shape must have at least three points.

      _FillColor = Color.CadetBlue;
      _BorderColor = Color.DarkBlue;
    }

    public Shape(params int[] coordinates) {
      CreatePath(coordinates); // assert: A Shape must have at least three sets of coordinates.

      _FillColor = Color.CadetBlue;
      _BorderColor = Color.DarkBlue;
    }

    public Shape(Color fillColor, Color borderColor, params int[] coordinates) {
      CreatePath(coordinates); // assert: A Shape must have at least three sets of coordinates.

      _FillColor = fillColor;
      _BorderColor = borderColor;
    }

    protected override void Dispose(bool disposing) {
      DisposePath();
    }

    /// <summary>
    /// Applies the matrix to the stored points themselves, so successive calls compound. No
    /// original outline is kept to return to.
    /// </summary>
    public void Transform(Matrix matrix) {
      _Path.Transform(matrix);
    }

    /// <summary>
    /// The fill is painted before the border so the border line stays visible on top. The brush and
    /// pen are created for each call and disposed right away.
    /// </summary>
    public void Draw(Graphics graphics) {
      using (Brush fillBrush = new SolidBrush(_FillColor))
        graphics.FillPath(fillBrush, _Path);
      using (Pen borderPen = new Pen(_BorderColor))
        graphics.DrawPath(borderPen, _Path);
    }

    public RectangleF GetBounds() {
      return _Path.GetBounds();
    }
    public Color FillColor
    {
        get { return _FillColor; }
        set
        {
          if (_FillColor == value)
            return;
          _FillColor = value;
        }
    }
    public Color BorderColor
    {
        get { return _BorderColor; }
        set
        {
          if (_BorderColor == value)
            return;
          _BorderColor = value;
        }
    }
  }

  /// <summary>
  /// Owns its shapes: Dispose and the finalizer dispose every shape that is not yet disposed.
  /// Remove only drops the reference, so disposing a removed shape is left to the caller.
  /// </summary>
  public class ShapeCollection : CollectionBase, IDisposable {
    /// <summary>
    /// Holds the last position passed to MoveTo or set through StartPosition; both start at (0,0).
    /// </summary>
    float _LastX;
    float _LastY;

    ~ShapeCollection() {
      Dispose(false);
    }

    private void Dispose(bool disposing) {
      for (int i = 0; i < Count; i++) {
        if (!this[i].IsDisposed)
          this[i].Dispose();
      }
      Clear();
    }
    public Shape this[int aIndex] {
      get { return (Shape)InnerList[aIndex]; }
    }
    public int Add(Shape aShape) {
      return InnerList.Add(aShape);
    }
    public void Insert(int index, Shape aShape) {
      InnerList.Insert(index, aShape);
    }
    public void Remove(Shape aShape) {
      InnerList.Remove(aShape);
    }
    /// <summary>
    /// Returns the first element equal to the argument by ==, in list order, or null when the shape
    /// is not held.
    /// </summary>
    public Shape Find(Shape aShape) {
      foreach (Shape shape in this) {
        if (shape == aShape)
          return shape;
      }
      return null;
    }
    public bool Contains(Shape aShape) {
      return Find(aShape) != null;
    }

    public void Transform(Matrix matrix) {
      foreach (Shape shape in this)
        shape.Transform(matrix);
    }

    /// <summary>
    /// Moves relative to the previous target. With StartPosition (10,10), MoveTo(15,8) translates
    /// every shape by (5,-2) and records (15,8) for the next call.
    /// </summary>
    public void MoveTo(float x, float y) {
      float dx = x - _LastX;
      float dy = y - _LastY;
      _LastX = x;
      _LastY = y;
      Matrix matrix = new Matrix();
      matrix.Translate(dx, dy);
      Transform(matrix);
    }

    public void Draw(Graphics graphics) {
      foreach (Shape shape in this)
        shape.Draw(graphics);
    }

    /// <summary>
    /// Unions the bounds of every shape. The first shape seeds the extremes, so shapes lying wholly
    /// at negative coordinates are not stretched to include the origin. An empty collection returns
    /// a zero-size rectangle at (0,0).
    /// </summary>
    public RectangleF GetBounds() {
      float top = 0;
      float bottom = 0;
      float left = 0;
      float right = 0;
      bool init = true;

      RectangleF shapeBounds;
      foreach (Shape shape in this) {
        shapeBounds = shape.GetBounds();
        if (init) {
          init = false;
          top = shapeBounds.Top;
          bottom = shapeBounds.Bottom;
          left = shapeBounds.Left;
          right = shapeBounds.Right;
        } else {
          top = Math.Min(shapeBounds.Top, top);
          bottom = Math.Max(shapeBounds.Bottom, bottom);
          left = Math.Min(shapeBounds.Left, left);
          right = Math.Max(shapeBounds.Right, right);
        }
      }
      return new RectangleF(left, top, right - left, bottom - top);
    }

    public SizeF GetSize() {
      RectangleF bounds = GetBounds();
      return new SizeF(bounds.Width, bounds.Height);
    }

    /// <summary>
    /// Setting this only changes the reference point for the next MoveTo; no shape is moved.
    /// </summary>
    public PointF StartPosition
    {
        get { return new PointF(_LastX, _LastY); }
        set { _LastX = value.X; _LastY = value.Y; }
    }

    public void SetFillColor(Color fillColor) {
      foreach (Shape shape in this)
        shape.FillColor = fillColor;
    }

    public void SetBorderColor(Color borderColor) {
      foreach (Shape shape in this)
        shape.BorderColor = borderColor;
    }

    /// <summary>
    /// Opacity is clamped to 0..255 and replaces the alpha of the blended color. The blend percent
    /// runs evenly from 0 on the first shape to 100 on the last, so three shapes get 0, 50 and 100,
    /// and a single shape gets 100. Math.Round rounds halves to even, so with nine shapes index 1
    /// gets 12, not 13.
    /// </summary>
    public void SpreadBorderColor(Color startColor, Color stopColor, int opacity) {
      if (opacity < 0) opacity = 0; else if (opacity > 255) opacity = 255;
      for (int index = 0; index < this.Count; index++) {
        byte tintPercent = 0;
        if (this.Count == 1)
          tintPercent = 100;
        else
          tintPercent = (byte)Math.Round((100.0 * index) / (this.Count - 1));
        this[index].BorderColor = Color.FromArgb(opacity, DevExpress.SolriNex.Core.SolriNex.Color.Blend(stopColor, startColor, tintPercent));
      }
    }

    public void SpreadBorderColor(Color startColor, Color stopColor) {
      SpreadBorderColor(startColor, stopColor, 255);
    }

    /// <summary>
    /// Uses the same percent spread and opacity clamp as SpreadBorderColor, applied to the fill
    /// colors.
    /// </summary>
    public void SpreadFillColor(Color startColor, Color stopColor, int opacity) {
      if (opacity < 0) opacity = 0; else if (opacity > 255) opacity = 255;
      for (int index = 0; index < this.Count; index++) {
        byte tintPercent = 0;
        if (this.Count == 1)
          tintPercent = 100;
        else
          tintPercent = (byte)Math.Round((100.0 * index) / (this.Count - 1));
        this[index].FillColor = Color.FromArgb(opacity, DevExpress.SolriNex.Core.SolriNex.Color.Blend(stopColor, startColor, tintPercent));
      }
    }

    public void SpreadFillColor(Color startColor, Color stopColor) {
      SpreadFillColor(startColor, stopColor, 255);
    }

    #region IDisposable Members

    /// <summary>
    /// Disposes the shapes and then suppresses the finalizer, so they are not processed a second
    /// time.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

  }
}
