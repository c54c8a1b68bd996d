/*
 * Models a Basic Stop statement as a flow-break element. Parsing consumes the keyword and sets the
 * end position.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    //=====================================================
    public class Stop : FlowBreak {
        //===================================================
        public Stop() : base() { }
        //===================================================
        public override void Parse(ParseData data) {
            data.Dequeue();
            SetEndPosition(data);
        }
        //===================================================
        public override string ToString() {
            return "Stop";
        }
        //===================================================
        public override LanguageElement FindTarget() {
            // No target element is given. Unlike End, Stop is not tied to an enclosing method or
            // accessor.
            return null;
        }
        //===================================================
        public override int GetImageIndex() {
            return 88;
        }
        //===================================================
        public override BaseElement Clone(ElementCloneOptions options) {
            Basic.Stop clone;
            clone = new RalsaBex.Basic.Stop();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.Stop; }
        }
    }
}
