/*
 * Represents a yield break statement, which ends the iterator and so resolves its jump target the
 * same way a return does.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public class YieldBreak : Yield, IYieldBreakStatement
    {
        public YieldBreak()
        {
        }

        /// <summary>
        /// Lets the parser create the element with its source range already set.
        /// </summary>
        public YieldBreak(SourceRange range)
        {
            SetRange(range);
        }

        public override int GetImageIndex()
        {
            return 143;
        }

        public override string ToString()
        {
            return "yield break";
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            YieldBreak result = new YieldBreak();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Reuses the return-target search, because yield break leaves the enclosing iterator just
        /// as return leaves a method.
        /// </summary>
        public override LanguageElement FindTarget()
        {
            return FindReturnTarget();
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.YieldBreak; }
        }
    }
}
