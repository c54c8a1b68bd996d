/*
 * Models an abort statement as a flow-break element of the parsed tree and works out where control
 * lands after it. GetFlowParent picks the enclosing block the statement leaves. FindTarget starts
 * from that block and moves on to a following finally, catch or sibling, so code that follows
 * control flow gets a concrete element to jump to.
 */
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser
{
    public class Abort : FlowBreak, IAbortStatement
    {
        public Abort()
        {
        }

        public override int GetImageIndex()
        {
            return 79;
        }

        public override string ToString()
        {
            return "abort";
        }

        /// <summary>
        /// Tries the nearest try block first, then an enclosing Fixed element, then the enclosing
        /// method or property accessor, and stops at the first one found.
        /// </summary>
        public override LanguageElement GetFlowParent()
        {
            LanguageElement tryBlock = ParentTryBlock;

            if (tryBlock == null)
                tryBlock = GetParent(LanguageElementType.Fixed);

            if (tryBlock == null)
                tryBlock = GetParentMethodOrPropertyAccessor();

            return tryBlock;
        }

        public override LanguageElement FindTarget()
        {
            // "Abort" is valid in a Catch Block, Try Block, or a Finally Block.

            LanguageElement target = GetFlowParent();

            if (target != null)
            {
                // The element right after the block decides the landing point; with no following
                // element, only a catch block is redirected, and other blocks stay the target.
                LanguageElement next = target.NextCodeSibling;

                if (next != null)
                {
                    // A following finally sends control to its first code child, or to the finally
                    // itself if it is empty; e.g. an abort inside a try with a finally after it
                    // lands on the finally's first statement.
                    if (next.ElementType == LanguageElementType.Finally)
                    {
                        target = next.GetFirstCodeChild();

                        if (target == null)
                            target = next;
                    }
                    else if (next.ElementType == LanguageElementType.Catch)
                        target = next;
                    else if (target.ElementType == LanguageElementType.Catch ||
                        target.ElementType == LanguageElementType.Finally)
                        target = next;
                }
                else if (target.ElementType == LanguageElementType.Catch)
                    target = GetParentMethodOrPropertyAccessor(); // Target is the method, so that the abort can be removed.
            }

            return target;
        }

        public override BaseElement Clone(ElementCloneOptions options)
        {
            Abort result = new Abort();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Abort; }
        }
    }
}
