/*
 * Models a Basic Return statement, with or without a value. Parse consumes the keyword and reads
 * an expression only if tokens remain and the next one is not a line break. It then sets the end
 * position from the queue or from the last consumed token.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    //=====================================================
    public class Return : DevExpress.SolriNex.StructuralParser.Return {
        //===================================================
        public Return() : base() { }
        //===================================================
        public Return(Expression expression, SourceRange range) : base() {
            _Expression = expression;
            SetRange(range);
        }
        //===================================================
        public override void GetExtraTokens(ParseData data) {
        }
        //===================================================
        public override void Parse(ParseData data) {
            data.Dequeue();
            // A bare Return, with no tokens left or a CRLF next, leaves _Expression unset.
            if (data.TokenCount > 0)
                if (data.CurrentTokenType != LanguageTokenType.CRLF) {
                    _Expression = ReadExpression(data);
                }
            // When the queue is empty, the end comes from the last consumed token instead. If that
            // token is also null, no end is set.
            if (data.TokenCount > 0)
                SetEndPosition(data);
            else
                if (data.LastDequeuedToken != null)
                    SetEnd(data.LastDequeuedToken.Range.End);

        }
        //===================================================
        public override string ToString() {
            return "Return";
        }
        //===================================================
        public override BaseElement Clone(ElementCloneOptions options) {
            Basic.Return clone;
            clone = new RalsaBex.Basic.Return();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
