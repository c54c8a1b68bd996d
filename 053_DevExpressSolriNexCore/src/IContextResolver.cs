/*
 * Declares one method that resolves a context string and parameters into a ContextResult.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IContextResolver
	{
		ContextResult Resolve(string context, string parameters);
	}
}
