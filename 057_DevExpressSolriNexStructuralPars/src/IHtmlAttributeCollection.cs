/*
 * Non-generic collection of HTML attributes with position lookup and an indexer.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHtmlAttributeCollection : System.Collections.ICollection {
        int IndexOf(IHtmlAttribute e);
        IHtmlAttribute this[int index] { get; }
    }
}
