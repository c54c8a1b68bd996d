/*
 * Non-generic collection of member elements with position lookup and an indexer, and GetEnumerable
 * returning a generic IEnumerable of IElement.
 */
using System.Collections.Generic;
namespace DevExpress.SolriNex.StructuralParser {
    public interface IMemberElementCollection : System.Collections.ICollection {
        int IndexOf(IMemberElement m);
        IMemberElement this[int index] { get; }
        IEnumerable<IElement> GetEnumerable();
    }
}
