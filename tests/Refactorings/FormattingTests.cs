using Refactor_Formatting;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class FormattingTests
	{
		// The accessor formatters of the Pro product (its module is not licensed here, so the plug-ins are made by the
		// test): Collapse Getter and Setter put a one-statement accessor on one line, Expand Getter and Setter give
		// it a block of its own lines. Remove Event Handler on an empty handler removes it with its += (told that
		// the solution's parse has ended, as a plug-in the loader made would have been).
		[Fact]
		public void AccessorsCollapseAndExpand()
		{
			HostSession.Run("Accessors.cs", "class A\n{\n\tint p;\n\tint P\n\t{\n\t\tget { return p; }\n\t\tset { p = value; }\n\t}\n\tint Q\n\t{\n\t\tget\n\t\t{\n\t\t\treturn p;\n\t\t}\n\t\tset\n\t\t{\n\t\t\tp = value;\n\t\t}\n\t}\n\tevent System.EventHandler Changed;\n\tvoid Init()\n\t{\n\t\tChanged += OnChanged;\n\t}\n\tvoid OnChanged(object sender, System.EventArgs e)\n\t{\n\t}\n}\n", CollapseAndExpand);
		}
		static void CollapseAndExpand()
		{
			using (ExpandAccessorsPlugIn expand = new ExpandAccessorsPlugIn())
			using (CollapseAccessorsPlugIn collapse = new CollapseAccessorsPlugIn())
			using (TogglePropertyAccessorsPlugIn toggle = new TogglePropertyAccessorsPlugIn())
			using (RemoveEmptyEventHandler remove = new RemoveEmptyEventHandler())
			{
				expand.InitializePlugIn();
				collapse.InitializePlugIn();
				Run("Collapse Getter", "get\n");
				Run("Collapse Setter", "set\n");
				Run("Expand Getter", "get {");
				Run("Expand Setter", "set {");
				string text = HostSession.Document.Buffer.Text.Replace("\r\n", "\n");
				Assert.Contains("\tint P\n\t{\n\t\tget\n\t\t{\n\t\t\treturn p;\n\t\t}\n\t\tset\n\t\t{\n\t\t\tp = value;\n\t\t}\n\t}", text);
				Assert.Contains("\tint Q\n\t{\n\t\tget { return p; }\n\t\tset { p = value; }\n\t}", text);
				// On the property's first word, Collapse Accessors collapses both.
				toggle.InitializePlugIn();
				Run("Collapse Accessors", "int P");
				Assert.Contains("\tint P\n\t{\n\t\tget { return p; }\n\t\tset { p = value; }\n\t}", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
				DevExpress.SolriNex.Core.EventNexus.OnSolutionParsed();
				Run("Remove Event Handler", "OnChanged(object");
				Assert.EndsWith("\tevent System.EventHandler Changed;\n\tvoid Init()\n\t{\n\t}\n}\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
				remove.FinalizePlugIn();
				toggle.FinalizePlugIn();
				collapse.FinalizePlugIn();
				expand.FinalizePlugIn();
			}
		}
		static void Run(string name, string at)
		{
			HostSession.CaretAt(at);
			DevExpress.SolriNex.Core.RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
	}
}
