/*
 * Read-only holder for one branch of a condition: its kind, an expression and a language element,
 * all set once in the constructor. BranchChecker reads only Element and treats a null Element as
 * never matching.
 */
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.Refactor.Core {
    class ConditionBranch {
        ConditionBranchKind _Kind;
        Expression _Expression;
        LanguageElement _Element;
        public ConditionBranch(ConditionBranchKind kind, Expression expression, LanguageElement element) {
            _Kind = kind;
            _Expression = expression;
            _Element = element;
        }
        public ConditionBranchKind Kind {
            get { return _Kind; }
        }
        public Expression Expression {
            get { return _Expression; }
        }
        public LanguageElement Element {
            get { return _Element; }
        }
    }
}
