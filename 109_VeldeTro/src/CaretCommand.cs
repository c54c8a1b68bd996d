using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Constants;

namespace VeldeTro {
  /// <summary>
  /// «Caret»: once the expansion is in, the caret stands where the command stood, with the text
  /// from «BlockAnchor» to it selected when the expansion holds that command too.
  /// </summary>
  public class CaretCommand : TextCommand {
    public CaretCommand(IContainer container) : base(container) {
      CommandName = Str.TextCommand.Caret;
      ((ISupportInitialize)this).EndInit();
    }

    public override void OnExecute(ExecuteTextCommandEventArgs e) {
      e.StorePosition(Str.TextCommand.Caret);
    }

    protected override void OnAfterExpand(AfterTextExpansionEventArgs e) {
      EditPoint caret = e.GetPosition(Str.TextCommand.Caret);
      if (caret == null)
        return;
      EditPoint anchor = e.GetPosition(Str.TextCommand.BlockAnchor);
      if (anchor == null)
        e.TextView.Caret.MoveTo(caret.ToSourcePoint());
      else
        e.TextView.Selection.Set(anchor.ToSourcePoint(), caret.ToSourcePoint());
    }
  }

  /// <summary>
  /// «BlockAnchor»: where the selection that «Caret» makes starts.
  /// </summary>
  public class BlockAnchorCommand : TextCommand {
    public BlockAnchorCommand(IContainer container) : base(container) {
      CommandName = Str.TextCommand.BlockAnchor;
      ((ISupportInitialize)this).EndInit();
    }

    public override void OnExecute(ExecuteTextCommandEventArgs e) {
      e.StorePosition(Str.TextCommand.BlockAnchor, true);
    }
  }
}
