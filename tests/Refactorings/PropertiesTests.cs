using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class PropertiesTests
	{
		// Convert to Auto-implemented Property drops the field a simple property reads and writes and leaves
		// the accessors without bodies; Create Backing Store gives the auto-implemented property a field again.
		[Fact]
		public void APropertyBecomesAutoImplementedAndGetsItsStoreBack()
		{
			HostSession.Run("AutoProperty.cs", "class A\n{\n\tint _x;\n\tpublic int X\n\t{\n\t\tget { return _x; }\n\t\tset { _x = value; }\n\t}\n}\n", ConvertBothWays);
		}
		static void ConvertBothWays()
		{
			Run("int X", "Convert to Auto-implemented Property", "classA{publicintX{get;set;}}");
			Run("int X", "Create Backing Store", "{get{returnx;}set{x=value;}}");
			Assert.Contains("privateintx;", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
		static void Run(string caretAt, string name, string expected)
		{
			HostSession.CaretAt(caretAt, 4);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
			Assert.Contains(expected, Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
		}
	}
}
