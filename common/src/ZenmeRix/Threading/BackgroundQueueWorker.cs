using System;
using System.Collections.Generic;
using System.Threading;
using Log = DevExpress.SolriNex.Diagnostics.General.Log;

namespace DevExpress.ZenmeRix.Threading
{
  public class ProcessingStartedEventArgs : EventArgs
  {
  }

  public class ProcessingFinishedEventArgs : EventArgs
  {
  }

  public class ItemProcessedEventArgs<T> : EventArgs
  {
    readonly T _Item;

    public ItemProcessedEventArgs(T item)
    {
      _Item = item;
    }

    public T Item { get { return _Item; } }
  }

  /// <summary>
  /// A queue that a background thread works through, one item at a time, in the order the items
  /// came. The thread starts with the first item; ProcessingStarted is raised when it takes an item
  /// after being idle, ItemProcessed after each item, ProcessingFinished when the queue runs empty,
  /// all on the worker thread. Suspend holds the thread before its next item until Resume.
  /// </summary>
  public abstract class BackgroundQueueWorker<T> : IDisposable
  {
    readonly Queue<T> _Queue = new Queue<T>();
    readonly object _Lock = new object();
    Thread _Thread;
    bool _Working;
    bool _Suspended;
    bool _Stopping;

    public event EventHandler<ProcessingStartedEventArgs> ProcessingStarted;
    public event EventHandler<ProcessingFinishedEventArgs> ProcessingFinished;
    public event EventHandler<ItemProcessedEventArgs<T>> ItemProcessed;

    protected abstract void ProcessItemAsync(T item);

    protected virtual string ThreadName { get { return GetType().Name; } }

    public void Enqueue(T item)
    {
      Enqueue(new T[] { item });
    }

    public void Enqueue(IEnumerable<T> items)
    {
      lock (_Lock)
      {
        foreach (T item in items)
          _Queue.Enqueue(item);
        if (_Thread == null && !_Stopping)
        {
          _Thread = new Thread(Run);
          _Thread.Name = ThreadName;
          _Thread.IsBackground = true;
          _Thread.Start();
        }
        Monitor.PulseAll(_Lock);
      }
    }

    public void Clear()
    {
      lock (_Lock)
        _Queue.Clear();
    }

    public void Suspend()
    {
      lock (_Lock)
        _Suspended = true;
    }

    public void Resume()
    {
      lock (_Lock)
      {
        _Suspended = false;
        Monitor.PulseAll(_Lock);
      }
    }

    /// <summary>
    /// Stops the thread; an item in the middle of its work is cut off.
    /// </summary>
    public void Abort()
    {
      Thread thread;
      lock (_Lock)
      {
        _Stopping = true;
        thread = _Thread;
        _Thread = null;
        Monitor.PulseAll(_Lock);
      }
      if (thread != null && thread != Thread.CurrentThread && !thread.Join(100))
        thread.Abort();
    }

    public void Dispose()
    {
      Abort();
    }

    public int RemainingItems
    {
      get
      {
        lock (_Lock)
          return _Queue.Count;
      }
    }

    public bool IsWorking { get { return _Working; } }

    void Run()
    {
      for (;;)
      {
        T item;
        bool started = false;
        lock (_Lock)
        {
          while (!_Stopping && (_Suspended || _Queue.Count == 0))
            Monitor.Wait(_Lock);
          if (_Stopping)
            return;
          item = _Queue.Dequeue();
          if (!_Working)
          {
            _Working = true;
            started = true;
          }
        }
        if (started)
          Raise(ProcessingStarted, new ProcessingStartedEventArgs());
        try
        {
          ProcessItemAsync(item);
        }
        catch (ThreadAbortException)
        {
          throw;
        }
        catch (Exception ex)
        {
          Log.SendException(String.Format("{0} failed on an item", ThreadName), ex);
        }
        Raise(ItemProcessed, new ItemProcessedEventArgs<T>(item));
        bool finished = false;
        lock (_Lock)
        {
          if (_Queue.Count == 0)
          {
            _Working = false;
            finished = true;
          }
        }
        if (finished)
          Raise(ProcessingFinished, new ProcessingFinishedEventArgs());
      }
    }

    void Raise<TArgs>(EventHandler<TArgs> handler, TArgs args) where TArgs : EventArgs
    {
      if (handler != null)
        handler(this, args);
    }
  }
}
