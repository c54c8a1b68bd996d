using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Diagnostics
{
  /// <summary>
  /// One entry of MasterLog. Index is unique and ParentIndex names the entry it is nested under
  /// (-1 at the top), so a tree bound to the list shows the levels.
  /// </summary>
  public class LogItem
  {
    readonly int _Index;
    readonly int _ParentIndex;
    readonly string _Category;
    readonly int _ImageIndex;
    readonly string _Message;
    readonly string[] _Data;
    readonly DateTime _TimeStamp;

    public LogItem(int index, int parentIndex, string category, int imageIndex, string message, string[] data, DateTime timeStamp)
    {
      _Index = index;
      _ParentIndex = parentIndex;
      _Category = category;
      _ImageIndex = imageIndex;
      _Message = message;
      _Data = data;
      _TimeStamp = timeStamp;
    }

    /// <summary>
    /// Entries have no viewer of their own: the log window shows Data in its default viewer.
    /// </summary>
    public Control GetViewer()
    {
      return null;
    }

    public override string ToString()
    {
      string text = String.Format("{0:HH:mm:ss.fffffff} [{1}] {2}", _TimeStamp, _Category, _Message);
      if (_Data != null && _Data.Length > 0)
        text += Environment.NewLine + "    " + String.Join(Environment.NewLine + "    ", _Data);
      return text;
    }

    public int Index { get { return _Index; } }
    public int ParentIndex { get { return _ParentIndex; } }
    public string Category { get { return _Category; } }
    public int ImageIndex { get { return _ImageIndex; } }
    public string Message { get { return _Message; } }
    public string[] Data { get { return _Data; } }
    public bool HasData { get { return _Data != null && _Data.Length > 0; } }
    public DateTime TimeStamp { get { return _TimeStamp; } }
  }
}
