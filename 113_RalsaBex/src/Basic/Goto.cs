/*
 * Parses a Basic GoTo statement, keeping the label text that follows the keyword and the source
 * range that this text covers.
 */
using System;
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    public class Goto : DevExpress.SolriNex.StructuralParser.Goto {
        public Goto() : base() { }
        public override void Parse(ParseData data) {
            data.Dequeue();
            Token firstTokenInRange = data.CurrentToken;
            // The label is the text read up to a line-continuation token, with surrounding
            // whitespace trimmed.
            _Label = data.StringUpTo(LanguageTokenType.LineContinuation, false);
            _Label = _Label.Trim();
            Token lastTokenInRange = data.LastDequeuedToken;
            // LabelRange runs from the first token after GoTo to the last token the label read
            // consumed. It stays unset if either token is null.
            if (firstTokenInRange != null && lastTokenInRange != null)
                LabelRange = new SourceRange(firstTokenInRange.Range.Start, lastTokenInRange.Range.End);
            SetEndPosition(data);
        }
        public override BaseElement Clone(ElementCloneOptions options) {
            Basic.Goto clone;
            clone = new RalsaBex.Basic.Goto();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
