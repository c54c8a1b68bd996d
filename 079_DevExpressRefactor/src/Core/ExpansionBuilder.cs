using System;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core
{
  /// <summary>
  /// Gathers the text of an expansion, piece by piece, and expands it (with its text commands)
  /// into a document at a point.
  /// </summary>
  public class ExpansionBuilder
  {
    private readonly StringBuilder _Text = new StringBuilder();

    public void AddText(string text)
    {
      _Text.Append(text);
    }

    public void Expand(TextDocument textDocument, SourcePoint point)
    {
      textDocument.ExpandText(point, _Text.ToString());
    }
  }
}
