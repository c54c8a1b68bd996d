using System.Drawing;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio.TextManager.Interop;
using POINT = Microsoft.VisualStudio.OLE.Interop.POINT;

namespace DevExpress.ZenmeRix.Interop
{
  /// <summary>
  /// Calls on the host's text view that give none where the host fails. Lines and columns are
  /// zero-based, as the host counts them.
  /// </summary>
  public static class TextViewUtils
  {
    /// <summary>
    /// The layer the view shows: hidden and collapsed text is already taken out of it.
    /// </summary>
    public static Option<IVsTextLayer> GetTopLayer(IVsTextView view)
    {
      IVsLayeredTextView layeredView = view as IVsLayeredTextView;
      IVsTextLayer layer;
      if (layeredView == null || HResult.Failed(layeredView.GetTopmostLayer(out layer)) || layer == null)
        return Option<IVsTextLayer>.None;
      return Option<IVsTextLayer>.Some(layer);
    }
    public static Option<IVsTextLines> GetBuffer(IVsTextView view)
    {
      IVsTextLines buffer;
      if (view == null || HResult.Failed(view.GetBuffer(out buffer)) || buffer == null)
        return Option<IVsTextLines>.None;
      return Option<IVsTextLines>.Some(buffer);
    }
    /// <summary>
    /// The nearest position in the buffer to the line and column, and the number of virtual
    /// spaces past the end of the line.
    /// </summary>
    public static Option<Tuple<int, int>> GetNearestPosition(IVsTextView view, int line, int column)
    {
      int position;
      int virtualSpaces;
      if (HResult.Failed(view.GetNearestPosition(line, column, out position, out virtualSpaces)))
        return Option<Tuple<int, int>>.None;
      return Option<Tuple<int, int>>.Some(Tuple.New(position, virtualSpaces));
    }
    /// <summary>
    /// The client point of the line and column; none when the text there is hidden or out of range.
    /// </summary>
    public static Option<Point> GetPointOfLineColumn(IVsTextView view, int line, int column)
    {
      POINT[] point = new POINT[1];
      if (HResult.Failed(view.GetPointOfLineColumn(line, column, point)))
        return Option<Point>.None;
      return Option<Point>.Some(new Point(point[0].x, point[0].y));
    }
  }

  /// <summary>
  /// Calls on one layer of a text view (the buffer is the deepest): its lines, and the mapping of
  /// its positions to the buffer's and back.
  /// </summary>
  public static class TextLayerUtils
  {
    public static Option<int> GetLineCount(IVsTextLayer layer)
    {
      int lineCount;
      if (HResult.Failed(layer.GetLineCount(out lineCount)))
        return Option<int>.None;
      return Option<int>.Some(lineCount);
    }
    /// <summary>
    /// The buffer's line and index of the layer's line and index.
    /// </summary>
    public static Option<Tuple<int, int>> LocalLineIndexToBase(IVsTextLayer layer, int line, int index)
    {
      int baseLine;
      int baseIndex;
      if (HResult.Failed(layer.LocalLineIndexToBase(line, index, out baseLine, out baseIndex)))
        return Option<Tuple<int, int>>.None;
      return Option<Tuple<int, int>>.Some(Tuple.New(baseLine, baseIndex));
    }
    /// <summary>
    /// The layer's line and index of a line and index of a deeper layer.
    /// </summary>
    public static Option<Tuple<int, int>> DeeperLayerLineIndexToLocal(IVsTextLayer layer, DeeperLayerLineIndexToLocalFlags flags, IVsTextLayer deeperLayer, int line, int index)
    {
      int localLine;
      int localIndex;
      if (HResult.Failed(layer.DeeperLayerLineIndexToLocal((uint)flags, deeperLayer, line, index, out localLine, out localIndex)))
        return Option<Tuple<int, int>>.None;
      return Option<Tuple<int, int>>.Some(Tuple.New(localLine, localIndex));
    }
    /// <summary>
    /// Whether the buffer's line and index shows in the layer: a hidden position maps to the
    /// layer's stand-in for the hidden text, which maps back to another place of the buffer.
    /// </summary>
    public static bool IsVisibleInLayer(IVsTextLayer layer, int baseLine, int baseIndex)
    {
      int localLine;
      int localIndex;
      if (HResult.Failed(layer.BaseLineIndexToLocal(baseLine, baseIndex, out localLine, out localIndex)))
        return false;
      Option<Tuple<int, int>> back = LocalLineIndexToBase(layer, localLine, localIndex);
      return back.IsSome && back.Value.Value1 == baseLine && back.Value.Value2 == baseIndex;
    }
  }

  public static class TextBufferUtils
  {
    /// <summary>
    /// The end of line that closes the buffer's line (zero-based).
    /// </summary>
    public static Option<EOLTYPE> GetEolType(IVsTextLines buffer, int line)
    {
      if (buffer == null)
        return Option<EOLTYPE>.None;
      LINEDATA[] lineData = new LINEDATA[1];
      if (HResult.Failed(buffer.GetLineData(line, lineData, null)))
        return Option<EOLTYPE>.None;
      EOLTYPE eolType = lineData[0].iEolType;
      buffer.ReleaseLineData(lineData);
      return Option<EOLTYPE>.Some(eolType);
    }
  }
}
