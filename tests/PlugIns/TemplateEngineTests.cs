using System.Collections.Generic;
using System.IO;
using CR_Templates;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class TemplateEngineTests
	{
		// The template engine (046) as the program starts it: it reads the user's C# templates, and Expand
		// Template puts the expansion of the template named left of the caret in place of the name.
		[Fact]
		public void TheTemplateLeftOfTheCaretExpands()
		{
			HostSession.Run("Template.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tcw\n\t}\n}\n", ExpandWriteLine);
		}
		static void ExpandWriteLine()
		{
			Expand("cw", "Console.WriteLine();");
			Assert.Equal("\t\tConsole.WriteLine();", Nex.Documents.ActiveTextDocument.GetLine(5));
		}

		// The text commands that the text expansion engine registers run as the template expands: «Caret» leaves
		// the caret where it stood in the expansion.
		[Fact]
		public void TheCaretGoesWhereTheExpansionPlacesIt()
		{
			HostSession.Run("TemplateCaret.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tcw\n\t}\n}\n", ExpandWithCaret);
		}
		static void ExpandWithCaret()
		{
			Expand("cw", "Console.WriteLine(\u00abCaret\u00bb);");
			Assert.Equal("\t\tConsole.WriteLine();", Nex.Documents.ActiveTextDocument.GetLine(5));
			Assert.Equal(5, Nex.TextViews.Active.Caret.Line);
			Assert.Equal(21, Nex.TextViews.Active.Caret.Offset);
		}

		// The commands of the text expansion engine that refactorings write run in templates too: «StoreInsertionPoint»
		// keeps the place that «GotoInsertionPoint» goes back to, and the text between «BeginFormat» and «EndFormat» is
		// formatted.
		[Fact]
		public void TheExpansionGoesOnAtTheStoredInsertionPoint()
		{
			HostSession.Run("TemplateInsertionPoint.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tcw\n\t}\n}\n", ExpandAtStoredPoint);
		}
		static void ExpandAtStoredPoint()
		{
			Expand("cw", "\u00abStoreInsertionPoint(call)\u00bbB();\u00abGotoInsertionPoint(call)\u00bb\u00abBeginFormat\u00bbA();\u00abEndFormat\u00bb");
			Assert.Equal("A();B();", Nex.Documents.ActiveTextDocument.GetLine(5).Trim());
		}

		// The dynamic lists of the Core\Dynamic Lists options, as the Core Lists provider gives them: a template
		// whose name holds ?Type? expands on a mnemonic of the Type list.
		[Fact]
		public void ATemplateExpandsOnAMnemonicOfTheCoreLists()
		{
			HostSession.Run("TemplateList.cs", "using System;\nclass A {\n\tvoid M()\n\t{\n\t\tns\n\t}\n}\n", ExpandOnMnemonic);
		}
		static void ExpandOnMnemonic()
		{
			DynamicList types = new DynamicList();
			types.TemplateVariable = "Type";
			types.Add("s", "System.String");
			DynamicListCollection lists = new DynamicListCollection();
			lists.Add(types);
			using (DecoupledStorage storage = new DecoupledStorage("Core", "Dynamic Lists"))
				lists.Save(storage);
			try
			{
				Expand("n?Type?", "Console.WriteLine();");
				Assert.Equal("\t\tConsole.WriteLine();", Nex.Documents.ActiveTextDocument.GetLine(5));
			}
			finally
			{
				File.Delete(ZenmeRixPaths.GetInstance().GetSettingsWritePath(Path.Combine("Core", "Dynamic Lists.xml")));
			}
		}

		// Stores the C# template of the name with the expansion (and the other templates, names and expansions in
		// turn) and expands it with the caret at the end of line 5, after the name.
		internal static void Expand(string name, string expansion, params string[] others)
		{
			TemplateLanguages stored = new TemplateLanguages();
			TemplateCategory category = new TemplateCategory();
			category.Name = "Test";
			List<string> templates = new List<string> { name, expansion };
			templates.AddRange(others);
			for (int i = 0; i < templates.Count; i += 2)
			{
				Template template = new Template(templates[i]);
				TemplateData data = new TemplateData();
				data.Expansion = templates[i + 1];
				template.Items.Add(data);
				category.Templates.Add(template);
			}
			stored["CSharp"].Add(category);
			stored.Store();
			try
			{
				using (NewTemplateEnginePlugIn plugIn = new NewTemplateEnginePlugIn())
				{
					plugIn.InitializePlugIn();
					Nex.TextViews.Active.Caret.MoveTo(5, Nex.Documents.ActiveTextDocument.GetLine(5).Length + 1);
					Nex.Actions.Get("TemplateExpand").DoExecute();
					plugIn.FinalizePlugIn();
				}
			}
			finally
			{
				File.Delete(ZenmeRixPaths.GetInstance().GetSettingsWritePath(Path.Combine("Editor", Path.Combine("Templates", "templates.CSharp.bin"))));
			}
		}
	}
}
