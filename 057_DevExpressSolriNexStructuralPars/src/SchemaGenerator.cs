/*
 * Generates typed DataSet source code in C# or Visual Basic from an XML schema, using
 * TypedDataSetGenerator and a CodeDom provider. The file-based overloads read the whole schema
 * into a string and pass it to GenerateDataSetFromXsd. That method builds a compile unit and
 * writes the generated code to the given writer. An unknown language writes nothing.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using Microsoft.CSharp;
    using Microsoft.VisualBasic;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.Data;
    using System.Data.Design;
    using System.IO;
    using System.Text;
    public class SchemaGenerator
    {
        public const string StrCSharp = "CSharp";
        public const string StrBasic = "Basic";

        private string GetXsdCode(string xsdFile)
        {
            string xsdCode = string.Empty;
            // Encoding.Default is the system code page, but this StreamReader constructor still
            // detects byte-order marks, so a marked UTF-8 or UTF-16 file is decoded correctly.
            using (StreamReader reader = new StreamReader(xsdFile, Encoding.Default))
                xsdCode = reader.ReadToEnd();
            return xsdCode;
        }
        private CodeDomProvider GetCodeProvider(string language)
        {
            switch (language)
            {
                case StrCSharp:
                    return new CSharpCodeProvider();
                case StrBasic:
                    return new VBCodeProvider();
            }
            return null;
        }

        /// <summary>
        /// The caller keeps ownership of writer and must flush or close it for the text to reach
        /// its stream.
        /// </summary>
        public void GenerateDataSetFromFile(string xsdFile, StreamWriter writer, string language)
        {
            GenerateDataSetFromXsd(GetXsdCode(xsdFile), writer, language);
        }
        /// <summary>
        /// This returns an empty string, not null, when the language is unknown, because nothing is
        /// written.
        /// </summary>
        public string GenerateDataSetFromFile(string xsdFile, string language)
        {
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            GenerateDataSetFromXsd(GetXsdCode(xsdFile), sw, language);
            return sb.ToString();
        }
        public void GenerateDataSetFromXsd(string xsdCode, TextWriter writer, string language)
        {
            CodeDomProvider codeProvider = GetCodeProvider(language);
            if (codeProvider == null)
                return;
            CodeCompileUnit compileUnit = new CodeCompileUnit();
            // An empty namespace name places the generated DataSet types at global scope.
            CodeNamespace codeNamespace = new CodeNamespace(string.Empty);
            System.Data.Design.TypedDataSetGenerator.Generate(xsdCode, compileUnit, codeNamespace, codeProvider);
            // Inserting at index 0 puts this namespace ahead of any the generator may have added
            // to the unit.
            compileUnit.Namespaces.Insert(0, codeNamespace);
            CodeGeneratorOptions options = new CodeGeneratorOptions();
            codeProvider.GenerateCodeFromCompileUnit(compileUnit, writer, options);
        }
    }
}
