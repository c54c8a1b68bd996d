/*
 * Declares loading and saving an object's state through a DecoupledStorage.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IStorable
	{
		void Load(DecoupledStorage storage);
		void Save(DecoupledStorage storage);
	}
}
