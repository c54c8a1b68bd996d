using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.ZenmeRix.Interop
{
  /// <summary>
  /// A source's connection point for one event interface: Advise hooks a sink to it, Unadvise
  /// unhooks the sink again.
  /// </summary>
  public interface IComConnectionPoint
  {
    void Advise(object sink);
    void Unadvise();
  }

  public static class ComUtilities
  {
    /// <summary>
    /// The source's connection point for TEvents; null when the source has none.
    /// </summary>
    public static IComConnectionPoint GetConnectionPoint<TEvents>(object source)
    {
      IConnectionPointContainer container = source as IConnectionPointContainer;
      if (container == null)
        return null;
      Guid riid = typeof(TEvents).GUID;
      IConnectionPoint connectionPoint;
      try
      {
        container.FindConnectionPoint(ref riid, out connectionPoint);
      }
      catch (COMException)
      {
        return null;
      }
      if (connectionPoint == null)
        return null;
      return new ComConnectionPoint(connectionPoint);
    }

    public static bool SupportsConnectionPoint<TEvents>(object source)
    {
      return GetConnectionPoint<TEvents>(source) != null;
    }

    class ComConnectionPoint : IComConnectionPoint
    {
      readonly IConnectionPoint _ConnectionPoint;
      uint _Cookie;
      bool _Advised;

      public ComConnectionPoint(IConnectionPoint connectionPoint)
      {
        _ConnectionPoint = connectionPoint;
      }

      public void Advise(object sink)
      {
        if (_Advised)
          Unadvise();
        _ConnectionPoint.Advise(sink, out _Cookie);
        _Advised = true;
      }

      public void Unadvise()
      {
        if (!_Advised)
          return;
        _Advised = false;
        _ConnectionPoint.Unadvise(_Cookie);
      }
    }
  }

  /// <summary>
  /// The values unmanaged interfaces take for a BOOL.
  /// </summary>
  public static class Unmanaged
  {
    public const int TrueAsInt32 = 1;
  }
}
