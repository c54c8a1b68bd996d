/*
 * Models a Basic Throw statement whose exception expression is optional. Parse consumes the
 * keyword and reads an expression unless the next token ends the line or continues it.
 */
namespace RalsaBex.Basic {
    using DevExpress.SolriNex.StructuralParser;

    public class Throw : DevExpress.SolriNex.StructuralParser.Throw {
        //===================================================
        public Throw() : base() { }
        //===================================================
        public Throw(Expression expression, SourceRange range) : base() {
            _Expression = expression;
            SetRange(range);
        }
        //===================================================
        public override void Parse(ParseData data) {
            // Consume “Throw” -- the exception expression is optional
            data.Dequeue();
            // A CRLF or line-continuation token right after Throw means there is no expression, so
            // _Expression stays unset.
            if (data.CurrentTokenType != LanguageTokenType.CRLF && data.CurrentTokenType != LanguageTokenType.LineContinuation)
                _Expression = ReadExpression(data);
            SetEndPosition(data);
        }
        //===================================================
        public override string ToString() {
            return "Throw";
        }
        //===================================================
        public override BaseElement Clone(ElementCloneOptions options) {
            Throw clone;
            clone = new RalsaBex.Basic.Throw();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
