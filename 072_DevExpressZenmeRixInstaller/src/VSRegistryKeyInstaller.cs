/*
 * Defines three concrete registry-key installers. Each one loads an embedded XML resource into its
 * document array and registers one or two configurations with AddConfiguration. RunInstaller(true)
 * marks them for discovery by System.Configuration.Install tooling. All three return true for
 * IsZenmeRix, so the sibling-version check in the base class never compares against their
 * related-product lists.
 */
using System.Collections;
using System.Configuration.Install;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
  [System.ComponentModel.RunInstaller(true)]
  public class VS8RegistryKeyInstaller : BaseRegistryKeysInstaller {
    RegistryKeysDocument[] registryKeysDocuments;
    public VS8RegistryKeyInstaller()
      : base() {
      // Loading and parsing the resource happen in the constructor, so any error there surfaces
      // when the installer is created.
      AddConfiguration(new VSConfiguration80());
      ArrayList par = new ArrayList();
      par.Add(RegistryKeysDocument.DeserializeString(ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.ZenmeRix.RegistryKeys.RegistryKeys.ZenmeRix.80.xml")));
      registryKeysDocuments = (RegistryKeysDocument[])par.ToArray(typeof(RegistryKeysDocument));
    }
    protected override RegistryKeysDocument[] RegistryKeysDocuments {
      get { return registryKeysDocuments; }
    }
    /// <summary>
    /// A new array is built on each read; with IsZenmeRix true, the base class does not consult it.
    /// </summary>
    protected override string[] RelatedProducts {
      get {
        return new string[] {
              "SolriNex",
              "SolriNexXpress",
              "Refactor",
              "RefactorAsp",
              "RefactorCpp",
              "RefactorVB"
            };
      }
    }
    protected override bool IsZenmeRix {
      get { return true; }
    }
  }

  [System.ComponentModel.RunInstaller(true)]
  public class VS9RegistryKeyInstaller : BaseRegistryKeysInstaller {
    RegistryKeysDocument[] registryKeysDocuments;
    public VS9RegistryKeyInstaller()
      : base() {
      AddConfiguration(new VSConfiguration90());
      ArrayList par = new ArrayList();
      par.Add(RegistryKeysDocument.DeserializeString(ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.ZenmeRix.RegistryKeys.RegistryKeys.ZenmeRix.90.xml")));
      registryKeysDocuments = (RegistryKeysDocument[])par.ToArray(typeof(RegistryKeysDocument));
    }
    protected override RegistryKeysDocument[] RegistryKeysDocuments {
      get { return registryKeysDocuments; }
    }
    protected override string[] RelatedProducts {
      get {
        return new string[] {
              "SolriNex",
              "SolriNexXpress",
              "Refactor",
              "RefactorAsp",
              "RefactorCpp",
              "RefactorVB"
            };
      }
    }
    protected override bool IsZenmeRix {
      get { return true; }
    }
  }

  [System.ComponentModel.RunInstaller(true)]
  public class CommonRegistryKeyInstaller : BaseRegistryKeysInstaller {
    RegistryKeysDocument[] registryKeysDocuments;
    public CommonRegistryKeyInstaller()
      : base() {
      // Registers both configurations, 90 before 80, unlike the two single-configuration
      // installers above.
      AddConfiguration(new VSConfiguration90());
      AddConfiguration(new VSConfiguration80());
      ArrayList par = new ArrayList();
      par.Add(RegistryKeysDocument.DeserializeString(ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.ZenmeRix.RegistryKeys.RegistryKeys.ZenmeRix.Common.xml")));
      registryKeysDocuments = (RegistryKeysDocument[])par.ToArray(typeof(RegistryKeysDocument));
    }
    protected override RegistryKeysDocument[] RegistryKeysDocuments {
      get { return registryKeysDocuments; }
    }
    protected override string[] RelatedProducts {
      get {
        return new string[] {
              "SolriNex",
              "SolriNexXpress",
              "Refactor",
              "RefactorAsp",
              "RefactorCpp",
              "RefactorVB"
            };
      }
    }
    protected override bool IsZenmeRix {
      get { return true; }
    }
  }
}
