using System.Text.RegularExpressions;
using DevExpress.SolriNex.Core;
using Refactor_EncapsulateMember;
using SolriNex.Tests.Core;
using Xunit;
using Assert = Xunit.Assert;
using Nex = DevExpress.SolriNex.Core.SolriNex;

namespace SolriNex.Tests.Refactorings
{
	public class EncapsulateMemberTests
	{
		// On a field, the Encapsulate refactorings of the Pro product (its module is not licensed here, so the plug-in is
		// made by the test) list the public members of the field's type; the one picked is declared in the field's
		// class, where the target picker accepts, forwarding to the field: a property, a method, an event.
		[Fact]
		public void TheFieldsMembersAreForwarded()
		{
			HostSession.Run("Encapsulate.cs", "using System;\nclass B\n{\n\tpublic int Count { get { return 0; } set { } }\n\tpublic int Twice(int x) { return x * 2; }\n\tpublic event EventHandler Changed;\n}\nclass A\n{\n\tB b;\n}\n", Encapsulate);
		}
		static void Encapsulate()
		{
			using (EncapsulateMemberPlugIn plugIn = new EncapsulateMemberPlugIn())
			{
				plugIn.InitializePlugIn();
				Run("Encapsulate Property", "Count");
				Run("Encapsulate Method", "Twice");
				Run("Encapsulate Event", "Changed");
				Assert.Contains("classA{publicintCount{get{returnb.Count;}set{b.Count=value;}}publicintTwice(intx){returnb.Twice(x);}"
					+ "publiceventEventHandlerChanged{add{b.Changed+=value;}remove{b.Changed-=value;}}Bb;}", Regex.Replace(HostSession.Document.Buffer.Text, @"\s|«[^»]*»", ""));
				plugIn.FinalizePlugIn();
			}
		}
		static void Run(string name, string member)
		{
			HostSession.CaretAt("B b;", 2);
			RefactoringProviderBase provider = Nex.Refactoring.Get(name);
			Assert.Contains(provider, Nex.Refactoring.AvailableRefactorings);
			((ISmartTagItem)((ContentProvider)provider).GetSubMenuItem(member)).Execute();
			Nex.Actions.Get("Target Picker Accept").DoExecute();
		}
	}
}
