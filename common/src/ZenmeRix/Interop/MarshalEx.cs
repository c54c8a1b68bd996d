using System;
using System.Runtime.InteropServices;

namespace DevExpress.ZenmeRix.Interop
{
  public static class MarshalEx
  {
    /// <summary>
    /// The object behind an IUnknown pointer that the caller was handed and owns; the pointer's
    /// reference is released. Null for a null pointer.
    /// </summary>
    public static object GetObjectForIUnknownAndRelease(IntPtr unknown)
    {
      if (unknown == IntPtr.Zero)
        return null;
      try
      {
        return Marshal.GetObjectForIUnknown(unknown);
      }
      finally
      {
        Marshal.Release(unknown);
      }
    }

    public static T GetObjectForIUnknownAndRelease<T>(IntPtr unknown) where T : class
    {
      return GetObjectForIUnknownAndRelease(unknown) as T;
    }
  }
}
