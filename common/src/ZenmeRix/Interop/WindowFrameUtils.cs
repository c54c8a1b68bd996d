using System;
using System.Drawing;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.ZenmeRix.Interop
{
  /// <summary>
  /// How a window frame is shown: hidden, shown on the screen, or shown in the layout without
  /// being on the screen (a tab behind another, or slid away).
  /// </summary>
  public enum FrameMode
  {
    Hide,
    Show,
    ShowWithoutActivation
  }

  /// <summary>
  /// Reads of the host's window frames.
  /// </summary>
  public static class WindowFrameUtils
  {
    /// <summary>
    /// The frame's property as T; default(T) when the frame does not give one of that type.
    /// </summary>
    public static T GetProperty<T>(IVsWindowFrame frame, __VSFPROPID propertyID)
    {
      object value;
      if (frame == null || frame.GetProperty((int)propertyID, out value) < 0 || !(value is T))
        return default(T);
      return (T)value;
    }

    public static FrameMode GetFrameMode(IVsWindowFrame frame)
    {
      if (frame == null || frame.IsVisible() != 0)
        return FrameMode.Hide;
      int onScreen;
      if (frame.IsOnScreen(out onScreen) < 0 || onScreen == 0)
        return FrameMode.ShowWithoutActivation;
      return FrameMode.Show;
    }

    /// <summary>
    /// The frame's width and height; empty when the frame does not tell them.
    /// </summary>
    public static Size GetSize(IVsWindowFrame frame)
    {
      VSSETFRAMEPOS[] position = new VSSETFRAMEPOS[1];
      Guid relativeTo;
      int x, y, width, height;
      if (frame == null || frame.GetFramePos(position, out relativeTo, out x, out y, out width, out height) < 0)
        return Size.Empty;
      return new Size(width, height);
    }
  }
}
