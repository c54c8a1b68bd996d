/*
 * Event data for painting one animation cell: it carries the Graphics to draw on and a
 * StopAnimation flag a handler may set. The internal SetValues resets the flag and replaces the
 * Graphics, so one instance can be refilled for each cell.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;

namespace DevExpress.SolriNex.PlugInCore
{
  public class DrawCellEventArgs : EventArgs
  {
    Graphics _Graphics;
    bool _StopAnimation;

    public DrawCellEventArgs()
    {
    }

    internal void SetValues(Graphics graphics)
    {
      _StopAnimation = false;
      _Graphics = graphics;
    }

    public Graphics Graphics
    {
      get { return _Graphics; }
    }

    public bool StopAnimation
    {
      get { return _StopAnimation; }
      set { _StopAnimation = value; }
    }
  }
}
