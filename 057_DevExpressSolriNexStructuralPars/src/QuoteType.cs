/*
 * None is 0, so an unset QuoteType field reads as None.
 */
#region #QuoteType
namespace DevExpress.SolriNex.StructuralParser
{
	public enum QuoteType
	{
		None,
		SingleQuote,
		DoubleQuote
	}
}
#endregion
