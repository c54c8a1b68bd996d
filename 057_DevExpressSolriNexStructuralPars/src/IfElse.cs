/*
 * Shared base for if and else nodes. It adds a one-line flag, carries that flag across clones, and
 * counts child nodes that are not If.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public abstract class IfElse :  ConditionalParentToSingleStatement
    {
        protected bool _IsOneLine = false;
        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // The flag is copied only when the source is also an IfElse; otherwise this instance
            // keeps its current value.
            if(!(source is IfElse))
                return;
            IfElse o = (IfElse)source;     
            _IsOneLine = o._IsOneLine;
        }
        public override int GetImageIndex()
        {
            return 14;
        }
        protected int StatementCount
        {
            get
            {
                int intStatementCount = 0;
                // Nested If children are skipped, so an else holding one If and two other
                // statements gives 2.
                foreach (LanguageElement element in Nodes)
                    if (!(element is If))
                        ++intStatementCount;
                return intStatementCount;
            }
        }
        public bool IsOneLine { get { return _IsOneLine; } set { _IsOneLine = value; } }
    }
}
