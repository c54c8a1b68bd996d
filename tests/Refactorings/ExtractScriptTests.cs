using System.IO;
using DevExpress.SolriNex.Core;
using Refactor_ExtractScript;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ExtractScriptTests
	{
		// Extract Script moves a page's JavaScript block, its comments with it, to a new script file of the project and
		// links the block to the file.
		[Fact]
		public void TheScriptMovesToAFileThatThePageLinks()
		{
			HostSession.Run("Script.html", "<html>\n<head>\n<script type=\"text/javascript\">\n// greets\nfunction hello(name) {\n  alert(\"Hi // \" + name); /* says hi */\n}\n</script>\n</head>\n<body></body>\n</html>\n", Extract);
		}
		// A JSON file of the project is no script file, so Extract Script does not offer to append the script to it.
		[Fact]
		public void AJsonFileIsNotOffered()
		{
			HostSession.Run("Data.html", "<html>\n<head>\n<script type=\"text/javascript\">\nvar a = 1;\n</script>\n</head>\n</html>\n", NotOffered, "data.json", "{}\n");
		}
		static void NotOffered()
		{
			CodeProviderJobs.With(() =>
			{
				HostSession.CaretAt("script type");
				ContentProvider provider = (ContentProvider)Nex.Refactoring.Get("Extract Script");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				Assert.Null(provider.GetSubMenuItem("data.json"));
			}, new ExractScriptPlugIn());
		}
		static void Extract()
		{
			string file = Path.Combine(Path.GetTempPath(), "HostSession", "JavaScriptFile.js");
			File.Delete(file);
			CodeProviderJobs.With(() =>
			{
				HostSession.CaretAt("script type");
				RefactoringProviderBase provider = Nex.Refactoring.Get("Extract Script");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				string script = File.ReadAllText(file).Replace("\r\n", "\n");
				File.Delete(file);
				Assert.Equal("// greets\nfunction hello(name) {\n  alert(\"Hi // \" + name);\n/* says hi */\n}\n", script);
				Assert.Equal("<html>\n<head>\n<script type=\"text/javascript\" src=\"JavaScriptFile.js\"></script>\n</head>\n<body></body>\n</html>\n", HostSession.Document.Buffer.Text.Replace("\r\n", "\n"));
			}, new ExractScriptPlugIn());
		}
	}
}
