/*
 * Node for an empty statement that adds only its element type and reports that it can contain
 * code.
 */
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
    public class EmptyStatement : Statement
    {
        public EmptyStatement() : base() { }
        public override LanguageElementType ElementType { get { return LanguageElementType.EmptyStatement; } }
        public override bool CanContainCode
        {
	        get { return true; }
        }
    }
}
