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
		// method; the replace all provider does so for each copy of the string in the method.
		[Fact]
		public void StringsAreExtractedToTheResourceFile()
		{
			HostSession.Run("ExtractString.cs", "class A\n{\n\tstring M()\n\t{\n\t\treturn \"Hello world\";\n\t}\n\tstring N()\n\t{\n\t\treturn \"Bye\" + \"Bye\";\n\t}\n}\n", Extract, "Resources.resx", Resx);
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
					+ "returnresources.GetString(\"Bye\")+resources.GetString(\"Bye\");}}", Code);
				Assert.Contains("</resheader><dataname=\"HelloWorld\"xml:space=\"preserve\"><value>Helloworld</value><comment>HelloWorlddescription</comment></data>"
					+ "<dataname=\"Bye\"xml:space=\"preserve\"><value>Bye</value><comment>Byedescription</comment></data></root>",
					Regex.Replace(((DocumentObject)Nex.ApplicationObject.Documents.Item("Resources.resx")).Buffer.Text, @"\s", ""));
			}, plugIn);
		}
		static void Extract(string at, string name)
		{
			HostSession.CaretAt(at, 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			((ISmartTagItem)((ContentProvider)provider).GetSubMenuItem("Resources.resx")).Execute();
		}
	}
}
