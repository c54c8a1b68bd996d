using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Interop
{
  /// <summary>
  /// Base of the objects that receive a COM event source's events: Advise subscribes through
  /// Start, which the source answers with a cookie, and Unadvise (or Dispose) gives the cookie
  /// back through Stop.
  /// </summary>
  public abstract class EventSink : DisposableObject
  {
    uint _Cookie;
    bool _IsAdvised;

    /// <summary>
    /// Subscribes to the source; false when the source refuses or offers no such events.
    /// </summary>
    protected abstract bool Start(out uint cookie);
    protected abstract void Stop(uint cookie);

    public bool Advise()
    {
      if (_IsAdvised)
        return true;
      uint cookie;
      if (!Start(out cookie))
        return false;
      _Cookie = cookie;
      _IsAdvised = true;
      return true;
    }
    public void Unadvise()
    {
      if (!_IsAdvised)
        return;
      _IsAdvised = false;
      Stop(_Cookie);
    }
    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Unadvise();
    }

    public bool IsAdvised { get { return _IsAdvised; } }
  }
}
