/*
 * Declares a context's display path, context path and settable description.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IContextProvider
	{
		string DisplayPath { get; }
		string ContextPath { get; }
		string Description { get; set; }
	}
}
