/*
 * Models a Basic Exit statement. Parse consumes the Exit token and the keyword after it, and
 * ResolveExitKind turns that keyword into an ExitKind stored in the inherited _ExitKind field.
 * MatchesExitKind then uses the stored kind to test whether a given enclosing element is the block
 * this statement leaves. Clone copies the element's data into a fresh instance.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
namespace RalsaBex.Basic {
    //=====================================================
    public class ExitStatement : Exit {
        //===================================================
        public ExitStatement() : base() { }
        //===================================================
        public ExitStatement(string exitKind, SourceRange range) : base(exitKind, range) { }
        //===================================================
        public override ExitKind ResolveExitKind(string exitKind) {
            // Matching ignores case, so "EXIT WHILE" and "exit while" both give ExitKind.While.
            switch (exitKind.ToLower()) {
                case "do":
                    return ExitKind.Do;
                case "for":
                    return ExitKind.For;
                case "while":
                    return ExitKind.While;
                case "select":
                    return ExitKind.Select;
                case "sub":
                    return ExitKind.Sub;
                case "function":
                    return ExitKind.Function;
                case "property":
                    return ExitKind.Property;
                case "try":
                    return ExitKind.Try;
            }
            // Any keyword not listed above falls back to ExitKind.Try, the same result as "try".
            return ExitKind.Try;
        }
        //===================================================
        public override bool MatchesExitKind(LanguageElement target) {
            bool retVal = false;
            // The test is by element type. A For kind accepts both For and ForEach loops.
            switch (_ExitKind) {
                case ExitKind.Do:
                    retVal = target is DoLoop;
                    break;
                case ExitKind.For:
                    retVal = target is For || target is ForEach;
                    break;
                case ExitKind.While:
                    retVal = target is While;
                    break;
                case ExitKind.Select:
                    retVal = target is Select;
                    break;
                // Sub and Function both accept any Method element, whichever keyword declared that
                // method.
                case ExitKind.Sub:
                case ExitKind.Function:
                    retVal = target is Method;
                    break;
                case ExitKind.Property:
                    retVal = target is DevExpress.SolriNex.StructuralParser.PropertyAccessor;
                    break;
                case ExitKind.Try:
                    retVal = target is Try;
                    break;
                default:
                    retVal = false;
                    break;
            }
            return retVal;

        }
        //===================================================
        public override void Parse(ParseData data) {
            // Always - calls "Exit"
            data.Dequeue();
            // Should be "Do", "For", "While", "Sub", "Function"
            string keyword = data.TokenEscapedValue;
            // The escaped text of the keyword token picks the kind. For example, "Exit Select"
            // stores ExitKind.Select.
            _ExitKind = ResolveExitKind(keyword);
            // consume 			
            data.Dequeue();
            // The end is set only after the kind keyword has been dequeued, so the statement's
            // range covers both tokens.
            SetEndPosition(data);
        }
        //===================================================
        public override BaseElement Clone(ElementCloneOptions options) {
            Basic.ExitStatement clone;
            clone = new RalsaBex.Basic.ExitStatement();
            clone.CloneDataFrom(this, options);
            return clone;
        }
    }
}
