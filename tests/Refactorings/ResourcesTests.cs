using System;
using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using IdeStandIn;
using Refactor_Resources;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class ResourcesTests
	{
		const string Resx = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<root>\n  <resheader name=\"resmimetype\">\n    <value>text/microsoft-resx</value>\n  </resheader>\n</root>\n";

		// Extract String to Resource (192), with the project's resource file (open beside the code) picked from its
		// menu, adds the string to that file and reads it in its place from a resource manager that it declares in the
		// method; the replace all provider does so for each copy of the string in the method. Picking a new resource
		// file, it adds one to the project from the IDE's item template, whose custom tool writes the resources' class,
		// and reads the string from that class's property.
		[Fact]
		public void StringsAreExtractedToTheResourceFile()
		{
			foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "HostSession"), "Resources1.*"))
				System.IO.File.Delete(file);
			HostSession.Run("ExtractString.cs", "class A\n{\n\tstring M()\n\t{\n\t\treturn \"Hello world\";\n\t}\n\tstring N()\n\t{\n\t\treturn \"Bye\" + \"Bye\";\n\t}\n\tstring O()\n\t{\n\t\treturn \"New\";\n\t}\n}\n", Extract, "Resources.resx", Resx);
		}
		static void Extract()
		{
			StandardPlugIn plugIn = (StandardPlugIn)Activator.CreateInstance(typeof(ResXHelper).Assembly.GetType("Refactor_Resources.ExtractStringToResourcePlugIn"), true);
			With(delegate
			{
				Extract("Hello", "Extract String to Resource");
				Extract("Bye", "Extract String to Resource (replace all)");
				string manager = "ResourceManagerresources=newResourceManager(\"HostSession.Resources\",Assembly.GetExecutingAssembly());";
				Assert.Equal("usingSystem.Reflection;usingSystem.Resources;classA{stringM(){" + manager + "returnresources.GetString(\"HelloWorld\");}stringN(){" + manager
					+ "returnresources.GetString(\"Bye\")+resources.GetString(\"Bye\");}stringO(){return\"New\";}}", Code);
				Assert.Contains("</resheader><dataname=\"HelloWorld\"xml:space=\"preserve\"><value>Helloworld</value><comment>HelloWorlddescription</comment></data>"
					+ "<dataname=\"Bye\"xml:space=\"preserve\"><value>Bye</value><comment>Byedescription</comment></data></root>",
					Regex.Replace(((DocumentObject)Nex.ApplicationObject.Documents.Item("Resources.resx")).Buffer.Text, @"\s", ""));
				Extract("New", "Extract String to Resource", "Create new resource file");
				Assert.Contains("stringO(){returnHostSession.Resources1.New;}", Code);
				Assert.Contains("<dataname=\"New\"xml:space=\"preserve\"><value>New</value>", Regex.Replace(((DocumentObject)Nex.ApplicationObject.Documents.Item("Resources1.resx")).Buffer.Text, @"\s", ""));
				Assert.Contains("internalstaticstringNew{", Regex.Replace(((DocumentObject)Nex.ApplicationObject.Documents.Item("Resources1.Designer.cs")).Buffer.Text, @"\s", ""));
			}, plugIn);
		}
		static void Extract(string at, string name, string file = "Resources.resx")
		{
			HostSession.CaretAt(at, 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			((ISmartTagItem)((ContentProvider)provider).GetSubMenuItem(file)).Execute();
		}
	}
}
