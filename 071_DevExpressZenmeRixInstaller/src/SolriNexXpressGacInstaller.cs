/*
 * Registers the common configuration and deserializes one GAC document from an embedded XML
 * resource, exposing it through the GacDocuments override.
 */
namespace DevExpress.ZenmeRix.Installer {
	using System.Collections.Generic;
	using System.ComponentModel;

	[RunInstaller(true)]
	public class SolriNexXpressGacInstaller: BaseGacInstaller {
		GacDocument[] gacDocuments;

		public SolriNexXpressGacInstaller() {
			AddConfiguration(new VSConfigurationCommon());

			List<GacDocument> documents = new List<GacDocument>();

			string gacAsString = ResourceUtils.GetResourceFileAsString("DevExpress.ZenmeRix.Installer.SolriNexXpress.Gac.SolriNexXpressGac.xml");
			documents.Add(GacDocument.DeserializeString(gacAsString));

			gacDocuments = documents.ToArray();
		}

		protected override GacDocument[] GacDocuments {
			get { return gacDocuments; }
		}
	}
}
