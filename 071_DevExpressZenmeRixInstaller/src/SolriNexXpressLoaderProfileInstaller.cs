/*
 * Supplies only the product name required by the loader-profile installer base.
 */
namespace DevExpress.ZenmeRix.Installer {
	using System.ComponentModel;

	[RunInstaller(true)]
	public class SolriNexXpressLoaderProfileInstaller: BaseLoaderProfileInstaller {
		protected override string ProductName {
			get { return "SolriNexXpress"; }
		}
	}
}
