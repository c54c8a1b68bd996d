using CR_Embedding;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.PlugIns
{
	public class EmbeddingsTests
	{
		// Selection Strip Left Right takes the given text off the start of each selected line, the first line
		// selected from its text on, and formats the lines.
		[Fact]
		public void TheLeftTextLeavesEachSelectedLine()
		{
			HostSession.Run("Strip.cs", "class A\n{\n\tvoid M()\n\t{\n\t\t// int a = 1;\n\t\t// int b = 2;\n\t}\n}\n", Strip);
		}
		static void Strip()
		{
			using (new EmbeddingsPlugIn())
			{
				HostSession.SelectAt("// int a = 1;\n\t\t// int b = 2;");
				DevExpress.SolriNex.Core.SolriNex.Command.Execute("SelectionStripLeftRight", "//");
			}
			Assert.Contains("\t{\n\t\tint a = 1;\n\t\tint b = 2;\n\t}", HostSession.Document.Buffer.Text);
		}

		// Given a right text too, it takes that off the end of each line as well.
		[Fact]
		public void TheRightTextLeavesEachSelectedLineToo()
		{
			HostSession.Run("StripBoth.cs", "class A\n{\n\tvoid M()\n\t{\n\t\t/*int a = 1;*/\n\t\t/*int b = 2;*/\n\t}\n}\n", StripBoth);
		}
		static void StripBoth()
		{
			using (new EmbeddingsPlugIn())
			{
				HostSession.SelectAt("/*int a = 1;*/\n\t\t/*int b = 2;*/");
				DevExpress.SolriNex.Core.SolriNex.Command.Execute("SelectionStripLeftRight", "/*,*/");
			}
			Assert.Contains("\t{\n\t\tint a = 1;\n\t\tint b = 2;\n\t}", HostSession.Document.Buffer.Text);
		}
	}
}
