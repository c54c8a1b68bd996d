/*
 * A Basic namespace element, built either from a document or from parsed nodes and ranges, with
 * its block delimiters recorded as curly. Its parse hooks move the base pre-parse step so it runs
 * later.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    public class Namespace : DevExpress.SolriNex.StructuralParser.Namespace {
        protected Namespace() : base() {
        }

        public Namespace(IDocument document) : base(document) {
        }

        public Namespace(string name, LanguageElementCollection nodes, SourceRange nameRange,
            SourceRange range, SourceRange sRange, SourceRange eRange) : base(name) {
            AddNodes(nodes);
            // The name range is copied into a new TextRange that uses the same start and end.
            _NameRange = new TextRange(nameRange.Start, nameRange.End);
            SetRange(range);
            SetBlockEnd(eRange);
            SetBlockStart(sRange);
            SetBlockType(DelimiterBlockType.Curly);
        }
        /// <summary>
        /// Left empty so that the base pre-parse step does not run at this point.
        /// </summary>
        protected override void BeforeBaseParse(ParseData data) {
        }

        /// <summary>
        /// The base pre-parse step runs here instead, directly ahead of the base post-parse step.
        /// </summary>
        protected override void AfterBaseParse(ParseData data) {
            base.BeforeBaseParse(data);
            base.AfterBaseParse(data);
        }

        public override BaseElement Clone(ElementCloneOptions options) {
            Basic.Namespace clone;
            clone = new RalsaBex.Basic.Namespace();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
