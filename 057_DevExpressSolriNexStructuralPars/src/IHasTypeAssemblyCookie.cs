/*
 * Internal contract that exposes an integer type assembly cookie.
 */
namespace DevExpress.SolriNex.StructuralParser {
    internal interface IHasTypeAssemblyCookie {
        int TypeAssemblyCookie { get; }
    }
}
