using System.Diagnostics;

namespace DevExpress.ZenmeRix.Win32
{
  /// <summary>
  /// Times a stretch of work on the high-resolution counter; Duration is in seconds and adds up
  /// across Start and Stop until Reset.
  /// </summary>
  public class HighResolutionTimer
  {
    readonly Stopwatch _Stopwatch = new Stopwatch();

    public HighResolutionTimer()
    {
    }
    public HighResolutionTimer(bool start)
    {
      if (start)
        Start();
    }

    public void Start()
    {
      _Stopwatch.Start();
    }
    /// <summary>
    /// Stops the timer and gives the Duration so far.
    /// </summary>
    public double Stop()
    {
      _Stopwatch.Stop();
      return Duration;
    }
    public void Reset()
    {
      _Stopwatch.Reset();
    }

    public double Duration
    {
      get { return _Stopwatch.Elapsed.TotalSeconds; }
    }

    /// <summary>
    /// The Duration, as a log shows it.
    /// </summary>
    public override string ToString()
    {
      return Duration.ToString("0.000") + " s";
    }
  }
}
