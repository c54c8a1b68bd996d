/*
 * Represents a break statement whose jump target comes from the shared FindBreakTarget search,
 * with a fixed maintenance-complexity weight.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public class Break : FlowBreak
    {
        /// <summary>
        /// Fixed weight reported through ThisMaintenanceComplexity, so every break counts the same.
        /// </summary>
        private const int INT_MaintainanceComplexity = 3;

        protected override int ThisMaintenanceComplexity
        {
            get { return INT_MaintainanceComplexity; }
        }

        public Break()
        {
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Break; }
        }

        public override int GetImageIndex()
        {
            return 83;
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            Break result = new Break();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Removes the first queued item from data before the base parse runs, then clears _Name so
        /// nothing the base parse stored there is kept.
        /// </summary>
        public override void Parse(ParseData data)
        {
            data.Dequeue();
            base.Parse(data);
            _Name = string.Empty;
        }

        public override string ToString()
        {
            return "break";
        }

        public override LanguageElement FindTarget()
        {
            return FindBreakTarget();
        }
    }
}
