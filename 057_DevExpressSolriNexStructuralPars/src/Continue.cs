/*
 * Represents a continue statement whose target is the nearest enclosing loop or finally target,
 * skipping any switch in between.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public class Continue : FlowBreak
    {
        /// <summary>
        /// Fixed weight that ThisMaintenanceComplexity reports for every continue.
        /// </summary>
        private const int INT_MaintainanceComplexity = 3;

        public Continue()
        {
        }

        public override int GetImageIndex()
        {
            return 80;
        }

        public override string ToString()
        {
            return "continue";
        }

        /// <summary>
        /// Keeps climbing while the found element is a switch; e.g. a continue in a switch inside a
        /// for loop skips the switch and returns the for loop. The result can be null if nothing
        /// suitable encloses it.
        /// </summary>
        public override LanguageElement FindTarget()
        {
            LanguageElement target = GetParentLoopOrFinallyTarget();
            while (target != null && target.ElementType == LanguageElementType.Switch)
                target = target.GetParentLoopOrFinallyTarget();
            return target;
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            Continue result = new Continue();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Same order as Break: dequeue first, run the base parse, then clear _Name.
        /// </summary>
        public override void Parse(ParseData data)
        {
            data.Dequeue();
            base.Parse(data);
            _Name = string.Empty;
        }

        protected override int ThisMaintenanceComplexity
        {
            get { return INT_MaintainanceComplexity; }
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Continue; }
        }
    }
}
