/*
 * Field member contract that exposes its initializer expression, a bit field size and a node link.
 * It also has flags for const, volatile, bit fields, object-creation init, fixed-size buffers and
 * whether a node link is present.
 */
namespace DevExpress.SolriNex.StructuralParser {
    public interface IFieldElement : IMemberElement, IHasAttributes, IHasType, IBaseVariable, IElement, IHasArrayNameModifier {
        bool IsConst {
            get;
        }
        IExpression Expression {
            get;
        }
        bool IsBitField {
            get;
        }
        IExpression BitFieldSize {
            get;
        }
        bool IsVolatile {
            get;
        }
        bool IsObjectCreationInit {
            get;
        }
        bool IsFixedSizeBuffer {
            get;
        }
        IElement NodeLink {
            get;
        }
        bool HasNodeLink {
            get;
        }

    }
}
