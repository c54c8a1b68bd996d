#region #RepeatCount
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Once is the zero value, so a particle with no marker occurs exactly one time.
	/// </summary>
	public enum RepeatCount	// DO NOT USE ENUM VALUES
	{
		Once,		// Like "("
		ZeroOrOnce,	// Xerces: minOccurs="0" maxOccurs="1"	, MS.NET: occurs="optional"	, XML: ?
		ZeroOrMore,	// Xerces: minOccurs="0" maxOccurs="2^63-1": , MS.NET: not exists, XML: *
		OnceOrMore	// Xerces: minOccurs="1" maxOccurs="2^63-1": , MS.NET: not exists, XML: +
	}
}
#endregion
