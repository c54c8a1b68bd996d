/*
 * Exposes a snippet element's code as one read-only string.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public interface ISnippetCodeElement
	{
		string Code { get; }
	}
}
