/*
 * Declares one method that parses a given TextDocument.
 */
namespace DevExpress.SolriNex.Core
{
	public interface IIncrementalParserEngine
	{
		void ParseDocument(TextDocument document);
	}
}
