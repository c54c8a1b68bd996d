/*
 * Builds an install folder in the temp folder with a copy of the core assembly and one installer
 * file under Setup, then registers it under a version key of the current user. The version tool
 * reads that key for "9.9" and returns the folder's info. The test checks the active flag, that
 * the version matches the core assembly's own version, and that exactly one installer is found.
 */
using System.IO;
using DevExpress.ZenmeRix.VersionTool;
using Microsoft.Win32;
using Xunit;

namespace SolriNex.Tests.VersionTool
{
  public class VersionToolTests
  {
    // The version tool reads a registered version's folder: the core's version and the installers under it.
    [Fact]
    public void AVersionsInfoComesFromItsRegisteredFolder()
    {
      string dir = Path.Combine(Path.GetTempPath(), "zrx-version-tool", "Bin");
      Directory.CreateDirectory(Path.Combine(dir, "Setup"));
      string core = typeof(DevExpress.SolriNex.Core.SolriNex).Assembly.Location;
      // The copy overwrites any copy left by an earlier run, and its version is what the tool
      // reports.
      File.Copy(core, Path.Combine(dir, "DevExpress.SolriNex.Core.dll"), true);
      // The installer file is empty, and it still counts as the single installer found.
      File.WriteAllText(Path.Combine(dir, "Setup", "DevExpress.ZenmeRix.Installer.Product.dll"), "");
      string key = @"Software\DorreNex\SolriNex for VS\9.9";
      using (RegistryKey versionKey = Registry.CurrentUser.CreateSubKey(key))
      {
        versionKey.SetValue("InstallFolder", dir);
        versionKey.SetValue("IsActive", "True");
      }
      try
      {
        ZenmeRixVersionInfo info = new ZenmeRixVersionTool().GetVersionInfo("9.9");
        Assert.True(info.IsActive);
        Assert.Equal(System.Reflection.AssemblyName.GetAssemblyName(core).Version.ToString(), info.Version);
        Assert.Single(info.Installers);
      }
      finally
      {
        // Passing false means no exception is thrown if the key is already gone.
        Registry.CurrentUser.DeleteSubKeyTree(key, false);
      }
    }
  }
}
