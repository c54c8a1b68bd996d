using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_Loops;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class LoopsTests
	{
		// For to ForEach turns a counting loop over an array into a foreach whose variable stands for each
		// xs[i]; ForEach to For turns it back, indexing the array again.
		[Fact]
		public void AForLoopBecomesAForEachAndBack()
		{
			HostSession.Run("Loops.cs", "class A\n{\n\tvoid M(int[] xs)\n\t{\n\t\tfor (int i = 0; i < xs.Length; i++)\n\t\t\tN(xs[i]);\n\t}\n\tvoid N(int y) { }\n}\n", ConvertBothWays);
		}
		static void ConvertBothWays()
		{
			using (ForToForEachPlugIn forToForEach = new ForToForEachPlugIn())
			using (ForEachToForPlugIn forEachToFor = new ForEachToForPlugIn())
			{
				forToForEach.InitializePlugIn();
				forEachToFor.InitializePlugIn();
				Run("for (", "For to ForEach", "{foreach(intxinxs){N(x);}}");
				Run("foreach", "ForEach to For", "{for(inti=0;i<xs.Length;i++){N(xs[i]);}}");
				forEachToFor.FinalizePlugIn();
				forToForEach.FinalizePlugIn();
			}
		}
		// For to ForEach puts the foreach variable only where the loop's own array is indexed: another array indexed alike
		// keeps the index, which then counts beside the foreach, as does an index declared before the loop.
		[Fact]
		public void AnIndexStillReadKeepsCounting()
		{
			HostSession.Run("Loops.cs", "class A\n{\n\tvoid M(int[] xs, int[] xsOther)\n\t{\n\t\tfor (int i = 0; i < xs.Length; i++)\n\t\t\tN(xs[i], xsOther[i]);\n\t}\n\tvoid P(int[] xs)\n\t{\n\t\tint i;\n\t\tfor (i = 0; i < xs.Length; i++)\n\t\t\tN(xs[i], i);\n\t}\n\tvoid N(int y, int z) { }\n}\n", ConvertKeepingTheIndex);
		}
		static void ConvertKeepingTheIndex()
		{
			using (ForToForEachPlugIn forToForEach = new ForToForEachPlugIn())
			{
				forToForEach.InitializePlugIn();
				Run("for (int", "For to ForEach", "{inti=0;foreach(intxinxs){N(x,xsOther[i]);i=i+1;}}");
				Run("for (i =", "For to ForEach", "{inti;i=0;foreach(intxinxs){N(x,i);i=i+1;}}");
				forToForEach.FinalizePlugIn();
			}
		}
		// ForEach to For is not offered over a set, which has a count but no index.
		[Fact]
		public void ASetIsNotIndexed()
		{
			HostSession.Run("Loops.cs", "using System.Collections.Generic;\nclass A\n{\n\tvoid M(HashSet<int> set)\n\t{\n\t\tforeach (int x in set)\n\t\t\tN(x);\n\t}\n\tvoid N(int y) { }\n}\n", NotOffered);
		}
		static void NotOffered()
		{
			using (ForEachToForPlugIn forEachToFor = new ForEachToForPlugIn())
			{
				forEachToFor.InitializePlugIn();
				HostSession.CaretAt("foreach", 1);
				Assert.DoesNotContain(Nex.Refactoring.Get("ForEach to For"), Nex.Refactoring.AvailableRefactorings);
				forEachToFor.FinalizePlugIn();
			}
		}
		static void Run(string caretAt, string name, string expected)
		{
			HostSession.CaretAt(caretAt, 1);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains(expected, Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
