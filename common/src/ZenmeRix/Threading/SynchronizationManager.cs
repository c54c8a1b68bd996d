using System;
using System.Threading;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Threading
{
  /// <summary>
  /// Runs calls on the thread that started it (the host's UI thread) and guards shared state.
  /// Start makes a window handle on the calling thread; Invoke and BeginInvoke marshal through
  /// it, or call directly when already on that thread or when not started.
  /// </summary>
  public static class SynchronizationManager
  {
    static Control _Marshaler;

    public static void Start(object applicationObject)
    {
      if (_Marshaler != null)
        return;
      Control marshaler = new Control();
      // Reading Handle makes the window now, on this thread.
      IntPtr handle = marshaler.Handle;
      _Marshaler = marshaler;
    }

    public static void Stop()
    {
      Control marshaler = _Marshaler;
      _Marshaler = null;
      if (marshaler != null)
        marshaler.Dispose();
    }

    public static object Invoke(Delegate method, params object[] args)
    {
      Control marshaler = _Marshaler;
      if (marshaler == null || !marshaler.InvokeRequired)
        return method.DynamicInvoke(args);
      return marshaler.Invoke(method, args);
    }

    public static void BeginInvoke(Delegate method, params object[] args)
    {
      Control marshaler = _Marshaler;
      if (marshaler == null)
        method.DynamicInvoke(args);
      else
        marshaler.BeginInvoke(method, args);
    }

    public static void Enter(object lockObject)
    {
      Monitor.Enter(lockObject);
    }

    public static void Exit(object lockObject)
    {
      Monitor.Exit(lockObject);
    }
  }
}
