using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// The whole lines of the document's selection, for a SelectionInversionExtension to invert
  /// (Result), and the name of the inversion that did it. A selection that ends at the start of a
  /// line below its first does not take that line.
  /// </summary>
  public class SelectionInversionEventArgs : EventArgs {
    SelectionInversionResultCollection _Result = new SelectionInversionResultCollection();
    string _Name = string.Empty;

    public SelectionInversionEventArgs(TextDocument document) {
      TextSelection selection = document == null ? null : document.Selection;
      if(selection == null)
        return;
      SourceRange range = selection.Range;
      SourcePoint bottom = range.End.Line >= range.Start.Line ? range.End : range.Start;
      int topLine = Math.Min(range.Start.Line, range.End.Line);
      int bottomLine = bottom.Line;
      if(bottomLine > topLine && bottom.Offset == 1)
        bottomLine--;
      for(int line = topLine; line <= bottomLine; line++)
        _Result.Add(document.GetLine(line));
    }

    /// <summary>
    /// Lines given as they are (an options page's sample), none handled.
    /// </summary>
    public SelectionInversionEventArgs(string[] lines) {
      if(lines != null)
        foreach(string line in lines)
          _Result.Add(line);
    }

    public SelectionInversionResultCollection Result {
      get { return _Result; }
      set { _Result = value; }
    }

    public string Name {
      get { return _Name; }
      set { _Name = value; }
    }
  }
}
