/*
 * Inserts one line of template text and then the indentation for the next line. The indentation is
 * either spaces up to a given column or a fixed leading string, depending on which constructor
 * built the command.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using System.Text;

namespace VeldeTro {
  [ToolboxItem(false)]
  public class NewLineAlignCommand : TextCommand {
    private int _Column;
    private string _LeadingWhiteSpace;

  	private bool _UseIndent;
    private StringBuilder _IndentBuilder;

    public NewLineAlignCommand(string args, int column) : base(args) {
      _UseIndent = true;
      _Column = column;
      CommandName = "New-line alignment";
    }

    public NewLineAlignCommand(string args, string space) : base(args) {
      _UseIndent = false;
      _LeadingWhiteSpace = space;
      CommandName = "New-line alignment";
    }

    public override void OnExecute(ExecuteTextCommandEventArgs e) {
      if(_IndentBuilder == null) {
        _IndentBuilder = new StringBuilder();
      }

      if(_UseIndent) {
        // Columns count from 1, so column 5 appends 4 spaces and the next line starts under column
        // 5.
        _IndentBuilder.Append(' ', (_Column - 1));
      } else if(_LeadingWhiteSpace != null) {
        _IndentBuilder.Append(_LeadingWhiteSpace);
      }

      e.InsertionPoint.Insert(base.CommandArgs + _IndentBuilder.ToString());
      // Clearing the builder lets the same instance run again without adding to the previous run's
      // indentation.
      _IndentBuilder.Length = 0;
    }

    public string Text {
      get {
        return base.CommandArgs;
      }
    }
  }
}
