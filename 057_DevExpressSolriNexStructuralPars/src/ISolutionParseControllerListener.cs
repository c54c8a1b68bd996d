/*
 * Listener interface with one argument-less notification method, OnSolutionParsed.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public interface ISolutionParseControllerListener
	{
		void OnSolutionParsed();
	}
}
