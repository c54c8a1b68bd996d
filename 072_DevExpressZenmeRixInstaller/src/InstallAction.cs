/*
 * Two values that tell an installer step whether to install or to uninstall.
 */
namespace DevExpress.ZenmeRix.Installer {
	public enum InstallAction {
		Install,
		Uninstall
	}
}
