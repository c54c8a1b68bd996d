/*
 * Marked obsolete in favor of IHasQualifier, and its settable Source is also hidden from
 * IntelliSense.
 */
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser {
    [System.Obsolete("Use IHasQualifier instead")]
    public interface IHasSource {
        [EditorBrowsable(EditorBrowsableState.Never)]
        Expression Source { get; set; }
    }
}
