using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.ZenmeRix.Interop
{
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
  }
}
