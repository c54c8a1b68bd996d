/*
 * Non-generic collection of parameter elements with position lookup and an indexer.
 */
using System.Collections;
namespace DevExpress.SolriNex.StructuralParser {
    public interface IParameterElementCollection : System.Collections.ICollection {
        int IndexOf(IParameterElement e);
        IParameterElement this[int index] { get; }
    }
}
