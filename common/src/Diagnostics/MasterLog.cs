using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Diagnostics
{
  /// <summary>
  /// The one log that every LogObject writes to. Entries form a tree: an entry made while a level
  /// is open (Enter, IncreaseLevel) is a child of the entry that opened it. While disabled, nothing
  /// is added. Past MaxItemCount the oldest entries are dropped. With LogToDisk set, each entry is
  /// also appended to LogFileName.
  /// </summary>
  public static class MasterLog
  {
    static readonly object _Lock = new object();
    static readonly LogItemCollection _Items = new LogItemCollection();
    static readonly Stack<LogItem> _Levels = new Stack<LogItem>();
    static int _NextIndex;
    static int _UpdateCount;
    static bool _Enabled = true;
    static int _MaxItemCount = 10000;
    static bool _LogToDisk;
    static string _LogFileName;
    static ImageList _Images;

    /// <summary>
    /// The image names an entry can show; an entry whose image is not here shows none.
    /// </summary>
    static readonly string[] ImageNames = {
      "Info", "Note", "Warning", "Error", "Image", "PlugIn", "Options", "Window", "Assembly", "Class", "Enumeration",
      "Blue", "Cyan", "Green", "Lime", "Magenta", "Red", "Violet", "Yellow", "Clock", "CallStack", "Method",
      "Success", "Failure", "Font", "Gold", "White"
    };

    internal static int GetImageIndex(string image)
    {
      if (image == null)
        return 0;
      return Array.IndexOf(ImageNames, image);
    }

    internal static void Add(LogObject owner, string image, string message, string[] data)
    {
      if (!_Enabled)
        return;
      LogItem item;
      lock (_Lock)
      {
        int parentIndex = _Levels.Count > 0 ? _Levels.Peek().Index : -1;
        item = new LogItem(_NextIndex++, parentIndex, owner.Category, GetImageIndex(image), message, data, DateTime.Now);
        _Items.Add(item);
        while (_MaxItemCount > 0 && _Items.Count > _MaxItemCount)
          _Items.RemoveAt(0);
      }
      if (_LogToDisk && !String.IsNullOrEmpty(_LogFileName))
        AppendToDisk(item);
    }

    static void AppendToDisk(LogItem item)
    {
      try
      {
        string directory = Path.GetDirectoryName(_LogFileName);
        if (!String.IsNullOrEmpty(directory))
          Directory.CreateDirectory(directory);
        File.AppendAllText(_LogFileName, item.ToString() + Environment.NewLine);
      }
      catch (IOException)
      {
        _LogToDisk = false;
      }
      catch (UnauthorizedAccessException)
      {
        _LogToDisk = false;
      }
    }

    internal static void IncreaseLevel()
    {
      lock (_Lock)
      {
        if (_Items.Count > 0)
          _Levels.Push(_Items[_Items.Count - 1]);
      }
    }
    internal static void DecreaseLevel()
    {
      lock (_Lock)
      {
        if (_Levels.Count > 0)
          _Levels.Pop();
      }
    }

    /// <summary>
    /// Holds back list-change notifications until the matching EndUpdate; nested pairs count.
    /// </summary>
    internal static void BeginUpdate()
    {
      lock (_Lock)
      {
        _UpdateCount++;
        _Items.RaiseListChangedEvents = false;
      }
    }
    internal static void EndUpdate()
    {
      bool reset = false;
      lock (_Lock)
      {
        if (_UpdateCount > 0 && --_UpdateCount == 0)
        {
          _Items.RaiseListChangedEvents = true;
          reset = true;
        }
      }
      if (reset)
        _Items.ResetBindings();
    }

    public static void Enable()
    {
      _Enabled = true;
    }
    public static void Disable()
    {
      _Enabled = false;
    }

    public static void SaveToXmlFile(string fileName)
    {
      _Items.SaveToXmlFile(fileName);
    }

    public static LogItemCollection Items
    {
      get { return _Items; }
    }
    public static int MaxItemCount
    {
      get { return _MaxItemCount; }
      set { _MaxItemCount = value; }
    }
    public static bool LogToDisk
    {
      get { return _LogToDisk; }
      set { _LogToDisk = value; }
    }
    public static string LogFileName
    {
      get { return _LogFileName; }
      set { _LogFileName = value; }
    }

    /// <summary>
    /// One 16x16 image for each of ImageNames, in that order: a square in the colour the name
    /// gives, grey where the name is no colour.
    /// </summary>
    public static ImageList Images
    {
      get
      {
        if (_Images == null)
        {
          ImageList images = new ImageList();
          images.ImageSize = new Size(16, 16);
          foreach (string name in ImageNames)
          {
            Color color = Color.FromName(name);
            if (!color.IsKnownColor)
              color = Color.Gray;
            Bitmap bitmap = new Bitmap(16, 16);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Brush brush = new SolidBrush(color))
              graphics.FillRectangle(brush, 3, 3, 10, 10);
            images.Images.Add(name, bitmap);
          }
          _Images = images;
        }
        return _Images;
      }
    }
  }
}
