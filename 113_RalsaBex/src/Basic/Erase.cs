/*
 * A parse-tree node for an Erase statement, whose arrays are kept only as detail nodes. The class
 * has no fields of its own, so Clone builds an empty Erase and lets CloneDataFrom copy the rest.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    //=====================================================
    /// <summary>
    /// "Erase a, b": the arrays released are the detail nodes of the statement.
    /// </summary>
    public class Erase : Statement {
        //===================================================
        public Erase() : base() { }
        //===================================================
        public Erase(ExpressionCollection arrays) : base() {
            // A null collection gives a statement with no arrays.
            if (arrays != null)
                AddDetailNodes(arrays);
        }
        //===================================================
        public override BaseElement Clone(ElementCloneOptions options) {
            Erase clone = new Erase();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        //===================================================
        public override string ToString() {
            return "Erase";
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.Erase; }
        }
    }
}
