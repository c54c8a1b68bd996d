/*
 * Node for a finally clause. Parsing dequeues one item and defers to ParentingStatement, and
 * cloning fills a new instance from this one. It reports a maintenance complexity of 3 and that it
 * completes the statement before it.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class Finally : ParentingStatement, IFinallyStatement
    {
        private const int INT_MaintainanceComplexity = 3;

        public Finally() : base() { }
        public override void Parse(ParseData data)
        {
            data.Dequeue();
            base.Parse(data);
        }
        public override int GetImageIndex()
        {
            return 21;
        }
        public override BaseElement Clone(ElementCloneOptions options)
        {
            Finally rglre_Out = new Finally();
            rglre_Out.CloneDataFrom(this, options);
            return rglre_Out;
        }
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Finally;
            }
        }
        /// <summary>
        /// True marks this clause as closing the statement before it, as Else also does.
        /// </summary>
        public override bool CompletesPrevious { get { return true; } }
        protected override int ThisMaintenanceComplexity { get { return INT_MaintainanceComplexity; } }
    }
}
