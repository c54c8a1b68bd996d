/*
 * A non-generic ICollection of content particles, adding typed read-only indexing and IndexOf but
 * no add or remove.
 */
#region Usings

using System.Collections;
using DevExpress.SolriNex.Common;

#endregion

#region #NameSpace
namespace DevExpress.SolriNex.StructuralParser
{
#region #IXmlContentParticleCollection
	public interface IXmlContentParticleCollection : ICollection
	{
		int IndexOf(IXmlContentParticle e);
		IXmlContentParticle this[int index] { get; }
	}
#endregion
}
#endregion
