/*
 * Forward-only token reader with current token, lookahead token and Eof flag.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public interface ITokenReader
	{
		Token CurrentToken { get; }
		Token NextToken { get; }
		bool Eof { get; }
		Token MoveForward();
	}
}
