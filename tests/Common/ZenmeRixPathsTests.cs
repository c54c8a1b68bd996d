/*
 * Checks where plug-in folders are found. The install folder and the community folder are written
 * under the current user's registry key that the paths class reads. A new instance is built
 * afterwards, and its plug-in paths are compared with folders under those values. The `finally`
 * block removes both values even when an assertion fails.
 */
using System;
using System.IO;
using DevExpress.SolriNex.Common;
using Microsoft.Win32;
using Xunit;

namespace SolriNex.Tests.Common
{
  public class ZenmeRixPathsTests
  {
    // The loader reads plug-ins from the folders under the install folder the installer records,
    // and from the community folder as it was when the session started.
    [Fact]
    public void PlugInFoldersComeFromTheRecordedInstallFolderAndTheSessionsCommunityFolder()
    {
      // The key path comes from the class itself, so the test writes exactly where the class
      // reads.
      string root = new ZenmeRixPaths().RegistryRoot;
      string install = Path.Combine(Path.GetTempPath(), "zrx-install");
      string community = Path.Combine(Path.GetTempPath(), "zrx-community");
      string moved = Path.Combine(Path.GetTempPath(), "zrx-community-moved");
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(root))
      {
        key.SetValue("InstallFolder", install);
        key.SetValue("CommunityPath", community);
      }
      try
      {
        // Built after both values are written, so it sees them.
        ZenmeRixPaths paths = new ZenmeRixPaths();
        Assert.Equal(Path.Combine(install, "PlugIns"), paths.PlugInsPath);
        Assert.Equal(Path.Combine(install, "System"), paths.SystemPlugInsPath);

        // Only the current community path moves. The session path asserted below keeps the value
        // read at construction.
        paths.SetCommunityPath(moved);
        Assert.Equal(Path.Combine(moved, "PlugIns"), paths.CommunityPlugInsPath);
        Assert.Equal(Path.Combine(community, "PlugIns"), paths.SeanceCommunityPlugInsPath);
      }
      finally
      {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(root))
        {
          // Passing false keeps the delete from throwing if the value is missing, so cleanup runs
          // even if the writes above failed.
          key.DeleteValue("InstallFolder", false);
          key.DeleteValue("CommunityPath", false);
        }
      }
    }
  }
}
