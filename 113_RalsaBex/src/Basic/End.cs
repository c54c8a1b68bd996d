/*
 * Represents a Basic End statement as a flow-break element. Parsing consumes the single End token
 * and records where the statement ends, and its jump target is the member that encloses it.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    //=====================================================
    public class End : FlowBreak {
        //===================================================
        public End() : base() { }
        //===================================================
        public override void Parse(ParseData data) {
            data.Dequeue();
            SetEndPosition(data);
        }
        //===================================================
        public override string ToString() {
            return "End";
        }
        //===================================================
        public override LanguageElement FindTarget()
        {
            // The target is whichever method or property accessor encloses this statement, so End
            // is tied to leaving that member.
            return GetParentMethodOrPropertyAccessor();
        }
        //===================================================
        public override int GetImageIndex() {
            return 87;
        }        //===================================================
        /// <summary>
        /// Clone builds an empty End and copies this element's data into it using the given
        /// options.
        /// </summary>
        public override BaseElement Clone(ElementCloneOptions options) {
            Basic.End clone;
            clone = new RalsaBex.Basic.End();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.End; }
        }
    }
}
