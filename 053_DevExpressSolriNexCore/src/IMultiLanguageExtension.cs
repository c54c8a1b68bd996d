/*
 * Answers whether a given language ID string is supported.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IMultiLanguageExtension
	{
		bool IsLanguageSupported(string languageID);
	}
}
