/*
 * Local declaration reporting whether it is implicit and whether it is a returned value.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface ILocalDeclaration : IElement {
        bool IsImplicit {
            get;
        }
        bool IsReturnedValue {
            get;
        }

    }
}
