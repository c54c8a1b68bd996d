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
		// Convert to Auto-implemented Property (convert all) drops the fields that simple properties read and
		// write and leaves their accessors without bodies; Create Backing Store gives one a field again, and
		// Convert to Auto-implemented Property takes it away.
		[Fact]
		public void APropertyBecomesAutoImplementedAndGetsItsStoreBack()
		{
			HostSession.Run("AutoProperty.cs", "class A\n{\n\tint _x;\n\tpublic int X\n\t{\n\t\tget { return _x; }\n\t\tset { _x = value; }\n\t}\n\tint _y;\n\tpublic int Y\n\t{\n\t\tget { return _y; }\n\t\tset { _y = value; }\n\t}\n}\n", ConvertBothWays);
		}
		static void ConvertBothWays()
		{
			Run("int X", "Convert to Auto-implemented Property (convert all)", "classA{publicintX{get;set;}publicintY{get;set;}}");
			Run("int X", "Create Backing Store", "classA{privateintx;publicintX{get{returnx;}set{x=value;}}publicintY{get;set;}}");
			Run("int X", "Convert to Auto-implemented Property", "classA{publicintX{get;set;}publicintY{get;set;}}");
		}
		// Create Backing Store gives a property with only a getter a field that the getter returns, and no setter.
		[Fact]
		public void AGetterOnlyPropertyGetsItsStore()
		{
			HostSession.Run("AutoProperty.cs", "class A\n{\n\tpublic int X { get; }\n}\n", CreateStoreForGetter);
		}
		static void CreateStoreForGetter()
		{
			Run("int X", "Create Backing Store", "classA{privateintx;publicintX{get{returnx;}}}");
		}
		// Create Backing Store writes a property's doc comment and attributes once, in front of the new property.
		[Fact]
		public void ADocumentedPropertyKeepsOneCommentAndAttribute()
		{
			HostSession.Run("AutoProperty.cs", "class A\n{\n\t/// <summary>The X.</summary>\n\t[System.Obsolete]\n\tpublic int X { get; set; }\n}\n", CreateStoreForDocumented);
		}
		static void CreateStoreForDocumented()
		{
			Run("int X", "Create Backing Store", "classA{privateintx;///<summary>TheX.</summary>[System.Obsolete]publicintX{get{returnx;}set{x=value;}}}");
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
