/*
 * Declares a single Launch method taking an untyped automation object.
 */
namespace DevExpress.SolriNex.Core
{
	public interface INewPlugInLauncher
	{
		void Launch(object automationObject);
	}
}
