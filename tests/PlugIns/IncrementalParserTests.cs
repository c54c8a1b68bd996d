using System.Collections.Generic;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using SolriNex.Tests.Core;
using Xunit;

namespace SolriNex.Tests.PlugIns
{
	public class IncrementalParserTests
	{
		// A file of more than a thousand lines is parsed incrementally (the parser engine's automatic mode):
		// a statement typed into a method body is parsed into the method as it stands, and the file node read
		// next holds it.
		[Fact]
		public void AnEditInAMethodBodyIsParsedIntoTheMethod()
		{
			HostSession.Run("Incremental.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tint a = 1;\n\t}\n}\n" + new string('\n', 1000), EditAndRead);
		}
		static void EditAndRead()
		{
			TextDocument document = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
			Method method = MethodOf(document);
			document.InsertText(6, 1, "\t\tint b = 2;\n");
			Method parsed = MethodOf(document);
			List<string> names = new List<string>();
			foreach (LanguageElement statement in parsed.Nodes)
				names.Add(statement.Name + " " + statement.Range.Start.Line);
			if (parsed != method || string.Join(", ", names) != "a 5, b 6")
				throw new System.Exception("parsed in place: " + (parsed == method) + ", statements: " + string.Join(", ", names) + " suspended " + DevExpress.SolriNex.Core.SolriNex.Source.ParsingSuspended + " inc " + SolnoLia.IncrementalParser.LastParsingIsIncremental);
		}
		static Method MethodOf(TextDocument document)
		{
			return (Method)((LanguageElement)document.FileNode.Nodes[0]).Nodes[0];
		}
	}
}
