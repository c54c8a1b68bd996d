/*
 * Service, hidden from IntelliSense, that maps a file name to its IDocument implementor and reads
 * a file's text, with an overload choosing whether to use DTE.
 */
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IDocumentServices {
        IDocument GetIDocumentImplementor(string fileName);
        string GetText(string filePath);
        string GetText(string filePath, bool useDTE);
    }
}
