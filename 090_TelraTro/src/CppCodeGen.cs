/*
 * Generates C++ source. Each factory override hands the base generator a C++-specific
 * sub-generator that is built around this instance, so the sub-generators share its output and
 * options. No HTML/XML sub-generator is created; that factory returns null. Member visibility is
 * written as a C++ access label such as "public:", set one indent level to the left of the members
 * it governs.
 */
#region Using Directives

using DevExpress.SolriNex.StructuralParser;

#endregion

namespace TelraTro
{
    public class CppCodeGen : CodeGen
    {
        #region Creation Methods

        /// <summary>
        /// Relies on the base class default options.
        /// </summary>
        public CppCodeGen()
        {
        }

        /// <summary>
        /// Passes the given options to the base generator unchanged.
        /// </summary>
        public CppCodeGen(CodeGenOptions options)
            : base(options)
        {
        }

        #endregion Creation Methods

        #region Factory Methods

        protected override HtmlXmlCodeGenBase CreateHtmlXmlGen()
        {
            // Returning null means no HTML/XML sub-generator exists for this language.
            return null;
        }

        protected override TemplateParameterCodeGenBase CreateTemplateParameterGen()
        {
            return new CppTemplateParametersCodeGen(this);
        }

        protected override TemplateCodeGenBase CreateTemplateGen()
        {
            return new CppTemplateCodeGen(this);
        }

        protected override DirectiveCodeGenBase CreateDirectiveGen()
        {
            return new CppDirectiveCodeGen(this);
        }

        protected override ExpressionCodeGenBase CreateExpressionGen()
        {
            return new CppExpressionCodeGen(this);
        }

        protected override MemberCodeGenBase CreateMemberGen()
        {
            return new CppMemberCodeGen(this);
        }

        protected override StatementCodeGenBase CreateStatementGen()
        {
            return new CppStatementCodeGen(this);
        }

        protected override SupportElementCodeGenBase CreateSupportElementGen()
        {
            return new CppSupportElementCodeGen(this);
        }

        protected override TypeDeclarationCodeGenBase CreateTypeDeclarationGen()
        {
            return new CppTypeDeclarationCodeGen(this);
        }

        protected override XmlCodeGenBase CreateXmlGen()
        {
            return new CppXmlCodeGen(this);
        }

        protected override NamespaceReferenceGenBase CreateNamespaceReferenceGen()
        {
            return new CppNamespaceReferenceGen(this);
        }

        protected override NamespaceGenBase CreateNamespaceGen()
        {
            return new CppNamespaceGen(this);
        }

        protected override SnippetCodeGenBase CreateSnippetGen()
        {
            return new CSnippetCodeGen(this);
        }
        #endregion Factory Methods

        /// <summary>
        /// Outdenting before the label and indenting again after it places "public:" one level left
        /// of the members. For example, with members at level 2 the label is written at level 1,
        /// and the members that follow stay at level 2.
        /// </summary>
        public override void GenerateMemberVisibilitySpecifier(MemberVisibilitySpecifier specifier)
        {
            Code.DecreaseIndent();
            WriteMemberVisibility(specifier.MemberVisibility);
            Code.IncreaseIndent();
        }

        private void WriteMemberVisibility(MemberVisibility type)
        {
            // Starts empty, so any visibility value not matched below produces no output.
            string modifier = string.Empty;

            switch (type)
            {
                case MemberVisibility.Private:
                    modifier = "private";
                    break;
                case MemberVisibility.Public:
                    modifier = "public";
                    break;
                case MemberVisibility.Protected:
                    modifier = "protected";
                    break;
                case MemberVisibility.Internal:
                    // Internal visibility is emitted as the C++ "friend" keyword.
                    modifier = "friend";
                    break;
            }
            // Writes the label followed by a colon on its own line, for example "protected:".
            if (modifier != null && modifier != string.Empty) Code.WriteLine("{0}:", modifier);

        }
    }
}
