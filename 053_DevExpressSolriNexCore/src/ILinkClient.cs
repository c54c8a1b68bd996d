
/*
 * Declares checking a character insert at a position and finding the first invalid character
 * index.
 */
namespace DevExpress.SolriNex.Core
{
	public interface ILinkClient
	{
		bool IsValidInsert(char ch, string text, int position);
		int GetFirstInvaldCharIndex(string text);
	}
}
