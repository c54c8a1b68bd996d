using System.Collections.Generic;

namespace DevExpress.SolriNex.Extensions {
  /// <summary>
  /// One selected line as an inversion leaves it, and whether an inversion rewrote it.
  /// </summary>
  public class SelectionInversionResult {
    public SelectionInversionResult(string line) {
      Line = line;
    }

    public string Line { get; set; }
    public bool Handled { get; set; }
  }

  /// <summary>
  /// The selected lines in order; Clone copies each line, so that an inversion tried on the copy
  /// leaves these as they are.
  /// </summary>
  public class SelectionInversionResultCollection {
    readonly List<SelectionInversionResult> _Items = new List<SelectionInversionResult>();

    public void Add(string line) {
      _Items.Add(new SelectionInversionResult(line));
    }

    public int Count {
      get { return _Items.Count; }
    }

    public SelectionInversionResult this[int index] {
      get { return _Items[index]; }
    }

    /// <summary>
    /// How many lines an inversion rewrote.
    /// </summary>
    public int HandledCount {
      get {
        int count = 0;
        foreach(SelectionInversionResult item in _Items)
          if(item.Handled)
            count++;
        return count;
      }
    }

    public string[] GetLines() {
      return _Items.ConvertAll(item => item.Line).ToArray();
    }

    public SelectionInversionResultCollection Clone() {
      SelectionInversionResultCollection result = new SelectionInversionResultCollection();
      foreach(SelectionInversionResult item in _Items) {
        SelectionInversionResult copy = new SelectionInversionResult(item.Line);
        copy.Handled = item.Handled;
        result._Items.Add(copy);
      }
      return result;
    }
  }
}
