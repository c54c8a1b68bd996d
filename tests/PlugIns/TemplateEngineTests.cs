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
			HostSession.Run("Template.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tcw\n\t}\n}\n", Expand);
		}
		static void Expand()
		{
			TemplateLanguages stored = new TemplateLanguages();
			TemplateCategory category = new TemplateCategory();
			category.Name = "Test";
			Template template = new Template("cw");
			TemplateData data = new TemplateData();
			data.Expansion = "Console.WriteLine();";
			template.Items.Add(data);
			category.Templates.Add(template);
			stored["CSharp"].Add(category);
			stored.Store();
			try
			{
				using (NewTemplateEnginePlugIn plugIn = new NewTemplateEnginePlugIn())
				{
					plugIn.InitializePlugIn();
					Nex.TextViews.Active.Caret.MoveTo(5, 5);
					Nex.Actions.Get("TemplateExpand").DoExecute();
					Assert.Equal("\t\tConsole.WriteLine();", Nex.Documents.ActiveTextDocument.GetLine(5));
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
