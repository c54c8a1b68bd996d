using DevExpress.SolriNex.Diagnostics;
using Xunit;
using Log = DevExpress.ZenmeRix.Diagnostics.Shell.Log;

namespace SolriNex.Tests.Common
{
  public class LogTests
  {
    // The message log shows entries made between Enter and Exit nested under the entry Enter made.
    [Fact]
    public void EntriesBetweenEnterAndExitNestUnderTheEnteredOne()
    {
      int first = MasterLog.Items.Count;
      Log.Enter("Loading");
      Log.SendMsg("step");
      Log.Exit();
      Log.SendMsg("done");

      LogItem entered = MasterLog.Items[first];
      Assert.Equal("Shell", entered.Category);
      Assert.Equal(entered.Index, MasterLog.Items[first + 1].ParentIndex);
      Assert.Equal(entered.ParentIndex, MasterLog.Items[first + 2].ParentIndex);
    }
  }
}
