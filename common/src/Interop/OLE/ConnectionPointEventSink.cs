using System;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Win32;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.SolriNex.Interop.OLE
{
  /// <summary>
  /// An event sink that subscribes through the connection point its subclass finds on the
  /// source (IConnectionPointContainer.FindConnectionPoint for the event interface).
  /// </summary>
  public abstract class ConnectionPointEventSink : EventSink
  {
    IConnectionPoint _ConnectionPoint;

    /// <summary>
    /// The source's connection point for this sink's event interface, or null when it has none.
    /// </summary>
    protected abstract IConnectionPoint GetConnectionPoint();

    protected override bool Start(out uint cookie)
    {
      cookie = 0;
      _ConnectionPoint = GetConnectionPoint();
      if (_ConnectionPoint == null)
        return false;
      _ConnectionPoint.Advise(this, out cookie);
      return true;
    }
    protected override void Stop(uint cookie)
    {
      _ConnectionPoint.Unadvise(cookie);
      _ConnectionPoint = null;
    }
    /// <summary>
    /// FindConnectionPoint with its result as an HRESULT: the IDE's interface reports a missing
    /// connection point as a COMException, whose code comes back here.
    /// </summary>
    protected static int FindConnectionPoint(IConnectionPointContainer container, ref Guid riid, out IConnectionPoint connectionPoint)
    {
      try
      {
        container.FindConnectionPoint(ref riid, out connectionPoint);
        return HRESULT.S_OK;
      }
      catch (COMException e)
      {
        connectionPoint = null;
        return e.ErrorCode;
      }
    }
  }
}
