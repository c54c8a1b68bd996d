using CR_SmartEnter;
using DevExpress.SolriNex.StructuralParser;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class SmartEnterTests
	{
		// Add Line After takes the caret to the line's end with the editor's Edit.LineEnd and breaks the line there: a
		// new empty line after the statement, at its indent, the caret on it.
		[Fact]
		public void AddLineAfterOpensALineAtTheIndent()
		{
			HostSession.Run("SmartEnter.cs", "class A\n{\n\tint M(int p)\n\t{\n\t\tint s = p * 2;\n\t\treturn s;\n\t}\n}\n", AddLineAfter);
		}
		static void AddLineAfter()
		{
			using (new SmartEnterPlugIn())
			{
				HostSession.CaretAt("int s");
				DevExpress.SolriNex.Core.SolriNex.Command.Execute("AddLineAfter");
				Assert.Contains("\t\tint s = p * 2;\r\n\t\t\n\t\treturn s;", HostSession.Document.Buffer.Text);
				Assert.Equal(new SourcePoint(6, 3), DevExpress.SolriNex.Core.SolriNex.Caret.SourcePoint);
			}
		}
	}
}
