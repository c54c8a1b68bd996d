/*
 * Inserts its argument text unchanged at the current insertion point; the engine builds these for
 * plain runs of template text and for unknown command names, after formatting them.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace VeldeTro {
  [ToolboxItem(false)]
  public class TextExpansionCommand : TextCommand {
    public TextExpansionCommand(string args) : base(args) {
      CommandName = "Text Insertion";
    }

    public override void OnExecute(ExecuteTextCommandEventArgs e) {
      e.InsertionPoint.Insert(base.CommandArgs);
    }

    public string Text {
      get {
        return base.CommandArgs;
      }
    }
  }
}
