/*
 * Returns system or other alias collections for a given language.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IRegExEngine
	{
		AliasCollection GetSystemAliases(string language);
		AliasCollection GetAliases(string language);
	}
}
