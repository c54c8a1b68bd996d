/*
 * Turns a .resx resource file into the source text of a strongly typed resource class, in C# or
 * Visual Basic. The language string picks a CodeDom provider. The resource file is copied to a
 * temporary file, the builder reads that copy, and the copy is deleted in the finally block
 * whether or not generation succeeds. The result is null for an unknown language, a zero-length
 * file or a failed build.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using Microsoft.CSharp;
    using Microsoft.VisualBasic;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Resources.Tools;
    using System.Text;
    internal class ResXCodeGenerator
    {
        public const string StrCSharp = "CSharp";
        public const string StrBasic = "Basic";

        /// <summary>
        /// The match is exact and case-sensitive, so "csharp" or "VB" gives null.
        /// </summary>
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
        public string GenerateFromFile(string resXFile, string language)
        {
            CodeDomProvider codeProvider = GetCodeProvider(language);
            if (codeProvider == null)
                return null;
            FileInfo fileInfo = new FileInfo(resXFile);
            // An empty file is rejected before any temporary file exists.
            if (fileInfo.Length == 0)
                return null;
            // GetTempFileName already creates an empty file on disk, so the finally block must
            // delete it even when the builder throws.
            string tempName = Path.GetTempFileName();
            try
            {
                // Overwrite must be true because the temporary file already exists; without it,
                // Copy would throw.
                File.Copy(resXFile, tempName, true);
                // The file name without its extension becomes the class name, so "Strings.resx"
                // gives a class Strings. The namespace is fixed as "Resources", and false asks for
                // a public class.
                string resourceName = Path.GetFileNameWithoutExtension(resXFile);
                string[] errors;
                CodeCompileUnit unit = StronglyTypedResourceBuilder.Create(tempName, resourceName, "Resources", codeProvider, false, out errors);
                if (unit == null)
                    return null;
                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                CodeGeneratorOptions options = new CodeGeneratorOptions();
                codeProvider.GenerateCodeFromCompileUnit(unit, sw, options);
                return sb.ToString();
            }
            finally { File.Delete(tempName); }
        }
    }
}
