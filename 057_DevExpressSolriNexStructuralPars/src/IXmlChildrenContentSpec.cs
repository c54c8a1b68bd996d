/*
 * A content spec whose content is a single content particle, exposed read-only as Source.
 */
#region Usings

using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IXmlChildrenContentSpec
	public interface IXmlChildrenContentSpec : IXmlBaseContentSpec
	{
		IXmlContentParticle Source { get; }
	}
#endregion
}
#endregion
