/*
 * Abstract base for yield statements that gives every derived type, such as YieldBreak, a fixed
 * maintenance complexity of 3.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public abstract class Yield : FlowBreak, IYieldStatement
    {
        private const int INT_MaintainanceComplexity = 3;

        public Yield()
        {
        }

        protected override int ThisMaintenanceComplexity
        {
            get { return INT_MaintainanceComplexity; }
        }
    }
}
