using System.Configuration.Install;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Installer {
  /// <summary>
  /// Merges settings under the "ZenmeRix" product name without merging a base layer.
  /// </summary>
  [RunInstaller(true)]
  public class ZenmeRixSettingsMergeInstaller : BaseSettingMergeInstaller {

    protected override string ProductName {
      get { return "ZenmeRix"; }
    }
    protected override bool NeedMergeBase {
      get { return false; }
    }
  }
}
