using System.CodeDom.Compiler;
using System.IO;
using DevExpress.SolriNex.Core;
using Microsoft.CSharp;
using Refactor_Parallel;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class ParallelTests
	{
		// Convert to Parallel (179; its product module has no licence here), in the IDE 10.0 with a project whose file
		// references Parallel Extensions (System.Threading, described "Parallel Extensions to the .NET Framework"),
		// makes a for loop a Parallel.For and imports System.Threading.
		[Fact]
		public void ForLoopBecomesParallelForInAProjectReferencingParallelExtensions()
		{
			string folder = Path.Combine(Path.GetTempPath(), "HostSession", "Parallel");
			Directory.CreateDirectory(folder);
			// The project's Parallel Extensions library: an assembly of that name and description.
			CompilerResults library = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = Path.Combine(folder, "System.Threading.dll") },
				"[assembly: System.Reflection.AssemblyTitle(\"Parallel Extensions to the .NET Framework\")]");
			Assert.Empty(library.Errors);
			File.WriteAllText(Path.Combine(folder, "Parallel.csproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n  <ItemGroup>\n    <Reference Include=\"System\" />\n"
				+ "    <Reference Include=\"System.Threading\">\n      <HintPath>System.Threading.dll</HintPath>\n    </Reference>\n  </ItemGroup>\n</Project>\n");
			HostSession.RunIn("10.0", "Parallel/Loop.cs", "class A\n{\n\tvoid M(int[] items)\n\t{\n\t\tfor (int i = 0; i < items.Length; i++)\n\t\t\tWork(items[i]);\n\t}\n\tvoid Work(int item)\n\t{\n\t}\n}\n", Convert);
		}
		static void Convert()
		{
			CodeProviderJobs.With(() =>
			{
				HostSession.CaretAt("for");
				RefactoringProviderBase provider = Nex.Refactoring.Get("Convert to Parallel");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				provider.Execute();
				Assert.StartsWith("usingSystem.Threading;classA{voidM(int[]items){/*", CodeProviderJobs.Code);
				Assert.EndsWith("*/Parallel.For(0,items.Length,(i)=>{Work(items[i]);});}voidWork(intitem){}}", CodeProviderJobs.Code);
			}, new ConvertToParallelPlugIn());
		}
	}
}
