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
		// it a block of its own lines.
		[Fact]
		public void AccessorsCollapseAndExpand()
		{
			HostSession.Run("Accessors.cs", "class A\n{\n\tint p;\n\tint P\n\t{\n\t\tget { return p; }\n\t\tset { p = value; }\n\t}\n\tint Q\n\t{\n\t\tget\n\t\t{\n\t\t\treturn p;\n\t\t}\n\t\tset\n\t\t{\n\t\t\tp = value;\n\t\t}\n\t}\n}\n", CollapseAndExpand);
		}
		static void CollapseAndExpand()
		{
			using (ExpandAccessorsPlugIn expand = new ExpandAccessorsPlugIn())
			using (CollapseAccessorsPlugIn collapse = new CollapseAccessorsPlugIn())
			using (TogglePropertyAccessorsPlugIn toggle = new TogglePropertyAccessorsPlugIn())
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
