using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.Diagnostics
{
  public delegate void LogObjectHandler(LogObject obj);

  /// <summary>
  /// Every LogObject made so far, in the order made; each new one raises LogObjectAdded. Log
  /// channels live as long as the program, so LogObjectRemoved is never raised.
  /// </summary>
  public static class LogObjectManager
  {
    static readonly List<LogObject> _Items = new List<LogObject>();

    public static event LogObjectHandler LogObjectAdded;
    public static event LogObjectHandler LogObjectRemoved;

    internal static void Add(LogObject obj)
    {
      lock (_Items)
        _Items.Add(obj);
      LogObjectHandler handler = LogObjectAdded;
      if (handler != null)
        handler(obj);
    }

    public static LogObject GetItem(int index)
    {
      lock (_Items)
        return _Items[index];
    }

    public static int Count
    {
      get
      {
        lock (_Items)
          return _Items.Count;
      }
    }
  }
}
