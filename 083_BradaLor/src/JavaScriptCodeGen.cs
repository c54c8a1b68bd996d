using DevExpress.SolriNex.StructuralParser;

namespace BradaLor
{
    /// <summary>
    /// The code generator of JavaScript, the language of a page's client scripts, whose code the
    /// HTML parser reads as comments and code text: comments as // or /* */, code text as it is.
    /// </summary>
    public class JavaScriptCodeGen : CodeGen
    {
        protected override SupportElementCodeGenBase CreateSupportElementGen()
        {
            return new JavaScriptSupportElementCodeGen(this);
        }

        class JavaScriptSupportElementCodeGen : CSupportElementCodeGen
        {
            public JavaScriptSupportElementCodeGen(CodeGen codeGen) : base(codeGen)
            {
            }
        }
    }
}
