/*
 * Enumerates replacement modes: none, automatic or manual.
 */
namespace DevExpress.Refactor.Core
{
	public enum ReplaceMethod
	{
		None,
		Automatic,
		Manual
	}
}
