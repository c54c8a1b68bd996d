using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class AnonymousTypesTests
	{
		// Make Explicit writes the type an implicit local takes from its value (not offered when that type is
		// anonymous); Make Implicit puts var for the type of a foreach variable and of an initialized local; in the
		// IDE 10.0 (it is offered from it on) Name Anonymous Type declares a class for an anonymous type, which the
		// object creation then makes.
		[Fact]
		public void ALocalsTypeIsWrittenAndDropped()
		{
			HostSession.RunIn("10.0", "AnonymousTypes.cs", "class A\n{\n\tvoid M()\n\t{\n\t\tvar x = 5;\n\t\tvar person = new { Name = \"Bob\" };\n\t\tint total = 10;\n\t\tforeach (string s in new string[0])\n\t\t\tM();\n\t}\n}\n", MakeExplicitAndImplicit);
		}
		static void MakeExplicitAndImplicit()
		{
			Run("Make Explicit", "x =");
			Assert.Contains("{intx=5;", Code);
			Run("Make Implicit", "s in");
			Assert.Contains("foreach(varsinnewstring[0])", Code);
			Run("Make Implicit", "total");
			Assert.Contains("vartotal=10;", Code);
			HostSession.CaretAt("person");
			Assert.DoesNotContain(Nex.Refactoring.Get("Make Explicit"), Nex.Refactoring.AvailableRefactorings);
			Run("Name Anonymous Type", "new {");
			Assert.Contains("[DebuggerDisplay(\"\\\\{Name={Name}\\\\}\")]privatesealedclassAnonymousType:IEquatable<AnonymousType>{privatereadonlystringname;", Code);
			Assert.Contains("varperson=newAnonymousType(\"Bob\");", Code);
			Assert.Contains("inthash=0;hash^=EqualityComparer<string>.Default.GetHashCode(name);returnhash;", Code);
		}
		// Over a dictionary a foreach variable is made the key/value pair, not the value's type.
		[Fact]
		public void AForEachOverADictionaryTakesThePairType()
		{
			HostSession.RunIn("10.0", "AnonymousTypesPair.cs", "using System.Collections.Generic;\nclass A\n{\n\tvoid M(Dictionary<string, int> d)\n\t{\n\t\tforeach (var pair in d)\n\t\t\tM(d);\n\t}\n}\n", MakePairExplicit);
		}
		static void MakePairExplicit()
		{
			Run("Make Explicit", "pair in");
			Assert.Contains("foreach(KeyValuePair<string,int>pairind)", Code);
		}
		static void Run(string name, string at)
		{
			HostSession.CaretAt(at);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			provider.Execute();
		}
		static string Code
		{
			get { return Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""); }
		}
	}
}
