/*
 * Concrete registry-key installers, each loading one embedded XML registry document when
 * constructed and naming the products treated as related. The 8.0 and 9.0 classes each pair one
 * configuration with its own document and are marked for installer tooling. The common one
 * registers both configurations, uses a shared document, counts "Refactor" as related, and is not
 * run automatically.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections;
using Microsoft.Win32;

namespace DevExpress.ZenmeRix.Installer {
	[RunInstaller(true)]
	public class VS8RefactorAspRegistryKeyInstaller : BaseRegistryKeysInstaller {
		private RegistryKeysDocument[] registryKeysDocuments;

		/// <summary>
		/// The document is parsed during construction, so a missing or malformed resource makes
		/// creating the installer throw; the list becomes a one-element array.
		/// </summary>
		public VS8RefactorAspRegistryKeyInstaller() {
			AddConfiguration(new VSConfiguration80());
			ArrayList resultCollection = new ArrayList();
			resultCollection.Add(RegistryKeysDocument.DeserializeString(ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.RefactorAsp.RegistryKeys.RegistryKeys.RefactorAsp.80.xml")));
			registryKeysDocuments = (RegistryKeysDocument[])resultCollection.ToArray(typeof(RegistryKeysDocument));
		}

		protected override RegistryKeysDocument[] RegistryKeysDocuments {
			get {
				return registryKeysDocuments;
			}
		}

		/// <summary>
		/// Matched case-sensitively against product names under a sibling version's
		/// InstalledProducts key.
		/// </summary>
		protected override string[] RelatedProducts {
			get {
				return new string[] { "RefactorAsp" };
			}
		}
	}

	[RunInstaller(true)]
	public class VS9RefactorAspRegistryKeyInstaller : BaseRegistryKeysInstaller {
		private RegistryKeysDocument[] registryKeysDocuments;

		public VS9RefactorAspRegistryKeyInstaller() {
			AddConfiguration(new VSConfiguration90());
			ArrayList resultCollection = new ArrayList();
			resultCollection.Add(RegistryKeysDocument.DeserializeString(ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.RefactorAsp.RegistryKeys.RegistryKeys.RefactorAsp.90.xml")));
			registryKeysDocuments = (RegistryKeysDocument[])resultCollection.ToArray(typeof(RegistryKeysDocument));
		}

		protected override RegistryKeysDocument[] RegistryKeysDocuments {
			get {
				return registryKeysDocuments;
			}
		}

		protected override string[] RelatedProducts {
			get {
				return new string[] { "RefactorAsp" };
			}
		}
	}

	[RunInstaller(false)]
	public class CommonRefactorAspRegistryKeyInstaller : BaseRegistryKeysInstaller {
		private RegistryKeysDocument[] registryKeysDocuments;

		public CommonRefactorAspRegistryKeyInstaller() {
			AddConfiguration(new VSConfiguration80());
			AddConfiguration(new VSConfiguration90());
			ArrayList resultCollection = new ArrayList();
			resultCollection.Add(RegistryKeysDocument.DeserializeString(ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.RefactorAsp.RegistryKeys.RegistryKeys.Refactor.Common.xml")));
			registryKeysDocuments = (RegistryKeysDocument[])resultCollection.ToArray(typeof(RegistryKeysDocument));
		}

		protected override RegistryKeysDocument[] RegistryKeysDocuments {
			get {
				return registryKeysDocuments;
			}
		}

		/// <summary>
		/// Unlike the versioned installers, "Refactor" rather than "RefactorAsp" counts as related.
		/// </summary>
		protected override string[] RelatedProducts {
			get {
				return new string[] { "Refactor" };
			}
		}
	}
}
