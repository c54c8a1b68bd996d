/*
 * A parse-tree node for ReDim; the arrays with their bounds are detail nodes. The Preserve flag is
 * the node's only field of its own. CloneDataFrom copies it after the base data, and Clone depends
 * on that override to carry the flag over.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    //=====================================================
    /// <summary>
    /// "ReDim [Preserve] a(10), b(2, 3)": each array with its new bounds ("a(10)") is a detail
    /// node of the statement.
    /// </summary>
    public class ReDim : Statement {
        bool _IsPreserve;
        //===================================================
        public ReDim() : base() { }
        //===================================================
        public ReDim(bool isPreserve, ExpressionCollection arrays) : base() {
            _IsPreserve = isPreserve;
            if (arrays != null)
                AddDetailNodes(arrays);
        }
        //===================================================
        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
            base.CloneDataFrom(source, options);
            // When the source is not a ReDim, only the base data is copied and the flag keeps its
            // current value.
            ReDim reDim = source as ReDim;
            if (reDim != null)
                _IsPreserve = reDim._IsPreserve;
        }
        //===================================================
        public override BaseElement Clone(ElementCloneOptions options) {
            ReDim clone = new ReDim();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        //===================================================
        public override string ToString() {
            // The printed keyword depends on the flag, so a clone that did not carry the flag over
            // would print plain "ReDim".
            return _IsPreserve ? "ReDim Preserve" : "ReDim";
        }
        //===================================================
        /// <summary>
        /// True when the arrays keep their elements (ReDim Preserve).
        /// </summary>
        public bool IsPreserve {
            get { return _IsPreserve; }
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.ReDim; }
        }
    }
}
