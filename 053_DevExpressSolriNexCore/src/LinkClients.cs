namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Checks what is typed into a linked identifier that names a type.
	/// </summary>
	public interface ITypeLinkClient : ILinkClient
	{
	}

	/// <summary>
	/// Checks what is typed into a linked identifier of plain text.
	/// </summary>
	public interface ITextLinkClient : ILinkClient
	{
	}
}
