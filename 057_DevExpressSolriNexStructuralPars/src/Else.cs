/*
 * Models the else branch of an if. Before parsing, it closes off a preceding If that has no block
 * and marks it as having an else. Parsing then handles its children and sets its own end only when
 * it has no block.
 */
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
    public class Else : IfElse, IElseStatement
    {
        private const int INT_MaintainanceComplexity = 2;

        public Else() : base() { }

        /// <summary>
        /// An else adds no decision point of its own, so its complexity is only that of its
        /// children.
        /// </summary>
        public override int GetCyclomaticComplexity()
        {
            return GetChildCyclomaticComplexity();
        }
        public override void BeforeParse(ParseData data)
        {
            if (data == null || data.Parser == null)
                return;
            LanguageElement context = data.Parser.Context;
            if (context == null)
                return;
            // Only the context's last child is checked, which is the element parsed just before
            // this else.
            context = context.LastChild;
            if (context is If)
            {
                If objIf = (If)context;
                // A block-less If has no closing brace to end it, so its end moves to its last
                // child's end.
                if (!objIf._HasBlock)
                {
                    objIf._HasElseStatement = true;
                    LanguageElement last = objIf.LastChild;
                    if (last != null)
                        objIf.SetEnd(last.EndLine, last.EndOffset);
                }
            }
        }
        public override void Parse(ParseData data)
        {
            data.Dequeue();                        
            HandleChildren(data);
            // Without a block there is no closing brace, so the end position is taken from data
            // here.
            if (!HasBlock)
                SetEndPosition(data);
        }
        public override int GetImageIndex()
        {
            return 14;
        }
        public override BaseElement Clone(ElementCloneOptions options)
        {
            Else rglre_Out = new Else();
            rglre_Out.CloneDataFrom(this, options);
            return rglre_Out;
        }
        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.Else;
            }
        }
        /// <summary>
        /// An else cannot take another else, and it completes the statement before it.
        /// </summary>
        public override bool AcceptsElse { get { return false; } }
        protected override int ThisMaintenanceComplexity { get { return INT_MaintainanceComplexity; } }
        public override bool CompletesPrevious { get { return true; } }
    }
}
