/*
 * Runs a host session on a file that declares its own TestFixture and Test attributes in the
 * NUnit.Framework namespace, a marked class, a class derived from it and a plain class. Check
 * keeps NUnitExtension loaded for its duration, takes the unit test provider whose ProviderName is
 * "NUnit" from the registered "UnitTestProvider" extensions, and asks it about each class.
 * IsFixture moves the caret into a class's name so the active type is that class.
 */
using CR_NUnitTesting;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Testing;
using DevExpress.SolriNex.StructuralParser;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.PlugIns
{
	public class NUnitTestingTests
	{
		// The NUnit test provider takes a class marked [TestFixture] for a test fixture, and a class derived from
		// one; a class with neither is none.
		[Fact]
		public void FixturesAreTheMarkedClassesAndTheirDescendants()
		{
			// The attribute classes are declared in the source itself, so their names resolve
			// without any NUnit assembly being referenced.
			HostSession.Run("Fixture.cs", "namespace NUnit.Framework\n{\n\tclass TestFixtureAttribute : System.Attribute { }\n\tclass TestAttribute : System.Attribute { }\n}\n[NUnit.Framework.TestFixture]\nclass Fixture\n{\n\t[NUnit.Framework.Test]\n\tpublic void T() { }\n}\nclass Derived : Fixture { }\nclass Plain { }\n", Check);
		}
		static void Check()
		{
			using (new NUnitExtension())
			{
				UnitTestProvider nUnit = null;
				// Every extension registered under "UnitTestProvider" is cast to UnitTestProvider,
				// and the last one named "NUnit" wins.
				foreach (PlugInExtension provider in Nex.PlugInExtensions["UnitTestProvider"])
					if (((UnitTestProvider)provider).ProviderName == "NUnit")
						nUnit = (UnitTestProvider)provider;
				Assert.True(IsFixture(nUnit, "class Fixture"));
				Assert.True(IsFixture(nUnit, "class Derived"));
				Assert.False(IsFixture(nUnit, "class Plain"));
			}
		}
		static bool IsFixture(UnitTestProvider provider, string declaration)
		{
			// The offset of 7 goes past "class " into the type's name, so ActiveType resolves to
			// that class.
			HostSession.CaretAt(declaration, 7);
			return provider.TypeIsTestFixture((ITypeElement)Nex.Source.ActiveType);
		}
	}
}
