/*
 * Declares reading an enabled flag given a default value, and saving one.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IEnabledStorage
	{
		bool GetEnabled(bool defaultValue);
		void SaveEnabled(bool value);
	}
}
