namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The link client a language extension uses when no handler provides one: an identifier
	/// takes letters, digits and underscores.
	/// </summary>
	public class DefaultLinkClient : ILinkClient
	{
		public virtual bool IsValidInsert(char ch, string text, int position)
		{
			return char.IsLetterOrDigit(ch) || ch == '_';
		}
		/// <summary>
		/// -1 when every character is valid.
		/// </summary>
		public int GetFirstInvaldCharIndex(string text)
		{
			if (text == null)
				return -1;
			for (int i = 0; i < text.Length; i++)
				if (!IsValidInsert(text[i], text, i))
					return i;
			return -1;
		}
	}

	/// <summary>
	/// A type name also takes the qualifier dots, type argument brackets and commas, array
	/// brackets and spaces.
	/// </summary>
	public class DefaultTypeLinkClient : DefaultLinkClient, ITypeLinkClient
	{
		public override bool IsValidInsert(char ch, string text, int position)
		{
			return base.IsValidInsert(ch, text, position) || ".<>[], ".IndexOf(ch) >= 0;
		}
	}

	/// <summary>
	/// Plain text takes every character but control characters.
	/// </summary>
	public class DefaultTextLinkClient : DefaultLinkClient, ITextLinkClient
	{
		public override bool IsValidInsert(char ch, string text, int position)
		{
			return !char.IsControl(ch);
		}
	}
}
