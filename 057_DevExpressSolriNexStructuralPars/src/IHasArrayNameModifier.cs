/*
 * Element that carries array name modifiers as a non-generic collection.
 */
using System.Collections;
namespace DevExpress.SolriNex.StructuralParser {
    public interface IHasArrayNameModifier {
        ICollection Modifiers {
            get;
        }

    }
}
