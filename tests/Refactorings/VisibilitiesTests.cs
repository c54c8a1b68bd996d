using DevExpress.SolriNex.Core;
using Refactor_Visibilities;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;
using static SolriNex.Tests.Refactorings.CodeProviderJobs;

namespace SolriNex.Tests.Refactorings
{
	public class VisibilitiesTests
	{
		// Make Member Non-static drops a method's static (a call qualified by its class calls a new instance), Make
		// Member Static gives one that reaches no instance member its static; Reduce Visibility narrows a public
		// method that only its own class calls to private; Move Type to Namespace puts a class in the namespace
		// picked from its menu (the namespace block it stood alone in takes that name). The plug-ins are made after
		// the solution's parse, which the loader's see: the check tells them it has ended.
		[Fact]
		public void StaticAndVisibilityChange()
		{
			HostSession.Run("Visibilities.cs", "namespace N\n{\n\tclass A\n\t{\n\t\tpublic static void S()\n\t\t{\n\t\t}\n\t\tpublic void M()\n\t\t{\n\t\t}\n\t\tint Twice(int x)\n\t\t{\n\t\t\treturn x * 2;\n\t\t}\n\t\tvoid Call()\n\t\t{\n\t\t\tM();\n\t\t}\n\t}\n}\nnamespace O\n{\n\tclass B\n\t{\n\t\tvoid C()\n\t\t{\n\t\t\tN.A.S();\n\t\t}\n\t}\n}\n", ChangeEach);
		}
		static void ChangeEach()
		{
			With(delegate
			{
				EventNexus.OnSolutionParsed();
				HostSession.CaretAt("void S", 6);
				Run("Make Member Non-static");
				Assert.Contains("\tclass A\n\t{\n\t\tpublic void S()\n", HostSession.Document.Buffer.Text);
				Assert.Contains("\t\t\tnew N.A().S();\n", HostSession.Document.Buffer.Text);
				HostSession.CaretAt("int Twice", 5);
				Run("Make Member Static");
				Assert.Contains("\t\tstatic int Twice(int x)\n", HostSession.Document.Buffer.Text);
				HostSession.CaretAt("public void M");
				Run("Reduce Visibility");
				Assert.Contains("\t\tprivate void M()\n", HostSession.Document.Buffer.Text);
				HostSession.CaretAt("class B", 6);
				RefactoringProviderBase provider = Nex.Refactoring.Get("Move Type to Namespace");
				Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
				((ISmartTagItem)provider).GetSubMenuItem("N").Execute();
				Assert.EndsWith("}\nnamespace N\n{\n\tclass B\n\t{\n\t\tvoid C()\n\t\t{\n\t\t\tnew N.A().S();\n\t\t}\n\t}\n}\n", HostSession.Document.Buffer.Text);
			}, new MakeMethodNonStaticPlugIn(), new MakeMethodStaticPlugIn(), new ReduceVisibilityPlugIn(), new MoveToNamespacePlugIn());
		}
		// Move Type to Namespace offers no namespace the type is in (a nested one named in full), and keeps the using
		// directives of a namespace that another block declares too (its other types stay in it).
		[Fact]
		public void MoveTypeOutOfSharedNamespace()
		{
			HostSession.Run("Namespaces.cs", "namespace N\n{\n\tclass A\n\t{\n\t}\n}\nnamespace O\n{\n\tclass B\n\t{\n\t}\n\tnamespace I\n\t{\n\t\tclass C\n\t\t{\n\t\t}\n\t}\n}\nnamespace P\n{\n\tusing O;\n\tclass E\n\t{\n\t\tD d;\n\t}\n}\nnamespace O\n{\n\tclass D\n\t{\n\t}\n}\n", MoveOut);
		}
		static void MoveOut()
		{
			With(delegate
			{
				EventNexus.OnSolutionParsed();
				HostSession.CaretAt("class C", 6);
				ISmartTagItem provider = (ISmartTagItem)Nex.Refactoring.Get("Move Type to Namespace");
				Assert.Contains((RefactoringProviderBase)provider, Nex.Refactoring.AvailableRefactorings);
				Assert.Null(provider.GetSubMenuItem("O.I"));
				HostSession.CaretAt("class B", 6);
				Assert.Contains((RefactoringProviderBase)provider, Nex.Refactoring.AvailableRefactorings);
				provider.GetSubMenuItem("N").Execute();
				Assert.Contains("namespace P\n{\n\tusing O;\n", HostSession.Document.Buffer.Text);
			}, new MoveToNamespacePlugIn());
		}
		static void Run(string name)
		{
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
	}
}
