/*
 * Runs one smart-paste test. After preparing the helper and its options, it cuts the selection to
 * the clipboard, moves to the target and executes the SmartPaste command. It then formats and
 * asserts the result, and restores options in a finally block even when an assertion throws.
 */
using DevExpress.SolriNex.Core;
using EnvDTE;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;

namespace DevExpress.ZenmeRix.Testing {
  using SolriNex = DevExpress.SolriNex.Core.SolriNex;
  public abstract class SmartPasteTestFixture : TestFixture {
    public void AssertExecute() {
      AssertExecute(null);
    }
    public void AssertExecute(TestHelper helper) {
      SetUpHelper(helper);
      OnUpdateOptions(helper);
      try {
        SolriNex.Clipboard.Cut();
        MoveToTarget();
        SolriNex.Command.Execute("SmartPaste");
        OnAfterExecute(helper);
        Format();
        AssertResults();
      }
      finally {
        OnRestoreOptions(helper);
      }
    }
  }
}
