using System.Text.RegularExpressions;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using Refactor_CreateMethodStub;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;

namespace SolriNex.Tests.Refactorings
{
	public class CreateMethodStubTests
	{
		// On a call to a method that does not exist, the plug-in loaded at the start declares a stub with a parameter
		// typed as the argument (an int literal gives int) in the type (at its top, as the options may place it, without the
		// target picker); the file imports no System, so the exception it throws is named in full.
		[Fact]
		public void AStubIsDeclaredForTheCall()
		{
			HostSession.Run("MethodStub.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tFoo(1);\n\t}\n}\n", DeclareStub);
		}
		static void DeclareStub()
		{
			DeclareMethodStubOptions options = DeclareMethodStubOptions.Default;
			options.MethodPosition = MemberPosition.TopOfType;
			using (DecoupledStorage storage = OptDeclareMethodStub.Storage)
				options.Save(storage);
			try
			{
				HostSession.Document.View.SetCaretPos(4, 3);
				DevExpress.SolriNex.Core.SolriNex.SmartTags.UpdateContext();
				ContentProvider provider = DevExpress.SolriNex.Core.SolriNex.CodeMod.Get("Create Method Stub");
				Assert.Contains(provider, DevExpress.SolriNex.Core.SolriNex.CodeMod.AvailableProviders);
				provider.Execute();
				Assert.Contains("classA{privatevoidFoo(intparam1){thrownewSystem.NotImplementedException();}voidM(){Foo(1);}}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
			}
			finally
			{
				// The setting goes back to its default (the target picker), which the next session's Declare jobs read.
				using (DecoupledStorage storage = OptDeclareMethodStub.Storage)
					DeclareMethodStubOptions.Default.Save(storage);
			}
		}
	}
}
