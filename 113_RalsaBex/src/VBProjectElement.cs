/*
 * Supplies the default symbols for a project whose parser is registered under the language ID
 * "Basic", by parsing a fixed block of source text into language elements.
 * GetDefaultProjectSymbols creates an empty collection and passes it to AddInternalModule.
 * AddInternalModule hands the text to AddSymbols, which parses it through GetFileNode and copies
 * the top-level nodes into the collection. If no parser is registered, or the result is not a
 * SourceFile, the collection comes back empty. The constructor sets Option Strict off before any
 * loader options are applied.
 */
using System;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.Language.Preprocessing;

namespace RalsaBex
{
    public class VBProjectElement : ProjectElement
    {
        /// <summary>
        /// Language ID used to look up the parser, which must accept the Basic-syntax text built in
        /// AddInternalModule.
        /// </summary>
        const string STR_Basic = "Basic";
        public VBProjectElement(string name)
            : base(name)
        {
            // Starting value only; VBProjectLoader.ReloadOptions overwrites it when the project
            // property reads On or Off.
            OptionStrict = OptionStrict.Off;
        }
        /// <summary>
        /// Passing null code makes GetFileNode return null, so the collection is left untouched.
        /// </summary>
        private void AddSymbols(LanguageElementCollection symbols, string code)
        {
            SourceFile fileNode = GetFileNode(code);
            AddSymbols(symbols, fileNode);
        }
        private void AddSymbols(LanguageElementCollection symbols, SourceFile fileNode)
        {
            // Quietly skips a missing collection or a failed parse, so callers never need to check
            // either one.
            if (symbols == null || fileNode == null)
                return;
            // Only direct children of the file node are copied, so InternalModule and namespace My
            // arrive as two elements with their members nested inside them.
            foreach (LanguageElement item in fileNode.Nodes)
                symbols.Add(item);
        }
        private SourceFile GetFileNode(string code)
        {
            if (code == null)
                return null;
            ILanguageService service = ParserServices.LanguageService;
            ParserBase parser = service.GetParserFromLanguageID(STR_Basic);
            if (parser == null)
                return null;
            // The cast yields null when the parser returns some other element type, and that null
            // goes back to the caller unchanged.
            SourceFile fileNode = parser.ParseString(code) as SourceFile;
            if (fileNode == null)
                return fileNode;
            // The file is attached to this project before its nodes are handed out.
            fileNode.AssignProject(this);
            return fileNode;
        }
        private void AddInternalModule(LanguageElementCollection symbols)
        {
            // Every member here is a declaration whose body returns Nothing or is empty, so the
            // text contributes names and signatures only.
            string code = @"
Module InternalModule
  <System.Runtime.CompilerServices.Extension()> _
  Public Function Value(ByVal source As System.Collections.Generic.IEnumerable(Of System.Xml.Linq.XElement)) As String
    Return Nothing
  End Function

	Public Function If(ByVal testExpression As System.Object, ByVal falsePart As System.Object) As System.Object
    Return Nothing
  End Function

	Public Function If(ByVal testExpression As System.Boolean, ByVal truePart As System.Object, ByVal falsePart As System.Object) As System.Object
    Return Nothing
  End Function
End Module

Namespace My
  Friend Module MyProject
    Friend ReadOnly Property Application As MyApplication
      Get
      End Get
    End Property
    Friend ReadOnly Property Computer As MyComputer
      Get
      End Get
    End Property
    Friend ReadOnly Property Forms As MyForms
      Get
      End Get
    End Property
    Friend ReadOnly Property User As Microsoft.VisualBasic.ApplicationServices.User
      Get
      End Get
    End Property
    Friend ReadOnly Property WebServices As MyWebServices
      Get
      End Get
    End Property

    Friend Class MyForms
    End Class

    Friend Class MyWebServices
    End Class

		Friend Class ThreadSafeObjectProvider(Of T)
			Friend ReadOnly Property GetInstance As T
				Get
					Return Nothing
				End Get
			End Property			
		End Class

  End Module

  Friend Class MyApplication
    Inherits Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
  End Class

  Friend Class MyComputer
    Inherits Microsoft.VisualBasic.Devices.Computer
  End Class

End Namespace
";
            this.AddSymbols(symbols, code);
        }
        /// <summary>
        /// Parses the text again on every call, so each caller gets its own new collection.
        /// </summary>
        public override LanguageElementCollection GetDefaultProjectSymbols()
        {
            LanguageElementCollection symbols = new LanguageElementCollection();
            AddInternalModule(symbols);
            return symbols;
        }
    }
}
