/*
 * Reads a WSDL file and produces SOAP 1.2 client proxy source in C# or Visual Basic, using
 * ServiceDescriptionImporter and a CodeDom provider. The generated types go into a namespace named
 * after the folder that holds the file. Any import warning, or an unknown language, makes the
 * result null.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using Microsoft.CSharp;
    using Microsoft.VisualBasic;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Text;
    using System.Web.Services.Description;
    using System.Xml.Serialization;
    public class WsdlCodeGenerator
    {
        public const string StrCSharp = "CSharp";
        public const string StrBasic = "Basic";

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
        /// A null or empty path returns null. A missing or malformed file makes
        /// ServiceDescription.Read throw, and nothing here catches it.
        /// </summary>
        public string GenerateCodeFromFile(string path, string language)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            ServiceDescription serviceDescription = ServiceDescription.Read(path);
            ServiceDescriptionImporter descriptionImporter = new ServiceDescriptionImporter();
            // "Soap12" makes the importer use only SOAP 1.2 bindings from the description.
            descriptionImporter.ProtocolName = "Soap12";
            descriptionImporter.AddServiceDescription(serviceDescription, null, null);
            descriptionImporter.Style = ServiceDescriptionImportStyle.Client;
            // These flags ask for properties instead of public fields, both event-based and
            // Begin/End asynchronous methods, explicit member order, and change notification for
            // data binding.
            descriptionImporter.CodeGenerationOptions = CodeGenerationOptions.GenerateProperties | CodeGenerationOptions.GenerateNewAsync | CodeGenerationOptions.GenerateOldAsync | CodeGenerationOptions.GenerateOrder | CodeGenerationOptions.EnableDataBinding;
            CodeNamespace codeNamespace = new CodeNamespace();
            // For example, "svc/Weather/service.wsdl" has the folder "svc/Weather", and
            // Path.GetFileName of that gives "Weather" as the namespace name. A bare
            // "service.wsdl" has no folder, so the namespace stays unnamed.
            string folderPath = Path.GetDirectoryName(path);
            string fileName;
            if (!string.IsNullOrEmpty(folderPath))
            {
                fileName = Path.GetFileName(folderPath);
                if (!string.IsNullOrEmpty(fileName))
                    codeNamespace.Name = fileName;
            }
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(codeNamespace);
            ServiceDescriptionImportWarnings warnings = descriptionImporter.Import(codeNamespace, unit);
            // The warnings value is a flags enum, so any warning at all, not only a failure,
            // discards the output.
            if (warnings != 0)
                return null;
            // The provider is chosen only after the import, so an unknown language still reads and
            // imports the file before returning null.
            CodeDomProvider codeProvider = GetCodeProvider(language);
            if (codeProvider == null)
                return null;
            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            CodeGeneratorOptions options = new CodeGeneratorOptions();
            codeProvider.GenerateCodeFromCompileUnit(unit, sw, options);
            return sb.ToString();
        }
    }
}
