/*
 * Registers the SolriNex product with the generic installer. RunInstaller(true) exposes the class
 * to the installer tools, and the constructor adds the common Visual Studio configuration. The
 * registry keys come from one XML document embedded as a resource.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Installer
{
	[RunInstaller(true)]
	public class SolriNexGenericInstaller : GenericInstallerBase
	{
		public SolriNexGenericInstaller()
		{
			AddConfiguration(new VSConfigurationCommon());
		}
		protected override string ProductName { get { return "SolriNex"; } }
		protected override BaseRegistryKeysInstaller RegistryKeyInstaller
		{
			// Returns a new instance on each read; GenericInstallerBase reads it once per install
			// or uninstall.
			get { return new SolriNexCommonKeyInstaller(); }
		}
		/// <summary>
		/// Installs the registry keys described by the SolriNex XML resource embedded in the
		/// assembly.
		/// </summary>
		class SolriNexCommonKeyInstaller : BaseRegistryKeysInstaller
		{
			private RegistryKeysDocument[] registryKeysDocuments;
			/// <summary>
			/// The embedded resource is read and deserialized here, before GenericInstallerBase
			/// assigns Context.
			/// </summary>
			public SolriNexCommonKeyInstaller() : base()
			{
				AddConfiguration(new VSConfigurationCommon());

				List<RegistryKeysDocument> list = new List<RegistryKeysDocument>();
				list.Add(RegistryKeysDocument.DeserializeString(ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.CommonKeys.CommonKeys.SolriNex.xml")));
				this.registryKeysDocuments = list.ToArray();
			}
			protected override RegistryKeysDocument[] RegistryKeysDocuments { get { return registryKeysDocuments; } }
			protected override string[] RelatedProducts { get { return new string[] { "SolriNex" }; } }
		}
	}
}
