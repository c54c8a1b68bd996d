using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex.Basic {
    //=====================================================
    /// <summary>
    /// The old error handling: "On Error GoTo Handler", "On Error Resume Next", "Resume Next",
    /// "Error 5". Its name is the statement's text.
    /// </summary>
    public class OnError : Statement {
        //===================================================
        public OnError() : base() { }
        //===================================================
        public OnError(string text, SourceRange range) : base() {
            _Name = text;
            SetRange(range);
        }
        //===================================================
        public override BaseElement Clone(ElementCloneOptions options) {
            OnError clone = new OnError();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        //===================================================
        public override string ToString() {
            return _Name;
        }
        public override LanguageElementType ElementType {
            get { return LanguageElementType.OnError; }
        }
    }
}
