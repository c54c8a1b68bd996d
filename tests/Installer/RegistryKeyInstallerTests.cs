using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using DevExpress.ZenmeRix.Installer;
using Microsoft.Win32;
using Xunit;

namespace SolriNex.Tests.Installer
{
    public class RegistryKeyInstallerTests
    {
        const string AddinKey = @"Software\Microsoft\VisualStudio\9.0\AddIns\SolriNex";

        // Mono keeps HKLM and HKCR in files under MONO_REGISTRY_PATH, read when a domain first
        // opens the registry: a new domain with the variable set writes only to the temporary folder.
        [Fact]
        public void InstallRegistersTheAddinWithTheIdeAndUninstallRemovesIt() {
            RunInDomain(InstallAndUninstall);
        }

        // The installers whose documents are loaded by manifest name: each writes its keys on install and removes
        // them on uninstall.
        [Fact]
        public void EachDocumentInstallerInstallsAndUninstalls() {
            RunInDomain(InstallAndUninstallEachDocument);
        }

        static void RunInDomain(CrossAppDomainDelegate check) {
            Assert.NotNull(Type.GetType("Mono.Runtime"));
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(root, "registry"));
            AppDomain domain = AppDomain.CreateDomain("Installer", null, AppDomain.CurrentDomain.SetupInformation);
            try {
                domain.SetData("root", root);
                domain.DoCallBack(check);
                string failure = (string)domain.GetData("failure");
                Assert.True(failure == null, failure);
            } finally {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", null);
                Directory.Delete(root, true);
            }
        }

        // xunit's exceptions do not cross domains: a failure comes back as its text.
        static void InstallAndUninstall() {
            try {
                Check((string)AppDomain.CurrentDomain.GetData("root"));
            } catch (Exception e) {
                AppDomain.CurrentDomain.SetData("failure", e.ToString());
            }
        }

        static void InstallAndUninstallEachDocument() {
            try {
                CheckEachDocument((string)AppDomain.CurrentDomain.GetData("root"));
            } catch (Exception e) {
                AppDomain.CurrentDomain.SetData("failure", e.ToString());
            }
        }

        static void CheckEachDocument(string root) {
            Registry.ClassesRoot.CreateSubKey("VisualStudio.DTE.8.0").Close();
            Registry.ClassesRoot.CreateSubKey("VisualStudio.DTE.9.0").Close();
            const string Core = @"Software\DorreNex\SolriNex for VS\9.1";
            Check(new CommonRegistryKeyInstaller(), root, Core, "InstallFolder", root + @"\System\ZenmeRix\Bin");
            Check(new VS8RefactorAspRegistryKeyInstaller(), root, @"Software\Microsoft\VisualStudio\8.0\InstalledProducts\RefactorAsp", "ProductDetails", "RefactorAsp 9.1.4");
            Check(new VS9RefactorAspRegistryKeyInstaller(), root, @"Software\Microsoft\VisualStudio\9.0\InstalledProducts\RefactorAsp", "ProductDetails", "RefactorAsp 9.1.4");
            Check(new CommonRefactorAspRegistryKeyInstaller(), root, Core + @"\InstalledProducts\RefactorAsp", "InstallFolder", root + @"\System\RefactorAsp\Bin");
            Check(new SolriNexGenericInstaller(), root, Core + @"\InstalledProducts\SolriNex", "InstallFolder", root + @"\System\SolriNex\Bin");
            // Mono has no fusion assembly cache: the installer reads its document and logs the cache's failure.
            Run(Run(new SolriNexXpressGacInstaller(), root, true), root, false);
        }

        static System.Configuration.Install.Installer Run(System.Configuration.Install.Installer installer, string root, bool install) {
            installer.Context = new InstallContext(null, new string[] { "InstallDir=" + root, "Version=9.1.4" });
            if (install)
                installer.Install(new Hashtable());
            else
                installer.Uninstall(new Hashtable());
            return installer;
        }

        static void Check(System.Configuration.Install.Installer installer, string root, string keyName, string valueName, string value) {
            Run(installer, root, true);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
                Assert.Equal(value, key.GetValue(valueName));
            Run(installer, root, false);
            Assert.Null(Registry.LocalMachine.OpenSubKey(keyName));
        }

        static void Check(string root) {
            Registry.ClassesRoot.CreateSubKey("VisualStudio.DTE.9.0").Close();  // the IDE 9.0 is there
            // Mono's TransactedInstaller hands nothing on to the installers it holds: the context
            // goes to the installer itself, with the version tool's arguments (no leading slash:
            // Mono's InstallContext would keep it in the name).
            VS9RegistryKeyInstaller installer = new VS9RegistryKeyInstaller();
            installer.Context = new InstallContext(null, new string[] { "InstallDir=" + root, "Version=9.1.4" });
            Hashtable state = new Hashtable();
            installer.Install(state);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(AddinKey)) {
                Assert.Equal(1, key.GetValue("LoadBehavior"));
                Assert.Equal("SolriNex 9.1.4", key.GetValue("Description"));
            }
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\{7EB58660-96F1-49CF-B8AF-F47152B8CE29}\InprocServer32")) {
                Assert.StartsWith(root + @"\System\ZenmeRix\Bin", (string)key.GetValue("CodeBase"));
            }
            installer.Uninstall(state);
            Assert.Null(Registry.LocalMachine.OpenSubKey(AddinKey));
            Assert.Null(Registry.ClassesRoot.OpenSubKey(@"SolriNex\CLSID"));
        }
    }
}
