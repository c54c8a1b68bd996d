using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Tokens in the order they were read from a text.
	/// </summary>
	public class TokenCollection : CollectionBase
	{
		public int Add(Token token)
		{
			return InnerList.Add(token);
		}
		public void Insert(int index, Token token)
		{
			InnerList.Insert(index, token);
		}

		public Token this[int index]
		{
			get { return (Token)InnerList[index]; }
		}
	}
}
