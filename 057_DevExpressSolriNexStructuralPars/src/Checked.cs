/*
 * Node for a checked statement: parsing dequeues one item and defers to ParentingStatement, and
 * cloning fills a new instance from this one.
 */
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
    public class Checked : ParentingStatement
    {
        public Checked() : base() { }
        public override void Parse(ParseData data)
        {
            // One item is dequeued before base.Parse runs, so the base parse sees the queue
            // already advanced.
            data.Dequeue();                        
            base.Parse(data);
        }
        public override BaseElement Clone(ElementCloneOptions options)
        {
            Checked rglre_Out = new Checked();
            rglre_Out.CloneDataFrom(this, options);
            return rglre_Out;
        }
        public override LanguageElementType ElementType { get { return LanguageElementType.Checked; } }
    }
}
