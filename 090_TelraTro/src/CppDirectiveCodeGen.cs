#region Using Directives

using DevExpress.SolriNex.StructuralParser;

#endregion

namespace TelraTro
{
    public class CppDirectiveCodeGen : DirectiveCodeGenBase
    {
        public CppDirectiveCodeGen(CodeGen codeGen)
            : base(codeGen)
        {
        }

        /// <summary>
        /// For name MAX, parameters a and b, and expression "a&gt;b?a:b", this writes "#define
        /// MAX(a, b) a&gt;b?a:b". When the expression is null, the line ends after the name or the
        /// parameter list.
        /// </summary>
        protected override void GenerateDefineDirective(DefineDirective directive)
        {
            Code.Write("#define ");
            Code.Write(directive.Name);
            GenerateParamInDefineDirective(directive.Params);
            if (directive.Expression != null)
            {
                Code.Write(" ");
                Code.Write(directive.Expression);
            }
            Code.WriteLine();
        }

    	protected override void GenerateIfDirective(IfDirective directive)
    	{
            Code.Write("#if ");
            // The expression text is copied as it stands; nothing is quoted or rewritten.
            Code.Write(directive.Expression);
            Code.WriteLine();
    	}

        protected override void GenerateElifDirective(ElifDirective directive)
        {
            Code.Write("#elif ");
            Code.Write(directive.Expression);
            Code.WriteLine();
        }

    	protected override void GenerateElseDirective(ElseDirective directive)
        {
            Code.WriteLine("#else");
        }

        protected override void GenerateEndIfDirective(EndIfDirective directive)
        {
            Code.WriteLine("#endif");
        }

        protected override void GenerateUndefDirective(UndefDirective directive)
        {
            Code.Write("#undef ");
            Code.Write(directive.Symbol);
            Code.WriteLine();
        }

        protected override void GenerateErrorDirective(ErrorDirective directive)
        {
            Code.Write("#error ");
            Code.Write(directive.Expression);
            Code.WriteLine();
        }

        protected override void GenerateWarningDirective(WarningDirective directive)
        {
            Code.Write("#warning ");
            Code.Write(directive.Text);
            Code.WriteLine();
        }

        protected override void GenerateLineDirective(LineDirective directive)
        {
            Code.Write("#line ");
            Code.Write(directive.LineNumber.ToString());
            if (directive.FileName != null)
            {
                Code.Write(" ");
                Code.Write("\"" + directive.FileName + "\"");
            }
            Code.WriteLine();
        }

        protected override void GenerateRegion(RegionDirective directive)
        {
            Code.Write("#pragma region ");
            Code.Write(directive.Name);
            Code.WriteLine();
        }

        protected override void GenerateEndRegion(EndRegionDirective directive)
        {
            Code.Write("#pragma endregion");
            if (directive.Comment != string.Empty)
            {
                Code.Write(" ");
                Code.WriteLine(directive.Comment);
            }
            else
                Code.WriteLine();
        }

    	protected override void GenerateIfDefDirective(IfDefDirective directive)
    	{
    		Code.Write("#ifdef ");
    		Code.Write(directive.Expression);
    		Code.WriteLine();
    	}

    	protected override void GenerateIfnDefDirective(IfnDefDirective directive)
    	{
            Code.Write("#ifndef ");
            Code.Write(directive.Expression);
            Code.WriteLine();
    	}

        protected override void GenerateIncludeDirective(IncludeDirective directive)
        {
            Code.Write("#include ");
            string startChar = string.Empty;
            string endChar = string.Empty;
            // System headers use angle brackets and others use quotes, giving "#include <stdio.h>"
            // or "#include \"a.h\"".
            if (directive.IsSystemFile)
            {
                startChar = "<";
                endChar = ">";
            }
            else
            {
                startChar = "\"";
                endChar = "\"";
            }
            Code.Write(startChar);
            Code.Write(directive.Name);
            Code.Write(endChar);
            Code.WriteLine();
        }

        /// <summary>
        /// Nothing is written, so import directives disappear from the output.
        /// </summary>
        protected override void GenerateImportDirective(ImportDirective directive)
        {
        }

        protected void GenerateParamInDefineDirective(DevExpress.SolriNex.StructuralParser.Language.Preprocessing.ParamsStringCollection paramCollection)
        {
            // A null collection writes no parentheses at all, giving an object-like macro. An
            // empty but non-null collection writes "()".
            if (paramCollection == null)
                return;

            Code.Write("(");
            bool first = true;
            int iCount = paramCollection.Count;
            for (int i = 0; i < iCount; i++)
            {
                // The first parameter gets no separator; each later one is preceded by ", ".
                if (first)
                    first = false;
                else
                    if (i != iCount)
                        Code.Write(", ");

                Code.Write(paramCollection[i]);
            }
            Code.Write(")");
        }

    }
}
