using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Base for objects that let go of resources once: Dispose runs Dispose(true) the first time
  /// only. IsDisposing is true while that runs.
  /// </summary>
  public class DisposableObject : IDisposable
  {
    bool _IsDisposed;
    bool _IsDisposing;

    public void Dispose()
    {
      if (_IsDisposed || _IsDisposing)
        return;
      _IsDisposing = true;
      try
      {
        Dispose(true);
      }
      finally
      {
        _IsDisposing = false;
        _IsDisposed = true;
      }
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    public bool IsDisposed { get { return _IsDisposed; } }
    public bool IsDisposing { get { return _IsDisposing; } }
  }
}
