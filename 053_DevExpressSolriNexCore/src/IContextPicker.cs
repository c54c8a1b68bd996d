/*
 * Declares one method that adds a context provider to a picker.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IContextPicker
	{
		void Add(IContextProvider iContextProvider);
	}
}
